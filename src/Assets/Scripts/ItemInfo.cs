/*
 * Keeps the shop's item list in static state, filled only once XmlNetLoader reports the
 * "ShopItems" data as loaded. One persistent object survives scene loads, tries to load in Awake,
 * and then retries every half second in Update until loading succeeds. Each query method also
 * tries to load first, so callers can get an empty result or null while the data is not yet
 * available.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemInfo : MonoBehaviour {

    private static ItemInfo instance;
    public static List<ShopItem> items = new List<ShopItem>();
    protected static bool loaded = false;

    protected float nextCheckIn;
    protected float checkFreq = 0.5f;

    void Awake() {
        // A second copy destroys itself, so only the first object keeps polling.
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        Load();
    }

    void Update() {
        if (!loaded) {
            nextCheckIn -= Time.deltaTime;
            if (nextCheckIn <= 0) {
                Load();
                nextCheckIn = checkFreq;
            }
        }
    }

    public static void Load() {
        if (loaded) { return; }

        // loaded becomes true only after the loader has run, so a failed check is simply retried
        // on the next poll.
        if (XmlNetLoader.IsLoaded("ShopItems")) {
            ShopItemXmlLoader loader = new ShopItemXmlLoader();
            loader.Load();
            loaded = true;
        }
    }

    /// <summary>
    /// Clearing the flag makes the next query or Update tick load again.
    /// </summary>
    public static void Reset() {
        items.Clear();
        loaded = false;
    }

    public static IEnumerable<ShopItem> GetBySlot(SlotTypeEnum slot) {
        if (!loaded) { Load(); }

        return from item in items where item.slot == slot select item;
    }

    /// <summary>
    /// Returns the first item whose name matches, or null when none does or nothing is loaded yet.
    /// </summary>
    public static ShopItem GetByName(string name) {
        if (!loaded) { Load(); }

        var items = from item in ItemInfo.items where item.name == name select item;
        foreach (var item in items) {
            return item;
        }
        return null;
    }

    public static ShopItem GetById(string id) {
        if (!loaded) { Load(); }

        var items = from item in ItemInfo.items where item.id == id select item;
        foreach (var item in items) {
            return item;
        }
        return null;
    }
}
