// The Shop scene: the bunker's nine slot buttons, the store, Facebook, Twitter and free-medals buttons, back and
// fight, the medals, tip and intelligence texts, and the UI toolkits that the item list and its modal are made of.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the Shop scene; TextToolkit goes through UIRoot, while MainToolkit and
	/// BunkerModToolkit are plain components that ShopList receives later.
	/// </summary>
	static void Shop()
	{
		MainCamera();
		UIToolkit textManager = UIRoot("TextToolkit");
		UIToolkit mainManager = Add<UIToolkit>("MainToolkit");
		UIToolkit bunkerModManager = Add<UIToolkit>("BunkerModToolkit");
		ShopInputManager input = Add<ShopInputManager>("ShopInputManager");
		// The button checker shares the input manager's GameObject.
		input.buttonChecker = input.gameObject.AddComponent<ShopButtonChecker>();

		ShopManager m = Add<ShopManager>("ShopManager");
		m.textManager = textManager;
		m.list = Obj("List", new Vector3(0, 0, 50)).transform;
		m.background = Obj("Background", new Vector3(0, 0, 900)).transform;
		// At z 100 the border lies between the item list at z 50 and the background at z 900.
		m.border = Sprite("Border", null, new Vector3(0, 0, 100), 640, 776).GetComponent<PackedSprite>();
		m.medals = Text("MedalsText", null, new Vector3(200, 440, 0), "");
		m.medalCaption = Sprite("MedalCaption", null, new Vector3(120, 440, 0), 60, 30).GetComponent<PackedSprite>();
		m.tipCaption = Text("TipCaption", null, new Vector3(0, 0, 0), "");
		m.tipText = Text("TipText", null, new Vector3(0, -40, 0), "");
		m.intelCaption = Text("IntelCaption", null, new Vector3(0, -120, 0), "");
		m.intelText = Text("IntelText", null, new Vector3(0, -160, 0), "");
		m.extraMedalsText = Text("ExtraMedalsText", null, new Vector3(40, 440, 0), "");

		// Distinct keeps one entry per id, so several items sharing an id yield a single icon.
		string[] itemIds = ItemInfo.items.Select(i => i.id).Distinct().ToArray();
		// Icon animations are ordered "locked", "none", then the item ids: items a, b, a give
		// locked, none, a, b.
		UVAnimation[] icons = new[] { "locked", "none" }.Concat(itemIds).Select(id => Anim(id, 1)).ToArray();
		SlotEnum[] slots = { SlotEnum.MACHINE_GUN_L, SlotEnum.MACHINE_GUN_C, SlotEnum.MACHINE_GUN_R, SlotEnum.ARTILLERY_L, SlotEnum.ARTILLERY_R,
			SlotEnum.SPECIAL_WEAPON_L, SlotEnum.SPECIAL_WEAPON_C, SlotEnum.SPECIAL_WEAPON_R, SlotEnum.BUNKER_MOD };
		// the slots in a row above the item list, Facebook and Twitter between back and fight: no list row lies under them
		m.slots = slots.Select((s, i) => SlotButton("Slot_" + s, s, SlotInfo.Get(s).type, new Vector3(-280 + 70 * i, 350, 0), icons)).ToArray();
		// The store, Facebook, Twitter and extra-medals buttons all use slot INAPPS and type NONE;
		// Facebook, Twitter and extra medals get no icon animations.
		m.inappsButton = SlotButton("InAppsButton", SlotEnum.INAPPS, SlotTypeEnum.NONE, new Vector3(-200, 440, 0), Anim("en", 1));
		m.facebookButton = SlotButton("FacebookButton", SlotEnum.INAPPS, SlotTypeEnum.NONE, new Vector3(-60, -420, 0));
		m.twitterButton = SlotButton("TwitterButton", SlotEnum.INAPPS, SlotTypeEnum.NONE, new Vector3(60, -420, 0));
		// Placed at the same spot as the extra-medals text.
		m.extraMedalsButton = SlotButton("ExtraMedalsButton", SlotEnum.INAPPS, SlotTypeEnum.NONE, new Vector3(40, 440, 0));

		// The back button carries two animations, Menu and Back, and loads MainMenu.
		GameObject back = Button("BackButton", null, new Vector3(-220, -420, 0), 160, 80, Anim("Menu", 1), Anim("Back", 1)).gameObject;
		back.AddComponent<LoadSceneButton>().scene = "MainMenu";
		m.backButton = back;
		m.fightButton = Button("FightButton", null, new Vector3(200, -420, 0), 200, 80, Anim("en", 1)).gameObject;
		// Fight loads the Game scene directly.
		m.fightButton.AddComponent<LoadSceneButton>().scene = "Game";
		// The highlight sits behind the fight button at the same position, one step deeper.
		m.fightButtonHighlight = Sprite("FightButtonHighlight", null, new Vector3(200, -420, 1), 200, 80, Anim("en", 1)).GetComponent<PackedSprite>();

		ShopList list = Add<ShopList>("ShopList");
		list.spriteManager = Add<SpriteManager>("ShopSM");
		list.spriteManager.gameObject.AddComponent<MeshRenderer>();
		// The list reads the extra-medals button's renderer instead of getting its own.
		list.extraMedalsRenderer = m.extraMedalsButton.GetComponent<MeshRenderer>();
		list.mainManager = mainManager;
		list.bunkerModManager = bunkerModManager;
		list.textManager = textManager;
		list.parent = m.list;
		// The upgrade star and smash are parked at x 1000 until the list moves them.
		list.upgradeStar = Sprite("UpgradeStar", null, new Vector3(1000, 0, 0), 40, 40).transform;
		list.upgradeSmash = Sprite("UpgradeSmash", null, new Vector3(1000, 0, 0), 80, 80).transform;
	}

	/// <summary>A shop button tagged "Button", with its item icon, NEW badge and highlight.</summary>
	static SlotButton SlotButton(string name, SlotEnum slot, SlotTypeEnum type, Vector3 pos, params UVAnimation[] icons)
	{
		// Every shop button is a 70 by 70 tagged sprite carrying a SlotButton script.
		SlotButton b = Button(name, null, pos, 70, 70, Anim("en", 1)).gameObject.AddComponent<SlotButton>();
		b.slotId = slot;
		b.slotType = type;
		b.icon = Sprite("Icon", b.transform, Vector3.zero, 50, 50, icons).GetComponent<PackedSprite>();
		b.newBadge = Sprite("New", b.transform, new Vector3(25, 25, -1), 30, 16).GetComponent<PackedSprite>();
		// The NEW badge and the highlight start hidden.
		b.newBadge.Hide(true);
		b.highlight = Sprite("Highlight", b.transform, new Vector3(0, 0, 1), 70, 70).GetComponent<PackedSprite>();
		b.highlight.Hide(true);
		return b;
	}
}
