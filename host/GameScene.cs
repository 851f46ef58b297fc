// The Game scene: the battle. Everything GameManager, the bunker, the guns, the units and the states look up.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the battle and wires each object into the fields that read it. Order matters where a
	/// step finds an earlier object, as GameManager finds ButtonChecker by name.
	/// </summary>
	static void Game()
	{
		Camera main = MainCamera();
		// The tutorial camera copies the main camera's orthographic size and starts disabled,
		// while the main camera stays on.
		Camera tutorialCam = Obj("TutorialCamera", new Vector3(0, 0, -10)).AddComponent<Camera>();
		tutorialCam.orthographicSize = main.orthographicSize;
		tutorialCam.enabled = false;
		Cameras cameras = Add<Cameras>("Cameras");
		cameras.main = main;
		cameras.tutorial = tutorialCam;
		UIToolkit toolkit = UIRoot("TextToolkit");

		SpriteManager unitsSM = Add<SpriteManager>("UnitsSM");
		Add<SpriteManager>("UnitCache");
		UnitFactory factory = Add<UnitFactory>("UnitFactory");
		factory.unitsSM = unitsSM;
		factory.bunkerSM = Add<SpriteManager>("BunkerSM");
		factory.animationsSM = Add<SpriteManager>("AnimationsSM");
		factory.gameHudSM = Add<SpriteManager>("GameHudSM");
		// One unit prefab is built for each key in UnitFactory.types.
		factory.unitPrefabs = UnitFactory.types.Keys.Select(UnitPrefab).ToArray();
		// The group prefab is tagged Enemy with a 120 by 90 box made a trigger, so it reports
		// overlaps without blocking anything.
		GameObject group = Tagged(Prefab("UnitGroup"), "Enemy", 120, 90);
		group.collider.isTrigger = true;
		factory.groupPrefab = group.AddComponent<UnitGroup>();
		factory.groupPrefab.typeName = UnitNameEnum.UNIT_GROUP;
		factory.goldMedalPrefab = MedalPrefab("GoldMedal", 30);
		factory.silverMedalPrefab = MedalPrefab("SilverMedal", 15);
		factory.bronzeMedalPrefab = MedalPrefab("BronzeMedal", 5);

		Add<Pools>("Pools").items = new[] { Effect("ExplosionWithDebrisSmoke", 1.5f) };
		// This plain bullet has an area radius of 0, so it gets no hit area; the three machine
		// guns, the tank gun, the flame gun and GunPrefab all share it.
		Bullet bullet = BulletPrefab("Bullet", 0);
		WeaponPrefabs weapons = Add<WeaponPrefabs>("WeaponPrefabs");
		weapons.prefabs = new[] {
			ReloadingPrefab(), BulletPrefab("bullet_vehicle", 30).gameObject,
			HeavyGun<MortarGun>("mortar_gun", BulletPrefab<MortarGunBullet>("MortarBullet", 50)),
			HeavyGun<TankGun>("tank_gun", bullet), HeavyGun<FlameGun>("flame_gun", bullet),
			SpecialWeapon<BunkerWeapon>("grenade"), SpecialWeapon<BunkerWeaponMortar>("mortar_shell")
		};

		// The setter sits on the units' z plane, so its 40-radius trigger probe lies where the
		// units are.
		GameObject crosshairs = Obj("CrosshairSetter", new Vector3(0, 0, UnitSpawner.UNIT_Z));
		CrosshairSetter setter = crosshairs.AddComponent<CrosshairSetter>();
		SphereCollider probe = crosshairs.AddComponent<SphereCollider>();
		probe.radius = 40;
		probe.isTrigger = true;
		setter.crsCollider = probe;

		Bunker bunker = Add<Bunker>("Bunker");
		string[] gunNames = { "GunL", "GunC", "GunR" };
		SlotEnum[] gunSlots = { SlotEnum.MACHINE_GUN_L, SlotEnum.MACHINE_GUN_C, SlotEnum.MACHINE_GUN_R };
		// These arrays have five slots: 0 to 2 hold the machine guns, and 3 and 4 hold the
		// artillery buttons and their bases, filled below.
		bunker.gunRotationBases = new Transform[5];
		bunker.guns = new Transform[5];
		setter.crosshairs = new Crosshair[3];
		for (int i = 0; i < 3; i++)
		{
			// The bases sit at x = -160 + 160i, that is -160, 0 and 160, all at y -390; each gun
			// is built at its base's world position.
			bunker.gunRotationBases[i] = Obj(gunNames[i] + "Base", new Vector3(-160 + 160 * i, -390, 0), bunker.transform).transform;
			Gun gun = GunObject(gunNames[i], bunker.gunRotationBases[i].position, bunker.transform, bullet);
			gun.bunkerBase = bunker.gunRotationBases[i];
			gun.slot = gunSlots[i];
			Crosshair crosshair = CrosshairObject("Crosshair" + i);
			crosshair.gun = gun;
			// The crosshair's setter field takes the setter's game object, while the setter's
			// array takes the crosshair.
			crosshair.setter = crosshairs;
			gun.crosshair = crosshair;
			setter.crosshairs[i] = crosshair;
			bunker.guns[i] = gun.transform;
		}
		// The artillery buttons sit 260 to either side of the centre with 80 by 80 boxes, and
		// their rotation bases are 15 lower.
		bunker.artilleryLeft = Tagged(Obj("ArtilleryLeft", new Vector3(-260, -340, 0), bunker.transform), "Button", 80, 80).AddComponent<HeavyWeaponButton>();
		bunker.artilleryRight = Tagged(Obj("ArtilleryRight", new Vector3(260, -340, 0), bunker.transform), "Button", 80, 80).AddComponent<HeavyWeaponButton>();
		bunker.guns[3] = bunker.artilleryLeft.transform;
		bunker.guns[4] = bunker.artilleryRight.transform;
		bunker.artilleryLeftRotBase = bunker.gunRotationBases[3] = Obj("ArtilleryLeftBase", new Vector3(-260, -355, 0), bunker.transform).transform;
		bunker.artilleryRightRotBase = bunker.gunRotationBases[4] = Obj("ArtilleryRightBase", new Vector3(260, -355, 0), bunker.transform).transform;
		bunker.specialWeapons = new ButtonToSwipe[3];
		for (int i = 0; i < 3; i++)
		{
			// "LCR"[i] picks the suffix, giving SpecialWeaponL, C and R at x -200, 0 and 200, each
			// with a crosshair of its own.
			ButtonToSwipe swipe = Tagged(Obj("SpecialWeapon" + "LCR"[i], new Vector3(-200 + 200 * i, -450, UnitSpawner.UNIT_Z), bunker.transform), "Button", 80, 60).AddComponent<ButtonToSwipe>();
			swipe.crosshair = CrosshairObject("SpecialCrosshair" + i);
			bunker.specialWeapons[i] = swipe;
		}
		bunker.smoke = Effect("Smoke", 5);
		bunker.smokeAndFire = Effect("SmokeAndFire", 5);
		bunker.explosion = Effect("Explosion", 1);

		Add<ButtonChecker>("ButtonChecker");
		Tagged(Sprite("PauseButton", null, new Vector3(280, 440, 0), 60, 60), "Button", 60, 60).AddComponent<PauseButton>();

		DamageDisplay damage = Add<DamageDisplay>("DamageDisplay");
		// Icon and IconRed share one spot, and the five damage stars run from x -240 to -120.
		damage.icon = Sprite("Icon", damage.transform, new Vector3(-280, 440, 0), 40, 40).GetComponent<PackedSprite>();
		damage.iconRed = Sprite("IconRed", damage.transform, new Vector3(-280, 440, 0), 40, 40).GetComponent<PackedSprite>();
		damage.stars = Stars(damage.transform, new Vector3(-240, 440, 0));
		ScoreDisplay score = Add<ScoreDisplay>("ScoreDisplay");
		score.text = Text("MedalsText", score.transform, new Vector3(200, 440, 0), "0");
		score.icon = Sprite("MedalIcon", score.transform, new Vector3(160, 440, 0), 30, 30).GetComponent<PackedSprite>();
		SurvivalScoreDisplay kills = Add<SurvivalScoreDisplay>("SurvivalScoreDisplay");
		kills.text = Text("KillsText", kills.transform, new Vector3(200, 400, 0), "0");
		kills.icon = Sprite("KillsIcon", kills.transform, new Vector3(160, 400, 0), 30, 30).GetComponent<PackedSprite>();

		GameManager gm = Add<GameManager>("GameManager");
		gm.cam = main;
		gm.statusText = Text("StatusText", gm.transform, new Vector3(0, 400, 0), "");
		gm.animText = Text("AnimText", gm.transform, new Vector3(0, ScreenInfo.Height, 0), "");
		gm.animText2 = Text("AnimText2", gm.transform, new Vector3(ScreenInfo.Width, 0, 0), "");
		gm.continueText = Text("ContinueText", gm.transform, new Vector3(0, -300, 0), "");
		gm.survivalScoreText = Text("SurvivalScoreText", gm.transform, new Vector3(0, 360, 0), "");
		// The share container is a TextMesh's object; its two children carry 100 by 60 2D boxes at
		// x -80 and 80.
		gm.facebookContainer = Text("FacebookContainer", null, new Vector3(0, -200, 0), "").gameObject;
		Obj("FBBtn", new Vector3(-80, -40, 0), gm.facebookContainer.transform).AddComponent<BoxCollider2D>().size = new Vector2(100, 60);
		Obj("TwitterBtn", new Vector3(80, -40, 0), gm.facebookContainer.transform).AddComponent<BoxCollider2D>().size = new Vector2(100, 60);
		gm.background = Obj("Background", new Vector3(0, 0, 900), null);
		gm.background.AddComponent<MeshRenderer>();
		gm.crosshairSetter = setter;
		// This lookup is by name, so the ButtonChecker added above has to exist by this line.
		gm.buttonChecker = GameObject.Find("ButtonChecker").GetComponent<ButtonChecker>();
		gm.unitFactory = factory;
		gm.textToolkit = toolkit;
		// This gun is built like a bunker gun but with no parent, then marked as a prefab.
		gm.gunPrefab = GunObject("GunPrefab", Vector3.zero, null, bullet).gameObject;
		Engine.MarkPrefab(gm.gunPrefab);
		gm.unitParent = Obj("Units", Vector3.zero).transform;
		// The end-day stars start one screen height below the centre.
		gm.endDayStars = Obj("EndDayStars", new Vector3(0, -ScreenInfo.Height, 0)).transform;
		gm.endDayStars.gameObject.AddComponent<StarsAnim>().stars = Stars(gm.endDayStars, Vector3.zero);
		gm.introExplosion = Effect("IntroExplosion", 1, false);
		gm.confetti = Effect("Confetti", 2, false);
		// The progress sprite starts zero pixels wide.
		gm.progress = Sprite("Progress", null, new Vector3(-320, 470, 0), 0, 10).GetComponent<PackedSprite>();
		gm.nextLevelPhoto = Obj("NextLevelPhoto", new Vector3(0, 100, 0));
		gm.nextLevelPhoto.AddComponent<MeshRenderer>();

		PauseObjects pause = Add<PauseObjects>("PauseObjects");
		pause.textToolkit = toolkit;
		// Each pause label is its name without "Text" (Resume, Restart, Exit), tagged with a 300
		// by 70 box at x 1000.
		pause.resume = MenuText("ResumeText", new Vector3(1000, 150, 0));
		pause.restart = MenuText("RestartText", new Vector3(1000, 50, 0));
		pause.exit = MenuText("ExitText", new Vector3(1000, -50, 0));
		pause.levelDay = Text("LevelDayText", null, new Vector3(1000, 300, 0), "");
		pause.newRecord = Text("NewRecordText", null, new Vector3(0, 200, 0), "NEW HIGH SCORE!");
		// The record text starts with its renderer disabled, which Commands.Show counts as hidden.
		pause.newRecord.renderer.enabled = false;
		// The sound button carries "on" and "off" animations of one frame each.
		pause.soundButton = Tagged(Sprite("SoundButton", null, new Vector3(1000, -150, 0), 60, 60, Anim("on", 1), Anim("off", 1)), "Button", 60, 60).GetComponent<PackedSprite>();

		// The tutorial gets sprite managers of its own, separate from the factory's.
		TutorialObjects tut = Add<TutorialObjects>("TutorialObjects");
		tut.unitsSM = Add<SpriteManager>("TutorialUnitsSM");
		tut.bunkerSM = Add<SpriteManager>("TutorialBunkerSM");
		tut.gameHudSM = Add<SpriteManager>("TutorialGameHudSM");
		tut.crosshair1 = CrosshairObject("TutorialCrosshair1");
		tut.crosshair2 = CrosshairObject("TutorialCrosshair2");
		tut.finger = Sprite("Finger", null, new Vector3(0, -300, -50), 60, 80).GetComponent<PackedSprite>();
		tut.vignette = Sprite("Vignette", null, new Vector3(0, 0, -40), ScreenInfo.Width, ScreenInfo.Height).GetComponent<PackedSprite>();
		tut.smash = Sprite("Smash", null, new Vector3(0, 150, -30), 300, 300).GetComponent<PackedSprite>();
		tut.tutorialText = Text("TutorialText", null, new Vector3(0, 300, -60), "");
		tut.unitPopupText = Text("UnitPopupText", null, new Vector3(0, -150, -60), "");
		tut.continueText = Text("TutorialContinueText", null, new Vector3(0, -380, -60), "");
		tut.noisePlane = Obj("NoisePlane", new Vector3(0, 0, -20)).transform;
		// The noise plane's renderer starts disabled.
		tut.noisePlane.gameObject.AddComponent<MeshRenderer>().enabled = false;
		// This button is placed where ArtilleryLeft is, but it has no tag and no collider.
		tut.artilleryButton = Obj("TutorialArtilleryButton", new Vector3(-260, -340, 0)).AddComponent<HeavyWeaponButton>();
		Add<TutorialLauncher>("TutorialLauncher");

		Add<StateManager>("StateManager");
	}

	// ---------- the Game scene's parts ----------

	static UIToolkit UIRoot(string toolkitName)
	{
		// Each call adds a new UI object alongside the named toolkit.
		Add<UI>("UI");
		return Add<UIToolkit>(toolkitName);
	}

	public static UVAnimation Anim(string name, int frames, bool loop = false)
	{
		// Every animation runs at 12 frames a second; loopCycles -1 repeats and 0 plays once.
		return new UVAnimation { name = name, frameCount = frames, framerate = 12, loopCycles = loop ? -1 : 0 };
	}

	/// <summary>A game object with a sprite (and its renderer) of the size and animations.</summary>
	public static GameObject Sprite(string name, Transform parent, Vector3 pos, float w, float h, params UVAnimation[] anims)
	{
		GameObject go = Obj(name, pos, parent);
		go.AddComponent<MeshRenderer>();
		PackedSprite s = go.AddComponent<PackedSprite>();
		// With no animations passed, params gives an empty array, not null.
		s.SetSize(w, h);
		s.animations = anims;
		return go;
	}

	public static TextMesh Text(string name, Transform parent, Vector3 pos, string text)
	{
		GameObject go = Obj(name, pos, parent);
		go.AddComponent<MeshRenderer>();
		TextMesh t = go.AddComponent<TextMesh>();
		t.text = text;
		return t;
	}

	static TextMesh MenuText(string name, Vector3 pos)
	{
		// The label is the name without "Text", so "ResumeText" shows "Resume".
		TextMesh t = Text(name, null, pos, name.Replace("Text", ""));
		Tagged(t.gameObject, "Button", 300, 70);
		return t;
	}

	static PackedSprite[] Stars(Transform parent, Vector3 pos)
	{
		// Five 24-pixel stars are set 30 apart, with Star0 at pos and Star4 120 to its right, each
		// with on and off animations.
		return Enumerable.Range(0, 5).Select(i => Sprite("Star" + i, parent, pos + new Vector3(30 * i, 0, 0), 24, 24, Anim("on", 1), Anim("off", 1)).GetComponent<PackedSprite>()).ToArray();
	}

	/// <summary>An effect prefab (or, with prefab false, one in the scene) that plays for the seconds.</summary>
	static ParticleSystem Effect(string name, float seconds, bool prefab = true)
	{
		// With prefab false, the effect is built as an ordinary scene object at the origin instead
		// of a prefab.
		GameObject go = prefab ? Prefab(name) : Obj(name, Vector3.zero);
		ParticleSystem p = go.AddComponent<ParticleSystem>();
		p.duration = seconds;
		return p;
	}

	static Crosshair CrosshairObject(string name, Transform parent = null)
	{
		// The crosshair sits at local z -5, with a 60-pixel outer ring and a 30-pixel inner ring.
		GameObject go = Obj(name, new Vector3(0, 0, -5), parent);
		Crosshair c = go.AddComponent<Crosshair>();
		c.outer = Sprite("Outer", go.transform, Vector3.zero, 60, 60).GetComponent<PackedSprite>();
		c.inner = Sprite("Inner", go.transform, Vector3.zero, 30, 30).GetComponent<PackedSprite>();
		return c;
	}

	static Gun GunObject(string name, Vector3 pos, Transform parent, Bullet bullet)
	{
		GameObject go = Sprite(name, parent, pos, 50, 50);
		Gun gun = go.AddComponent<Gun>();
		gun.barrel = Sprite("Barrel", go.transform, new Vector3(0, 30, 0), 12, 50).GetComponent<PackedSprite>();
		gun.flash = Obj("Flash", new Vector3(0, 60, 0), go.transform).transform;
		gun.shotPrefab = Effect("Shot", 0.1f);
		gun.bulletPrefab = bullet;
		// Recoil pushes 4 down, opposite to the barrel that sits 30 above the gun.
		gun.recoilDirection = new Vector3(0, -4, 0);
		return gun;
	}

	/// <summary>A bullet; with an area radius it explodes and hurts what the area holds.</summary>
	static Bullet BulletPrefab(string name, float areaRadius) { return BulletPrefab<Bullet>(name, areaRadius); }

	static T BulletPrefab<T>(string name, float areaRadius) where T : Bullet
	{
		GameObject go = Prefab(name);
		go.AddComponent<MeshRenderer>();
		PackedSprite s = go.AddComponent<PackedSprite>();
		s.SetSize(6, 14);
		T b = go.AddComponent<T>();
		b.sprite = s;
		b.bulletHitPrefab = Effect("BulletHit", 0.3f);
		// Only area bullets get a trigger sphere, checkLimit 0.05 and speed 6: bullet_vehicle has
		// radius 30, MortarBullet 50 and the special-weapon bullets 40, while the plain Bullet has
		// none.
		if (areaRadius > 0)
		{
			b.hitArea = go.AddComponent<SphereCollider>();
			b.hitArea.radius = areaRadius;
			b.hitArea.isTrigger = true;
			b.checkLimit = 0.05f;
			b.speed = 6;
		}
		// Only a MortarGunBullet gets a 30 by 15 shadow sprite.
		if (b is MortarGunBullet mortar)
			mortar.shadowPrefab = Sprite("Shadow", null, Vector3.zero, 30, 15).GetComponent<PackedSprite>();
		return b;
	}

	/// <summary>An artillery-slot gun: the mortar's barrage, the tank gun's aimed shot, the flame gun's sweep.</summary>
	static GameObject HeavyGun<T>(string name, Bullet bullet) where T : Gun
	{
		GameObject go = Sprite(name, null, Vector3.zero, 60, 60);
		Engine.MarkPrefab(go);
		T gun = go.AddComponent<T>();
		gun.barrel = Sprite("Barrel", go.transform, new Vector3(0, 30, 0), 16, 50).GetComponent<PackedSprite>();
		gun.flash = Obj("Flash", new Vector3(0, 60, 0), go.transform).transform;
		gun.bulletPrefab = bullet;
		// Each heavy gun has its own crosshair, parented to it.
		gun.crosshair = CrosshairObject("Crosshair", go.transform);
		TankGun tank = gun as TankGun;
		if (tank != null)
		{
			// The tank gun's trigger sphere starts disabled, and its area sprite starts at 10 by
			// 10.
			tank.tgCollider = go.AddComponent<SphereCollider>();
			tank.tgCollider.isTrigger = true;
			tank.tgCollider.enabled = false;
			tank.areaSprite = Sprite("Area", go.transform, Vector3.zero, 10, 10).GetComponent<PackedSprite>();
		}
		FlameGun flame = gun as FlameGun;
		if (flame != null)
		{
			flame.flames = Effect("Flames", 1, false);
			flame.flames.transform.SetParent(go.transform, false);
			flame.flames.loop = true;
			// The flame area sits 250 up, at the units' z and on the flame-gun layer; a unit box
			// scaled by (160, 420, 1) makes a trigger 160 wide, 420 tall and 60 deep in the gun's
			// space.
			GameObject area = Obj("FlameCollider", new Vector3(0, 250, UnitSpawner.UNIT_Z), go.transform);
			area.layer = FlameGunCollider.LAYER_FLAMEGUN;
			area.transform.localScale = new Vector3(160, 420, 1);
			BoxCollider box = area.AddComponent<BoxCollider>();
			box.size = new Vector3(1, 1, 60);
			box.isTrigger = true;
			area.AddComponent<FlameGunCollider>().gun = flame;
			// This single box is the whole collider list, and its object is the holder.
			flame.colliders = new Collider[] { box };
			flame.collidersHolder = area.transform;
		}
		return go;
	}

	/// <summary>A special weapon that a ButtonToSwipe fires: its sprite, its "Overlay" and an exploding bullet.</summary>
	static GameObject SpecialWeapon<T>(string name) where T : BunkerWeapon
	{
		GameObject go = Sprite(name, null, Vector3.zero, 70, 50);
		Engine.MarkPrefab(go);
		Sprite("Overlay", go.transform, Vector3.zero, 70, 50);
		T weapon = go.AddComponent<T>();
		// The bullet is named after the weapon, as in "grenade_bullet", and has a 40-radius blast.
		weapon.bulletPrefab = BulletPrefab(name + "_bullet", 40);
		weapon.fireSound = "rocket_fire";
		weapon.hitSound = "grenade_hit";
		return go;
	}

	static GameObject ReloadingPrefab()
	{
		GameObject go = Prefab("reloading");
		Reloading r = go.AddComponent<Reloading>();
		// A 60 by 20 label sits over a 60 by 6 bar 15 below it.
		r.reloading = Sprite("Reloading", go.transform, Vector3.zero, 60, 20, Anim("en", 1)).GetComponent<PackedSprite>();
		r.reloadingBar = Sprite("ReloadingBar", go.transform, new Vector3(0, -15, 0), 60, 6).GetComponent<PackedSprite>();
		return go;
	}

	static Medal MedalPrefab(string name, int value)
	{
		GameObject go = Prefab(name);
		go.tag = "Medal";
		go.AddComponent<MeshRenderer>();
		go.AddComponent<PackedSprite>().SetSize(30, 30);
		// The 25-radius trigger sphere reaches wider than the 30-pixel sprite.
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.radius = 25;
		c.isTrigger = true;
		Medal m = go.AddComponent<Medal>();
		m.value = value;
		return m;
	}

	/// <summary>A unit of the name: sprite with Move, Shoot and Death animations, trigger collider, tag Enemy.</summary>
	static BaseUnit UnitPrefab(UnitNameEnum name)
	{
		// The name has to be a key of UnitFactory.types; Game passes only its keys.
		UnitType type = UnitFactory.types[name];
		bool vehicle = type.type == UnitTypeEnum.Vehicle;
		// Vehicles get a 90 by 70 sprite and a 35 radius, others 40 by 50 and 20; Move has 8
		// frames and loops, while the others play once.
		GameObject go = Sprite(name.ToString(), null, Vector3.zero, vehicle ? 90 : 40, vehicle ? 70 : 50,
			Anim("Move", 8, true), Anim("Shoot", 4), Anim("MoveAndShoot", 4), Anim("Death1", 6));
		Engine.MarkPrefab(go);
		go.tag = "Enemy";
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.radius = vehicle ? 35 : 20;
		c.isTrigger = true;
		BaseUnit unit = go.AddComponent<BaseUnit>();
		unit.typeName = name;
		unit.animMove = new[] { "Move" };
		unit.animShoot = new[] { "Shoot" };
		unit.animDeath = new[] { "Death1" };
		// Only vehicles get a death effect and an exploder with debris.
		if (vehicle)
		{
			unit.deathEffectPrefab = Effect("VehicleDeath", 1);
			go.AddComponent<UnitExploder>().debrisPrefab = Effect("Debris", 1);
		}
		// Trucks carry a child SpawnChecker whose 30-radius trigger sphere is handed to its
		// checker component.
		if (type.activity == UnitActivityEnum.Truck)
		{
			GameObject checker = Obj("SpawnChecker", Vector3.zero, go.transform);
			SphereCollider area = checker.AddComponent<SphereCollider>();
			area.radius = 30;
			area.isTrigger = true;
			checker.AddComponent<SpawnCollisionChecker>().collider = area;
		}
		return unit;
	}
}
