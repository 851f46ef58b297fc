/*
 * Describes one enemy wave: a weighted set of distinct unit types with optional medal names, a
 * start time, a spawn frequency and tutorial text. AddType keeps enemies and weights aligned and
 * keeps their total in sum, which RandomEnemy uses to draw a type in proportion to its weight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Wave {
    public List<UnitNameEnum> enemies = new List<UnitNameEnum>();
    public List<int> weights = new List<int>();
    public Dictionary<UnitNameEnum, string> medals = new Dictionary<UnitNameEnum, string>();
    public float startTime;
    public float spawnFreq;
    public UnitNameEnum tutorialUnit;
    public string tutorialText;
    public string tutorialTextPl;
    public bool hasTutorial;
    protected int sum = 0;
    
    public Wave() {
        Reset();
    }

    public void AddType(UnitNameEnum type, int weight, string medal) {
        if (enemies.Contains(type)) {
            // Callers such as LevelGenerator catch this exception and draw another type.
            throw new Exception("Type '" + type + "' is already added in this wave!");
        }
        enemies.Add(type);
        weights.Add(weight);
        medals[type] = medal;
        sum += weight;
    }

    public UnitNameEnum RandomEnemy() {
        // With weights 5 and 3, sum is 8 and rand is 0..7: 0-4 picks the first type and 5-7 the
        // second.
        int rand = UnityEngine.Random.Range(0, sum);
        int i = 0;
        for (int j = 0; j < weights.Count; j++) {
            i += weights[j];
            if (rand < i) {
                return enemies[j];
            }
        }
        // An empty wave marks the end of the waves and yields NONE.
        if (IsEndWave) {
            return UnitNameEnum.NONE;
        } else {
            return enemies[0];
        }
    }
    
    public string EnemyMedal(UnitNameEnum enemyType) {
        // Throws for a type that was never added.
        return medals[enemyType];
    }

    public bool IsEndWave {
        get {
            return enemies.Count == 0;
        }
    }

    public void Reset() {
        enemies.Clear();
        weights.Clear();
        sum = 0;
    }
    
    public string TutorialText() {
        // Any language other than "en" gets tutorialTextPl.
        return TextManager.language == "en" ? tutorialText : tutorialTextPl;
    }
}
