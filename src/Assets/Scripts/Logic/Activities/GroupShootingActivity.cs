/*
 * Controls a group that walks for a randomized time, stops to fire, and then resumes walking. The
 * walk interval is read from the prototype of firstMember. Update advances the switch timer and
 * walks while isMoving is set. When the timer expires it tries StartShoot and falls back to
 * StartBlocked if that fails and the shot is not merely too early. While shooting, it fires when
 * due and tries StartMove once the timer expires again. Reset aims all members along one shared
 * downward heading.
 */
using UnityEngine;
using System;


public class GroupShootingActivity : GroupActivity
{
  private float nextSwitchIn;

  public GroupShootingActivity( BaseUnit unit ) : base( unit )
  {
  }



  public override void Update()
  {
    base.Update();
    nextSwitchIn -= Time.deltaTime;

    if( isMoving )
    {
      Move();
      CheckObstacle();

      if( isMoving && nextSwitchIn <= 0f )
      {
        if( StartShoot() )
        {
          isMoving = false;
          CalcNextSwitch();
        }
        else if( !tooEarlyToShoot )
        {
          StartBlocked();
        }
      }
    }

    if( isPreparing )
    {
      prepareTime -= Time.deltaTime;
      if( prepareTime < 0f )
      {
        ShootDelegate( unit.sprite );
      }
    }
    else if( isShooting )
    {
      // Fires once nextShotIn has reached zero. This frame's countdown is subtracted only at the
      // end of the branch, after this check.
      if( nextShotIn <= 0f )
      {
        Shoot();
      }

      if( blocked )
      {
        CheckObstacle();
      }

      if( !blocked && !isMoving && nextSwitchIn <= 0f )
      {
        if( StartMove() )
        {
          CalcNextSwitch();
        }
        else if( !targetReached )
        {
          StartBlocked();
        }
      }

      nextShotIn -= Time.deltaTime;
    }
    else
    {
      CheckObstacle();
    }
  }



  public void CalcNextSwitch()
  {
    // With no first member there is no prototype to read moveTime from, so the timer is left
    // unchanged.
    if( firstMember == null)
    {
      return;
    }

    if( isMoving )
    {
      // For a moveTime of 5 this gives 4 to 6 seconds.
      nextSwitchIn = firstMember.prototype.moveTime * UnityEngine.Random.Range( 0.8f, 1.2f );
    }
    else
    {
      nextSwitchIn = 999f;
    }
  }



  public override void EndShoot()
  {
    base.EndShoot();

    if( !HasObstacle() && StartMove() )
    {
      // CalcNextSwitch branches on isMoving, so isMoving is set true briefly to get a
      // moveTime-based interval and then set back to false.
      isMoving = true;
      CalcNextSwitch();
      isMoving = false;
    }
    else if( !targetReached )
    {
      StartBlocked();
    }
  }



  public override void Reset()
  {
    base.Reset();

    isMoving = true;
    blocked = false;
    nextShotIn = 0f;
    
    CalcNextSwitch();

    float angle = (UnityEngine.Random.value - 0.5f) / 5f;
    unit.moveVector = new Vector3( angle, -0.5f, 0f ).normalized;

    // Each member receives the leader's heading, so the whole group sets off in the same
    // direction.
    for( int i = 0; i < grp.members.Count; i++ )
    {
      grp.members[i].moveVector.Set( unit.moveVector.x, unit.moveVector.y, unit.moveVector.z );
    }

    StartMove();
  }
}
