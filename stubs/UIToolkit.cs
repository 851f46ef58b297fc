// Stand-in for the UIToolkit plug-in (2D UI made of sprites, texts and buttons). Nothing is drawn: each element keeps
// its position in pixels (x right, y up from the top-left corner, so y is negative downwards; z is the zIndex,
// lower in front), size, colour and hidden flag, positions relative to its parent element, and alpha and position
// animations run over time. A tap (Input's mouse button) reaches the topmost visible, enabled touchable under it.
// Art is not shipped: textureInfoForFilename gives a blank frame of a fixed size.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct UIUVRect
{
	public string file;
	public UIUVRect(string file) { this.file = file; }
}

public struct UITextureInfo
{
	public Rect frame;
	public UIUVRect uvRect;
}

public enum UITextAlignMode { Left, Center, Right }
public enum UITextVerticalAlignMode { Top, Middle, Center, Bottom }

public static class Easing
{
	public static class Linear
	{
		public static float easeIn(float t) { return t; }
		public static float easeOut(float t) { return t; }
		public static float easeInOut(float t) { return t; }
	}
	public static class Exponential
	{
		public static float easeIn(float t) { return t == 0 ? 0 : Mathf.Pow(2, 10 * (t - 1)); }
		public static float easeOut(float t) { return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t); }
	}
}

/// <summary>A running alpha or position animation of a UI element; onComplete runs when it ends.</summary>
public class UIAnimation
{
	internal static readonly List<UIAnimation> running = new List<UIAnimation>();
	public Action onComplete;
	readonly float duration;
	readonly Func<float, float> ease;
	readonly Action<float> apply;
	readonly UIObject target;
	float elapsed;

	internal UIAnimation(UIObject target, float duration, Func<float, float> ease, Action<float> apply)
	{
		this.target = target; this.duration = duration; this.ease = ease ?? Easing.Linear.easeIn; this.apply = apply;
		running.Add(this);
	}

	internal static void TickAll()
	{
		foreach (UIAnimation a in running.ToList())
		{
			// an element whose toolkit went with its scene animates no more
			if (!ReferenceEquals(a.target.manager, null) && !a.target.manager) { running.Remove(a); continue; }
			a.elapsed += Time.deltaTime;
			float t = a.duration <= 0 ? 1 : Mathf.Clamp01(a.elapsed / a.duration);
			a.apply(a.ease(t));
			if (t < 1) continue;
			running.Remove(a);
			if (a.onComplete != null) a.onComplete();
		}
	}
}

public class UIObject
{
	Vector3 localPos;
	UIObject parent;
	protected Color _color = Color.white;
	public object userData;
	public Vector3 localScale = Vector3.one;
	public UIToolkit manager;

	public virtual float width { get; protected set; }
	public virtual float height { get; protected set; }
	public virtual bool hidden { get; set; }
	public virtual Color color { get { return _color; } set { _color = value; } }
	public float zIndex { get { return localPos.z; } set { localPos.z = value; } }

	/// <summary>Relative to the parent element's top-left corner, or the screen's.</summary>
	public Vector3 position { get { return localPos; } set { localPos = value; } }
	public UIObject parentUIObject { get { return parent; } set { parent = value; } }

	/// <summary>The top-left corner in screen pixels from the top-left of the screen (y downwards).</summary>
	public Vector2 screenPosition
	{
		get { Vector2 p = parent == null ? Vector2.zero : parent.screenPosition; return new Vector2(p.x + localPos.x, p.y - localPos.y); }
	}
	public bool visible
	{
		get { return !hidden && color.a > 0 && (manager == null || manager.renderer == null || manager.renderer.enabled) && (parent == null || !parent.hidden); }
	}

	float ParentWidth { get { return parent == null ? Screen.width : parent.width; } }
	float ParentHeight { get { return parent == null ? Screen.height : parent.height; } }
	void Place(float x, float yDown) { localPos = new Vector3(x, -yDown, localPos.z); }

	public void positionFromTopLeft(float fromTop, float fromLeft) { Place(fromLeft * ParentWidth, fromTop * ParentHeight); }
	public void positionFromTopRight(float fromTop, float fromRight) { Place(ParentWidth * (1 - fromRight) - width, fromTop * ParentHeight); }
	public void positionFromBottomLeft(float fromBottom, float fromLeft) { Place(fromLeft * ParentWidth, ParentHeight * (1 - fromBottom) - height); }
	public void positionFromBottomRight(float fromBottom, float fromRight) { Place(ParentWidth * (1 - fromRight) - width, ParentHeight * (1 - fromBottom) - height); }
	public void positionFromCenter(float fromTop, float fromLeft) { Place(ParentWidth * (0.5f + fromLeft) - width / 2, ParentHeight * (0.5f + fromTop) - height / 2); }
	public void positionCenter() { positionFromCenter(0, 0); }

	public UIAnimation alphaTo(float duration, float target, Func<float, float> ease)
	{
		float start = color.a;
		return new UIAnimation(this, duration, ease, t => { Color c = color; c.a = start + (target - start) * t; color = c; });
	}
	public UIAnimation positionTo(float duration, Vector3 target, Func<float, float> ease)
	{
		Vector3 start = position;
		return new UIAnimation(this, duration, ease, t => position = start + (target - start) * t);
	}
	public void setAlpha(float a) { Color c = color; c.a = a; color = c; }
}

public class UISprite : UIObject
{
	public string imageName;
	public UISprite() { }
	public UISprite(Rect frame, int depth, UIUVRect uvFrame)
	{
		position = new Vector3(frame.x, -frame.y, depth);
		setSize(frame.width, frame.height);
		imageName = uvFrame.file;
	}
	public void setSize(float w, float h) { width = w; height = h; }
	public void setSpriteImage(string filename) { imageName = filename; }
}

public class UITouchableSprite : UISprite
{
	public bool disabled, highlighted;
	public UITouchableSprite(Rect frame, int depth, UIUVRect uvFrame) : base(frame, depth, uvFrame) { }

	public bool HitTest(Vector2 topLeftPoint)
	{
		Vector2 p = screenPosition;
		return topLeftPoint.x >= p.x && topLeftPoint.x <= p.x + width && topLeftPoint.y >= p.y && topLeftPoint.y <= p.y + height;
	}
	public virtual void onTouchBegan(Touch touch, Vector2 touchPos) { highlighted = true; }
	public virtual void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame) { highlighted = false; }
}

public class UIButton : UITouchableSprite
{
	public event Action<UIButton> onTouchUpInside;
	public UIUVRect highlightedUVframe;

	public UIButton(UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame, UIUVRect highlightedUVframe) : base(frame, depth, uvFrame)
	{
		this.highlightedUVframe = highlightedUVframe;
		manager.addSprite(this);
	}

	public static UIButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos, int depth = 1)
	{
		UITextureInfo info = manager.textureInfoForFilename(filename);
		return new UIButton(manager, new Rect(xPos, yPos, info.frame.width, info.frame.height), depth, info.uvRect, manager.textureInfoForFilename(highlightedFilename).uvRect);
	}

	public override void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame)
	{
		base.onTouchEnded(touch, touchPos, touchWasInsideTouchFrame);
		if (touchWasInsideTouchFrame && !disabled && onTouchUpInside != null) onTouchUpInside(this);
	}
}

public class UITextInstance : UIObject
{
	string content;
	public float textScale;
	public UITextAlignMode alignMode;
	public UITextVerticalAlignMode verticalAlignMode;
	public Color[] colors = { Color.white };
	public UISprite[] textSprites = new UISprite[0];

	public UITextInstance(UIToolkit manager, string text, float x, float y, float scale, int depth, Color color, UITextAlignMode alignMode, UITextVerticalAlignMode verticalAlignMode)
	{
		this.manager = manager;
		this.textScale = scale;
		this.alignMode = alignMode;
		this.verticalAlignMode = verticalAlignMode;
		position = new Vector3(x, -y, depth);
		this.color = color;
		this.text = text;
		manager.elements.Add(this);
	}

	public string text
	{
		get { return content; }
		set
		{
			content = value ?? "";
			textSprites = content.Select(ch => new UISprite()).ToArray();
		}
	}
	// a placeholder font: 20 pixels a character, 40 a line, at scale 1
	public override float width { get { return (content ?? "").Split('\n').Max(l => l.Length) * 20 * textScale; } }
	public override float height { get { return (content ?? "").Split('\n').Length * 40 * textScale; } }
	public override Color color { get { return _color; } set { _color = value; colors = new[] { value }; } }
	public void setColorPerLetter(Color[] c) { colors = c; }
	public void clear() { text = ""; manager.elements.Remove(this); }
}

public class UIText
{
	readonly UIToolkit manager;
	/// <summary>
	/// The font and texture file names are ignored and nothing is loaded. The real UIText reads
	/// glyph data from those files, while text sizes here come only from the fixed per-character
	/// measure in UITextInstance.
	/// </summary>
	public UIText(UIToolkit manager, string fontFilename, string textureFilename) { this.manager = manager; }

	public UITextInstance addTextInstance(string text, float xPos, float yPos, float scale, int depth, Color color, UITextAlignMode alignMode, UITextVerticalAlignMode verticalAlignMode)
	{
		return new UITextInstance(manager, text, xPos, yPos, scale, depth, color, alignMode, verticalAlignMode);
	}
}

public abstract class UIAbstractContainer : UIObject
{
	public enum UIContainerAlignMode { Left, Center, Right }
	public UIContainerAlignMode alignMode = UIContainerAlignMode.Left;
	protected readonly List<UIObject> _children = new List<UIObject>();
	protected int _spacing;
	protected float _scrollPosition;

	public virtual void addChild(params UIObject[] children)
	{
		foreach (UIObject c in children) { c.parentUIObject = this; _children.Add(c); }
		layoutChildren();
	}
	public void removeChild(UIObject child, bool removeFromManager)
	{
		_children.Remove(child);
		if (removeFromManager && child.manager != null && child is UISprite) child.manager.removeElement((UISprite)child);
		layoutChildren();
	}

	// stacks the children downwards, spacing apart, aligned across the container's width
	protected void layoutChildren()
	{
		float y = -_scrollPosition;
		foreach (UIObject c in _children)
		{
			float x = alignMode == UIContainerAlignMode.Left ? 0 : alignMode == UIContainerAlignMode.Center ? (width - c.width) / 2 : width - c.width;
			c.position = new Vector3(x, -y, c.position.z);
			y += c.height + _spacing;
		}
	}
}

public class UIScrollableVerticalLayout : UIAbstractContainer
{
	public UIScrollableVerticalLayout(int spacing) { _spacing = spacing; }
	public void setSize(float w, float h) { width = w; height = h; layoutChildren(); }
}

public class UIToolkit : MonoBehaviour
{
	internal static readonly List<UIToolkit> all = new List<UIToolkit>();
	internal readonly List<UIObject> elements = new List<UIObject>();
	static int lastFrame = -1;
	static UITouchableSprite touched;
	public float placeholderWidth = 128, placeholderHeight = 64;

	public Material material { get { return renderer.material; } }
	public IEnumerable<UIObject> Elements { get { return elements; } }

	void Awake()
	{
		all.Add(this);
		if (renderer == null) gameObject.AddComponent<MeshRenderer>();
	}
	void OnDestroy() { all.Remove(this); }

	/// <summary>
	/// Unlike the real toolkit, which looks the name up in its texture atlas, every file name here
	/// gets the same placeholderWidth by placeholderHeight frame. So UIButton.create gives each
	/// button that size, and HitTest checks that area, whatever image it names.
	/// </summary>
	public UITextureInfo textureInfoForFilename(string filename)
	{
		return new UITextureInfo { frame = new Rect(0, 0, placeholderWidth, placeholderHeight), uvRect = new UIUVRect(filename) };
	}

	public void addSprite(UISprite sprite)
	{
		sprite.manager = this;
		if (!elements.Contains(sprite)) elements.Add(sprite);
	}
	public void removeElement(UISprite sprite) { elements.Remove(sprite); }

	// once a frame, whichever toolkit runs first: animations, then the pointer
	void Update()
	{
		if (lastFrame == Time.frameCount) return;
		lastFrame = Time.frameCount;
		UIAnimation.TickAll();
		Vector2 p = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		Touch touch = Input.GetTouch(0);
		if (Input.GetMouseButtonDown(0))
		{
			touched = all.Where(t => t).SelectMany(t => t.elements).OfType<UITouchableSprite>()
				.Where(s => s.visible && !s.disabled && s.HitTest(p)).OrderBy(s => s.zIndex).FirstOrDefault();
			if (touched != null) touched.onTouchBegan(touch, p);
		}
		if (Input.GetMouseButtonUp(0) && touched != null)
		{
			UITouchableSprite t = touched;
			touched = null;
			t.onTouchEnded(touch, p, t.HitTest(p));
		}
	}
}

public class UI : MonoBehaviour
{
	public static Camera UICamera { get; private set; }
	public static UIToolkit firstToolkit { get { return UIToolkit.all.FirstOrDefault(t => t); } }

	void Awake()
	{
		UICamera = GetComponent<Camera>() ?? gameObject.AddComponent<Camera>();
	}
}
