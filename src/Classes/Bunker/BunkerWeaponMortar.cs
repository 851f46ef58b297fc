/*
 * A bunker mortar that fires its shots as bursts of shells instead of single rounds. Shoot starts
 * a burst: it refills ammo and fires the first shell at the target. Update then fires one more
 * shell every 0.25 seconds at the stored bulletTarget until ammo runs out. SpawnBullet is the only
 * place a shell leaves the pool; it scatters the aim point, turns the shell about the bunker base
 * and counts down ammo.
 */
using System;
using UnityEngine;

public class BunkerWeaponMortar : BunkerWeapon
{
    public int ammo;

    /// <summary>
    /// Aim point of the current burst. SpawnBullet stores it before adding scatter, so later shells
    /// scatter around the first target rather than around each other.
    /// </summary>
    private Vector3 bulletTarget;

    public int maxAmmo = 5;

    public float nextBulletIn = 0.25f;

    protected override void Start()
    {
        base.Start();
        bunkerBase = transform.parent;
    }

    protected override void Update()
    {
        if (paused)
        {
            return;
        }
        nextShotIn -= Time.deltaTime;
        if (ammo > 0)
        {
            nextBulletIn -= Time.deltaTime;
            if (nextBulletIn < 0f)
            {
                nextBulletIn = 0.25f;
                SpawnBullet(bulletTarget);
            }
        }
    }

    protected override void InitBullets()
    {
        bullets = new ManagedSpritePool<Bullet>(5);
        bullets.SetSpriteManager(UnitFactory.BunkerSM);
        bullets.SetPrefab(bulletPrefab);
        bullets.SetParent(transform);
        bullets.Fill();
        foreach (Bullet bullet in bullets)
        {
            bullet.SetParentPool(bullets);
            bullet.SetDamage(damageInfantry, damageVehicle);
            bullet.SetRadius(customValue);
            bullet.hitSound = hitSound;
        }
    }

    public override bool Shoot(Transform tgt)
    {
        if (nextShotIn > 0f || tgt == null)
        {
            return false;
        }
        // With maxAmmo 5, this first shell drops ammo to 4, and Update fires the other four 0.25 s
        // apart.
        ammo = maxAmmo;
        target = tgt;
        SpawnBullet(tgt.position);
        ClearTarget();
        nextBulletIn = 0.25f;
        nextShotIn = shotFreq;
        return true;
    }

    public void SpawnBullet(Vector3 position)
    {
        Vector3 floatingTarget = default(Vector3);
        // Each axis is offset uniformly within ±dmgRadius/2, so with dmgRadius 2 a shell lands up
        // to 1 unit off in x and in y.
        floatingTarget.x = position.x + UnityEngine.Random.Range(-dmgRadius / 2f, dmgRadius / 2f);
        floatingTarget.y = position.y + UnityEngine.Random.Range(-dmgRadius / 2f, dmgRadius / 2f);
        floatingTarget.z = position.z;
        bulletTarget = position;
        Bullet bullet = bullets.Obtain();
        bullet.killIfOffscreen = false;
        bullet.SetOriginAndRot(bunkerBase.position, bunkerBase.rotation);
        Vector3 direction = floatingTarget - bunkerBase.position;
        direction.Normalize();
        // Vector3.Angle gives an unsigned 0–180° angle from straight up, and it is negated for
        // targets to the right of the base. For example, a target up and to the right at 45° gives
        // -45, which turns the shell the other way about the z axis.
        float rot = Vector3.Angle(Vector3.up, direction);
        if (floatingTarget.x > bunkerBase.position.x)
        {
            rot = -rot;
        }
        bullet.transform.RotateAround(bunkerBase.position, Vector3.forward, rot);
        bullet.SetTarget(floatingTarget);
        ammo--;
        SoundManager.PlaySound(fireSound, UnityEngine.Random.Range(0.8f, 1.2f));
    }
}
