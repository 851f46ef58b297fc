/*
 * Builds the shop catalogue from XML. Load fetches the ShopItems document through XmlNetLoader and
 * parses it, while LoadFromFile and LoadFromResources only read a local copy into the same doc.
 * Parse walks every item element, and ParseItem turns its children into a ShopItem, fills levels
 * through ParseLevel and per-slot unlocks through ParseSlot, then appends it to ItemInfo.items.
 * Element names are matched in lower case after trimming, and unknown elements are ignored.
 */
using System;
using System.Xml;
using UnityEngine;
using System.IO;
using System.Globalization;

public class ShopItemXmlLoader
{
    /// <summary>
    /// Shared by the load methods and Parse, so one of the loaders must fill it before Parse reads
    /// it.
    /// </summary>
    public XmlDocument doc;

    public ShopItemXmlLoader()
    {
        doc = new XmlDocument();
    }

    public void Load()
    {
        try {
            doc.LoadXml(XmlNetLoader.GetFile("ShopItems"));
        }
        catch (Exception e) {
            // A failed load is logged, and outside Android and iOS a quit is requested. Parse
            // still runs afterwards on whatever the document already holds.
            Debug.Log("Load failed (ShopItems.xml): " + e.Message);
			if(Application.platform != RuntimePlatform.Android
				&& Application.platform != RuntimePlatform.IPhonePlayer)
				Application.Quit();
        }
        
        Parse();
    }

    public bool LoadFromFile()
    {
        try {
			// Reads the XML as a plain file from the Resources folder under the data path, not
			// through the Resources API.
			StreamReader reader = new StreamReader(Application.dataPath + "/Resources/ShopItems.xml");
			string fileContent = reader.ReadToEnd();
			reader.Close();
			
            doc.LoadXml(fileContent);
            return true;
        }
        catch (Exception e) {
            Debug.Log("LoadFromFile failed: " + e.Message);
			if(Application.platform != RuntimePlatform.Android
				&& Application.platform != RuntimePlatform.IPhonePlayer)
				Application.Quit();
            // Returned on every platform; the quit above is only requested off Android and iOS.
            return false;
        }
    }

    public bool LoadFromResources()
    {
        // A null result means no text asset of that name exists, which is logged and reported as
        // false.
        TextAsset textAsset = (TextAsset)Resources.Load("ShopItems", typeof(TextAsset));

        if (textAsset == null) {
            Debug.LogError("File 'ShopItems.xml' does not exist!");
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
        // Finds item elements at any depth of the document, in document order.
        XmlNodeList nodes = doc.GetElementsByTagName("item");

        for (int i = 0; i < nodes.Count; ++i) {
            ParseItem(nodes[i].ChildNodes); 
        }
    }

    public void ParseItem(XmlNodeList nodes)
    {
        // Fields whose elements are absent keep the defaults of a new ShopItem.
        ShopItem item = new ShopItem();

        for (int i = 0; i < nodes.Count; ++i) {
            switch (nodes[i].Name.ToLower().Trim()) {
                case "slot":
                    // Enum.Parse is case-sensitive and throws on an unknown name, and nothing here
                    // catches it, so the whole Parse stops.
                    item.slot = (SlotTypeEnum)Enum.Parse(typeof(SlotTypeEnum), nodes[i].InnerText);
                    break;
                case "id":
                    item.id = nodes[i].InnerText;
                    break;
                case "name":
                    item.name = nodes[i].InnerText;
                    break;
                case "name_pl":
                // Both spellings fill name_pl.
                case "name-pl":
                    item.name_pl = nodes[i].InnerText;
                    break;
                case "description":
                    item.description = nodes[i].InnerText;
                    break;
                case "icon":
                    item.icon = nodes[i].InnerText;
                    break;
                case "slots":
                    XmlNodeList slotNodes = nodes[i].ChildNodes;
                    for (int j = 0; j < slotNodes.Count; ++j) {
                        if (slotNodes[j].Name.ToLower().Trim() == "slot") {
                            // Each slot child needs an id attribute. Without one the indexer
                            // yields null and reading Value throws.
                            ParseSlot(slotNodes[j].ChildNodes, item, slotNodes[j].Attributes["id"].Value);
                        }
                    }
                    break;
                case "unlock_day":
                    // Int32.Parse uses the current culture here, while the float fields in
                    // ParseLevel parse with the invariant culture.
                    item.unlockDay = Int32.Parse(nodes[i].InnerText);
                    break;
                case "levels":
                    XmlNodeList levelNodes = nodes[i].ChildNodes;
                    for (int j = 0; j < levelNodes.Count; ++j) {
                        if (levelNodes[j].Name.ToLower().Trim() == "level") {
                            item.AddLevel(ParseLevel(levelNodes[j].ChildNodes));
                        }
                    }
                    break;

            }
        }
        ItemInfo.items.Add(item);
    }

    protected ShopItemLevel ParseLevel(XmlNodeList nodes)
    {
        ShopItemLevel level = new ShopItemLevel();

        for (int i = 0; i < nodes.Count; ++i) {
            switch (nodes[i].Name.ToLower().Trim()) {
                case "price":
                    level.price = Int32.Parse(nodes[i].InnerText);
                    break;
                case "dmg_infantry":
                    level.dmgInfantry = Int32.Parse(nodes[i].InnerText);
                    break;
                case "dmg_vehicle":
                    level.dmgVehicle = Int32.Parse(nodes[i].InnerText);
                    break;
                case "dmg_area":
                    // The invariant culture fixes the dot as the decimal separator whatever the
                    // device locale, so "0.5" always reads as one half.
                    level.dmgArea = Single.Parse(nodes[i].InnerText, CultureInfo.InvariantCulture);
                    break;
                case "fire_rate":
                    level.fireRate = Single.Parse(nodes[i].InnerText, CultureInfo.InvariantCulture);
                    break;
                case "stars_infantry":
                    level.starsInfantry = Int32.Parse(nodes[i].InnerText);
                    break;
                case "stars_vehicle":
                    level.starsVehicle = Int32.Parse(nodes[i].InnerText);
                    break;
                case "value":
                    level.val = Single.Parse(nodes[i].InnerText, CultureInfo.InvariantCulture);
                    break;
                case "unlock_level":
                    level.unlockLevel = Int32.Parse(nodes[i].InnerText);
                    break;
                case "unlock_day":
                    level.unlockDay = Int32.Parse(nodes[i].InnerText);
                    break;
            }
        }
        return level;
    }

    protected void ParseSlot(XmlNodeList nodes, ShopItem item, string slotId)
    {
        // The slot's id attribute must name a SlotEnum member, and the unlock values below are
        // stored in the item under that slot.
        SlotEnum slot = (SlotEnum)Enum.Parse(typeof(SlotEnum), slotId);

        for (int i = 0; i < nodes.Count; ++i) {
            switch (nodes[i].Name.ToLower().Trim()) {
                case "unlock_level":
                    item.unlockLevels[slot] = Int32.Parse(nodes[i].InnerText);
                    break;
                case "unlock_day":
                    item.unlockDays[slot] = Int32.Parse(nodes[i].InnerText);
                    break;
            }
        }
    }
}
