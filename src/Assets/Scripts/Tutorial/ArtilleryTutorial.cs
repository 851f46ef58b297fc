/*
 * Runs a looping demo of the left artillery slot, in which a finger sprite taps the heavy-weapon
 * button and the flame gun fires on six soldier groups walking down the screen. Start makes sure
 * the button has a gun, building a flame gun on the left artillery mount when none is set. It
 * moves the gun's sprites onto the tutorial managers and then calls base.Start, which runs
 * InitAnimations. Each InitAnimations pass destroys the previous groups, spawns fresh ones and
 * plays a new tween chain, and BaseTutorial.Update reruns it whenever remainingTime runs out. Exit
 * finishes the chain, destroys the gun and clears it from the button.
 */
using System;
using UnityEngine;

public class ArtilleryTutorial : BaseTutorial
{
	private UnitGroup grp1;

	private UnitGroup grp2;

	private UnitGroup grp3;

	private UnitGroup grp4;

	private UnitGroup grp5;

	private UnitGroup grp6;

	private HeavyWeaponButton tutButton;

	private TweenChain chain;

	/// <summary>
	/// Set once all six groups are dead, so Update shortens the timer only once per loop; each
	/// InitAnimations pass clears it.
	/// </summary>
	private bool shouldRestart;

	private float reloadTime;

	private int origDamage;

	/// <summary>
	/// True when Start had to build the gun itself; Exit then also deactivates the whole button.
	/// </summary>
	private bool buttonWasNull;

	/// <summary>
	/// Checked by the firing callback, so once Exit has begun, including while Exit completes the
	/// chain, the gun is not fired again.
	/// </summary>
	private bool exiting;

	public ArtilleryTutorial()
	{
		id = "artillery";
	}

	public override void SetName()
	{
		name = TextManager.Get("Artillery");
	}

	public override void Start()
	{
		// 20 seconds per loop unless Update cuts it after all groups die; it must be set before
		// base.Start, which copies it into remainingTime.
		animTime = 20f;
		tutButton = TutorialObjects.ArtilleryButton;
		if (tutButton.gun == null)
		{
			buttonWasNull = true;
			GameObject gunObject = UnitFactory.CreateWeaponFromPrefab(WeaponPrefabs.Get("flame_gun"), bunkerSM);
			Gun gun = gunObject.GetComponent<Gun>();
			gun.SetItemParams(ItemInfo.GetById("flame_gun"));
			gunObject.transform.parent = bunker.artilleryLeft.transform;
			gunObject.transform.position = bunker.artilleryLeft.transform.position;
			// Places the new gun 15 units below the mount's origin.
			gunObject.transform.Translate(0f, -15f, 0f);
			gun.bunkerBase = bunker.artilleryLeftRotBase;
			foreach (PackedSprite packedSprite in gunObject.GetComponentsInChildren<PackedSprite>())
			{
				// Every child sprite joins the tutorial bunker manager at draw layer 500 so it
				// draws in the tutorial view.
				bunkerSM.AddSprite(packedSprite);
				packedSprite.SetDrawLayer(500);
			}
			tutButton.gun = gun;
			tutButton.crosshair = tutButton.gun.crosshair;
			tutButton.gun.slot = SlotEnum.ARTILLERY_L;
			Func.SetLayerRecursively(tutButton.gun.transform, LAYER_TUTORIAL);
		}
		tutButton.gameObject.active = true;
		SMUtils.SetManager(tutButton.crosshair.inner, bunkerSM);
		SMUtils.SetManager(tutButton.crosshair.outer, bunkerSM);
		tutButton.gun.SetSpriteManager(bunkerSM);
		origDamage = tutButton.gun.damageInfantry;
		reloadTime = tutButton.gun.shotFreq;
		// A 2-second shot interval during the demo; the gun's own value is kept in reloadTime.
		tutButton.gun.shotFreq = 2f;
		// Must come last: base.Start calls InitAnimations, which uses the gun and crosshair set up
		// above.
		base.Start();
	}

	public override void InitAnimations()
	{
		base.InitAnimations();
		crosshair1.ClearTarget();
		crosshair2.ClearTarget();
		SMUtils.setAlpha(finger, 0f);
		((FlameGun)tutButton.gun).StopSound();
		// On the first pass these fields are null, and DestroyUnit skips them.
		DestroyUnit(grp1);
		DestroyUnit(grp2);
		DestroyUnit(grp3);
		DestroyUnit(grp4);
		DestroyUnit(grp5);
		DestroyUnit(grp6);
		// Each group spawns at (0, 200, 0) with start angle 0 and is then moved to a fraction of
		// the screen; with group counts 2, 3, 2, 3, 2 and 4, on a 1280x720 screen grp1 sits at (0,
		// -167.4).
		grp1 = (UnitGroup)SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0f, 200f, 0f), 2, 0f);
		grp1.SetPosition(0f, -ScreenInfo.Height / 4.3f);
		grp1.SetActive(true);
		grp1.SetMoveVector(Vector3.down);
		grp2 = (UnitGroup)SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0f, 200f, 0f), 3, 0f);
		grp2.SetPosition(-ScreenInfo.Width / 18f, -ScreenInfo.Height / 5f);
		grp2.SetActive(true);
		grp2.SetMoveVector(Vector3.down);
		grp3 = (UnitGroup)SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0f, 200f, 0f), 2, 0f);
		grp3.SetPosition(-ScreenInfo.Width / 12f, -ScreenInfo.Height / 4.5f);
		grp3.SetActive(true);
		grp3.SetMoveVector(Vector3.down);
		grp4 = (UnitGroup)SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0f, 200f, 0f), 3, 0f);
		grp4.SetPosition(-ScreenInfo.Width / 8f, -ScreenInfo.Height / 4f);
		grp4.SetActive(true);
		grp4.SetMoveVector(Vector3.down);
		grp5 = (UnitGroup)SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0f, 200f, 0f), 2, 0f);
		grp5.SetPosition(-ScreenInfo.Width / 5f, -ScreenInfo.Height / 6f);
		grp5.SetActive(true);
		grp5.SetMoveVector(Vector3.down);
		grp6 = (UnitGroup)SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0f, 200f, 0f), 4, 0f);
		grp6.SetPosition(-ScreenInfo.Width / 13f, -ScreenInfo.Height / 5.8f);
		grp6.SetActive(true);
		grp6.SetMoveVector(Vector3.down);
		Vector3 position = finger.transform.position;
		position.x = ScreenInfo.Width / 3f;
		position.y = -ScreenInfo.Height / 3f;
		finger.transform.position = position;
		// The button's position is read now and becomes the finger's first target.
		position = tutButton.transform.position;
		chain = new TweenChain();
		chain.appendDelay(0.7f);
		chain.append(SMUtils.alphaTo(finger, 0.4f, 1f));
		chain.append(Go.to(finger.transform, 0.5f, new TweenConfig().position(position, false).setEaseType(EaseType.CubicOut)));
		// Shrinks the finger to 0.6 while nudging it down a thirtieth of the screen height,
		// relative to where it is, to look like a press.
		chain.append(Go.to(finger.transform, 0.3f, new TweenConfig().scale(0.6f, false).position(new Vector3(0f, -ScreenInfo.Height / 30f, 0f), true)));
		// Runs as its own chain step, right after the press tween, so the shot fires when the
		// finger touches the button.
		chain.append(DummyTween(delegate
		{
			if (!exiting)
			{
				tutButton.gun.SetItemParams(ItemInfo.GetById("flame_gun"));
				tutButton.gun.AutoShoot();
			}
		}));
		chain.append(Go.to(finger.transform, 0.3f, new TweenConfig().scale(1f, false)));
		// Returns the finger to its start point, a third of the screen right and a third down.
		chain.append(Go.to(finger.transform, 1f, new TweenConfig().position(new Vector3(ScreenInfo.Width / 3f, -ScreenInfo.Height / 3f, 1f), false).setEaseType(EaseType.CubicOut)));
		chain.append(SMUtils.alphaTo(finger, 2.3f, 0f));
		chain.play();
		shouldRestart = false;
		// With no bullet list there is nothing to move onto the tutorial layer.
		if (tutButton.gun.bullets == null)
		{
			return;
		}
		foreach (Bullet bullet in tutButton.gun.bullets)
		{
			bullet.SetLayer(LAYER_TUTORIAL);
		}
	}

	public override void DestroyAnimations()
	{
		base.DestroyAnimations();
	}

	public override void Update()
	{
		base.Update();
		// Once every group is dead, the flame stops and only 1.5 seconds of the loop remain;
		// shouldRestart keeps this from resetting the timer on every frame.
		if (grp1.dead && grp2.dead && grp3.dead && grp4.dead && grp5.dead && grp6.dead && !shouldRestart)
		{
			((FlameGun)tutButton.gun).StopShoot();
			remainingTime = 1.5f;
			shouldRestart = true;
		}
	}

	public override void Exit()
	{
		// Set before chain.complete below, so the callbacks that run then see it.
		exiting = true;
		base.Exit();
		chain.complete();
		DestroyUnit(grp1);
		DestroyUnit(grp2);
		DestroyUnit(grp3);
		DestroyUnit(grp4);
		DestroyUnit(grp5);
		DestroyUnit(grp6);
		((FlameGun)tutButton.gun).StopShoot();
		((FlameGun)tutButton.gun).StopSound();
		PackedSprite sprite = tutButton.gun.GetComponent<PackedSprite>();
		sprite.manager.RemoveSprite(sprite);
		foreach (PackedSprite packedSprite in tutButton.gun.GetComponentsInChildren<PackedSprite>())
		{
			if (packedSprite.manager != null)
			{
				packedSprite.manager.RemoveSprite(packedSprite);
			}
		}
		tutButton.gun.gameObject.SetActiveRecursively(false);
		UnityEngine.Object.Destroy(tutButton.gun.gameObject);
		// With the gun cleared, a later Start on this button will build a new flame gun.
		tutButton.gun = null;
		if (buttonWasNull)
		{
			tutButton.gameObject.SetActiveRecursively(false);
		}
	}
}
