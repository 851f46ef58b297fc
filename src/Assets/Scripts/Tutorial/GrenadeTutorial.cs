/*
 * Runs a looping demo of a special weapon, in which the finger presses a special-weapon button,
 * drags to below the first of four soldier groups and lets go. Start picks the first
 * special-weapon slot with both a button and a sprite, or builds a grenade in slot 0 when none
 * qualifies. It then moves the crosshair and bullets onto the tutorial managers. Each
 * InitAnimations pass respawns the groups and plays a chain whose callbacks press and release the
 * button. Update cuts the timer to one second once all groups are dead, and Exit returns the
 * managers and shot interval and pauses the button.
 */
using System;
using UnityEngine;

public class GrenadeTutorial : BaseTutorial
{
	private UnitGroup grp1;

	private UnitGroup grp2;

	private UnitGroup grp3;

	private UnitGroup grp4;

	/// <summary>
	/// The special-weapon slot shown in the demo, picked or built in Start.
	/// </summary>
	private ButtonToSwipe button;

	private TweenChain chain;

	private bool shouldRestart;

	private float reloadTime;

	private int origDamage;

	private bool buttonWasNull;

	private bool exiting;

	public GrenadeTutorial()
	{
		id = "grenade";
	}

	public override void SetName()
	{
		name = TextManager.Get("Special weapons");
	}

	public override void Start()
	{
		animTime = 18f;
		// The first slot with both a button and a sprite is used.
		foreach (ButtonToSwipe buttonToSwipe in bunker.specialWeapons)
		{
			if (buttonToSwipe != null && buttonToSwipe.sprite != null)
			{
				button = buttonToSwipe;
				break;
			}
		}
		if (button == null)
		{
			// No usable slot was found, so a grenade is built and wired into slot 0.
			GameObject weaponObject = UnitFactory.CreateSpecialWeaponFromPrefab(WeaponPrefabs.Get("grenade"));
			weaponObject.transform.parent = bunker.specialWeapons[0].transform;
			weaponObject.transform.position = bunker.specialWeapons[0].transform.position;
			BunkerWeapon weapon = weaponObject.GetComponent<BunkerWeapon>();
			weapon.SetSlot(SlotEnum.SPECIAL_WEAPON_L);
			bunker.specialWeapons[0].weapon = weapon;
			bunker.specialWeapons[0].sprite = weaponObject.GetComponent<PackedSprite>();
			bunker.specialWeapons[0].overlay = Func.FindChild(weaponObject, "Overlay").GetComponent<PackedSprite>();
			// The crosshair is 120 square, twice the 60 damage radius set below.
			float crosshairSize = 120f;
			weapon.dmgRadius = 60f;
			weapon.damageInfantry = 300;
			bunker.specialWeapons[0].crosshair.inner.SetSize(crosshairSize, crosshairSize);
			bunker.specialWeapons[0].crosshair.outer.SetSize(crosshairSize, crosshairSize);
			buttonWasNull = true;
			button = bunker.specialWeapons[0];
			Func.SetLayerRecursively(button.transform, LAYER_TUTORIAL);
			if (button.sprite != null)
			{
				SMUtils.SetManager(button.sprite, gameHudSM);
			}
		}
		button.gameObject.active = true;
		SMUtils.SetManager(button.crosshair.inner, bunkerSM);
		SMUtils.SetManager(button.crosshair.outer, bunkerSM);
		button.weapon.SetSpriteManagerForBullets(bunkerSM);
		origDamage = button.weapon.damageInfantry;
		reloadTime = button.weapon.shotFreq;
		// A 2-second shot interval during the demo; Exit puts back reloadTime.
		button.weapon.shotFreq = 2f;
		// Must come last, since base.Start runs InitAnimations, which uses the button and weapon
		// set up above.
		base.Start();
	}

	public override void InitAnimations()
	{
		base.InitAnimations();
		crosshair1.ClearTarget();
		crosshair2.ClearTarget();
		SMUtils.setAlpha(finger, 0f);
		DestroyUnit(grp1);
		DestroyUnit(grp2);
		DestroyUnit(grp3);
		DestroyUnit(grp4);
		// All four groups have group count 2 and sit a quarter of the screen height up, spread
		// sideways; on a 1280-wide screen their x values are 0, 45.7, -58.2 and -71.1.
		grp1 = (UnitGroup)SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0f, 200f, 0f), 2, 0f);
		grp1.SetPosition(0f, ScreenInfo.Height / 4f);
		grp1.SetActive(true);
		grp1.SetMoveVector(Vector3.down);
		grp2 = (UnitGroup)SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0f, 200f, 0f), 2, 0f);
		grp2.SetPosition(ScreenInfo.Width / 28f, ScreenInfo.Height / 4f);
		grp2.SetActive(true);
		grp2.SetMoveVector(Vector3.down);
		grp3 = (UnitGroup)SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0f, 200f, 0f), 2, 0f);
		grp3.SetPosition(-ScreenInfo.Width / 22f, ScreenInfo.Height / 4f);
		grp3.SetActive(true);
		grp3.SetMoveVector(Vector3.down);
		grp4 = (UnitGroup)SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0f, 200f, 0f), 2, 0f);
		grp4.SetPosition(-ScreenInfo.Width / 18f, ScreenInfo.Height / 4f);
		grp4.SetActive(true);
		grp4.SetMoveVector(Vector3.down);
		Vector3 position = finger.transform.position;
		// The finger starts a third of the screen left and a third down.
		position.x = -ScreenInfo.Width / 3f;
		position.y = -ScreenInfo.Height / 3f;
		finger.transform.position = position;
		position = button.transform.position;
		chain = new TweenChain();
		chain.appendDelay(0.7f);
		chain.append(SMUtils.alphaTo(finger, 0.4f, 1f));
		chain.append(Go.to(finger.transform, 0.5f, new TweenConfig().position(position, false).setEaseType(EaseType.CubicOut)));
		chain.append(Go.to(finger.transform, 0.3f, new TweenConfig().scale(0.6f, false).position(new Vector3(0f, -ScreenInfo.Height / 30f, 0f), true)));
		// Presses the button as the finger lands on it, unless Exit has begun.
		chain.append(DummyTween(delegate
		{
			if (!exiting)
			{
				button.Clicked();
			}
		}));
		// The drag target is 0.28 of the screen height below grp1's position as read when the
		// chain is built; on a 720-high screen that is 201.6 below.
		position = grp1.transform.position;
		position.y -= ScreenInfo.Height * 0.28f;
		chain.append(Go.to(finger.transform, 1f, new TweenConfig().position(position, false).setEaseType(EaseType.CubicOut)));
		chain.append(DummyTween(delegate
		{
			if (!exiting)
			{
				// Releases the button at the end of the drag.
				button.Unclicked();
			}
		}));
		chain.append(Go.to(finger.transform, 0.3f, new TweenConfig().scale(1f, false)));
		// The finger leaves to the right side, not back to its left start.
		chain.append(Go.to(finger.transform, 0.5f, new TweenConfig().position(new Vector3(ScreenInfo.Width / 3f, -ScreenInfo.Height / 3f, 1f), false).setEaseType(EaseType.CubicOut)));
		chain.append(SMUtils.alphaTo(finger, 0.3f, 0f));
		chain.play();
		shouldRestart = false;
		// The button is unpaused on every loop; Exit pauses it again.
		button.Unpause();
		if (button.weapon.bullets == null)
		{
			return;
		}
		foreach (Bullet bullet in button.weapon.bullets)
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
		// Nothing changes until all four groups are dead, or once the timer has already been cut
		// this loop.
		if (!(grp1.dead && grp2.dead && grp3.dead && grp4.dead) || shouldRestart)
		{
			return;
		}
		// One second left in the loop, set only once per loop.
		remainingTime = 1f;
		shouldRestart = true;
	}

	public override void Exit()
	{
		// Set before chain.complete below, so the press and release callbacks that run then do
		// nothing.
		exiting = true;
		base.Exit();
		chain.complete();
		DestroyUnit(grp1);
		DestroyUnit(grp2);
		DestroyUnit(grp3);
		DestroyUnit(grp4);
		// The crosshair and bullets go back to the game's bunker manager.
		SMUtils.SetManager(button.crosshair.inner, UnitFactory.BunkerSM);
		SMUtils.SetManager(button.crosshair.outer, UnitFactory.BunkerSM);
		button.Clear();
		button.weapon.shotFreq = reloadTime;
		button.weapon.SetSpriteManagerForBullets(UnitFactory.BunkerSM);
		button.Pause();
		// A slot that Start built is also hidden.
		if (buttonWasNull)
		{
			button.Pause();
			button.gameObject.SetActiveRecursively(false);
		}
	}
}
