/*
 * Runs a one-gun targeting tutorial: a finger sprite taps a single soldier group, and the tap aims
 * the first bunker gun's crosshair at it. The constructor binds the gun and records its target.
 * InitAnimations respawns the group and plays the tween chain. Update moves the gun's bullets to
 * the tutorial layer once and shortens the remaining time when the group dies. Exit returns
 * bullets, sprite manager and target to their earlier state.
 */
using UnityEngine;


public class TargetingTutorial : BaseTutorial {

  UnitGroup grp;
  TweenChain chain;
  Transform prevTarget;

  public TargetingTutorial() {
    id = "targeting";
    crosshair1.gun = bunker.guns[0].GetComponent<Gun>();
    crosshair1.gun.SetSpriteManagerForBullets(bunkerSM);
    // Recorded so Exit can aim the gun back at it.
    prevTarget = crosshair1.gun.target;
  }

  public override void SetName() {
    name = TextManager.Get("Targeting");
  }

  public override void Start() {
    animTime = 16.5f;
    base.Start();
  }

  public override void InitAnimations() {
    base.InitAnimations();

    crosshair1.ClearTarget();

    DestroyUnit(grp);
    grp = SpawnUnit(UnitNameEnum.SOLDIER_1, "none", new Vector3(0, 200, 0), 3) as UnitGroup;
    // The group sits at horizontal 0, a quarter of the height up.
    grp.SetPosition( 0, ScreenInfo.Height/4);
    grp.SetActive(true);
    var tPos = finger.transform.position;

    tPos.x = - ScreenInfo.Width/4;
    tPos.y = -ScreenInfo.Height/3;
    finger.transform.position = tPos;
    var tGrpPos = grp.transform.position;
    SMUtils.setAlpha(finger, 0);
    // The finger stops Height * 0.0625 below the group, 48 units at a height of 768.
    tGrpPos.y -= ScreenInfo.Height * 0.0625f;
    chain = new TweenChain();
    chain.appendDelay(0.7f);
    chain.append(SMUtils.alphaTo(finger, 0.4f, 1f));
    chain.append(Go.to(finger.transform, 0.8f,
          new TweenConfig().position(tGrpPos).setEaseType(EaseType.CubicInOut)));
    chain.append(Go.to(finger.transform, 0.3f,
          new TweenConfig().scale(0.6f).position(new Vector3(0, -ScreenInfo.Height/30, 0), true)));
    // The crosshair is set when the chain reaches this step, in step with the tap.
    chain.append(DummyTween(
          (tween) => {
            crosshair1.SetTarget(grp.transform);
          }
          ));
    chain.append(Go.to(finger.transform, 0.3f,
          new TweenConfig().scale(1f)));
    chain.append(Go.to(finger.transform, 0.5f,
          new TweenConfig().position(
              new Vector3(ScreenInfo.Width/3, ScreenInfo.Height/3, 1),
              false).setEaseType(EaseType.CubicOut)));
    chain.append(SMUtils.alphaTo(finger, 0.3f, 0f));
    // Cleared before play, so the death check in Update can fire again on this pass.
    shouldRestart = false;
    chain.play();
    crosshair1.gun.Unpause();
  }

  public override void DestroyAnimations() {
    base.DestroyAnimations();
  }
  
  /// <summary>
  /// bulletsSet is set only in Update and never cleared here, so the layer is applied on the first
  /// Update only.
  /// </summary>
  bool bulletsSet;
  bool shouldRestart;

  public override void Update() {
    base.Update();
    if(!bulletsSet) {
      SetBulletsLayer(LAYER_TUTORIAL);
      bulletsSet = true;
    }
    // After the group dies, one second remains, and the flag stops the time from being reset each
    // frame.
    if(grp.dead && !shouldRestart) {
      remainingTime = 1f;
      shouldRestart = true;
    }
  }

  public void SetBulletsLayer(int layer) {
    // Only bullets in the gun's collection at call time get the layer.
    foreach(Bullet bullet in crosshair1.gun.bullets) {
      bullet.SetLayer(layer);
    }
  }

  public override void Exit() {
    base.Exit();
    DestroyUnit(grp);
    crosshair1.gun.SetSpriteManagerForBullets(UnitFactory.BunkerSM);
    // Bullets go back to LAYER_NORMAL before the gun is paused and retargeted.
    SetBulletsLayer(LAYER_NORMAL);
    crosshair1.gun.Pause();
    // A dead or inactive BaseUnit target, or none, clears the gun; any other previous target is
    // restored.
    if(prevTarget != null) {
      var prevBase = prevTarget.GetComponent<BaseUnit>();
      if(prevBase != null) {
        if(prevBase.dead || !prevBase.gameObject.active) {
          crosshair1.gun.ClearTarget();
        } else {
          crosshair1.gun.SetTarget(prevTarget);
        }
      } else {
        crosshair1.gun.SetTarget(prevTarget);
      }
    } else {
      crosshair1.gun.ClearTarget();
    }

    crosshair1.gun = null;
    crosshair1.ClearTarget();
  }
}
