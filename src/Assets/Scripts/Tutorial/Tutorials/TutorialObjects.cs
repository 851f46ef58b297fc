/*
 * Scene component that holds the tutorial's sprite managers, crosshairs, sprites, text meshes,
 * noise plane and artillery button, and exposes them through static getters. Awake stores the
 * component in a static field, and every getter reads through it, so these getters work only after
 * Awake has run.
 */
using UnityEngine;


public class TutorialObjects : MonoBehaviour {
  public SpriteManager unitsSM, bunkerSM, gameHudSM;
  public Crosshair crosshair1, crosshair2;
  public PackedSprite finger, vignette, smash;
  public TextMesh tutorialText, unitPopupText, continueText;
  public Transform noisePlane;
  public HeavyWeaponButton artilleryButton;

  void Awake() {
    instance = this;
  }

  /// <summary>
  /// Each getter returns the field of the instance set in Awake.
  /// </summary>
  public static SpriteManager UnitsSM { get { return instance.unitsSM; } }
  public static SpriteManager BunkerSM { get { return instance.bunkerSM; } }
  public static SpriteManager GameHudSM { get { return instance.gameHudSM; } }
  public static Crosshair Crosshair1 { get { return instance.crosshair1; } }
  public static Crosshair Crosshair2 { get { return instance.crosshair2; } }
  public static PackedSprite Finger { get { return instance.finger; } }
  public static PackedSprite Vignette { get { return instance.vignette; } }
  public static PackedSprite Smash { get { return instance.smash; } }
  public static TextMesh TutorialText { get { return instance.tutorialText; } }
  public static TextMesh ContinueText { get { return instance.continueText; } }
  public static Transform NoisePlane { get { return instance.noisePlane; } }
  public static HeavyWeaponButton ArtilleryButton { get { return instance.artilleryButton; } }
  public static TextMesh UnitPopupText { get { return instance.unitPopupText; } }
  static TutorialObjects instance;
}
