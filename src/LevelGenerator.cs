/*
 * Builds random single-day levels. Create fills a Level's text fields and bunker life, adds one
 * generated day, and copies gun positions from a loaded level with the same background. CreateDay
 * picks a kind for each wave from a roll, and the wave helpers fill it with distinct unit types
 * drawn from the static infantry and vehicle pools. When Wave.AddType rejects a type that is
 * already in the wave, the helper draws again.
 */
using UnityEngine;

public class LevelGenerator {
    
	public static UnitNameEnum[] infantry = {
		UnitNameEnum.BAZOOKA,
		UnitNameEnum.GRENADIER,
		UnitNameEnum.KAMIKAZE,
		UnitNameEnum.MORTAR,
		UnitNameEnum.SOLDIER_1,
		UnitNameEnum.SOLDIER_2,
		UnitNameEnum.SOLDIER_3,
		UnitNameEnum.SOLDIER_4,
		UnitNameEnum.SOLDIER_5
	};
	
	public static UnitNameEnum[] vehicle = {
		UnitNameEnum.ARMOURED_1,
		UnitNameEnum.ARMOURED_2,
		UnitNameEnum.JEEP_1,
		UnitNameEnum.JEEP_2,
		UnitNameEnum.KAMIKAZE_TRUCK_1,
		UnitNameEnum.MOUNTED_1,
		UnitNameEnum.MOUNTED_2,
		UnitNameEnum.TANK_1,
		UnitNameEnum.TANK_2,
		UnitNameEnum.TANK_3,
		UnitNameEnum.TANK_4,
		UnitNameEnum.TANK_5,
		UnitNameEnum.TRUCK_1,
		UnitNameEnum.TRUCK_2
	};
    
    public static Level Create(string id, string name, string briefing, string background, int life, int waveCount) {
        Level lev = new Level();
        lev.id = id;
        lev.name = name;
        lev.briefing = briefing;
        lev.background = background;
        lev.bunkerLife = life;
        lev.AddDay(CreateDay(waveCount));
        // Scans every loaded level, so a later match overwrites an earlier one. If no level shares
        // the background, gunPositions keeps Level's default.
        for (int i = 0; i < LevelInfo.LevelCount; i++) {
            Level l2 = LevelInfo.Get(i);
            if (l2.background == background) {
                lev.gunPositions = l2.gunPositions;
            }
        }
        return lev;
    }
    
    protected static Day CreateDay(int waveCount) {
        Day day = new Day();
        // The first wave starts at 0. Each later wave gets the gap rolled by the previous wave's
        // case, not a running total; after a vehicle wave it might be 12.3.
        float time = 0;
        for (int i = 0; i < waveCount; i++) {
            Wave wave = new Wave();
            wave.startTime = time;
            // Integer Random.Range excludes its max, so rnd is 0..9. A 1 gives a vehicle wave (1
            // in 10), 2..4 a mixed wave (3 in 10), and anything else an infantry wave (6 in 10).
            int rnd = Random.Range(0, 10);
            switch (rnd) {
            case 1:
                VehicleWave(wave, 1.7f);
                time = Random.Range(10f, 15f);
                break;
            case 2:
            case 3:
            case 4:
                MixedWave(wave, 1.2f);
                time = Random.Range(7f, 13f);
                break;
            default:
                InfantryWave(wave, 0.9f);
                time = Random.Range(5f, 10f);
                break;
            }
            day.AddWave(wave);
        }
        return day;
    }
    
    protected static void InfantryWave(Wave wave, float spawnFreq) {
        wave.enemies.Clear();
        // Adds 1 to 3 distinct types, each weighted 5..9.
        int add = Random.Range(1, 4);
        for (int i = 0; i < add; i++) {
            try {
                wave.AddType(RandomInfantry(), Random.Range(5, 10), null);
            } catch {
                // AddType throws on a type already in the wave. Decrementing i repeats this step,
                // so the wave still ends with add distinct types; the 9-entry pool always has room
                // for 3.
                i--;
            }
        }
        // Float Random.Range includes both ends, so a base of 0.9 gives a value from 0.63 to 1.17.
        wave.spawnFreq = Random.Range(spawnFreq * 0.7f, spawnFreq * 1.3f);
    }
    
    protected static void VehicleWave(Wave wave, float spawnFreq) {
        wave.enemies.Clear();
        int add = Random.Range(1, 4);
        for (int i = 0; i < add; i++) {
            try {
                wave.AddType(RandomVehicle(), Random.Range(5, 10), null);
            } catch {
                i--;
            }
        }
        wave.spawnFreq = Random.Range(spawnFreq * 0.7f, spawnFreq * 1.3f);
    }
    
    protected static void MixedWave(Wave wave, float spawnFreq) {
        wave.enemies.Clear();
        // Mixed waves take 1 to 5 types, each infantry or vehicle with even odds.
        int add = Random.Range(1, 6);
        for(int i = 0; i < add; i++) {
            int kind = Random.Range(0, 2);
            try {
                if (kind == 0) {
                    wave.AddType(RandomInfantry(), Random.Range(5, 10), null);
                } else {
                    wave.AddType(RandomVehicle(), Random.Range(5, 10), null);
                }
            } catch {
                i--;
            }
        }
        wave.spawnFreq = Random.Range(spawnFreq * 0.7f, spawnFreq * 1.3f);
    }
    
    protected static UnitNameEnum RandomInfantry() {
        // The integer range excludes the length, so every entry can be picked and the index stays
        // in bounds.
        int sel = Random.Range(0, infantry.Length);
        return infantry[sel];
    }
    
    protected static UnitNameEnum RandomVehicle() {
        int sel = Random.Range(0, vehicle.Length);
        return vehicle[sel];
    }
    
    public static string RandomBackground() {
        string bg = null;
        // Keeps drawing level indices until one is unlocked and has a non-empty background.
        while (string.IsNullOrEmpty(bg)) {
            int sel = Random.Range(0, LevelInfo.LevelCount);
                if (PlayerInfo.IsLevelUnlocked(sel)) {
                    bg = LevelInfo.Get(sel).background;
            }
        }
        
        return bg;
    }

}
