/*
 * Walks a unit toward a random point in the band from screen center down to a quarter height below
 * it, then stops and fires from there. Reset picks the target and a start x on the same side and
 * aims moveVector at it. Update calls Move and CheckMoveTarget each frame while walking. On
 * arrival it sets targetReached and calls StartShoot; after that, Update only counts down
 * preparation and shot timers.
 */
using UnityEngine;
using System;


public class MovingActivity : BaseUnitActivity
{
  public Vector3 targetVector = new Vector3();


  public MovingActivity( BaseUnit unit ) : base( unit )
  {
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
      nextShotIn -= Time.deltaTime;
      if( nextShotIn <= 0f )
      {
        Shoot();
      }

      // While shooting, obstacles are rechecked only for a unit that became blocked before
      // reaching its target.
      if( blocked && !targetReached )
      {
        CheckObstacle();
      }
    }
    else
    {
      CheckObstacle();
    }
  }



  public void CheckMoveTarget()
  {
    // Arrival means being within 20 units (400 in squared distance) or having dropped below the
    // target's y, so a unit that overshoots still stops.
    if( (targetVector - parent.position).sqrMagnitude < 20f * 20f || parent.position.y < targetVector.y )
    {
      isMoving = false;
      targetReached = true;

      StartShoot();
    }
  }



  public override void EndBlocked()
  {
    base.EndBlocked();
  }



  public override void Reset()
  {
    base.Reset();

    float targetX = UnityEngine.Random.Range( -ScreenInfo.Width / 2.5f, ScreenInfo.Width / 2.5f );
    // The target y lies between the screen center (0) and a quarter height below it; with a height
    // of 800, that is −200..0.
    float targetY = UnityEngine.Random.Range( 0f, -ScreenInfo.Height / 4f );

    targetVector.Set( targetX, targetY, unit.moveVector.z );

    Vector3 pos = parent.position;
    pos.x = UnityEngine.Random.Range( targetVector.x - ScreenInfo.Width / 4f, targetVector.x + ScreenInfo.Width / 4f );
    
    pos.x = Mathf.Min( Mathf.Max( pos.x, -ScreenInfo.Width / 2.3f ), ScreenInfo.Width / 2.3f );
    // Mathf.Sign returns 1 for zero, so a start x of exactly 0 counts as the right side.
    if( Mathf.Sign( pos.x ) != Mathf.Sign( targetVector.x ) )
    {
      pos.x *= -1f;
    }
    parent.position = pos;

    // The heading points from the adjusted start position to the target, normalized, with z
    // unchanged.
    unit.moveVector.Set( targetVector.x - parent.position.x, targetVector.y - parent.position.y, unit.moveVector.z );
    unit.moveVector.Normalize();
    
    isMoving = true;
    blocked = false;
    nextShotIn = 0f;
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
