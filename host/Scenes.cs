// The scenes the Unity project held, built for the game's code: just the objects it looks up and the fields it reads,
// with prefabs for what it instantiates. Art is a blank placeholder.
using System;
using UnityEngine;

public static partial class Scenes
{
	static readonly string[] soundKeys = {
		"click", "slide_in", "slide_out", "zonk", "grenade_hit", "tank_gun_hit", "tank_gun_fire", "ricochet1", "ricochet2", "ricochet3",
		"vehicle_explode", "flame_ready", "flame_gun_1", "hmg_l", "hmg_c", "hmg_r", "rocket_fire", "rocket_hit", "heavy_mortar_ready",
		"mortar_gun_bullet", "mortar_gun_fire", "mortar_gun_hit", "anti_tank_ready"
	};

	/// <summary>Registers every scene, sends the game's log and scene loads to the console, and loads MainMenu.</summary>
	public static void Start()
	{
		Engine.SceneLoaded += name => Console.WriteLine("== scene " + name);
		Engine.SceneMissing += name => Console.WriteLine("== scene " + name + " is missing: nothing here builds it");
		Register();
		Engine.LoadFirstScene("MainMenu");
	}

	public static void Register()
	{
		Engine.RegisterScene("MainMenu", MainMenu);
		Engine.RegisterScene("Game", Game);
		Engine.RegisterScene("Ending", Ending);
		Engine.RegisterScene("LevelSelect", LevelSelect);
		Engine.RegisterScene("Shop", Shop);
		Engine.RegisterScene("Survival", Survival);
		Engine.RegisterScene("InApps", InApps);
	}

	// ---------- MainMenu: the persistent objects and the menu ----------

	static void MainMenu()
	{
		MainCamera();
		Add<ScreenInfo>("ScreenInfo");
		Add<PlayerInfo>("PlayerInfo");
		Add<TextManager>("TextManager");
		Add<ItemInfo>("ItemInfo");
		Add<SlotInfo>("SlotInfo");
		Add<LevelInfo>("LevelInfo");
		SoundManager sound = Add<SoundManager>("SoundManager");
		sound.volume = 1;
		sound.audioSourcePrefab = Prefab("AudioSource").AddComponent<AudioSource>();
		sound.soundStorages = Array.ConvertAll(soundKeys, k => new SoundStorage { key = k, sound = new AudioClip { name = k } });
		Add<SocialManager>("SocialManager");
		Add<SmartIAPScript>("SmartIAP");
		Add<SmartIAPListener>("SmartIAPListener");
		LoadingManager loading = Add<LoadingManager>("LoadingManager");
		loading.overlay = Obj("Overlay", new Vector3(0, 0, -100), loading.transform);
		loading.overlay.AddComponent<MeshRenderer>();
		Add<GameMusic>("GameMusic").gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "music", length = 120 };
		Add<Fading>("Fading").gameObject.AddComponent<MeshRenderer>();

		MenuButton("Play", 0, 100).scene = "LevelSelect";
		MenuButton("Survival", 0, 0).scene = "Survival";
		MenuButton("Store", 0, -100).scene = "InApps";
		Tagged(Obj("Leaderboards", new Vector3(0, -200, 0)), "Button", 300, 80);
		Add<MainMenuButtonChecker>("MainMenuButtonChecker");
	}

	// ---------- Ending: after the last location; nothing of it is in src but the way back ----------

	static void Ending()
	{
		MainCamera();
		MenuButton("MainMenu", 0, 0).scene = "MainMenu";
		Add<MainMenuButtonChecker>("MainMenuButtonChecker");
	}

	static LoadSceneButton MenuButton(string name, float x, float y)
	{
		GameObject go = Tagged(Obj(name, new Vector3(x, y, 0)), "Button", 300, 80);
		return go.AddComponent<LoadSceneButton>();
	}

	// ---------- helpers ----------

	public static GameObject Obj(string name, Vector3 pos, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = pos;
		return go;
	}

	public static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>A prefab: kept out of the scene until the game instantiates it.</summary>
	public static GameObject Prefab(string name)
	{
		return Engine.MarkPrefab(new GameObject(name));
	}

	/// <summary>Tag and a box collider of the size, so that taps find it.</summary>
	public static GameObject Tagged(GameObject go, string tag, float w, float h)
	{
		go.tag = tag;
		go.AddComponent<BoxCollider>().size = new Vector3(w, h, 10);
		return go;
	}

	public static Camera MainCamera()
	{
		GameObject go = Obj("Main Camera", new Vector3(0, 0, -10));
		go.tag = "MainCamera";
		Camera cam = go.AddComponent<Camera>();
		cam.orthographicSize = Screen.height / 2;
		return cam;
	}
}
