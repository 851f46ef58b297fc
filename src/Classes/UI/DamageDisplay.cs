/*
 * A HUD element showing the bunker's health and star rating. One instance registers itself in
 * Awake, and the static methods forward to it. UpdateValue recomputes the red life icon from
 * Bunker.Life over Bunker.MaxLife and turns each star sprite on or off. Start scales the
 * horizontal position by the screen width factor and fills in the values once.
 */
using UnityEngine;

public class DamageDisplay : MonoBehaviour
{
    protected float fadeTime = 0.3f;

    protected float showingTime = 2f;

    protected Color col = Color.white;

    /// <summary>
    /// This is static, so SetAlpha changing its alpha affects every reader of greenCol.
    /// </summary>
    public static Color greenCol = new Color(0.44313726f, 0.9137255f, 0.019607844f, 1f);

    public static Color redCol = new Color(0.9137255f, 0f, 0.019607844f, 1f);

    private UITextInstance dmgText;

    public PackedSprite icon;

    public PackedSprite iconRed;

    public PackedSprite[] stars;

    protected bool fadingIn;

    protected bool fadingOut;

    protected float animTime;

    protected Vector3 textPos;

    protected bool syncTextToFading;

    /// <summary>
    /// Show, Hide, SyncTextToFading and UpdateRedIcon read this without a null check, so they
    /// assume an instance has run Awake.
    /// </summary>
    private static DamageDisplay _instance;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        Vector3 position = transform.position;
        position.x *= ScreenInfo.WidthFactor;
        transform.position = position;
        textPos = transform.position;
        textPos.x += ScreenInfo.Width / 2f;
        textPos.y -= ScreenInfo.Height / 1.98f;
        UpdateValue();
    }

    public static void ShowText()
    {
        UpdateValue();
    }

    public static void HideText()
    {
    }

    public static void SyncTextToFading(bool enabled)
    {
        _instance.syncTextToFading = enabled;
    }

    private void Update()
    {
        if (syncTextToFading)
        {
            float lifePercent = 100f;
            if (PlayerInfo.CurrentLevelObj != null)
            {
                // Life as a percentage of the level's bunkerLife. For example, 30 of 120 gives 25,
                // which is still red because the test is <= 25. With no current level the value
                // stays at 100.
                lifePercent = Bunker.Life * 100f / PlayerInfo.CurrentLevelObj.bunkerLife;
            }
            Color color;
            if (lifePercent <= 25f)
            {
                color = redCol;
            }
            else
            {
                color = greenCol;
            }
            float alpha = color.a;
            // Multiplying a Color scales all four channels, so alpha is saved and restored to
            // darken only the rgb channels as the fade alpha rises.
            color *= 1f - Fading.GetAlpha();
            color.a = alpha;
        }
    }

    public static void Show()
    {
        _instance.fadingIn = true;
        _instance.fadingOut = false;
        _instance.animTime = 0f;
    }

    public static void Hide()
    {
        _instance.fadingIn = false;
        _instance.fadingOut = true;
        _instance.animTime = 0f;
    }

    public static void UpdateValue()
    {
        // Does nothing when no instance has registered.
        if (_instance != null)
        {
            float val = Bunker.Life / Bunker.MaxLife;
            UpdateRedIcon(val);
            int starCount = Bunker.StarCount;
            for (int i = 0; i < _instance.stars.Length; i++)
            {
                if (i < starCount)
                {
                    _instance.stars[i].PlayAnim("on");
                }
                else
                {
                    _instance.stars[i].PlayAnim("off");
                }
                // Pausing right after choosing the clip leaves each star showing its on or off
                // frame.
                _instance.stars[i].PauseAnim();
            }
        }
    }

    public static void UpdateRedIcon(float val)
    {
        _instance._UpdateRedIcon(val);
    }

    public void _UpdateRedIcon(float val)
    {
        // Cuts off the fraction of life lost from the top. For example, val 0.25 truncates 0.75 of
        // the icon, and full life truncates nothing.
        iconRed.TruncateTop(1f - val);
    }

    private void SetAlpha(float a)
    {
        col.a = a;
        greenCol.a = a;
        icon.SetColor(col);
    }

    public static void SwitchToLayer(SpriteManager sm, int layer)
    {
        _instance._SwitchToLayer(sm, layer);
    }

    private void _SwitchToLayer(SpriteManager sm, int layer)
    {
        SMUtils.SetManager(icon, sm);
    }
}
