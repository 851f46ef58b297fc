/*
 * Steers a group in a straight line from a random start toward a random point on the bottom edge,
 * and blows up every kamikaze member once the group drops to 15% of the screen height. Reset picks
 * the target and start, aiming all members along the same direction. Update moves the group and
 * its enabled members each frame, or, once shooting, fires on its own timer derived from the
 * leader's damageFrequency.
 */
using UnityEngine;

public class GroupKamikazeActivity : GroupActivity {

    /// <summary>
    /// Hides the inherited nextShotIn: Update and Reset use this copy, while inherited methods such
    /// as CalcNextShotTime write the base field.
    /// </summary>
    float nextShotIn;
    public Vector3 targetVector = new Vector3();

    public GroupKamikazeActivity(BaseUnit unit) : base(unit) {
    }

    public override void Update() {
        base.Update();

        if (isMoving) {
            Move();
            CheckObstacle();
        } else if (isShooting) {
            nextShotIn -= Time.deltaTime;
            if (nextShotIn <= 0) {
                Shoot();
                // Next shot in 0.8 to 1.2 times the leader's damageFrequency.
                nextShotIn = firstMember.prototype.damageFrequency * Random.Range(8, 13) / 10;
            }

            if (blocked) {
                CheckObstacle();
            }
        } else {
            CheckObstacle();
        }
    }

    /// <summary>
    /// Each enabled member runs its own activity's Move, then the group's transform follows.
    /// </summary>
    public override void Move() {
        for (int i = 0; i < grp.members.Count; i++) {
            if (grp.members[i].enabled) {
                grp.members[i].activity.Move();
            }
        }
        parent.position += unit.moveVector * firstMember.Speed * Time.deltaTime;

        float normY = Mathf.InverseLerp(-ScreenInfo.Height / 2, ScreenInfo.Height / 2, parent.position.y);

        // 0.15 of the height above the bottom: with a height of 800, y at or below -280.
        if (normY <= 0.15f) {
            isMoving = false;
            Explode();
        }
        // Near a side edge and heading outward, the group and its enabled members all turn
        // straight down.
        if ((parent.position.x < -ScreenInfo.Width / 2.3f && unit.moveVector.x < 0) ||
            (parent.position.x > ScreenInfo.Width / 2.3f && unit.moveVector.x > 0)) {
            unit.moveVector = Vector3.down;
            for (int i = 0; i < grp.members.Count; i++) {
                if (grp.members[i].enabled) {
                    grp.members[i].moveVector = unit.moveVector;
                }
            }
        } else if (parent.position.y < -ScreenInfo.Height / 2 ||
            parent.position.x < -ScreenInfo.Width / 2 || parent.position.x > ScreenInfo.Width / 2) {
            grp.SetActive(false);
            GameManager.OutOfScreen(grp);
        }
    }

    public void Explode() {
        for (int i = 0; i < grp.members.Count; i++) {
            KamikazeActivity member = grp.members[i].activity as KamikazeActivity;
            if (member != null) {
                member.Explode();
                i--;
            }
        }
        // One explosion sound for the whole group, with pitch varied between 0.8 and 1.2.
        SoundManager.PlaySound("vehicle_explode", Random.Range(0.8f, 1.2f));
    }

    public override void Reset() {
        base.Reset();
        // Target is a random x within Width/2.5 of centre on the bottom edge.
        float x = Random.Range(-ScreenInfo.Width / 2.5f, ScreenInfo.Width / 2.5f);
        float y = -ScreenInfo.Height / 2;
        targetVector.Set(x, y, unit.moveVector.z);

        Vector3 pos = parent.position;
        // Start x lies within a quarter width of the target, is clamped inside Width/2.3 and is
        // mirrored onto the target's side: with width 1000 and target x 100, a draw of -50 becomes
        // 50.
        pos.x = Random.Range(targetVector.x - ScreenInfo.Width / 4, targetVector.x + ScreenInfo.Width / 4);
        pos.x = Mathf.Min(Mathf.Max(pos.x, -ScreenInfo.Width / 2.3f), ScreenInfo.Width / 2.3f);
        if (Mathf.Sign(pos.x) != Mathf.Sign(targetVector.x)) {
            pos.x = -pos.x;
        }
        parent.position = pos;

        // Direction toward the target, normalized so Speed alone sets the pace.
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
