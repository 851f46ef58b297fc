/*
 * Builds the slot table from XML. Load fetches the Slots document through XmlNetLoader and parses
 * it, while LoadFromFile and LoadFromResources only fill doc. Parse turns each slot element into a
 * Slot and registers it with SlotInfo under its id.
 */
using System;
using System.Xml;
using UnityEngine;
using System.IO;

public class SlotXmlLoader
{
    public XmlDocument doc;

    public SlotXmlLoader()
    {
        doc = new XmlDocument();
    }

    public void Load()
    {
		try {
		    doc.LoadXml(XmlNetLoader.GetFile("Slots"));
		}
		catch (Exception e) {
			// Logged, and outside Android and iOS a quit is requested; Parse runs afterwards
			// either way on the current document.
			Debug.Log("Load failed (Slots.xml): " + e.Message);
			if(Application.platform != RuntimePlatform.Android
				&& Application.platform != RuntimePlatform.IPhonePlayer)
				Application.Quit();
		}
		
        Parse();
	}
	
	public bool LoadFromFile()
    {
        try {
			StreamReader reader = new StreamReader(Application.dataPath + "/Resources/Slots.xml");
			string fileContent = reader.ReadToEnd();
			reader.Close();
			
            doc.LoadXml(fileContent);
            return true;
        }
        catch (Exception e) {
            Debug.Log("LoadFromFile failed: " + e.Message);
            // Unlike a failure in Load, a file read failure here only logs and returns false, with
            // no quit.
            return false;
        }
    }

    public bool LoadFromResources()
    {
        TextAsset textAsset = (TextAsset)Resources.Load("Slots", typeof(TextAsset));

        if (textAsset == null) {
            Debug.LogError("File 'Slots.xml' does not exist!");
            return false;
        }
        
        try {
            doc.LoadXml(textAsset.text);
            return true;
        }
        catch (Exception e) {
            Debug.Log("Something's wrong with XML file: " + e.Message);
            return false;
        }
    }

    public void Parse()
    {
        // Matches slot elements anywhere in the document, including ones nested inside other
        // elements.
        XmlNodeList nodes = doc.GetElementsByTagName("slot");

        for (int i = 0; i < nodes.Count; ++i) {
            ParseSlot(nodes[i].ChildNodes); 
        }
    }

    public void ParseSlot(XmlNodeList nodes)
    {
        Slot slot = new Slot();

        for (int i = 0; i < nodes.Count; ++i) {
            switch (nodes[i].Name.ToLower().Trim()) {
                case "id":
                    // Names must match a SlotEnum member exactly; an unknown name throws out of
                    // Parse.
                    slot.id = (SlotEnum)Enum.Parse(typeof(SlotEnum), nodes[i].InnerText);
                    break;
                case "type":
                    slot.type = (SlotTypeEnum)Enum.Parse(typeof(SlotTypeEnum), nodes[i].InnerText);
                    break;
                case "name":
                    slot.name = nodes[i].InnerText;
                    break;
                case "name_pl":
                case "name-pl":
                    slot.name_pl = nodes[i].InnerText;
                    break;
                case "unlock_level":
                    slot.unlockLevel = Int32.Parse(nodes[i].InnerText);
                    break;
                case "unlock_day":
                    slot.unlockDay = Int32.Parse(nodes[i].InnerText);
                    break;
            }
        }
        // Registered under slot.id, which stays at the default SlotEnum value if the id element
        // was missing.
        SlotInfo.Add(slot.id, slot);
    }
}
