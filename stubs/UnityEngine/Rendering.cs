// Stand-in for UnityEngine's rendering, text, particle, audio and camera components. Nothing is drawn or heard:
// they keep their state (colours, texts, playing flags timed by Time) so that the game and the host can read it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 64, height = 64;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Font : Object { }

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		public Texture mainTexture;
		public Vector2 mainTextureOffset;

		public Material() { }
		public Material(Material source)
		{
			name = source.name; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset;
			colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
		public void SetColor(string property, Color c) { colors[property] = c; }
		public float GetFloat(string property) { float f; return floats.TryGetValue(property, out f) ? f : 0; }
		public void SetFloat(string property, float f) { floats[property] = f; }
		/// <summary>
		/// The property name is ignored and mainTexture is always set, unlike Unity, which sets the
		/// named texture property.
		/// </summary>
		public void SetTexture(string property, Texture t) { mainTexture = t; }
	}

	public class Renderer : Component
	{
		[SerializeField] bool enabledFlag = true;
		[SerializeField] Material sharedMat;
		bool ownMaterial;
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
		public Material sharedMaterial { get { return sharedMat; } set { sharedMat = value; ownMaterial = false; } }
		// like Unity: reading material gives this renderer its own copy
		public Material material
		{
			get
			{
				if (!ownMaterial) { sharedMat = sharedMat == null ? new Material() : new Material(sharedMat); ownMaterial = true; }
				return sharedMat;
			}
			set { sharedMat = value; ownMaterial = true; }
		}
		public Material[] materials { get { return new[] { material }; } }
	}

	public class MeshRenderer : Renderer { }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public class TextMesh : Component
	{
		public string text = "";
		public TextAnchor anchor;
		public TextAlignment alignment;
		public float characterSize = 1, lineSpacing = 1, offsetZ;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public float duration = 1;
		public bool loop;
		float startedAt = float.NegativeInfinity;
		bool playing, paused;
		public bool isPlaying { get { return playing && !paused && (loop || Time.time - startedAt < duration); } }
		public void Play() { if (!paused) startedAt = Time.time; playing = true; paused = false; }
		public void Stop() { playing = paused = false; }
		public void Pause() { if (isPlaying) paused = true; }
		/// <summary>
		/// Empty body in this stub, which keeps no particles; Unity removes the system's live
		/// particles.
		/// </summary>
		public void Clear() { }
	}

	public class AudioClip : Object
	{
		public float length = 0.5f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1, volume = 1;
		public bool loop, playOnAwake;
		float startedAt = float.NegativeInfinity, pausedAt = -1;
		public bool isPlaying { get { return pausedAt < 0 && clip != null && Time.time >= startedAt && (loop || Time.time - startedAt < clip.length / Mathf.Max(pitch, 0.01f)); } }
		public float time
		{
			get { return pausedAt >= 0 ? pausedAt : isPlaying ? Time.time - startedAt : 0; }
			set { startedAt = Time.time - value; if (pausedAt >= 0) pausedAt = value; }
		}
		// delay: in samples at 44.1 kHz
		public void Play(ulong delay = 0) { startedAt = Time.time + delay / 44100f - (pausedAt >= 0 ? pausedAt : 0); pausedAt = -1; }
		public void Stop() { startedAt = float.NegativeInfinity; pausedAt = -1; }
		public void Pause() { if (isPlaying) pausedAt = Time.time - startedAt; }
	}

	/// <summary>An orthographic camera: orthographicSize is half the view's height in world units.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 480, depth, nearClipPlane = 0.3f, farClipPlane = 1000;
		float aspectSet;
		public float aspect { get { return aspectSet > 0 ? aspectSet : (float)Screen.width / Screen.height; } set { aspectSet = value; } }

		public static Camera main
		{
			get { return allCameras.FirstOrDefault(c => c.tag == "MainCamera"); }
		}
		public static Camera[] allCameras
		{
			get { return Engine.FindAll(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray(); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float w = orthographicSize * aspect, h = orthographicSize;
			Vector3 local = new Vector3((p.x / Screen.width * 2 - 1) * w, (p.y / Screen.height * 2 - 1) * h, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float w = orthographicSize * aspect, h = orthographicSize;
			return new Vector3((local.x / w + 1) / 2 * Screen.width, (local.y / h + 1) / 2 * Screen.height, local.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
		}
	}
}
