/*
 * Reads the level definitions XML and turns each level element into a Level object registered with
 * LevelInfo. Three load methods fill the shared XmlDocument from the network, from a file under
 * the data path or from Resources. Only Load calls Parse itself, so after LoadFromFile or
 * LoadFromResources the caller must call Parse. Parse walks level elements and hands their
 * children down through ParseItem, ParseDay and ParseWave, plus the gun, enemy and tmp helpers.
 * Element names are matched after lowercasing and trimming, and unknown elements are ignored.
 * Parse and enum errors are not caught during parsing, so one bad value aborts parsing from that
 * level on.
 */
using System;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;

public class LevelXmlLoader
{
    public XmlDocument doc;
    
    static Dictionary<String, int> difficultyEnum;
    
    static Dictionary<String, int> envEnum;
    
    static Dictionary<String, int> terrainEnum;
    
    static Dictionary<String, int> enemyTypeEnum;
    
    static Dictionary<String, int> direction;
    
    public LevelXmlLoader()
    {
        doc = new XmlDocument();
        // With no resolver, external resources such as DTDs referenced by the XML are not fetched
        // while loading.
        doc.XmlResolver = null;
    }

    public void Load()
    {
        try {
            doc.LoadXml(XmlNetLoader.GetFile("Levels"));
        } catch (Exception e) {
            // On desktop platforms a failed download quits the application; on iOS and Android it
            // only logs, and Parse still runs.
            Debug.Log("Load failed (Levels.xml): "+e.Message);
            if (Application.platform != RuntimePlatform.IPhonePlayer && 
				Application.platform != RuntimePlatform.Android)
				Application.Quit();
        }
        
        Parse();
    }

    public Boolean LoadFromFile()
    {
        try {
            // Reads Assets/Resources/Levels.xml by absolute path, which exists only where the data
            // path holds the project's Assets folder, as in the editor.
            StreamReader loader = new StreamReader( Application.dataPath + "/Resources/Levels.xml" );
            String data = loader.ReadToEnd();
            loader.Close();
            doc.LoadXml(data);
			return true;
        } catch (Exception e) {
            Debug.Log("LoadFromFile failed: "+e.Message);
            if (Application.platform != RuntimePlatform.IPhonePlayer && 
				Application.platform != RuntimePlatform.Android)
				Application.Quit();
			return false;
        }
    }

    public Boolean LoadFromResources()
    {
        // Resources.Load takes the name without extension, so this finds Levels.xml in any
        // Resources folder; failures here return false and never quit.
        TextAsset textAsset = (TextAsset)Resources.Load("Levels",typeof(TextAsset));
        if (textAsset == null) {
            UnityEngine.Debug.LogError ("File 'Levels.xml' does not exist!");
            return false;
        } else {
            try {
                doc.LoadXml(textAsset.text);
                return true;
            } catch (Exception e) {
                Debug.Log ("Something's wrong with XML file: " + e.Message);
                return false;
            }
        }
    }

    public void Parse()
    {
        // GetElementsByTagName matches case-sensitively and finds level elements at any depth, in
        // document order.
        XmlNodeList nodes = doc.GetElementsByTagName("level");
        for (int i=0; i<nodes.Count; i++)
        {
            ParseItem(nodes[i].ChildNodes);
        }
    }

    public void ParseItem(XmlNodeList nodes)
    {
		// A later repeat of a scalar element overwrites the earlier one, while each day element
		// appends another Day.
		Level level = new Level();

        for (int i=0; i<nodes.Count; i++)
        {
            switch (nodes[i].Name.ToLower().Trim()) {
                case "id": level.id = nodes[i].InnerText; break;
                case "name": level.name = nodes[i].InnerText; break;
                case "name-pl":
                case "name_pl": level.name_pl = nodes[i].InnerText; break;
                case "briefing": level.briefing = nodes[i].InnerText; break;
                case "briefing-pl":
                case "briefing_pl": level.briefing_pl = nodes[i].InnerText; break;
                case "background": level.background = nodes[i].InnerText; break;
                case "bunker_life": {
                    // int.Parse uses the current culture and throws on non-numeric text, aborting
                    // the rest of Parse.
                    level.bunkerLife = int.Parse(nodes[i].InnerText);
                }; break;
                case "gun_positions": level.gunPositions = ParseGunPositions(nodes[i].ChildNodes); break;
                case "enemy_types": level.enemies = ParseEnemyTypes(nodes[i].ChildNodes); break;
                case "tmp": ParseTmp (nodes[i].ChildNodes, level); break;
                // "days" and "phases" are accepted as the same container; only its "day" children
                // are read.
                case "days": 
                case "phases": {
					XmlNodeList daysNodeList = nodes[i].ChildNodes;
					for (int j = 0; j < daysNodeList.Count; j++) { 
                        if (daysNodeList[j].Name.ToLower().Trim() == "day") {
							level.AddDay( ParseDay(daysNodeList[j].ChildNodes) );
						}	
					}
					
				}; break;
            }
        }

        // The level is registered even if some expected elements were missing, leaving those
        // fields at their defaults.
        LevelInfo.AddLevel(level);
    }

    protected List<Vector2> ParseGunPositions(XmlNodeList nodes) {
        List<Vector2> gunPositions = new List<Vector2>();
        for (int i=0; i<nodes.Count; i++)
        {
            if (nodes[i].Name.ToLower().Trim()=="position")
            {
                // Each position is "x;y" with invariant-culture floats, so "1.5; -2" gives (1.5,
                // -2) after trimming.
                String[] splitted = nodes[i].InnerText.Split(';');
                if (splitted.Length != 2) {
                    Debug.Log("Error while parsing gun positions!");
                    // One malformed position discards all positions parsed so far, so the level's
                    // gunPositions becomes null.
                    return null;
                }
                else
                {
                    Vector2 position = new Vector2();
                    position.x = float.Parse(splitted[0].Trim(), CultureInfo.InvariantCulture);
                    position.y = float.Parse(splitted[1].Trim(), CultureInfo.InvariantCulture);

                    gunPositions.Add(position);
                }
            }
        }

        return gunPositions;
    }

    protected Dictionary<UnitNameEnum,int> ParseEnemyTypes(XmlNodeList nodes) {
        Dictionary<UnitNameEnum,int> enemyTypes = new Dictionary<UnitNameEnum,int>();
        
        for (int i=0; i<nodes.Count; i++)
        {
            if (nodes[i].Name.ToLower().Trim()=="enemy")
            {
                // Enum.Parse is case-sensitive and throws when the text names no UnitNameEnum
                // member.
                UnitNameEnum type = (UnitNameEnum) Enum.Parse(typeof(UnitNameEnum), nodes[i].InnerText);
                // An enemy without an amount attribute gets 50.
                int amount = 50;
                if (nodes[i].Attributes["amount"] != null) {
                    amount = int.Parse(nodes[i].Attributes["amount"].Value);
                }
                // A repeated enemy type overwrites the earlier amount.
                enemyTypes[type] = amount;
            }
        }
        return enemyTypes;
    }
    
    protected Day ParseDay(XmlNodeList nodes) {
        Day phase = new Day();
        for (int i = 0; i < nodes.Count; i++)
        {
            switch (nodes[i].Name.ToLower().Trim()) {
                case "tip": {
                    phase.tip = nodes[i].InnerText;
                    // tip and tip_pl both set tipMinRetries, so the later element wins: tip with
                    // min_retries="3" followed by tip_pl without the attribute leaves 0.
                    if (nodes[i].Attributes["min_retries"] != null)
                        phase.tipMinRetries = int.Parse(nodes[i].Attributes["min_retries"].Value);
                    else
                        phase.tipMinRetries = 0;
                }; break;
                case "intel": phase.intel = nodes[i].InnerText; break;
                case "tip-pl":
                case "tip_pl": {
                    phase.tip_pl = nodes[i].InnerText;
                    if (nodes[i].Attributes["min_retries"] != null)
                        phase.tipMinRetries = int.Parse(nodes[i].Attributes["min_retries"].Value);
                    else
                        phase.tipMinRetries = 0;
                }; break;
                case "intel-pl":
                case "intel_pl": phase.intel_pl = nodes[i].InnerText; break;
                case "waves": {
                    XmlNodeList waveNodeList = nodes[i].ChildNodes;
                    for (int j = 0; j < waveNodeList.Count; j++) { 
                        if (waveNodeList[j].Name.ToLower().Trim() == "wave") {
							// Waves are appended in document order through AddWave.
							phase.AddWave( ParseWave(waveNodeList[j].ChildNodes) );
						}
					}
                }; break;
            }
        }
        return phase;
    }
    
    protected Wave ParseWave(XmlNodeList nodes) {
        Wave wave = new Wave();
        for (int i = 0; i < nodes.Count; i++)
        {
            switch (nodes[i].Name.ToLower().Trim()) {
                case "tutorial": {
                    XmlNodeList tutorialNodeList = nodes[i].ChildNodes;
                    for (int j = 0; j< tutorialNodeList.Count; j++) {
                        switch (tutorialNodeList[j].Name.ToLower().Trim()) {
                            case "unit": wave.tutorialUnit = (UnitNameEnum) Enum.Parse(typeof(UnitNameEnum), tutorialNodeList[j].InnerText); break;
                            case "text": wave.tutorialText = tutorialNodeList[j].InnerText; break;
                            case "text-pl":
                            case "text_pl": wave.tutorialTextPl = tutorialNodeList[j].InnerText; break;
                        }
                    }
                    // Set even when the tutorial element has no recognised children.
                    wave.hasTutorial = true;
                }; break;
                case "time": wave.startTime = float.Parse(nodes[i].InnerText, CultureInfo.InvariantCulture); break;
                case "spawn_freq": wave.spawnFreq  = float.Parse(nodes[i].InnerText, CultureInfo.InvariantCulture); break;
                case "enemies": {
                    XmlNodeList enemyNodeList = nodes[i].ChildNodes;
                    for (int j = 0; j < enemyNodeList.Count; j++) { 
                        if (enemyNodeList[j].Name.ToLower().Trim() == "enemy") {
                            UnitNameEnum type = (UnitNameEnum) Enum.Parse(typeof(UnitNameEnum), enemyNodeList[j].InnerText);
                            // The chance attribute is required; a missing one throws because
                            // Attributes returns null for it.
                            int chance = int.Parse(enemyNodeList[j].Attributes["chance"].Value);
                            // medal stays null when the attribute is absent.
                            String medal = null;
                            if(enemyNodeList[j].Attributes["medal"] != null)
                                medal = enemyNodeList[j].Attributes["medal"].Value;
                            wave.AddType(type, chance, medal);
                        }
                    }
                }; break;
            }
        }
        return wave;
    }
    
    /// <summary>
    /// Reads weapon tuning from attributes. Every listed attribute is required; dmg is parsed with
    /// the current culture, freq and radius with the invariant culture.
    /// </summary>
    public void ParseTmp(XmlNodeList nodes, Level l) {
        for (int i = 0; i < nodes.Count; i++)
        {
            switch (nodes[i].Name.ToLower().Trim()) {
                case "gun1": 
                    {
                        l.gun1Dmg = int.Parse( nodes[i].Attributes["dmg"].Value );
                        l.gun1Freq = float.Parse( nodes[i].Attributes["freq"].Value, CultureInfo.InvariantCulture );
                    }; break;
                case "gun2": 
                    {
                        l.gun2Dmg = int.Parse( nodes[i].Attributes["dmg"].Value );
                        l.gun2Freq = float.Parse( nodes[i].Attributes["freq"].Value, CultureInfo.InvariantCulture );
                    }; break;
                case "gun3": 
                    {
                        l.gun3Dmg = int.Parse( nodes[i].Attributes["dmg"].Value );
                        l.gun3Freq = float.Parse( nodes[i].Attributes["freq"].Value, CultureInfo.InvariantCulture );
                    }; break;
                case "artillery": 
                    {
                        l.artilleryDmg = int.Parse( nodes[i].Attributes["dmg"].Value );
                        l.artilleryFreq = float.Parse( nodes[i].Attributes["freq"].Value, CultureInfo.InvariantCulture );
                    }; break;
                case "slot1": 
                    {
                        l.slot1Dmg = int.Parse( nodes[i].Attributes["dmg"].Value );
                        l.slot1Freq = float.Parse( nodes[i].Attributes["freq"].Value, CultureInfo.InvariantCulture );
                        l.slot1Radius = float.Parse( nodes[i].Attributes["radius"].Value, CultureInfo.InvariantCulture );
                    }; break;
                case "slot2": 
                    {
                        l.slot2Dmg = int.Parse( nodes[i].Attributes["dmg"].Value );
                        l.slot2Freq = float.Parse( nodes[i].Attributes["freq"].Value, CultureInfo.InvariantCulture );
                        l.slot2Radius = float.Parse( nodes[i].Attributes["radius"].Value, CultureInfo.InvariantCulture );
                    }; break;
                case "slot3": 
                    {
                        l.slot3Dmg = int.Parse( nodes[i].Attributes["dmg"].Value );
                        l.slot3Freq= float.Parse( nodes[i].Attributes["freq"].Value, CultureInfo.InvariantCulture );
                        l.slot3Radius = float.Parse( nodes[i].Attributes["radius"].Value, CultureInfo.InvariantCulture );
                    }; break;
            }
        }
    }
}
