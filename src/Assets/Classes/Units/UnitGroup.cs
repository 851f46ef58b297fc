using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A group of units that moves and fights together. The group has no sprite of its own; its trigger collider
/// covers its members, and what hits the group passes to a member (Hit). The group activity drives them.
/// </summary>
public class UnitGroup : BaseUnit {
	public List<BaseUnit> members = new List<BaseUnit>();
	public float memberSpacing = 40f;

	protected override void Start() {
		trans = transform;
	}

	protected override void Update() {
		base.Update();
		if (dead && enabled && members.Count == 0 && AllMembersGone()) {
			SetActive(false);
		}
	}

	List<BaseUnit> former = new List<BaseUnit>();

	bool AllMembersGone() {
		foreach (BaseUnit m in former) {
			if (m.enabled) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Takes count units of the type as members and gives the group the activity that fits them.
	/// </summary>
	public void Init(UnitNameEnum type, int count, float startAngle, SpriteManager spriteManager, bool forceNew) {
		members.Clear();
		former.Clear();
		for (int i = 0; i < count; i++) {
			BaseUnit member = UnitCache.GetElement(type, spriteManager, forceNew);
			member.parent = this;
			member.id = Random.Range(1, 9999999);
			members.Add(member);
			former.Add(member);
		}
		prototype = members[0].prototype;
		life = prototype.baseLife * count;
		speed = prototype.baseSpeed;
		ResetPosition();
		InitMembersPos((int)startAngle);

		activity = null;
		switch (prototype.activity) {
		case UnitActivityEnum.Kamikaze:
			activity = new GroupKamikazeActivity(this);
			break;
		case UnitActivityEnum.Shooting:
			activity = new GroupShootingActivity(this);
			break;
		case UnitActivityEnum.MovingAndShooting:
			activity = new GroupMovingAndShootingActivity(this);
			break;
		default:
			activity = new GroupMovingActivity(this);
			break;
		}
	}

	/// <summary>
	/// Lays the members out on a ring around the group, starting at startAngle degrees (a random angle when negative).
	/// </summary>
	public void InitMembersPos(int startAngle) {
		float angle = startAngle < 0 ? Random.Range(0f, 360f) : startAngle;
		float step = 360f / Mathf.Max(members.Count, 1);
		float radius = members.Count > 1 ? memberSpacing : 0f;
		for (int i = 0; i < members.Count; i++) {
			float a = (angle + i * step) * Mathf.Deg2Rad;
			Vector3 pos = transform.position;
			pos.x += Mathf.Cos(a) * radius;
			pos.y += Mathf.Sin(a) * radius * 0.6f;
			members[i].transform.position = pos;
		}
	}

	/// <summary>
	/// A member died: once none is left, the group is dead too.
	/// </summary>
	public void RemoveMember(BaseUnit member) {
		members.RemoveAll(m => ReferenceEquals(m, member));
		if (members.Count == 0 && !dead) {
			Die(null, null);
		}
	}

	/// <summary>A shot at the group hits its living member nearest to the bullet; a blast hits every living member inside its radius.</summary>
	public override int Hit(int damage, Gun gun, Bullet bullet, bool forceExplosion, float explX, float explY, float explRadius) {
		Vector3 from = bullet != null ? bullet.transform.position : forceExplosion ? new Vector3(explX, explY, 0) : transform.position;
		bool explosive = bullet != null && bullet.IsExplosive, blast = explosive || forceExplosion;
		float radius = explosive ? bullet.hitArea.radius : explRadius;
		BaseUnit target = null;
		float best = float.MaxValue;
		foreach (BaseUnit m in members.ToArray()) {
			Vector2 offset = m.transform.position - from;
			if (blast && !m.dead && offset.magnitude <= radius) {
				m.Hit(damage, gun, bullet, forceExplosion, explX, explY, explRadius);
			} else if (!blast && !m.dead && offset.sqrMagnitude < best) {
				best = offset.sqrMagnitude;
				target = m;
			}
		}
		if (target != null) {
			target.Hit(damage, gun, bullet, forceExplosion, explX, explY, explRadius);
		}
		int left = 0;
		foreach (BaseUnit m in members) {
			left += m.Life;
		}
		return left;
	}

	public override void Die(Gun gun, Bullet bullet, bool forceExplosion, float explX, float explY, float explRadius) {
		if (dead) {
			return;
		}
		dead = true;
		GameManager.Killed(this);
	}

	public override void ResetPosition() {
		transform.position = new Vector3(Random.value * ScreenInfo.Width * 0.9f - ScreenInfo.Width * 0.45f, ScreenInfo.Height / 2 + memberSpacing * 2, UnitSpawner.UNIT_Z);
	}

	public override void UpdateScale() {
		for (int i = 0; i < members.Count; i++) {
			members[i].UpdateScale();
		}
	}

	public override void Reset() {
		parent = null;
		dead = false;
		paused = false;
		nextShotIn = 0;
		fadingAfterDeath = false;
		deathAnimIn = -1;
		deathAnimStarted = false;
		delayedHit = false;
		members.Clear();
		activity = null;
		transform.rotation = Quaternion.identity;
	}
}
