/*
 * Drives a flamethrower burst without bullets. AutoShoot refills ammo, starts the particles and
 * sound, and enables the trigger colliders, which grow from zero width. Each Shoot call spends one
 * ammo and aims at the next point of a side-to-side sweep; when ammo runs out, StopShoot starts
 * the reload. FlameGunCollider reports enemies through Collide and Uncollide, which keep a queue
 * of unit ids. Update adds up each id's time in fire and deals damage each time it passes
 * hurtTime. While the gun turns, DelayColliders makes the colliders lag behind it and sum records
 * that lag.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Класс огнемета. Не использует класс Bullet. Для определения попадания
/// используется объект FlameGunCollider с триггером, в котором следит за тем, какие
/// юниты на него попали. Параметр hurtTime определяет, сколько секунд юнит должен находиться в огне,
/// чтобы получить урон.
/// 
/// Rotation:
/// 1) SetTarget - вызывается при каждом выстреле (назначение следующего направления)
/// 2) ClearTarget - вызывается для остановки огнемета (назначение нулевой цели)
/// 
/// </summary>
public class FlameGun : Gun
{
	public ParticleSystem flames;
    public Collider[] colliders;
    public float[] colliderWidths;
    public Transform collidersHolder;
    public string[] burningUnitsArr;

    public string status;
    public bool debug;

    public float hurtTime = 0.2f;
    public float shotSpeed = 0.1f;

    
    /// <summary>
    /// Ids of units touching the flame colliders; Collide adds each id at most once, and Update
    /// damages every id listed.
    /// </summary>
    public List<int> burningQueue = new List<int>();
    /// <summary>
    /// Ids of units that died in Update's damage loop; they are removed after that loop, because a
    /// List cannot be changed while foreach walks it.
    /// </summary>
    public List<int> toRemoveFromQueue = new List<int>();



    Vector3 tgt = new Vector3();
	/// <summary>
	/// Seconds each unit id has spent in fire since its last hit. Uncollide leaves the entry in
	/// place, so a unit that leaves and comes back resumes its count.
	/// </summary>
	Dictionary<int, float> burningUnits = new Dictionary<int, float>();
	/// <summary>
	/// Maps the ids in burningQueue to their unit objects; Collide fills it and StopShoot empties
	/// it.
	/// </summary>
	Dictionary<int, BaseUnit> units = new Dictionary<int, BaseUnit>();
	

    private Transform[] colliderTransforms;
    private Quaternion[] baseColliderRotations;
    private int ammo, maxAmmo;

    private float progress;
    /// <summary>
    /// Lag rotation applied so far to the first collider; collider i has turned sum*(i+1).
    /// </summary>
    private float sum;
    private float disableCollidersTime;

    private bool disableColliders;
    private bool isReloading;
    private bool shouldPlayFlames;
    private bool ammoChanged;
    /// <summary>
    /// Seconds since the colliders were enabled; the width animation runs only while this is below
    /// maxGrowTime.
    /// </summary>
    private float growTime;
    private int collidersSign = 1;

    private bool shouldDelayColliders = true;
    private int fakeAmmo = 3;
    private float maxGrowTime = 0.5f;
    private AudioSource sound;
    private float soundTime;

    protected override void Start()
    {
		base.Start();

		flames.Stop();

        // Заполняем массив трансформов и углов поворота коллайдеров
        colliderTransforms = new Transform[colliders.Length];
        baseColliderRotations = new Quaternion[colliders.Length];
        colliderWidths = new float[colliders.Length];
        int i = 0;
        foreach (Collider col in colliders) {
            col.enabled = false;
            colliderTransforms[i] = col.transform;
            colliderWidths[i] = col.transform.localScale.x;
            baseColliderRotations[i] = new Quaternion(0, 0, 0, 0);
            Quaternion q = colliderTransforms[i].localRotation;
            baseColliderRotations[i].Set(q.x, q.y, q.z, q.w);
            
            i++;
        }

        if(transform.position.x > 0)
            collidersSign = -1;

        SetDefaultTarget();

    }

    protected override void Update()
    {
		base.Update();
        if (paused)
            return;

        // At growTime 0.25 with maxGrowTime 0.5, w is 0.5, so each collider is drawn at half its
        // stored width.
        growTime += Time.deltaTime;
        if (growTime < maxGrowTime) {
            float w = growTime / maxGrowTime;

            for (int i = 0; i < colliders.Length; i++) {
                Vector3 sc = colliderTransforms[i].localScale;
                sc.x = w * colliderWidths[i];
                colliderTransforms[i].localScale = sc;
            }
        }
        
		// When the total passes hurtTime it resets to zero and the unit takes infantry or vehicle
		// damage. With hurtTime 0.2, a unit standing in the fire is hit about five times a second.
		foreach (int u in burningQueue) {
			float a = 0;
			burningUnits.TryGetValue(u, out a);
			a += Time.deltaTime;
			if (a > hurtTime) {
				a = 0;		
				
				BaseUnit unit=units[u];
				if(unit.Type==UnitTypeEnum.Infantry)
					unit.Hit(damageInfantry, this);
				else
					unit.Hit(damageVehicle, this);
				
				if (unit.dead) {
					burningUnits.Remove(u);
					toRemoveFromQueue.Add(u);
				}
			}
			// For a unit that just died, this writes a zero entry back, which is why the loop
			// below removes the id from burningUnits as well.
			burningUnits[u] = a;
		}
        foreach (int u in toRemoveFromQueue) {
            burningQueue.Remove(u);
            burningUnits.Remove(u);
        }
        toRemoveFromQueue.Clear();

        if (debug) {
            burningUnitsArr = new string[burningUnits.Count];
			int i=0;
            foreach (int u in burningUnits.Keys) {
                burningUnitsArr[i]=(u.ToString() + ":" + burningUnits[u].ToString("0.00") + "(" + units[u].Life + "), \n");
				i++;
            }
        }
        // currentAngle - prevAngle is this frame's turn, which the colliders partly counter so the
        // flame trails the nozzle.
        if (targeting && shouldDelayColliders)
            DelayColliders(currentAngle - prevAngle);

        
        
        if (disableColliders) {
            disableCollidersTime -= Time.deltaTime;
            if (disableCollidersTime < 0)
                DisableColliders();
        }

        if (isReloading) {
            // The ratio falls from 1 as nextShotIn counts down from shotFreq. Once it is negative,
            // the reload bar hides and the ready sound plays, except in the tutorial.
            float reloadProgress = nextShotIn / shotFreq;
            if (reloadProgress < 0) {
                if (reloading != null) reloading.HideReloading();

                if (StateManager.CurrentState.Type() != StateManager.TUTORIAL)
                    SoundManager.PlaySound("flame_ready", 1);

                isReloading = false;
            } else if (reloading != null)
                reloading.SetProgress(reloadProgress);
        }
    }

    /// <summary>
    /// Вызывается в апдейте, когда идет отклонение огнемета
    /// задерживает повороты коллайдеров для улучшения внешнего вида
    /// </summary>
    /// <param name="angleDelta"></param>
    public void DelayColliders(float angleDelta) {
        // Acts only while progress is between 0.4 and 1.9, turning collider i by (i+1) times the
        // base amount. Example: a = 2 at progress 1.0 gives +1.5 and then -1, a net +0.5 per
        // (i+1), and sum grows by 0.5.
        for (int i = 0; i < colliderTransforms.Length; i++) {
            if (progress < 1.9f && progress > 0.4f) {
                float a = angleDelta;
                if (progress>= 0.99f && progress<=1.2f) {
                    colliderTransforms[i].RotateAround(transform.position, Vector3.forward, 0.75f * a * (i+1));
                    if (i == 0)
                        sum += 0.75f * a;
                }
                if (progress < 0.9f)
                    a *= 1.5f;

                colliderTransforms[i].RotateAround(transform.position, Vector3.forward, -0.5f * a * (i+1));
                if (i == 0)
                    sum += -0.5f * a;
            }
        }
    }

    public void ResetColliderRotations() {
        for (int i = 0; i < colliderTransforms.Length; i++) {
            // Uses the same (i+1) factor as DelayColliders, so -sum*(i+1) cancels all lag built up
            // since the last reset.
            colliderTransforms[i].RotateAround(transform.position, Vector3.forward, -sum * (i+1));
        }
        sum = 0;
    }

    public void DisableColliders() {
        foreach (Collider c in colliders)
            c.enabled = false;

        burningUnits.Clear();
        burningQueue.Clear();
        disableColliders = false;
        // The value 999 keeps Update's growth step from rescaling the disabled colliders.
        growTime = 999;
    }

    public override void AutoShoot()
    {
        nextShotIn = 0;
        fakeAmmo = 3;
        shouldDelayColliders = true;
        ammoChanged = false;
        ammo = maxAmmo;
        // ammo equals maxAmmo here, so progress is 2 and the first aim is the start of the sweep.
        SetNextTarget();

        flames.Play();
        burningUnits.Clear();
        burningQueue.Clear();

        int i = 0;
        foreach (Collider col in colliders) {
            col.enabled = true;
            Vector3 sc = colliderTransforms[i].localScale;
            sc.x = 0;
            colliderTransforms[i].localScale = sc;
            i++;
        }
        growTime = 0;

        ResetColliderRotations();

        // The previous burst's source is freed first. LastAudioSource must be read right after
        // PlaySoundDontFree so that Pause and StopSound hold the new source.
        if (sound != null)
            SoundManager.FreeSound(sound);

        SoundManager.PlaySoundDontFree("flame_gun_1", 1);
        sound = SoundManager.LastAudioSource;
        
    }

    protected override void UpdateShot()
    {
        if (nextShotIn <= 0)
            Shoot();
        else
        {
            recoilTime+=Time.deltaTime;
            // Recoil eases from recoilAmount to 0 over shotFreq; only the change since the last
            // frame is applied.
            float newRecoil = Mathf.Lerp(recoilAmount, 0, recoilTime / shotFreq);

            if (barrelTransform != null)
                barrelTransform.Translate(recoilDirection * (newRecoil - currentRecoil), Space.Self);
            currentRecoil = newRecoil;
        }
    }

    public void Collide(BaseUnit unit) {
        // OnTriggerStay calls this every physics step, so a unit still inside is added again after
        // the lists are cleared.
        if (unit == null || unit.parent != null) return;
        if (!burningQueue.Contains(unit.id)) {
            burningQueue.Add(unit.id);
			units[unit.id] = unit;
        }
    }

    public void Uncollide(BaseUnit unit) {
        if (unit == null || unit.parent != null) return;
        if (burningQueue.Contains(unit.id)) {
            burningQueue.Remove(unit.id);
        }
    }

    public override void Shoot(bool withBullet)
    {
        // With maxAmmo 20 there are 20 retargets, and the 21st call, with ammo at -1, stops the
        // burst.
        ammo--;
        if (ammo < 0)
            StopShoot();
        else
        {
            SetNextTarget();
            nextShotIn = shotSpeed;
        }
    }

    public void StopShoot()
    {
        ClearTarget();
        nextShotIn = shotFreq;
        flames.Stop();
        disableColliders = true;
        // The colliders stay active for 0.9 s after the flames stop, so units the triggers report
        // again in that time still burn.
        disableCollidersTime = 0.9f;
        isReloading = true;
        if (reloading != null)
            reloading.ShowReloading();

		units.Clear();
		burningQueue.Clear();
		burningUnits.Clear();
		toRemoveFromQueue.Clear();
	}

    public void StopSound() {
        if (sound != null)
            sound.Stop();
    }
    public void SetDefaultTarget()
    {
        tgt = transform.position;

        // p is fixed at 2, so the else branch runs with t = 1 and tgt.x becomes -s*Width/3.
        float s = Mathf.Sign(tgt.x);
        float p = 2;

        if (p <= 1)
            tgt.x = Mathf.Lerp(-s * ScreenInfo.Width / 3, s * ScreenInfo.Width / 3, p * 1f);
        else
            tgt.x = Mathf.Lerp(s * ScreenInfo.Width / 3, -s * ScreenInfo.Width / 3, (p - 1) * 1f);


        tgt.y = 0;
        SetTarget(tgt);
        targeting = false;

        // Turns at once by the remaining angle and records it as current, so no animated sweep
        // follows.
        transform.RotateAround(bunkerBase.position, Vector3.forward, targetAngle - currentAngle);
        ClearTarget();

        currentAngle = targetAngle;
    }

    /// <summary>
    /// Назначает цель, к которой огнемет будет отклоняться
    /// </summary>
    public void SetNextTarget()
    {
        tgt = transform.position;

        float s = Mathf.Sign(tgt.x);

        // progress goes from 2 at full ammo to 0 when empty. With s = 1, progress 2 aims at -W/3,
        // 1 aims at W/2, and 0 aims back at -W/3.
        progress = ammo * 2f / maxAmmo;


        if (progress <= 1)
            tgt.x = Mathf.Lerp(-s * ScreenInfo.Width / 3, s * ScreenInfo.Width / 2, progress * 1f);
        else
            tgt.x = Mathf.Lerp(s * ScreenInfo.Width / 2, -s * ScreenInfo.Width / 3, (progress - 1) * 1f);


        tgt.y = 0;
        SetTarget(tgt);
    }

    public void SetNextTarget_()
    {
        tgt = transform.position;

        float s = Mathf.Sign(tgt.x);

        float lastProgress = progress;

        progress = ammo * 2f / maxAmmo;

        if (progress < 1 && lastProgress >= 1) {
            ResetColliderRotations();
        }
        if (progress <= 1)
        {
            // Between progress 0.5 and 1, ammo is given back while fakeAmmo lasts, which stretches
            // this stretch of the sweep by up to three shots.
            if (progress > 0.5f && !ammoChanged) {
				
				if(fakeAmmo>0 && progress<1){
					ammo++;
					fakeAmmo--;
				}

                tgt.x = Mathf.Lerp(-s * ScreenInfo.Width / 3, s * ScreenInfo.Width / 3, progress * 1f);

                if (progress <= 0.4f) ammoChanged = true;
            } else
            {
                ResetColliderRotations();
                shouldDelayColliders = false;
                // Mathf.Lerp clamps t, so from progress 0.1 down the aim stays at -s*W/3.
                tgt.x = Mathf.Lerp(-s * ScreenInfo.Width / 3, s * ScreenInfo.Width / 3, progress-0.1f);
            }
        }
        else
        {
            tgt.x = Mathf.Lerp(s * ScreenInfo.Width / 3, -s * ScreenInfo.Width / 3, (progress - 1) * 1f);
        }
        tgt.y = 0;
        SetTarget(tgt);
    }

    public override void SetItemParams(ShopItem it)
    {
        base.SetItemParams(it);

        if (item == null) return;

        itemLevel = PlayerInfo.GetItemLevel(item.id, slot);
        // A negative level becomes 0, and the item value is truncated to int. Setting ammo to 0
        // lets CanAutoShoot pass once nextShotIn is not positive.
        if (itemLevel < 0) itemLevel = 0;
        maxAmmo = (int)item.ValueAtLevel(itemLevel);
        ammo = 0;
    }

    public override bool CanAutoShoot
    {
        get
        {
            return ammo <= 0 && nextShotIn <= 0;
        }
    }

    public override void Pause()
    {
        base.Pause();
        if (flames.isPlaying && ammo>0)
        {
            flames.Pause();
            shouldPlayFlames = true;
        }

        if (sound != null) {
            // Playback time is saved because Unpause restarts the source with Play and then
            // restores the time.
            soundTime = sound.time;
            sound.Pause();
        }
    }

    public override void Unpause()
    {
        base.Unpause();
        if (shouldPlayFlames)
        {
            flames.Play();
            shouldPlayFlames = false;
            if (sound != null) {
                sound.Play();
                sound.time = soundTime;
            }
        }
    }

    public override void InitSounds()
    {
        fireSound = null;
        hitSound = null;        
    }
}
