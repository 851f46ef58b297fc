/*
 * Holds the static level list and the current level. A single persistent LevelInfo object loads
 * the levels once XmlNetLoader reports "Levels" as loaded. Until then it retries from Update every
 * checkFreq seconds, and after a successful load it initialises PlayerInfo. Most readers call Load
 * first when nothing is loaded, so any access can trigger loading. The class also maps survival
 * ids to leaderboard ids and picks random levels or backgrounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelInfo : MonoBehaviour {
    
    protected static List<Level> levels = new List<Level>();
    public static Level currentLevel;
    public static int currentLevelNumber;
    private static LevelInfo instance;
    /// <summary>
    /// Set only after the XML load succeeds. Reset clears it, so the next access reloads.
    /// </summary>
    protected static bool loaded = false;
    protected static Dictionary<string, string> leaderboards = new Dictionary<string, string>();

    protected float nextCheckIn;
    protected float checkFreq = .5f;
    
    void Awake() {
        // Keeps the first instance across scene loads; later duplicates destroy themselves before
        // loading.
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        } else {
            instance = this;
        }
        
        DontDestroyOnLoad(gameObject);
        Load();
    }

    void Update() {
        if (!loaded) {
            // nextCheckIn starts at 0, so a load that failed in Awake is retried on the first
            // Update and then every half second.
            nextCheckIn -= Time.deltaTime;
            if (nextCheckIn <= 0) {
                Load();
                nextCheckIn = checkFreq;
            }
        }
    }

    public static void Load() {
        if (loaded) return;
        if (XmlNetLoader.IsLoaded("Levels")) {
            LevelXmlLoader loader = new LevelXmlLoader();
            loader.Load();
            loaded = true;
            PlayerInfo.Init();
        }
        
        // These entries are written on every call that passes the loaded check, whether or not the
        // XML is ready yet.
        leaderboards["SURVIVAL_1"] = "infantrysurvival";
        leaderboards["SURVIVAL_2"] = "vehiclesurvival";
        leaderboards["SURVIVAL_3"] = "mixedsurvival";
    }

    public static string GetLeaderBoardId(string levelId) {
        if (levelId == "SURVIVAL_1") return "YOUR_SURVIVAL_1_LEADERBOARD_ID";
        if (levelId == "SURVIVAL_2") return "YOUR_SURVIVAL_2_LEADERBOARD_ID";
        if (levelId == "SURVIVAL_3") return "YOUR_SURVIVAL_3_LEADERBOARD_ID";
        // Ids without a survival leaderboard get an empty string.
        return string.Empty;
    }

    public static Level SetCurrentLevel(int lev) {
        if (!loaded) Load();
        // Unlike Get, this does not range-check the index; an out-of-range lev throws from the
        // list indexer.
        currentLevel = levels[lev];
        currentLevelNumber = lev;
        return currentLevel;
    }
    
    public static void Reset() {
        levels.Clear();
        currentLevel = null;
        currentLevelNumber = -1;
        loaded = false;
    }

    public static Level Get(int id) {
        if (!loaded) Load();
        // Out-of-range ids, including -1, return null instead of throwing.
        if (id < 0 || id >= levels.Count) return null;
        return levels[id];
    }
    
    public static Level GetById(string id) {
        if (!loaded) Load();
        for (int i = 0; i < levels.Count; i++) {
            if (levels[i].id == id) {
                return levels[i];
            }
        }
        return null;
    }

    public static int GetLevelId(Level lev) {
        if (!loaded) Load();
        for (int i = 0; i < levels.Count; i++) {
            if (levels[i].id == lev.id) {
                return i;
            }
        }
        // A level that is not found gives 0, the same value as the first level.
        return 0;
    }
    
    public static bool IsSurvival(Level lev) {
        // Survival levels are recognised only by the id prefix, such as SURVIVAL_2.
        return lev != null && lev.id.StartsWith("SURVIVAL");
    }

	public static bool IsSurvivalInt(int lev) {
		return IsSurvival(Get(lev));
    }
    
    public static void AddLevel(Level lev) {
        levels.Add(lev);
    }
    
    public static void UpdateLevel(int dest, Level lev) {
        levels[dest] = lev;
    }
    
    public static int LevelCount {
        get {
            if (!loaded) Load();
            return levels.Count;
        }
    }
    
    /// <summary>
    /// Does not call Load, so the list must already be filled.
    /// </summary>
    public static int LevelDayCount(int levelNo) {
        return levels[levelNo].days.Count;
    }

    public static string RandomBackground() {
        int cnt = 0;
        // Counts the unlocked levels among all but the last one.
        for (int i = 0; i < levels.Count - 1; i++) {
            if (PlayerInfo.IsLevelUnlocked(i)) cnt++;
        }

        if (cnt > 0) {
            // The index is drawn from 1 to cnt-1, so index 0 is never picked; with cnt 3 it is 1
            // or 2. When nothing is unlocked, the last level's background is used.
            return levels[Random.Range(1, cnt)].background;
        } else {
            return levels[levels.Count - 1].background;
        }
    }
    
    public static Level RandomBackgroundLevel() {
        int cnt = 0;
        for (int i = 0; i < levels.Count - 1; i++) {
            if (PlayerInfo.IsLevelUnlocked(i)) cnt++;
        }

        if (cnt > 0) {
            return levels[Random.Range(1, cnt)];
        } else {
            return levels[levels.Count - 1];
        }
    }
    
    public static Level RandomLevelFromAll () {
        int cnt = 0;
        for (int i = 0; i < levels.Count; i++) {
            // Counts the leading run of non-survival levels, stopping at the first survival one.
            if (IsSurvival(levels[i])) break;
            cnt++;
        }
        
        if (cnt > 0) {
            return levels[Random.Range(1, cnt)];
        } else {
            // Returns null when the list is empty or starts with a survival level.
            return null;
        }
    }

}
