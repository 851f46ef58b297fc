/*
 * A targeting reticle that follows one enemy transform and animates in and out. SetTarget locks
 * on, moving from a child unit to its parent, and shrinks the reticle from twice its start scale
 * to normal size over targetingTime while fading it in. ClearTarget grows it back to twice its
 * size while fading it out, and both methods pass the change on to the linked gun. Update follows
 * the target each frame, clears it once the object is inactive or the unit is dead, and runs the
 * scale and alpha lerps until animTime passes targetingTime.
 */
using UnityEngine;

public class Crosshair : MonoBehaviour
{
    public Transform target;

    public BaseUnit targetUnit;

    public GameObject setter;

    public PackedSprite outer;

    public PackedSprite inner;

    public Gun gun;

    private Color outerCol = new Color(0.8f, 0.8f, 0.8f, 1f);

    private Color innerCol = new Color(0.8f, 0.8f, 0.8f, 1f);

    private Vector3 pos;

    /// <summary>
    /// Scale taken in Start. Every scale factor multiplies this, so factor 1 is the resting size.
    /// </summary>
    private Vector3 startScale;

    private float animTime;

    private float innerAnimTime;

    public static float targetingTime = 0.42f;

    public static float innerTime = 0.2f;

    private Vector3 targetScale;

    private float startAlphaI;

    private float targetAlphaI;

    private float startAlphaO;

    private float targetAlphaO;

    private float startScaleFactor;

    private float targetScaleFactor;

    private bool isAnimatingAlpha;

    private bool isAnimatingScale;

    private bool paused;

    private void Start()
    {
        startScale = transform.localScale;
        outerCol = outer.color;
        innerCol = inner.color;
    }

    private void Update()
    {
        if (paused)
        {
            return;
        }
        if (target != null)
        {
            pos = target.position;
            pos.z = -5f;
            transform.position = pos;
            if (!target.gameObject.active || targetUnit.dead)
            {
                ClearTarget();
            }
        }
        transform.Rotate(Vector3.forward, 60f * Time.deltaTime);
        // Mathf.Lerp clamps t to 0..1, so once animTime passes targetingTime the end values hold.
        float t = animTime / targetingTime;
        if (isAnimatingScale)
        {
            transform.localScale = startScale * Mathf.Lerp(startScaleFactor, targetScaleFactor, t);
        }
        if (isAnimatingAlpha)
        {
            float t2 = innerAnimTime / innerTime;
            // The inner ring flashes. After innerTime (0.2 s) of fading in to 1, it restarts
            // toward 0, so about 0.4 s into a lock the inner ring has faded out again while the
            // outer ring stays visible.
            if (t2 >= 1f && targetAlphaI == 1f)
            {
                innerAnimTime = 0f;
                t2 = 0f;
                startAlphaI = innerCol.a;
                targetAlphaI = 0f;
            }
            outerCol.a = Mathf.Clamp(Mathf.Lerp(startAlphaO, targetAlphaO, t), 0f, 1f);
            innerCol.a = Mathf.Clamp(Mathf.Lerp(startAlphaI, targetAlphaI, t2), 0f, 1f);
            outer.SetColor(outerCol);
            inner.SetColor(innerCol);
            // This spin adds to the base 60°/s, so the reticle turns at 180°/s while the alpha is
            // animating.
            transform.Rotate(Vector3.forward, 120f * Time.deltaTime);
        }
        // The frame after animTime passes targetingTime still ran the lerps with t clamped to 1,
        // so the end values are applied before the flags drop.
        if (animTime > targetingTime)
        {
            isAnimatingAlpha = false;
            isAnimatingScale = false;
        }
        else
        {
            animTime += Time.deltaTime;
            innerAnimTime += Time.deltaTime;
        }
    }

    public void Pause()
    {
        paused = true;
    }

    public void Unpause()
    {
        paused = false;
    }

    public void ClearTarget()
    {
        animTime = 0f;
        // Grows from its current size, which may be partway through an animation, out to twice the
        // start scale.
        startScaleFactor = transform.localScale.x;
        targetScaleFactor = 2f;
        isAnimatingScale = true;
        startAlphaI = innerCol.a;
        startAlphaO = outerCol.a;
        targetAlphaO = targetAlphaI = 0f;
        isAnimatingAlpha = true;
        // Clears the setter's shared LastTarget only when it points at this crosshair's target, so
        // another crosshair's record is left alone.
        if (CrosshairSetter.LastTarget != null && CrosshairSetter.LastTarget == target)
        {
            CrosshairSetter.LastTarget = null;
        }
        target = null;
        targetUnit = null;
        if (gun != null)
        {
            gun.ClearTarget();
        }
    }

    public void SetTarget(Transform newTarget)
    {
        transform.rotation = Quaternion.identity;
        targetUnit = newTarget.GetComponent<BaseUnit>();
        // A part of a compound unit is swapped for its parent, so the reticle and the gun lock on
        // the whole unit.
        if (targetUnit != null && targetUnit.parent != null)
        {
            newTarget = targetUnit.parent.transform;
            targetUnit = targetUnit.parent;
        }
        pos = newTarget.position;
        pos.z = -5f;
        animTime = 0f;
        innerAnimTime = 0f;
        startScaleFactor = 2f;
        targetScaleFactor = 1f;
        isAnimatingScale = true;
        startAlphaI = 0f;
        startAlphaO = 0f;
        targetAlphaO = targetAlphaI = 1f;
        isAnimatingAlpha = true;
        target = newTarget;
        if (gun != null)
        {
            gun.SetTarget(newTarget);
        }
    }

    /// <summary>
    /// Snaps to full opacity and scale one and stops the animation. It leaves target untouched.
    /// </summary>
    public void Reset()
    {
        isAnimatingAlpha = false;
        isAnimatingScale = false;
        transform.localScale = Vector3.one;
        outerCol.a = 1f;
        innerCol.a = 1f;
        outer.SetColor(outerCol);
        inner.SetColor(innerCol);
    }
}
