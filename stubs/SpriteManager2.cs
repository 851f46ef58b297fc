// Stand-in for the SpriteManager 2 plug-in (sprites and their frame animations). Nothing is drawn: a sprite keeps
// its size, colour, draw layer and hidden flag, and its animations step frames at their frame rate each Update,
// calling the anim-complete delegate when an animation that does not loop reaches its end.
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class UVAnimation
{
	public string name = "";
	public int frameCount = 1;
	public float framerate = 15;
	// 0 plays once, -1 loops for ever, n repeats n more times
	public int loopCycles;

	public int GetFrameCount() { return frameCount; }
	public float GetLength() { return frameCount / framerate; }
}

public class SpriteMesh
{
	public bool dynamic, isDirty;
	public void UpdateMesh() { isDirty = false; }
}

public abstract class SpriteRoot : MonoBehaviour
{
	public float width = 64, height = 64;
	public Color color = Color.white;
	public bool managed;
	public SpriteManager manager;
	public bool dynamic;
	[SerializeField] bool hidden;
	[SerializeField] int drawLayer;
	public SpriteMesh spriteMesh = new SpriteMesh();

	public void SetSize(float w, float h) { width = w; height = h; }
	public void SetColor(Color c) { color = c; }
	public void Hide(bool hide)
	{
		hidden = hide;
		if (renderer != null) renderer.enabled = !hide;
	}
	public bool IsHidden() { return hidden; }
	public int DrawLayer { get { return drawLayer; } set { drawLayer = value; } }
	public void SetDrawLayer(int layer) { drawLayer = layer; }
}

public abstract class SpriteBase : SpriteRoot
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);
	AnimCompleteDelegate animComplete;
	public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { animComplete = del; }
	protected void AnimCompleted() { if (animComplete != null) animComplete(this); }
}

public abstract class AutoSpriteBase : SpriteBase
{
	public UVAnimation[] animations = new UVAnimation[0];
	// a size factor over width and height
	public float Scale = 1;
	UVAnimation current;
	int frame, cyclesDone;
	float sinceFrame;
	bool playing, paused;

	public UVAnimation GetCurAnim() { return current; }
	public UVAnimation GetAnim(string name) { return animations.FirstOrDefault(a => a.name == name); }

	public void PlayAnim(UVAnimation anim, int startFrame = 0)
	{
		if (anim == null) return;
		current = anim;
		frame = Mathf.Clamp(startFrame, 0, anim.frameCount - 1);
		cyclesDone = 0;
		sinceFrame = 0;
		playing = true;
		paused = false;
	}
	public void PlayAnim(string name, int startFrame = 0) { PlayAnim(GetAnim(name), startFrame); }
	// plays the animation unless it is already playing
	public void DoAnim(UVAnimation anim) { if (current != anim || !playing) PlayAnim(anim); }
	public void DoAnim(string name) { DoAnim(GetAnim(name)); }
	public void PauseAnim() { paused = true; }
	public void UnpauseAnim() { paused = false; }
	public void StopAnim() { playing = false; frame = 0; }

	protected virtual void Update()
	{
		if (!playing || paused || current == null) return;
		sinceFrame += Time.deltaTime;
		float step = 1f / Mathf.Max(current.framerate, 0.001f);
		while (playing && sinceFrame >= step)
		{
			sinceFrame -= step;
			if (++frame < current.frameCount) continue;
			if (current.loopCycles < 0 || cyclesDone < current.loopCycles) { cyclesDone++; frame = 0; continue; }
			frame = current.frameCount - 1;
			playing = false;
			AnimCompleted();
		}
	}
}

public class PackedSprite : AutoSpriteBase
{
	public float truncatedTop;
	// shows only the lower part of the sprite: pct of its height is cut from the top
	public void TruncateTop(float pct) { truncatedTop = Mathf.Clamp01(pct); }
}

public class SpriteManager : MonoBehaviour
{
	public void AddSprite(SpriteRoot sprite)
	{
		if (sprite.manager != null && sprite.manager != this) sprite.manager.RemoveSprite(sprite);
		sprite.manager = this;
		sprite.managed = true;
	}
	public SpriteRoot AddSprite(GameObject go)
	{
		SpriteRoot s = go.GetComponent<SpriteRoot>();
		AddSprite(s);
		return s;
	}
	public void RemoveSprite(SpriteRoot sprite)
	{
		if (sprite.manager != this) return;
		sprite.manager = null;
		sprite.managed = false;
	}
	public SpriteRoot CreateSprite(GameObject prefab) { return AddSprite((GameObject)Instantiate(prefab)); }
}
