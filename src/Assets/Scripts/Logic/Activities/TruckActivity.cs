/*
 * Drives a truck to a random point just below screen center, then uses its firing cycle to unload
 * 2 to 4 soldier groups beside itself. Each Shoot picks a side and asks SpawnCollisionChecker to
 * test that spot. Update waits until the checker reports Targets, then lets SpawnGroup decide
 * whether to spawn. A successful spawn decrements groupCount and waits 1 second, while a refused
 * one retries after 2 seconds. When the count reaches zero, isEmpty turns Shoot into a no-op.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class TruckActivity : BaseUnitActivity
{
  public Vector3 targetVector = new Vector3();
  private Vector3 spawnPosition = new Vector3();
  private UnitNameEnum spawnType;

  public bool isEmpty;
  private SpawnCollisionChecker spawnChecker;
  private bool isChecking;
  public int groupCount;
  private int side;
  private int lastSide;


  public TruckActivity( BaseUnit unit ) : base( unit )
  {
    spawnChecker = Func.FindChild( unit.gameObject, "SpawnChecker" ).GetComponent<SpawnCollisionChecker>();
    spawnType = UnitNameEnum.SOLDIER_1;
    // TRUCK_2 carries SOLDIER_3, and every other truck type carries SOLDIER_1.
    if (unit.prototype.name == UnitNameEnum.TRUCK_2)
    {
      spawnType = UnitNameEnum.SOLDIER_3;
    }
  }


  public override void Update()
  {
    base.Update();
    
    if( isMoving )
    {
      Move();
      CheckMoveTarget();
      CheckObstacle();
    }
    
    if( isPreparing )
    {
      prepareTime -= Time.deltaTime;
      if( prepareTime < 0f )
      {
        ShootDelegate(unit.sprite);
      }
    }
    else if( isShooting )
    {
      // While a spawn check is pending, the shot countdown and obstacle checks are paused.
      if( isChecking )
      {
        if( spawnChecker.Targets != null )
        {
          isChecking = false;
          if( SpawnGroup( spawnChecker.Targets ) )
          {
            groupCount--;
            nextShotIn = 1f;
          }
          else
          {
            nextShotIn = 2f;
          }
          
          // For example, with groupCount 2, two successful spawns leave 0 and mark the truck
          // empty.
          isEmpty = groupCount <= 0;
        }
      }
      else
      {
        nextShotIn -= Time.deltaTime;
        if( nextShotIn <= 0f )
        {
          Shoot();
        }

        if( blocked && !targetReached )
        {
          CheckObstacle();
        }
      }
    }
    else
    {
      CheckObstacle();
    }
  }



  public void CheckMoveTarget()
  {
    if( (targetVector - parent.position).sqrMagnitude < 20f * 20f || parent.position.y < targetVector.y )
    {
      isMoving = false;
      targetReached = true;

      StartShoot();
    }
  }



  public override bool StartShoot()
  {
    // Unloading begins only after arrival; until then StartShoot reports failure without calling
    // the base.
    if( !targetReached )
    {
      return false;
    }

    return base.StartShoot();
  }



  public override void Shoot()
  {
    if( isEmpty )
    {
      return;
    }

    spawnPosition = parent.position;
    
    // Sides alternate relative to the last successful spawn. A truck within a third of the width
    // from either edge always unloads toward the center.
    side = -lastSide;
    if( parent.position.x <= -ScreenInfo.Width / 3f )
    {
      side = 1;
    }
    else if( parent.position.x >= ScreenInfo.Width / 3f )
    {
      side = -1;
    }
    else if( side == 0 )
    {
      // Range(1, 10) gives 1..9, and the even values choose the left side. This only happens while
      // side is still 0, before any spawn.
      side = UnityEngine.Random.Range( 1, 10 ) % 2 == 0 ? -1 : 1;
    }

    // The spawn spot is one sprite width to the chosen side of the truck.
    spawnPosition.x += side * unit.sprite.width;

    // CheckAtPosition is followed by isChecking, so Update waits for the checker's Targets before
    // deciding.
    spawnChecker.CheckAtPosition( spawnPosition );
    isChecking = true;
  }

  
  public bool SpawnGroup( List<Transform> targets )
  {
    bool canSpawn = true;

    for( int i = 0; i < targets.Count; i++ )
    {
      if( targets[i].tag == "Enemy" )
      {
        // Any other living Enemy-tagged object at the spot blocks the spawn. The truck itself and
        // dead units are ignored.
        if( targets[i] != parent && !targets[i].GetComponent<BaseUnit>().dead )
        {
          canSpawn = false;
          break;
        }
      }
    }

    if( canSpawn )
    {
      GameManager.UnitSpawner.SpawnUnit( spawnType, spawnPosition );
      // lastSide changes only on success, so a refused spot is retried on the same side unless an
      // edge rule overrides it.
      lastSide = side;
    }

    return canSpawn;
  }



  public override void Reset()
  {
    base.Reset();

    float targetX = UnityEngine.Random.Range( -ScreenInfo.Width / 2.5f, ScreenInfo.Width / 2.5f );
    // The target y lies between the screen center and a sixth of the height below it.
    float targetY = UnityEngine.Random.Range( 0f, -ScreenInfo.Height / 6f );

    targetVector.Set( targetX, targetY, unit.moveVector.z );

    Vector3 pos = parent.position;
    pos.x = UnityEngine.Random.Range( targetVector.x - ScreenInfo.Width / 4f, targetVector.x + ScreenInfo.Width / 4f );
    
    pos.x = Mathf.Min( Mathf.Max( pos.x, -ScreenInfo.Width / 2.3f ), ScreenInfo.Width / 2.3f );
    if( Mathf.Sign( pos.x ) != Mathf.Sign( targetVector.x ) )
    {
      pos.x *= -1f;
    }
    parent.position = pos;

    unit.moveVector.Set( targetVector.x - parent.position.x, targetVector.y - parent.position.y, unit.moveVector.z );
    unit.moveVector.Normalize();
    
    isMoving = true;
    blocked = false;
    nextShotIn = 0f;

    isEmpty = false;
    // The integer maximum is exclusive, so a truck carries 2, 3 or 4 groups.
    groupCount = UnityEngine.Random.Range( 2, 5 );
  }

  public override void CopyFrom(BaseUnitActivity other)
  {
    type = other.type;
    MovingActivity act = other as MovingActivity;
    if (act != null)
    {
      isMoving = act.isMoving;
      blocked = act.blocked;
      targetVector.Set(act.targetVector.x, act.targetVector.y, act.targetVector.z);
      nextShotIn = act.nextShotIn;
    }
  }
}
