/*
 * Plays a two-target tutorial: a finger sprite taps two soldier groups, and each tap aims one
 * bunker gun's crosshair at its group. The constructor takes over both bunker guns and stores
 * their targets plus the second gun's damage and shot frequency. InitAnimations spawns the groups,
 * plays the tween chain and matches the second gun's stats to the first. Update cuts the remaining
 * time once the second group is dead. Exit restores the guns' sprite manager, targets and stats
 * and releases them from the crosshairs.
 */
using UnityEngine;


public class MultiTargetingTutorialOld : BaseTutorial {
  UnitGroup grp1, grp2;
  TweenChain chain;
  Transform prevTarget1;
  Transform prevTarget2;
  bool shouldRestart;

  public MultiTargetingTutorialOld() {
    id = "multitargeting";
    crosshair1.gun = bunker.guns[0].GetComponent<Gun>();
    // The bullets use the tutorial sprite manager; Exit sets UnitFactory.BunkerSM back.
    crosshair1.gun.SetSpriteManagerForBullets(bunkerSM);
    crosshair2.gun = bunker.guns[1].GetComponent<Gun>();
    crosshair2.gun.SetSpriteManagerForBullets(bunkerSM);

    // Recorded before the tutorial retargets anything, so Exit can restore these targets.
    prevTarget1 = crosshair1.gun.target;
    prevTarget2 = crosshair2.gun.target;
    // Kept so Exit can undo the stat copy made in InitAnimations.
    origDamage = crosshair2.gun.damageInfantry;
    origFreq = crosshair2.gun.shotFreq;
  }

  public override void SetName() {
    name = "Multiple targeting";
  }

  public override void Start() {
    animTime = 18f;
    base.Start();
  }

  public override void InitAnimations() {
    base.InitAnimations();

    crosshair1.ClearTarget();
    crosshair2.ClearTarget();

    // Any groups from a previous pass are destroyed first, so each replay spawns new ones.
    DestroyUnit(grp1);
    DestroyUnit(grp2);
    grp1 = SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0, 200, 0), 3) as UnitGroup;
    grp1.SetPosition(
        -ScreenInfo.Width/4,
        ScreenInfo.Height/4
        );
    grp1.SetActive(true);
    grp2 = SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0, 200, 0), 2) as UnitGroup;
    grp2.SetPosition(
        ScreenInfo.Width/3,
        ScreenInfo.Height/5
        );
    grp2.SetActive(true);

    // The finger is placed at (-Width/3, -Height/3) and set fully transparent before the chain
    // fades it in.
    var tPos = finger.transform.position;
    tPos.x = -ScreenInfo.Width/3;
    tPos.y = -ScreenInfo.Height/3;
    finger.transform.position = tPos;
    var tGrpPos = grp1.transform.position;
    SMUtils.setAlpha(finger, 0);
    chain = new TweenChain();
    chain.appendDelay(0.7f);
    chain.append(SMUtils.alphaTo(finger, 0.4f, 1f));
    // The first stop lies Height * 0.0625 below the group, e.g. 48 units when the height is 768.
    tGrpPos.y -= ScreenInfo.Height * 0.0625f;
    chain.append(Go.to(finger.transform, 0.5f,
          new TweenConfig().position(tGrpPos).setEaseType(EaseType.CubicOut)));
    // Relative move (true) of Height/30 downward combined with scaling to 0.6, which reads as a
    // press.
    chain.append(Go.to(finger.transform, 0.3f,
          new TweenConfig().scale(0.6f).position(new Vector3(0, -ScreenInfo.Height/30, 0), true)));
    // This callback fires when the chain reaches this step, tying the target change to the press.
    chain.append(DummyTween(
          (tween) => {
            crosshair1.SetTarget(grp1.transform);
          }
          ));
    chain.append(Go.to(finger.transform, 0.3f,
          new TweenConfig().scale(1f)));
    tGrpPos = grp2.transform.position;
    // The offset for the second group is 0.1025 of the height, roughly 79 units at 768.
    tGrpPos.y -= ScreenInfo.Height * 0.1025f;
    chain.append(Go.to(finger.transform, 0.5f,
          new TweenConfig().position(tGrpPos).setEaseType(EaseType.CubicOut)));
    chain.append(Go.to(finger.transform, 0.3f,
          new TweenConfig().scale(0.6f).position(new Vector3(0, -ScreenInfo.Height/30, 0), true)));
    chain.append(DummyTween(
          (tween) => {
            crosshair2.SetTarget(grp2.transform);
          }
        ));
    chain.append(Go.to(finger.transform, 0.3f,
          new TweenConfig().scale(1f)));
    // Absolute position (false) at the lower right, then a 0.3 s fade to alpha 0.
    chain.append(Go.to(finger.transform, 0.5f,
          new TweenConfig().position(
              new Vector3(ScreenInfo.Width/3, -ScreenInfo.Height/3, 1),
              false).setEaseType(EaseType.CubicOut)));
    chain.append(SMUtils.alphaTo(finger, 0.3f, 0f));
    chain.play();

    // The guns fire during the pass; Exit pauses them.
    crosshair1.gun.Unpause();
    crosshair2.gun.Unpause();

    // make the guns identical
    crosshair2.gun.damageInfantry = crosshair1.gun.damageInfantry;
    crosshair2.gun.shotFreq = crosshair1.gun.shotFreq;

    // Reset per pass, so the death check in Update triggers at most once per pass.
    shouldRestart = false;
  }

  public override void DestroyAnimations() {
    base.DestroyAnimations();
  }
  
  public override void Update() {
    base.Update();
    // Only the second group counts. After it dies, 0.5 s remain, and the flag keeps later frames
    // from setting the time again.
    if(grp2.dead && !shouldRestart) {
      remainingTime = .5f;
      shouldRestart = true;
    }
  }

  int origDamage;
  float origFreq;
  public override void Exit() {
    base.Exit();
    DestroyUnit(grp1);
    DestroyUnit(grp2);
    crosshair1.gun.SetSpriteManagerForBullets(UnitFactory.BunkerSM);
    crosshair1.gun.Pause();
    // Restore rule: with no previous target, or one that is a dead or inactive BaseUnit, the gun
    // is cleared. Otherwise, including a target without BaseUnit, it is aimed back at it.
    if(prevTarget1 != null) {
      var prevBase = prevTarget1.GetComponent<BaseUnit>();
      if(prevBase != null) {
        if(prevBase.dead || !prevBase.gameObject.active) {
          crosshair1.gun.ClearTarget();
        } else {
          crosshair1.gun.SetTarget(prevTarget1);
        }
      } else {
        crosshair1.gun.SetTarget(prevTarget1);
      }
    } else {
      crosshair1.gun.ClearTarget();
    }
    // Unlinked from the crosshair once its target is settled.
    crosshair1.gun = null;
    crosshair1.ClearTarget();

    crosshair2.gun.SetSpriteManagerForBullets(UnitFactory.BunkerSM);
    crosshair2.gun.Pause();
    // The second gun's stats from before the copy in InitAnimations.
    crosshair2.gun.damageInfantry = origDamage;
    crosshair2.gun.shotFreq = origFreq;
    if(prevTarget2 != null) {
      var prevBase = prevTarget2.GetComponent<BaseUnit>();
      if(prevBase != null) {
        if(prevBase.dead || !prevBase.gameObject.active) {
          crosshair2.gun.ClearTarget();
        } else {
          crosshair2.gun.SetTarget(prevTarget2);
        }
      } else {
        crosshair2.gun.SetTarget(prevTarget2);
      }
    } else {
      crosshair2.gun.ClearTarget();
    }
    crosshair2.gun = null;
    crosshair2.ClearTarget();
  }
}
