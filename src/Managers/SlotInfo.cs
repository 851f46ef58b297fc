/*
 * Keeps a static table of slot definitions keyed by SlotEnum, filled by SlotXmlLoader once
 * XmlNetLoader reports the "Slots" data loaded. One persistent component retries loading every
 * half second until it succeeds, and each lookup also tries a load first. Unlock checks compare
 * the player's level and day against a slot's unlock level and day minus one.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotInfo : MonoBehaviour
{
    private static SlotInfo instance;

    static Dictionary<SlotEnum, Slot> slots = new Dictionary<SlotEnum, Slot>();
    static bool loaded = false;

    protected float nextCheckIn = 0;
    protected float checkFreq = 0.5f;

    void Awake()
    {
        // Later copies destroy themselves; the first instance survives scene changes.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Load();
        }
    }

    void Update()
    {
        if (!loaded)
        {
            // The countdown starts at zero, so the first Update retries at once.
            nextCheckIn -= Time.deltaTime;

            if (nextCheckIn <= 0)
            {
                Load();
                nextCheckIn = checkFreq;
            }
        }
    }

    public static void Load()
    {
        if (loaded)
            return;

        if (XmlNetLoader.IsLoaded("Slots"))
        {
            SlotXmlLoader loader = new SlotXmlLoader();
            loader.Load();

            loaded = true;
        }
    }

    public static void Add(SlotEnum id, Slot sl)
    {
        // A duplicate id overwrites the earlier entry.
        slots[id] = sl;
    }

    public static Slot Get(SlotEnum id)
    {
        Load();

        // Throws KeyNotFoundException for an absent id, unlike UnlockLevel and UnlockDay, which
        // return -1.
        return slots[id];
    }

    public static int UnlockLevel(SlotEnum id)
    {
        Load();

        if(slots.ContainsKey(id))
        {
            return slots[id].unlockLevel;
        }
        else
        {
            return -1;
        }
    }

    public static int UnlockDay(SlotEnum id)
    {
        Load();

        if(slots.ContainsKey(id))
        {
            return slots[id].unlockDay;
        }
        else
        {
            return -1;
        }    
    }

    public static bool UnlocksNow(SlotEnum id)
    {
        // With unlock level 3 and day 2, this is true at level 2, day 1.
        return (PlayerInfo.CurrentLevel == UnlockLevel(id) - 1 && PlayerInfo.CurrentLevelDay == UnlockDay(id) - 1);
    }

    public static bool ShouldBeUnlocked(SlotEnum id)
    {
        // The survival check applies to the whole expression, so survival levels stay locked even
        // after the game is finished.
        return ((PlayerInfo.GameFinished) || 
                (PlayerInfo.CurrentLevel > UnlockLevel(id) - 1 || 
                 (PlayerInfo.CurrentLevel == UnlockLevel(id) - 1 && PlayerInfo.CurrentLevelDay >= UnlockDay(id) - 1)) && !LevelInfo.IsSurvivalInt(PlayerInfo.CurrentLevel));
    }
        
    public static string Name(SlotEnum id)
    {
        Load();

        // Any language other than "en" gets the Polish name.
        if(TextManager.language == "en")
        {
            return slots[id].name;
        }
        else
        {
            return slots[id].name_pl;
        }
    }
}

public class Slot
{
    public SlotTypeEnum type;
    public SlotEnum id;
    public int unlockLevel;
    public int unlockDay;
    public string name;
    
    public string name_pl = string.Empty;
}
