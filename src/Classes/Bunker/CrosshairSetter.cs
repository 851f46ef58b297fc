/*
 * Turns a touch position into a target for one of the bunker's crosshairs. CheckAtPosition moves a
 * trigger collider to the point and enables it, and OnTriggerEnter collects each collider that
 * enters. After checkLimit seconds, Update calls SetTarget, which disables the collider and picks
 * the nearest medal, enemy and button among the colliders collected. A medal wins outright and is
 * collected; otherwise the pause button check runs and the nearest living enemy is handed to a
 * crosshair chosen by GetCrosshair. The four search helpers walk the crosshairs round-robin from
 * the cursors currentCKM and currentPCKM, so repeated taps spread across the guns instead of
 * always landing on the first.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrosshairSetter : MonoBehaviour
{
    public Crosshair[] crosshairs;

    public Collider crsCollider;

    /// <summary>
    /// The transform last given to a crosshair. Crosshair.ClearTarget resets it through LastTarget.
    /// </summary>
    public Transform lastTarget;

    private float checkTime;

    private float checkLimit = 0.1f;

    private int current;

    /// <summary>
    /// Round-robin cursors for the two gun families. The value -1 makes the first search start at
    /// index 0.
    /// </summary>
    private int currentCKM = -1;

    private int currentPCKM = -1;

    private static CrosshairSetter _instance;

    private List<Transform> possibleTargets = new List<Transform>();

    /// <summary>
    /// Static access to the live setter. Reading returns null when there is no instance, but
    /// writing assumes Awake has run.
    /// </summary>
    public static Transform LastTarget
    {
        get
        {
            return (_instance == null) ? null : _instance.lastTarget;
        }
        set
        {
            _instance.lastTarget = value;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        crsCollider.enabled = false;
    }

    private void Update()
    {
        if (crsCollider.enabled)
        {
            checkTime += Time.deltaTime;
            // checkTime is reset only in CheckAtPosition. SetTarget disables the collider, which
            // keeps this from firing again until the next check.
            if (checkTime > checkLimit)
            {
                SetTarget();
            }
        }
    }

    public void CheckAtPosition(Vector3 pos)
    {
        transform.position = pos;
        crsCollider.enabled = true;
        checkTime = 0f;
        // Candidates from an earlier check are dropped, so only colliders that enter during this
        // window count.
        possibleTargets.Clear();
    }

    private void OnTriggerEnter(Collider other)
    {
        possibleTargets.Add(other.transform);
    }

    private void SetTarget()
    {
        crsCollider.enabled = false;
        Transform enemyTarget = null;
        Transform medalTarget = null;
        Transform buttonTarget = null;
        BaseUnit enemyUnit = null;
        BaseUnit chosenUnit = null;
        // Squared distances are compared, so the 99999 sentinel admits candidates within about 316
        // units.
        float enemyDist = 99999f;
        float medalDist = 99999f;
        float buttonDist = 99999f;
        for (int i = 0; i < possibleTargets.Count; i++)
        {
            Vector3 offset = possibleTargets[i].position - transform.position;
            float sqrMagnitude = offset.sqrMagnitude;
            if (possibleTargets[i].tag == "Enemy")
            {
                enemyUnit = possibleTargets[i].GetComponent<BaseUnit>();
                // Dead enemies still inside the trigger are skipped. The GetComponent result is
                // read without a null check, so each Enemy-tagged object needs a BaseUnit.
                if (!enemyUnit.dead && sqrMagnitude < enemyDist)
                {
                    enemyTarget = possibleTargets[i];
                    chosenUnit = enemyUnit;
                    enemyDist = sqrMagnitude;
                }
            }
            if (possibleTargets[i].tag == "Medal" && sqrMagnitude < medalDist)
            {
                medalTarget = possibleTargets[i];
                medalDist = sqrMagnitude;
            }
            if (possibleTargets[i].tag == "Button" && sqrMagnitude < buttonDist)
            {
                buttonTarget = possibleTargets[i];
                buttonDist = sqrMagnitude;
            }
        }
        // A medal beats any enemy. Tapping a spot that holds both collects the medal and assigns
        // no crosshair.
        if (medalTarget != null)
        {
            medalTarget.GetComponent<Medal>().Collect();
            return;
        }
        PauseButton.CheckClick();
        if (enemyTarget != null)
        {
            // The crosshair is chosen for the parent unit when there is one, so a compound unit is
            // matched as a whole.
            Crosshair crosshair = GetCrosshair(chosenUnit.parent == null ? chosenUnit : chosenUnit.parent);
            if (crosshair == null)
            {
                // The pause button is clicked here only when an enemy was tapped but no crosshair
                // could be found for it.
                if (buttonTarget != null && buttonTarget.name == "PauseButton")
                {
                    buttonTarget.GetComponent<Button>().Clicked();
                }
                return;
            }
            else if (chosenUnit.parent != null)
            {
                crosshair.SetTarget(chosenUnit.parent.transform);
            }
            else
            {
                crosshair.SetTarget(enemyTarget);
            }
            // lastTarget keeps the tapped child transform, even when the crosshair got the parent.
            lastTarget = enemyTarget;
        }
    }

    /// <summary>
    /// Tries the helpers in a fixed order of preference and returns the first hit. Infantry goes
    /// first to guns that are not anti_vehicle_gun: idle ones, then ones held on vehicles, then
    /// idle anti-vehicle or universal guns, then busy guns taken from another target. Vehicles
    /// follow the mirror order, with the anti-vehicle and universal family first. A unit of any
    /// other type gets null.
    /// </summary>
    public Crosshair GetCrosshair(BaseUnit potentialTarget)
    {
        UnitTypeEnum type = potentialTarget.prototype.type;
        Crosshair result = null;
        if (type == UnitTypeEnum.Infantry)
        {
            result = GetFirstIdleCKM(potentialTarget, reallyIdle: true);
            if (result == null)
            {
                result = GetFirstIdleCKM(potentialTarget, reallyIdle: false);
            }
            if (result == null)
            {
                result = GetFirstIdlePCKM(potentialTarget, reallyIdle: true);
            }
            if (result == null)
            {
                result = GetFirstCKMWithDifferentTarget(potentialTarget);
            }
            if (result == null)
            {
                result = GetFirstIdlePCKM(potentialTarget, reallyIdle: false);
            }
            if (result == null)
            {
                result = GetFirstPCKMWithDifferentTarget(potentialTarget);
            }
        }
        else if (type == UnitTypeEnum.Vehicle)
        {
            result = GetFirstIdlePCKM(potentialTarget, reallyIdle: true);
            if (result == null)
            {
                result = GetFirstIdlePCKM(potentialTarget, reallyIdle: false);
            }
            if (result == null)
            {
                result = GetFirstIdleCKM(potentialTarget, reallyIdle: true);
            }
            if (result == null)
            {
                result = GetFirstPCKMWithDifferentTarget(potentialTarget);
            }
            if (result == null)
            {
                result = GetFirstIdleCKM(potentialTarget, reallyIdle: false);
            }
            if (result == null)
            {
                result = GetFirstCKMWithDifferentTarget(potentialTarget);
            }
        }
        return result;
    }

    public Crosshair GetFirstIdleCKM(BaseUnit potentialTarget, bool reallyIdle)
    {
        // Example: with GunCount 4 and currentCKM 1, indices 2, 3, 0 and 1 are checked, so the gun
        // picked last time is tried last.
        int start = (currentCKM + 1) % Bunker.GunCount;
        for (int i = 0; i < Bunker.GunCount; i++)
        {
            int index = (start + i) % Bunker.GunCount;
            BaseUnit targetUnit = crosshairs[index].targetUnit;
            // A crosshair already on this unit is never picked for it again.
            if (targetUnit == potentialTarget)
            {
                continue;
            }
            if (crosshairs[index].gun == null || crosshairs[index].gun.Item == null)
            {
                continue;
            }
            // Anti-vehicle guns are left out of this family, while universal guns belong to both
            // families.
            bool isAntiVehicle = crosshairs[index].gun.ItemId == "anti_vehicle_gun";
            bool isUniversal = crosshairs[index].gun.ItemId == "universal_gun";
            if (isAntiVehicle)
            {
                continue;
            }
            // When reallyIdle is true, only free crosshairs are taken. When it is false, a gun
            // that is not universal may also be pulled off a vehicle target. Picking a universal
            // gun moves both cursors, so the next search of the other family starts past it too.
            if (targetUnit == null || (!reallyIdle && targetUnit.prototype.type == UnitTypeEnum.Vehicle && !isUniversal))
            {
                currentCKM = index;
                if (isUniversal)
                {
                    currentPCKM = index;
                }
                return crosshairs[index];
            }
        }
        return null;
    }

    public Crosshair GetFirstIdlePCKM(BaseUnit potentialTarget, bool reallyIdle)
    {
        int start = (currentPCKM + 1) % Bunker.GunCount;
        for (int i = 0; i < Bunker.GunCount; i++)
        {
            int index = (start + i) % Bunker.GunCount;
            BaseUnit targetUnit = crosshairs[index].targetUnit;
            if (targetUnit == potentialTarget)
            {
                continue;
            }
            if (crosshairs[index].gun == null || crosshairs[index].gun.Item == null)
            {
                continue;
            }
            bool isAntiVehicle = crosshairs[index].gun.ItemId == "anti_vehicle_gun";
            bool isUniversal = crosshairs[index].gun.ItemId == "universal_gun";
            // Only anti-vehicle and universal guns qualify here.
            if (!isAntiVehicle && !isUniversal)
            {
                continue;
            }
            // When reallyIdle is false, a gun of this family that is not universal may be taken
            // away from an infantry target.
            if (targetUnit == null || (!reallyIdle && targetUnit.prototype.type == UnitTypeEnum.Infantry && !isUniversal))
            {
                currentPCKM = index;
                if (isUniversal)
                {
                    currentCKM = index;
                }
                return crosshairs[index];
            }
        }
        return null;
    }

    /// <summary>
    /// Last resort for this family. Takes the first busy crosshair aimed at some other unit,
    /// whatever that unit's type; a free crosshair is never returned here.
    /// </summary>
    public Crosshair GetFirstCKMWithDifferentTarget(BaseUnit target)
    {
        int start = (currentCKM + 1) % Bunker.GunCount;
        for (int i = 0; i < Bunker.GunCount; i++)
        {
            int index = (start + i) % Bunker.GunCount;
            BaseUnit targetUnit = crosshairs[index].targetUnit;
            if (crosshairs[index].gun == null || crosshairs[index].gun.Item == null)
            {
                continue;
            }
            bool isAntiVehicle = crosshairs[index].gun.ItemId == "anti_vehicle_gun";
            bool isUniversal = crosshairs[index].gun.ItemId == "universal_gun";
            if (isAntiVehicle)
            {
                continue;
            }
            if (targetUnit != null && targetUnit != target)
            {
                currentCKM = index;
                if (isUniversal)
                {
                    currentPCKM = index;
                }
                return crosshairs[index];
            }
        }
        return null;
    }

    /// <summary>
    /// Works like GetFirstCKMWithDifferentTarget but over anti-vehicle and universal guns, and it
    /// advances currentPCKM.
    /// </summary>
    public Crosshair GetFirstPCKMWithDifferentTarget(BaseUnit target)
    {
        int start = (currentPCKM + 1) % Bunker.GunCount;
        for (int i = 0; i < Bunker.GunCount; i++)
        {
            int index = (start + i) % Bunker.GunCount;
            BaseUnit targetUnit = crosshairs[index].targetUnit;
            if (crosshairs[index].gun == null || crosshairs[index].gun.Item == null)
            {
                continue;
            }
            bool isAntiVehicle = crosshairs[index].gun.ItemId == "anti_vehicle_gun";
            bool isUniversal = crosshairs[index].gun.ItemId == "universal_gun";
            if (!isAntiVehicle && !isUniversal)
            {
                continue;
            }
            if (targetUnit != null && targetUnit != target)
            {
                currentPCKM = index;
                if (isUniversal)
                {
                    currentCKM = index;
                }
                return crosshairs[index];
            }
        }
        return null;
    }
}
