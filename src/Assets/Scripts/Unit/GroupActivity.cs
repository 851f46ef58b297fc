/*
 * Drives a UnitGroup as one unit: the group's own transform moves and decides when to stop, while
 * shooting, blocking and move starts are passed to each member's activity. A leader, the first
 * member alive and enabled, supplies the movement speed and the shot timers the group copies.
 * Reset links the group, resets every member and gives members a stop height 0.1 below the
 * group's.
 */
using UnityEngine;

public class GroupActivity : BaseUnitActivity {

    protected BaseUnit firstMember;
    protected UnitGroup grp;

    public GroupActivity(BaseUnit unit) : base(unit) {
        grp = unit as UnitGroup;
        if (grp == null) {
            throw new System.ArgumentException("Only UnitGroups can use GroupActivity!");
        }

        // members[0] becomes the leader; Update moves that role on when the leader dies or is
        // disabled.
        firstMember = grp.members[0];
    }

    public override void Update() {
        base.Update();

        // Picks the first living, enabled member as the new leader; if none qualifies, the old
        // leader stays.
        if (firstMember.dead || !firstMember.enabled) {
            for (int i = 0; i < grp.members.Count; i++) {
                if (!grp.members[i].dead && grp.members[i].enabled) {
                    firstMember = grp.members[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Unlike the base Move, this has no early exit at the target, and it marks every member as
    /// stopped when the group reaches its stop height.
    /// </summary>
    public override void Move() {
        parent.position += unit.moveVector * firstMember.Speed * Time.deltaTime;

        float normY = Mathf.InverseLerp(-ScreenInfo.Height / 2, ScreenInfo.Height / 2, parent.position.y);

        if (normY <= finalPoint) {
            isMoving = false;
            targetReached = true;
            for (int i = 0; i < grp.members.Count; i++) {
                grp.members[i].activity.isMoving = false;
                grp.members[i].activity.targetReached = true;
            }
        }
        // Each step re-arms every member's prepare phase, as the base Move does for a single unit.
        for (int i = 0; i < grp.members.Count; i++) {
            grp.members[i].activity.shouldPrepare = true;
        }
        unit.UpdateScale();
        if ((parent.position.x < -ScreenInfo.Width / 2.3f && unit.moveVector.x < 0) ||
            (parent.position.x > ScreenInfo.Width / 2.3f && unit.moveVector.x > 0)) {
            unit.moveVector = Vector3.down;
        } else if (parent.position.y < -ScreenInfo.Height / 2 ||
            parent.position.x < -ScreenInfo.Width / 2 || parent.position.x > ScreenInfo.Width / 2) {
            grp.SetActive(false);
            GameManager.OutOfScreen(grp);
        }
    }

    /// <summary>
    /// Each member fires and deals its own damage; the group then copies the leader's timers so its
    /// own countdowns follow the leader's.
    /// </summary>
    public override void Shoot() {
        for (int i = 0; i < grp.members.Count; i++) {
            grp.members[i].activity.Shoot();
        }

        reloadIn = firstMember.activity.reloadIn;
        nextShotIn = firstMember.activity.nextShotIn;
    }

    /// <summary>
    /// Returns true only if every member agreed to move. The null check covers base.Reset calling
    /// this from the base constructor before grp is set.
    /// </summary>
    public override bool StartMove() {
        if (targetReached) {
            return false;
        }
        if (grp == null || grp.members == null) {
            return true;
        }
        bool allMoving = true;

        for (int i = 0; i < grp.members.Count; i++) {
            bool move = grp.members[i].activity.StartMove();
            allMoving = allMoving && move;

            // When the group is not shooting, a member still in its shoot state is stopped and put
            // back on its Move animation at a random frame.
            if (move && !isShooting && grp.members[i].activity.isShooting) {
                grp.members[i].activity.EndShoot();
                if (grp.members[i].sprite.GetCurAnim() == null || grp.members[i].sprite.GetCurAnim().name != "Move") {
                    int initFrame = Random.Range(0, SMUtils.GetAnimLength(grp.members[i].sprite, "Move"));
                    grp.members[i].sprite.PlayAnim("Move", initFrame);
                }
            }
        }
        return allMoving;
    }

    public override bool StartShoot() {
        bool allOpen = true;
        tooEarlyToShoot = false;

        for (int i = 0; i < grp.members.Count; i++) {
            // The call comes before the && so every member is asked even after one has failed.
            allOpen = grp.members[i].activity.StartShoot() && allOpen;
            // The group counts as too early if any member is.
            tooEarlyToShoot = tooEarlyToShoot || grp.members[i].activity.tooEarlyToShoot;
        }

        return allOpen;
    }

    public override void StartBlocked() {
        base.StartBlocked();
        for (int i = 0; i < grp.members.Count; i++) {
            grp.members[i].activity.StartBlocked();
        }
    }
    public override void EndBlocked() {
        base.EndBlocked();
        for (int i = 0; i < grp.members.Count; i++) {
            grp.members[i].activity.EndBlocked();
        }
    }

    public override void ShootDelegate(SpriteBase sprite) {
        base.ShootDelegate(sprite);
        //In unit group, sprite is null for the group
        for (int i = 0; i < grp.members.Count; i++) {
            grp.members[i].activity.ShootDelegate(grp.members[i].sprite);
        }
    }

    /// <summary>
    /// Runs from the base constructor before this class's constructor body, so it sets grp and
    /// firstMember itself.
    /// </summary>
    public override void Reset() {
        base.Reset();
        targetReached = false;
        blocked = false;
        finalPoint = Random.Range(0.21f, 0.4f);

        CalcNextShotTime();
        grp = unit as UnitGroup;
        if (grp == null) {
            throw new System.ArgumentException("Only UnitGroups can use GroupActivity!");
        }

        for (int i = 0; i < grp.members.Count; i++) {
            if (i == 0) {
                firstMember = grp.members[i];
            }
            grp.members[i].activity.Reset();
            // With a group finalPoint of 0.3, each member gets 0.2.
            grp.members[i].activity.finalPoint = finalPoint - 0.1f; //Hackfix so that they all stop
        }

        StartMove();
    }
}
