/*
 * Lets a single unit fire while walking and switch between walking and standing on a randomized
 * timer. Update derives isMoving from blocked and targetReached. When the switch timer expires it
 * tries to shoot, or blocks if the shot is neither possible nor merely too early. EndShoot stops
 * the fire animation and resumes walking when nothing is in the way. ReloadDelegate and
 * GetShootAnim choose animations by whether the unit is still walking: Move or MoveAndShoot while
 * walking, Shoot when halted.
 */
using System;
using UnityEngine;


public class MovingAndShootingActivity : BaseUnitActivity
{
  private float nextSwitchIn;
  
  public MovingAndShootingActivity( BaseUnit unit ) : base( unit )
  {
  }



  public override void Update()
  {
    base.Update();
    nextSwitchIn -= Time.deltaTime;

    isMoving = !blocked && !targetReached;
    if( isMoving )
    {
      Move();
      CheckObstacle();

      // StartShoot is not attempted while a shot is still being prepared, and StartBlocked follows
      // only when StartShoot fails and the shot is not merely too early.
      if( isMoving && nextSwitchIn <= 0f && !isPreparing && !StartShoot() && !tooEarlyToShoot )
      {
        StartBlocked();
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
      nextShotIn -= Time.deltaTime;
      if( nextShotIn <= 0f )
      {
        Shoot();
      }

      if( blocked )
      {
        CheckObstacle();
      }

      if( !blocked && !targetReached && !isMoving && nextSwitchIn <= 0f )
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
    }
    else
    {
      CheckObstacle();
    }
  }



  public void CalcNextSwitch()
  {
    if( isMoving )
    {
      // For a moveTime of 5 this gives 4 to 6 seconds.
      nextSwitchIn = unit.prototype.moveTime * UnityEngine.Random.Range( 0.8f, 1.2f );
    }
    else
    {
      nextSwitchIn = 999f;
    }
  }



  public override void EndShoot()
  {
    base.EndShoot();
    // The sprite is null-checked before its animation is stopped.
    if (unit.sprite != null)
    {
      unit.sprite.StopAnim();
    }
    
    if( !HasObstacle() && StartMove() )
    {
      CalcNextSwitch();
    }
    else if( !targetReached )
    {
      StartBlocked();
    }
  }



  public override void ReloadDelegate( SpriteBase sprite )
  {
    // After a reload, a walking unit goes back to its Move animation, and a halted tank has its
    // animation stopped. Other halted types keep what is playing. The next shot time is then
    // scheduled in every case.
    if( !blocked && !targetReached )
    {
      unit.sprite.PlayAnim( "Move" );
    }
    else if( unit.prototype.fireType == UnitFireTypeEnum.TANK )
    {
      unit.sprite.StopAnim();
    }

    CalcNextShotTime();
  }



  public override UVAnimation GetShootAnim()
  {
    // A halted unit plays the plain Shoot clip, and a walking one plays MoveAndShoot.
    if( blocked || targetReached )
    {
      return unit.sprite.GetAnim( "Shoot" );
    }
    else
    {
      return unit.sprite.GetAnim( "MoveAndShoot" );
    }
  }



  public override void Reset()
  {
    base.Reset();

    isMoving = true;
    blocked = false;
    nextShotIn = 0f;
    
    CalcNextSwitch();

    // The heading is a near vertical descent with x between about −0.196 and 0.196 after
    // normalizing.
    float angle = (UnityEngine.Random.value - 0.5f) / 5f;
    unit.moveVector = new Vector3( angle, -0.5f, 0f ).normalized;
  }
}
