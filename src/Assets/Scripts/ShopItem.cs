/*
 * Describes one purchasable item: its slot type, two name variants, an ordered list of per-level
 * stats and per-slot unlock thresholds. Stat getters clamp the requested level to the last entry,
 * and the unlock checks compare the thresholds with PlayerInfo progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopItem {

    public SlotTypeEnum slot;
    public String id;
    public string name;
    public string name_pl;
    public string description;
    public string icon;
    public int unlockLevel;
    public int unlockDay;

    public List<ShopItemLevel> levels;
    public Dictionary<SlotEnum, int> unlockLevels;
    public Dictionary<SlotEnum, int> unlockDays;

    public ShopItem() {
        levels = new List<ShopItemLevel>();

        unlockLevels = new Dictionary<SlotEnum, int>();
        unlockDays = new Dictionary<SlotEnum, int>();
    }

    public void AddLevel(ShopItemLevel lev) {
        // Each level is numbered by its position, so levels must be added in order, starting at 0.
        lev.number = levels.Count;
        levels.Add(lev);
    }

    /// <summary>
    /// Gives -1 when no levels have been added.
    /// </summary>
    public int MaxLevel { get { return levels.Count - 1; } }

    public bool IsLevelAvailable(int lev) {
        // The index is clamped to 0..Count-1, so -1 reads the first level and 99 the last. A level
        // is available once the game is finished, once the max unlocked level reaches its
        // unlockLevel, or one level earlier when that level's day is at least unlockDay - 1. For
        // example, unlockLevel 3 with unlockDay 2 passes at max level 2 from day 1 on.
        ShopItemLevel level = levels[Mathf.Max(0, Mathf.Min(lev, levels.Count - 1))];
        return (PlayerInfo.GameFinished || PlayerInfo.MaxUnlockedLevel >= level.unlockLevel ||
               (PlayerInfo.MaxUnlockedLevel == level.unlockLevel - 1 &&
               PlayerInfo.LevelDay(PlayerInfo.MaxUnlockedLevel) >= level.unlockDay - 1));
    }

    public int PriceAtLevel(int lev) {
        // Any level at or past Count reports -999 instead of a price.
        if (lev >= levels.Count) { return -999; }
        return levels[lev].price;
    }

    public int StarsInfAtLevel(int lev) {
        // Negative levels give 0 stars; higher ones are clamped to the last level.
        if (lev < 0) { return 0; }
        return levels[Mathf.Min(lev, levels.Count - 1)].starsInfantry;
    }

    public int StarsVehAtLevel(int lev) {
        if (lev < 0) { return 0; }
        return levels[Mathf.Min(lev, levels.Count-1)].starsVehicle;
    }

    public int DamageInfAtLevel(int lev) {
        return levels[Mathf.Min(lev, levels.Count - 1)].dmgInfantry;
    }

    public int DamageVehAtLevel(int lev) {
        return levels[Mathf.Min(lev, levels.Count - 1)].dmgVehicle;
    }

    public float FireRateAtLevel(int lev) {
        return levels[Mathf.Min(lev, levels.Count - 1)].fireRate;
    }

    public float DamageAreaAtLevel(int lev) {
        return levels[Mathf.Min(lev, levels.Count - 1)].dmgArea;
    }

    public float ValueAtLevel(int lev) {
        return levels[Mathf.Min(lev, levels.Count - 1)].val;
    }

    public bool UnlocksNow(SlotEnum slot) {
        // True only at the exact threshold: the max level is one below unlockLevels[slot] and its
        // day is one below unlockDays[slot]. A slot with no entry throws KeyNotFoundException.
        return PlayerInfo.MaxUnlockedLevel == unlockLevels[slot] - 1
            && PlayerInfo.MaxUnlockedLevelDay == unlockDays[slot] - 1;
    }

    public bool ShouldBeUnlocked(SlotEnum slot) {
        // An item is due once the max level passes unlockLevels - 1, or equals it with the day at
        // least unlockDays - 1. It is never due while LevelInfo counts the max level as survival.
        return (PlayerInfo.MaxUnlockedLevel > unlockLevels[slot] - 1
            || (PlayerInfo.MaxUnlockedLevel == unlockLevels[slot] - 1
            && PlayerInfo.MaxUnlockedLevelDay >= unlockDays[slot] - 1)) && !LevelInfo.IsSurvivalInt(PlayerInfo.MaxUnlockedLevel);
    }

    public bool IsUnlocked(SlotEnum slot) {
        return PlayerInfo.IsItemUnlocked(id, slot);
    }

    public string Name() {
        // Any language other than "en" gets the name_pl text.
        return TextManager.language == "en" ? this.name : this.name_pl;
    }
}
