/*
 * Passes trigger contacts from one flame collider to its FlameGun. Enemies that enter or stay are
 * added through Collide. An exit reaches Uncollide only if a ray-crossing test finds the unit's
 * position outside the collider.
 */
using UnityEngine;

public class FlameGunCollider : MonoBehaviour
{

    public FlameGun gun;

    public static int LAYER_FLAMEGUN = 12;
    /// <summary>
    /// 1 &lt;&lt; 12 is a mask that selects only layer 12 for the linecasts.
    /// </summary>
    public static int LAYER_MASK = 1 << LAYER_FLAMEGUN;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Enemy")
            gun.Collide(other.GetComponent<BaseUnit>());
    }

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Enemy")
            gun.Collide(other.GetComponent<BaseUnit>());
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Enemy")
        {
            // Проверка: событие выхода может прийти, когда юнит все еще находится внутри коллайдера огнемета
            if (PointIsInside(other.transform.position, collider, LAYER_MASK))
                return;
            gun.Uncollide(other.GetComponent<BaseUnit>());
        }
    }

    public static bool PointIsInside(Vector3 point, Collider coll, int layerMask)
    {
        // Casts from the point toward the collider's position. Each hit restarts the cast 1/100 of
        // a unit past it, and the hits are counted until a cast misses.
        Vector3 point1 = new Vector3(point.x, point.y, point.z);
        Vector3 point2 = coll.transform.position;
        Vector3 dir = point2 - point;
        dir.Normalize();

        int count = 0;
        while (point1 != point2)
        {
            RaycastHit rch;
            if (Physics.Linecast(point1, point2, out rch, layerMask))
            {
                count++;
                point1 = rch.point + dir / 100f;
            }
            else point1 = point2;

        }
        return (count % 2) == 0; // if even - then point is inside
    }


}
