/*
 * Sends a unit in a straight line toward a random point on the bottom edge of the screen, where it
 * explodes and damages the bunker. Reset chooses the target and a start x on the same side, then
 * aims moveVector at the target. Update calls Move while isMoving is set. Move triggers the
 * explosion near the bottom, turns the unit straight down at the side margins, and deactivates and
 * reports it once it leaves the screen. The shooting branch reloads on a jittered interval.
 */
using UnityEngine;
using System;


public class KamikazeActivity : BaseUnitActivity
{
  public Vector3 targetVector = new Vector3();
  private float nextShotIn;


  public KamikazeActivity( BaseUnit unit ) : base( unit )
  {
  }


  public override void Update()
  {
    base.Update();
    
    if( isMoving )
    {
      Move();
      CheckObstacle();
    }
    else if( isShooting )
    {
      nextShotIn -= Time.deltaTime;
      if( nextShotIn <= 0f )
      {
        Shoot();
        // Range(8, 13) on ints yields 8..12, so the interval is 0.8 to 1.2 times damageFrequency.
        // For 2 that is 1.6 to 2.4 seconds.
        nextShotIn = unit.prototype.damageFrequency * UnityEngine.Random.Range( 8, 13 ) / 10f;
      }

      if( blocked )
      {
        CheckObstacle();
      }
    }
    else
    {
      CheckObstacle();
    }
  }



  public override void Move()
  {
    parent.position += unit.moveVector * unit.Speed * Time.deltaTime;

    // distY is 0 at the bottom edge and 1 at the top. With a height of 1000 and y = −400 it is
    // 0.1, inside the lowest 15% that triggers the explosion. Only units without a parent explode
    // here.
    float distY = Mathf.InverseLerp( -ScreenInfo.Height / 2f, ScreenInfo.Height / 2f, parent.position.y );
    if( distY <= 0.15f && unit.parent == null )
    {
      isMoving = false;
      Explode();
    }

    unit.UpdateScale();

    // A unit past ±Width/2.3 that is still heading outward is turned straight down, so it keeps
    // descending between the margin and the screen edge.
    if( (parent.position.x < -ScreenInfo.Width / 2.3f && unit.moveVector.x < 0f) ||
        (parent.position.x > ScreenInfo.Width / 2.3f && unit.moveVector.x > 0f) )
    {
      unit.moveVector = Vector3.down;
    }
    else if( parent.position.y < -ScreenInfo.Height / 2f ||
             parent.position.x < -ScreenInfo.Width / 2f ||
             parent.position.x > ScreenInfo.Width / 2f )
    {
      unit.SetActive( false );
      GameManager.OutOfScreen( unit );
    }
  }



  public void Explode()
  {
    // Returning early for a dead unit stops a repeated call from spawning a second explosion or
    // hitting the bunker twice.
    if (unit.dead)
    {
      return;
    }
    Pools.SpawnItem( "ExplosionWithDebrisSmoke", parent.position );
    
    Bunker.Hit( unit.prototype.specialDamage );
    
    unit.Die();
  }



  public override void Reset()
  {
    base.Reset();

    float targetX = UnityEngine.Random.Range( -ScreenInfo.Width / 2.5f, ScreenInfo.Width / 2.5f );
    float targetY = -ScreenInfo.Height / 2f;

    targetVector.Set( targetX, targetY, unit.moveVector.z );

    Vector3 pos = parent.position;
    // The start x is drawn within a quarter screen width of the target, clamped to ±Width/2.3, and
    // mirrored onto the target's side. With a width of 1000 and a target of 100, a roll of −50
    // becomes 50.
    pos.x = UnityEngine.Random.Range( targetVector.x - ScreenInfo.Width / 4f, targetVector.x + ScreenInfo.Width / 4f );
    
    pos.x = Mathf.Min( Mathf.Max( pos.x, -ScreenInfo.Width / 2.3f ), ScreenInfo.Width / 2.3f );
    if( Mathf.Sign( pos.x ) != Mathf.Sign( targetVector.x ) )
    {
      pos.x *= -1f;
    }
    parent.position = pos;

    // The heading runs from the start position to the target, normalized, and keeps the existing
    // z.
    unit.moveVector.Set( targetVector.x - parent.position.x, targetVector.y - parent.position.y, unit.moveVector.z );
    unit.moveVector.Normalize();
    
    isMoving = true;
    blocked = false;
    nextShotIn = 0f;
  }

  public override void CopyFrom(BaseUnitActivity other)
  {
    type = other.type;
    KamikazeActivity act = other as KamikazeActivity;
    if (act != null)
    {
      isMoving = act.isMoving;
      blocked = act.blocked;
      targetVector.Set(act.targetVector.x, act.targetVector.y, act.targetVector.z);
      nextShotIn = act.nextShotIn;
    }
  }
}
