/*
 * Per-unit behaviour that moves a unit down the screen, stops it at a random height or behind a
 * blocking enemy, and makes it fire at the bunker. The state lives in the flags isMoving, blocked,
 * isPreparing, isShooting and targetReached. StartMove, StartShoot, StartBlocked and the sprite
 * callbacks MoveDelegate, PrepareDelegate, ShootDelegate and ReloadDelegate flip these flags in
 * sequence, with StartShoot leading to PrepareDelegate and then ShootDelegate. Base Update only
 * advances timers and prunes the collision list; subclasses call Move, CheckObstacle and Shoot
 * from their own Update. A unit inside a group mirrors several flags onto its parent's activity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseUnitActivity {

    public BaseUnit unit;
    public Transform parent;

    public UnitActivityEnum type;

    public bool blocked; //When there's an obstacle in front of the unit.
    public bool isShooting; //Animation is playing, but unit hasn't fired yet.
    public bool isPreparing; //Unit is shooting. Bullets are flying.
    public bool isReloading; //Unit is shooting, but doesn't fire until reloadTime has passed.
    public bool targetReached; //Unit has reached its target. It will stop moving and start attacking its target.

    /// <summary>
    /// Loaded from the prototype in PrepareDelegate; Shoot counts it down only while the unit is
    /// neither at its target nor blocked.
    /// </summary>
    public int shotCount;

    public float lifeTime; //Time that has passed since the unit was spawned.
    public float prepareTime; //Time until unit fires its first shot.
    public float reloadTime; //Time until units can shoot again.
    public float nextShotIn;  //Time until next shot is fired.
    public float blockedTime; //Time until unit is unblocked.
    public float reloadIn; //Time until animation is reloaded.

    protected bool isOpen; //Tells if unit is in Open state.

    /// <summary>
    /// Objects ahead of the unit, added by OnCollisionEnter and removed by OnCollisionExit and
    /// CheckColliding; CheckObstacle and HasObstacle scan it.
    /// </summary>
    public List<GameObject> colliding = new List<GameObject>();
    /// <summary>
    /// Set by StartShoot while the unit is still too high on screen to fire.
    /// </summary>
    public bool tooEarlyToShoot = true;

    /// <summary>
    /// True means the next shot sequence plays the prepare phase; Move sets it on each step and
    /// PrepareDelegate clears it, so a unit that stops after moving prepares again.
    /// </summary>
    public bool shouldPrepare = true;
    public bool isMoving = true;

    public float finalPoint = 0.23f; //Screen proportion in which unit will stop

    /// <summary>
    /// Seconds until the next CheckColliding sweep, and the interval between sweeps.
    /// </summary>
    protected float checkCollidingIn = 2;
    protected float checkCollidingFreq = 2;

    /// <summary>
    /// Reset runs from here, and because it is virtual a subclass override runs before that
    /// subclass's own constructor body, so it cannot rely on fields set there.
    /// </summary>
    public BaseUnitActivity(BaseUnit unit) {
        this.unit = unit;
        parent = unit.transform;

        type = unit.prototype.activity;

        Reset();
    }

    /// <summary>
    /// Seconds a newly blocked unit waits before CheckObstacle lets it move again.
    /// </summary>
    public static float BLOCK_TIME = 1f;

    //Functions
    public virtual void Update() {
        //Allow unit to do nothing if it's dead or still in spawn effect.
        if (unit.dead || unit.isSpawning) {
            return;
        }

        lifeTime += Time.deltaTime;
        if (lifeTime < 0.1f && blocked && unit.isSpawning) { //Hackfix for Invaders moving backwards at start.
            unit.SetActive(false);    
        }

        // Sweeps the collision list every checkCollidingFreq seconds instead of every frame.
        checkCollidingIn -= Time.deltaTime;
        if (checkCollidingIn <= 0) {
            CheckColliding();
            checkCollidingIn = checkCollidingFreq;
        }

        // Shoot sets reloadIn to the shoot animation's length; when it runs out, ReloadDelegate
        // schedules the next shot.
        if (reloadIn > 0) {
            reloadIn -= Time.deltaTime;
            if (reloadIn <= 0) {
                ReloadDelegate(unit.sprite);
            }
        }
    }

    public virtual void Move() {
        // Once stopped, the unit only tries to fire, which keeps retrying while StartShoot reports
        // it is too early.
        if (targetReached) {
            StartShoot();
            return;
        }
        parent.position += unit.moveVector * unit.Speed * Time.deltaTime;
        shouldPrepare = true;

        // Maps y to 0 at the bottom edge and 1 at the top: with a screen height of 800, y = -200
        // gives 0.25, which stops a unit whose finalPoint is 0.3.
        float normY = Mathf.InverseLerp(-ScreenInfo.Height / 2, ScreenInfo.Height / 2, parent.position.y);

        if (normY <= finalPoint) {
            isMoving = false;
            targetReached = true;
            unit.sprite.StopAnim();
            isShooting = false;
            StartShoot();
        }

        unit.UpdateScale();
        // Near a side edge and still heading outward, the unit turns straight down; only a unit
        // already past an edge or below the bottom is deactivated and reported.
        if ((parent.position.x < -ScreenInfo.Width / 2.3f && unit.moveVector.x < 0) ||
            (parent.position.x > ScreenInfo.Width / 2.3f && unit.moveVector.x > 0)) {
            unit.moveVector = Vector3.down;
        } else if (parent.position.y < -ScreenInfo.Height / 2 ||
            parent.position.x < -ScreenInfo.Width / 2 || parent.position.x > ScreenInfo.Width / 2) {
            unit.SetActive(false);
            GameManager.OutOfScreen(unit);
        }
    }

    /// <summary>
    /// Subclasses call this each frame while moving or idle; the first living enemy in colliding
    /// counts as an obstacle only if it or this unit is a Vehicle.
    /// </summary>
    public void CheckObstacle() {
        // An idle unit at its target retries StartShoot and then still runs the obstacle scan;
        // while it is shooting, preparing or moving, the method stops here.
        if (targetReached) {
            if (!isShooting && !isPreparing && !isMoving) {
                if (shouldPrepare) {
                    bool done = StartShoot();
                } else {
                    StartShoot();
                }
            } else {
                return;
            }
        }

        //Find first alive unit
        UnitTypeEnum myType = unit.prototype.type;

        for (int i = 0; i < colliding.Count; i++) {
            GameObject collider = colliding[i];
            if (collider.tag == "Enemy") {
                BaseUnit baseUnit = collider.GetComponent<BaseUnit>();
                if (baseUnit.prototype.type == UnitTypeEnum.Vehicle ||
                    myType == UnitTypeEnum.Vehicle) {
                    if (!baseUnit.dead) {
                        if (!blocked) {
                            StartBlocked();
                        } else if (!isShooting && !isReloading && !isPreparing) {
                            StartShoot();
                        }
                        // Only the first qualifying enemy matters.
                        return;
                    }
                }

            }
        }



        // With no obstacle, a blocked unit waits out blockedTime and then EndBlocked stops firing
        // and resumes moving; an idle unit that is not blocked starts moving again.
        if (blocked) {
            blockedTime -= Time.deltaTime;
            if (blockedTime <= 0) {
                EndBlocked();
            }
        } else if (!isShooting && !isPreparing && !isMoving) {
            StartMove();
        } else {
            return;
        }
    }

    /// <summary>
    /// Same scan as CheckObstacle without changing any state; a unit at its target always reports
    /// an obstacle.
    /// </summary>
    public bool HasObstacle() {
        if (targetReached) {
            return true;
        }

        //Find first alive unit
        UnitTypeEnum myType = unit.prototype.type;

        for (int i = 0; i < colliding.Count; i++) {
            GameObject collider = colliding[i];
            if (collider.tag == "Enemy") {
                BaseUnit baseUnit = collider.GetComponent<BaseUnit>();
                if (baseUnit.prototype.type == UnitTypeEnum.Vehicle ||
                    myType == UnitTypeEnum.Vehicle) {
                    if (!baseUnit.dead) {
                        return true;
                    }
                }

            }
        }
        return false;
    }

    /// <summary>
    /// Deals the prototype's base damage to the bunker on each call, then sets up the animation and
    /// the timing of the next call.
    /// </summary>
    public virtual void Shoot() {
        if (shotCount <= 0) { //This should never happen
            EndShoot();
            return;
        }
        Bunker.Hit(unit.prototype.baseDamage);

        // Shots taken while stopped at the target or blocked are not counted.
        if (!targetReached && !blocked) {
            shotCount--;
        }

        if (unit.prototype.fireType == UnitFireTypeEnum.Bullet) {
            UVAnimation anim = GetShootAnim();

            // 999 holds off the next shot; when reloadIn, the shoot animation's length, expires,
            // ReloadDelegate replaces it with the real reload time.
            nextShotIn = 999f;
            reloadIn = anim.GetLength();
            anim.loopCycles = 0;
            if (!isShooting) { //Hackfix because of the crappy Delay
                return;
            }

            anim = GetShootAnim();
            anim.loopCycles = 0;
            unit.sprite.PlayAnim("Shoot");
        } else {
            // Non-bullet fire has no reload step, so the next shot time is picked at once.
            CalcNextShotTime();
            UVAnimation anim = GetShootAnim();
            if (anim != null) {
                anim.loopCycles = -1;
                if (!isShooting) { //Hackfix because of the crappy Delay
                    return;
                }
                unit.sprite.DoAnim(anim);
            }
        }
    }

    /// <summary>
    /// Same as Shoot, but the damage lands at once and the animation starts only after animDelay
    /// seconds; isShooting is checked after the wait so a unit that stopped shooting meanwhile does
    /// not animate.
    /// </summary>
    public virtual IEnumerator ShootCor(float animDelay) {
        if (shotCount <= 0) { //This should never happen
            EndShoot();
            yield break;
        }
        Bunker.Hit(unit.prototype.baseDamage);

        if (!targetReached && !blocked) {
            shotCount--;
        }

        if (unit.prototype.fireType == UnitFireTypeEnum.Bullet) {
            UVAnimation anim = GetShootAnim();

            nextShotIn = 999f;
            reloadIn = anim.GetLength();
            anim.loopCycles = 0;
            if (animDelay > 0) {
                yield return new WaitForSeconds(animDelay);
            }
            if (!isShooting) { //Hackfix because of the crappy Delay
                yield break;
            }
            anim = GetShootAnim();
            anim.loopCycles = 0;
            unit.sprite.PlayAnim("Shoot");
        } else {
            CalcNextShotTime();
            UVAnimation anim = GetShootAnim();
            if (anim != null) {
                anim.loopCycles = -1;
                if (animDelay > 0) {
                    yield return new WaitForSeconds(animDelay);
                }
                if (!isShooting) { //Hackfix because of the crappy "Delay"    
                    yield break;
                }
                unit.sprite.DoAnim(anim);
            }
        }
    }

    /// <summary>
    /// Returns false only when the unit has reached its target. With a Close animation,
    /// MoveDelegate runs when it completes; otherwise it runs at once.
    /// </summary>
    public virtual bool StartMove() {
        if (targetReached) {
            return false;
        }

        if (SMUtils.HasAnim(unit.sprite, "Close")) {
            unit.sprite.DoAnim("Close");
            unit.sprite.SetAnimCompleteDelegate(MoveDelegate);
            isOpen = false;
        } else {
            MoveDelegate(unit.sprite);
        }

        return true;
    }

    /// <summary>
    /// Returns false only when the unit is too high to fire.
    /// </summary>
    public virtual bool StartShoot() {
        if (isShooting) { //Hackfix because of the crappy delay
            return true;
        }
        // With a screen height of 800 the limit is 320, so a unit at y 300 with a sprite height of
        // 40 reaches 340 and is too early.
        if (unit.transform.position.y + unit.sprite.height >= ScreenInfo.Height / 2.5f) {
            tooEarlyToShoot = true;
            return false;
        }
        tooEarlyToShoot = false;

        // A unit that already prepared goes straight to PrepareDelegate; otherwise Open plays once
        // with PrepareDelegate on completion, and an already open unit that still needs to prepare
        // does nothing here.
        if (SMUtils.HasAnim(unit.sprite, "Open")) {
            if (!shouldPrepare) { // Hackfix 
                PrepareDelegate(unit.sprite);
            } else if (!isOpen) {
                unit.sprite.DoAnim("Open");
                unit.sprite.SetAnimCompleteDelegate(PrepareDelegate);
                isOpen = true;
            }
        } else {
            PrepareDelegate(unit.sprite);
        }
        return true;
    }

    /// <summary>
    /// Runs as the Close completion callback or directly: clears the callback, restores moving
    /// state for this unit and its group parent, and calls Move once only when the unit was not
    /// already moving.
    /// </summary>
    public virtual void MoveDelegate(SpriteBase sprite) {
        unit.sprite.SetAnimCompleteDelegate(null);
        string randomAnim = unit.RandomMoveAnim();
        if (randomAnim != null) {
            // A random start frame keeps units playing the same animation out of step.
            int randomFrame = Random.Range(0, SMUtils.GetAnimLength(unit.sprite, randomAnim));
            unit.sprite.PlayAnim(randomAnim, randomFrame);
        }
        blocked = false;
        bool wasMoving = isMoving;
        isMoving = true;

        if (unit.parent != null && unit.parent.activity != null) {
            unit.parent.activity.blocked = false;
            unit.parent.activity.isMoving = true;
        }
        if (!wasMoving) {
            Move();
        }
    }

    //Prepare For Shooting
    public virtual void PrepareDelegate(SpriteBase sprite) {
        // Keeps a second Open completion or direct call from restarting the countdown.
        if (isPreparing) {
            return;
        }

        unit.sprite.SetAnimCompleteDelegate(null);

        prepareTime = unit.prototype.prepareShootTime;
        shotCount = unit.prototype.shotCount;
        isPreparing = true;
        if (unit.parent != null && unit.parent.activity != null) {
            unit.parent.activity.isPreparing = true; //Hackfix because of crappy KamikazeActivity
        }
        if (!shouldPrepare) {
            ShootDelegate(sprite);
        } else {
            nextShotIn = 0;
            if (unit.sprite != null) {
                unit.sprite.StopAnim(); //Freeze shoot animation for now
            }
        }

        shouldPrepare = false;
    }

    /// <summary>
    /// nextShotIn of 0 makes the first shot fire on the next countdown tick in the subclass Update.
    /// </summary>
    public virtual void ShootDelegate(SpriteBase sprite) {
        isPreparing = false;
        isShooting = true;
        if (unit.parent != null && unit.parent.activity != null) {
            unit.parent.activity.isPreparing = false; //Hackfix because of crappy KamikazeActivity
            unit.parent.activity.isShooting = true;
        }
        nextShotIn = 0;
        if (unit.sprite != null) {
            unit.sprite.SetAnimCompleteDelegate(null);
        }
    }

    /// <summary>
    /// Runs when reloadIn expires after a bullet shot: schedules the next shot and, if still
    /// shooting, stops the shoot animation. A group has no sprite of its own, so its members'
    /// animations are stopped instead.
    /// </summary>
    public virtual void ReloadDelegate(SpriteBase sprite) {
        CalcNextShotTime();
        if (!isShooting) {
            return;
        }
        if (unit.prototype.fireType == UnitFireTypeEnum.Bullet) {
            if (unit.sprite != null) {
                unit.sprite.StopAnim();
            } else if (unit.isGroup) {
                UnitGroup grp = unit as UnitGroup;
                foreach (BaseUnit member in grp.members) {
                    member.sprite.StopAnim();
                }
            }
        }
    }

    /// <summary>
    /// Bullet units wait the prototype's reloadTime; others wait damageFrequency times 0.8 to 1.2,
    /// since integer Random.Range(8, 13) returns 8 to 12, so a damageFrequency of 2 gives 1.6 to
    /// 2.4 seconds.
    /// </summary>
    public virtual void CalcNextShotTime() {
        if (unit.prototype.fireType == UnitFireTypeEnum.Bullet) {
            nextShotIn = unit.prototype.reloadTime;
        } else {
            nextShotIn = unit.prototype.damageFrequency * Random.Range(8, 13) / 10;
        }

        // A shotCount below zero ends shooting only for a unit still advancing.
        if (shotCount < 0 && !targetReached && !blocked) {
            EndShoot();
        }

        if (unit.parent != null && unit.parent.activity != null) {
            unit.parent.activity.nextShotIn = nextShotIn;
        }
    }

    /// <summary>
    /// Ending also propagates up to the group's activity.
    /// </summary>
    public virtual void EndShoot() {
        isPreparing = false;
        isShooting = false;
        if (unit.parent != null && unit.parent.activity != null) {
            unit.parent.activity.EndShoot();
        }
    }

    public virtual void StartIdle() {
        isMoving = false;
        isShooting = false;
        blocked = true;
        UnitGroup grp = unit as UnitGroup;
        if (grp != null) {
            for (int i = 0; i < grp.members.Count; i++) {
                grp.members[i].sprite.StopAnim();
            }
        } else {
            unit.sprite.StopAnim();
        }
    }

    /// <summary>
    /// blockedTime is reset only on the first call, so repeated calls from CheckObstacle do not
    /// extend the wait. The unit fires if it can and otherwise idles, and is marked blocked and not
    /// moving either way.
    /// </summary>
    public virtual void StartBlocked() {
        if (!blocked) {
            blockedTime = BLOCK_TIME;
        }

        if (unit.sprite != null) {
            unit.sprite.StopAnim();
        }

        if (!StartShoot()) {
            StartIdle();
        }
        blocked = true;
        isMoving = false;
    }

    public virtual void EndBlocked() {
        EndShoot();
        StartMove();
    }

    public virtual UVAnimation GetShootAnim() {
        return SMUtils.GetAnim(unit.sprite, "Shoot");
    }

    /// <summary>
    /// Returns every flag and timer to the spawned state, picks a new stop height between 0.21 and
    /// 0.4 of the screen and starts moving.
    /// </summary>
    public virtual void Reset() {
        targetReached = false;
        blocked = false;

        tooEarlyToShoot = true;

        shouldPrepare = true;
        isMoving = true;

        isShooting = false;
        isPreparing = false;
        isReloading = false;
        targetReached = false;

        shotCount = 0;
        lifeTime = 0;
        prepareTime = 0;
        reloadTime = 0;
        nextShotIn = 0;
        blockedTime = 0;
        reloadIn = 0;
        checkCollidingIn = 2;
        checkCollidingFreq = 2;

        isOpen = false;

        finalPoint = Random.Range(0.21f, 0.4f);

        // Sets an initial nextShotIn; shotCount is 0 here, so this does not end shooting.
        CalcNextShotTime();
        StartMove();
    }

    public void ResetLifeTime() {
        lifeTime = 0;
    }

    public virtual void CopyFrom(BaseUnitActivity other) {
        this.type = other.type;
    }

    /// <summary>
    /// Only active objects lower on screen than this unit, in its downward path, are tracked, and
    /// units sharing this unit's group parent are ignored.
    /// </summary>
    public virtual void OnCollisionEnter(GameObject obj) {
        BaseUnit collidingWith = obj.GetComponent<BaseUnit>();
        if (obj.active && obj.transform.position.y < unit.transform.position.y) {
            if (collidingWith != null) {
                if (collidingWith.parent == null || collidingWith.parent != unit.parent) {
                    colliding.Add(obj);
                }
            } else {
                colliding.Add(obj);
            }
        }
    }

    public virtual void OnCollisionExit(GameObject obj) {
        colliding.Remove(obj);
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not skip the next entry, dropping inactive objects and dead
    /// enemies. An exception ends the sweep quietly, leaving the rest for the next pass.
    /// </summary>
    public virtual void CheckColliding() {
        try {
            for (int i = colliding.Count - 1; i >= 0; i--) {
                GameObject go = colliding[i];
                if (!go.active) {
                    colliding.RemoveAt(i);
                } else if (go.tag == "Enemy" && go.GetComponent<BaseUnit>().dead) {
                    colliding.RemoveAt(i);
                }
            }
        } catch (System.Exception) {
        }
    }
}
