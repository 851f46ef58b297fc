/*
 * Moves a group toward a random point between the screen's middle and a quarter height below it,
 * then stops there and runs the prepare and shoot cycle. Update moves and checks the target while
 * moving, counts prepareTime down into ShootDelegate, then nextShotIn down into Shoot, and keeps
 * checking obstacles while idle or blocked. Reset places the group and aims its members the same
 * way GroupKamikazeActivity does.
 */
using UnityEngine;

public class GroupMovingActivity : GroupActivity {

    public Vector3 targetVector = new Vector3();

    public GroupMovingActivity(BaseUnit unit) : base(unit) {
    }

    public override void Update() {
        base.Update();

        if (isMoving) {
            Move();
            CheckMoveTarget();
            CheckObstacle();
        }
        // The prepare phase started by PrepareDelegate ends here once prepareTime drops below
        // zero.
        if (isPreparing) {
            prepareTime -= Time.deltaTime;
            if (prepareTime < 0) {
                ShootDelegate(unit.sprite);
            }
        } else if (isShooting) {
            nextShotIn -= Time.deltaTime;
            if (nextShotIn <= 0) {
                Shoot();
            }
            // A blocked group short of its target keeps checking whether its path has cleared.
            if (blocked && !targetReached) {
                CheckObstacle();
            }
        } else {
            CheckObstacle();
        }
    }

    public void CheckMoveTarget() {
        // Within 20 units of the target (squared distance under 400) or already below it counts as
        // arrived; all members are stopped and the group starts shooting.
        if ((targetVector - parent.position).sqrMagnitude < 400 || parent.position.y < targetVector.y) {
            //Stop movement in groups and start firing
            isMoving = false;
            targetReached = true;
            for (int i = 0; i < grp.members.Count; i++) {
                grp.members[i].activity.isMoving = false;
                grp.members[i].activity.targetReached = true;
            }
            StartShoot();
        }
    }

    public override void Reset() {
        base.Reset();
        float x = Random.Range(-ScreenInfo.Width / 2.5f, ScreenInfo.Width / 2.5f);
        // Target y falls between the middle and a quarter height below it.
        float y = Random.Range(0, -ScreenInfo.Height / 4);
        targetVector.Set(x, y, unit.moveVector.z);

        Vector3 pos = parent.position;
        // Start x follows the same rules as in GroupKamikazeActivity, placed on the target's side
        // within a quarter width.
        pos.x = Random.Range(targetVector.x - ScreenInfo.Width / 4, targetVector.x + ScreenInfo.Width / 4);
        pos.x = Mathf.Min(Mathf.Max(pos.x, -ScreenInfo.Width / 2.3f), ScreenInfo.Width / 2.3f);
        if (Mathf.Sign(pos.x) != Mathf.Sign(targetVector.x)) {
            pos.x = -pos.x;
        }
        parent.position = pos;

        unit.moveVector.Set(targetVector.x - parent.position.x, targetVector.y - parent.position.y, unit.moveVector.z);
        unit.moveVector.Normalize();
        isMoving = true;

        blocked = false;
        nextShotIn = 0;

        for (int i = 0; i < grp.members.Count; i++) {
            grp.members[i].moveVector.Set(unit.moveVector.x, unit.moveVector.y, unit.moveVector.z);
        }
        grp.InitMembersPos(-1);

        StartMove();
    }
}
