/*
 * Shared lifecycle for the tutorial demos. The constructor swaps the game's sprite managers for
 * the tutorial ones and moves the background, bunker guns and special-weapon buttons onto layer
 * 11. It also sets the title text through the subclass's SetName. Start runs InitAnimations once;
 * Update counts remainingTime down and, at zero or below, RestartAnimations runs DestroyAnimations
 * and InitAnimations and resets the timer to animTime. Exit reverses the layer and manager swap,
 * and SpawnUnit records group members so DestroyUnit can remove them later.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseTutorial
{
	public string id;

	public static int LAYER_NORMAL = 0;

	public static int LAYER_TUTORIAL = 11;

	/// <summary>
	/// Tutorial sprite managers shared by all tutorials; the first constructor fills them from
	/// TutorialObjects and later ones keep them.
	/// </summary>
	public static SpriteManager unitsSM;

	public static SpriteManager bunkerSM;

	public static SpriteManager gameHudSM;

	public GameObject background;

	/// <summary>
	/// Length in seconds of one demo loop; subclasses set it in Start before calling base.Start.
	/// </summary>
	public float animTime = 1f;

	public Crosshair crosshair1;

	public Crosshair crosshair2;

	public Bunker bunker;

	/// <summary>
	/// Seconds left in the current loop; subclasses lower it to restart early.
	/// </summary>
	public float remainingTime;

	public PackedSprite finger;

	public string name;

	public bool started;

	/// <summary>
	/// Member lists keyed by group id, so DestroyUnit can reach each member; an entry is set to
	/// null once its group is destroyed.
	/// </summary>
	public Dictionary<int, List<BaseUnit>> groupMembers;

	/// <summary>
	/// Recreated by every constructor with the tutorial camera's transform.
	/// </summary>
	private static UnitSpawner unitSpawner;

	public BaseTutorial()
	{
		if (unitsSM == null)
		{
			unitsSM = TutorialObjects.UnitsSM;
		}
		if (bunkerSM == null)
		{
			bunkerSM = TutorialObjects.BunkerSM;
		}
		if (gameHudSM == null)
		{
			gameHudSM = TutorialObjects.GameHudSM;
		}
		groupMembers = new Dictionary<int, List<BaseUnit>>();
		// Hides the game's managers and shows the tutorial ones; Exit does the reverse.
		UnitFactory.BunkerSM.gameObject.SetActiveRecursively(false);
		UnitFactory.UnitsSM.gameObject.SetActiveRecursively(false);
		UnitFactory.GameHudSM.gameObject.SetActiveRecursively(false);
		unitsSM.gameObject.SetActiveRecursively(true);
		bunkerSM.gameObject.SetActiveRecursively(true);
		gameHudSM.gameObject.SetActiveRecursively(true);
		background = GameManager.Background;
		background.layer = LAYER_TUTORIAL;
		crosshair1 = TutorialObjects.Crosshair1;
		crosshair2 = TutorialObjects.Crosshair2;
		finger = TutorialObjects.Finger;
		bunker = Bunker.GetInstance();
		foreach (Transform gun in bunker.guns)
		{
			Func.SetLayerRecursively(gun, LAYER_TUTORIAL);
		}
		foreach (ButtonToSwipe buttonToSwipe in bunker.specialWeapons)
		{
			if (buttonToSwipe != null)
			{
				Func.SetLayerRecursively(buttonToSwipe.transform, LAYER_TUTORIAL);
				if (buttonToSwipe.sprite != null)
				{
					SMUtils.SetManager(buttonToSwipe.sprite, gameHudSM);
				}
			}
		}
		unitSpawner = new UnitSpawner(Cameras.Tutorial.transform, false);
		// A virtual call from the base constructor, so it runs before the subclass constructor
		// body; an override can only rely on state set before that point.
		SetName();
		TutorialObjects.TutorialText.text = name;
		SMUtils.setAlpha(finger, 0f);
	}

	public abstract void SetName();

	public virtual void Start()
	{
		// The timer is set before InitAnimations, so a subclass may still change it there.
		remainingTime = animTime;
		InitAnimations();
		started = true;
	}

	public virtual void Update()
	{
		remainingTime -= Time.deltaTime;
		// The loop restarts when the timer reaches or passes zero; with animTime 5 at 60 frames
		// per second, that is after about 300 frames.
		if (!(remainingTime <= 0f))
		{
			return;
		}
		RestartAnimations();
	}

	public virtual void InitAnimations()
	{
	}

	public virtual void DestroyAnimations()
	{
	}

	public virtual void RestartAnimations()
	{
		DestroyAnimations();
		InitAnimations();
		remainingTime = animTime;
	}

	public virtual void Exit()
	{
		Go.killAllTweensWithTarget(finger);
		SMUtils.setAlpha(finger, 0f);
		background.layer = LAYER_NORMAL;
		foreach (Transform gun in bunker.guns)
		{
			Func.SetLayerRecursively(gun, LAYER_NORMAL);
		}
		foreach (ButtonToSwipe buttonToSwipe in bunker.specialWeapons)
		{
			if (buttonToSwipe != null)
			{
				Func.SetLayerRecursively(buttonToSwipe.transform, LAYER_NORMAL);
				if (buttonToSwipe.sprite != null)
				{
					SMUtils.SetManager(buttonToSwipe.sprite, UnitFactory.GameHudSM);
				}
			}
		}
		UnitFactory.BunkerSM.gameObject.SetActiveRecursively(true);
		UnitFactory.UnitsSM.gameObject.SetActiveRecursively(true);
		UnitFactory.GameHudSM.gameObject.SetActiveRecursively(true);
		unitsSM.gameObject.SetActiveRecursively(false);
		bunkerSM.gameObject.SetActiveRecursively(false);
		gameHudSM.gameObject.SetActiveRecursively(false);
	}

	public virtual BaseUnit SpawnUnit(UnitNameEnum type, string medal, Vector3 position, int groupCount)
	{
		// Passes -1 as the start angle when the caller gives none.
		return SpawnUnit(type, medal, position, groupCount, -1f);
	}

	public virtual BaseUnit SpawnUnit(UnitNameEnum type, string medal, Vector3 position, int groupCount, float startAngle)
	{
		BaseUnit baseUnit = unitSpawner.SpawnUnit(type, medal, position, groupCount, startAngle, unitsSM, true);
		// Everything spawned goes onto the tutorial layer, group members included.
		Func.SetLayerRecursively(baseUnit.gameObject, LAYER_TUTORIAL);
		if (baseUnit.isGroup)
		{
			UnitGroup unitGroup = baseUnit as UnitGroup;
			// The member references are copied into a new list, so later changes to the group's
			// own list do not change what DestroyUnit removes.
			List<BaseUnit> list = new List<BaseUnit>(unitGroup.members.Count);
			for (int i = 0; i < unitGroup.members.Count; i++)
			{
				Func.SetLayerRecursively(unitGroup.members[i].gameObject, LAYER_TUTORIAL);
				list.Add(unitGroup.members[i]);
			}
			// A later group with the same id overwrites this entry.
			groupMembers[unitGroup.id] = list;
		}
		return baseUnit;
	}

	public virtual void DestroyUnit(BaseUnit unit)
	{
		// A null unit is ignored, which lets callers destroy fields that were never spawned.
		if (unit == null)
		{
			return;
		}
		if (unit.sprite != null)
		{
			unit.sprite.manager.RemoveSprite(unit.sprite);
		}
		if (unit.isGroup)
		{
			UnitGroup unitGroup = unit as UnitGroup;
			// Members come from the list SpawnUnit recorded, and each is destroyed the same way
			// before the entry is cleared.
			foreach (BaseUnit item in groupMembers[unitGroup.id])
			{
				DestroyUnit(item);
			}
			groupMembers[unitGroup.id] = null;
		}
		unit.SetActive(false);
	}

	public virtual Tween DummyTween(System.Action<AbstractTween> function)
	{
		// A 0.01-second tween that moves the tutorial camera by zero relative to itself, so
		// function can run as one step of a TweenChain.
		return new Tween(Cameras.Tutorial.transform, 0.01f, new TweenConfig().position(Vector3.zero, true), function);
	}
}
