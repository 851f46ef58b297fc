using UnityEngine;

/// <summary>
/// A medal dropped by a dead enemy (tag "Medal"). It pops up, waits to be tapped, and fades away if it is not.
/// Collecting it adds its value to the player's medals.
/// </summary>
public class Medal : MonoBehaviour {
	public int value = 10;
	public float appearTime = 0.4f;
	public float idleTime = 8f;

	protected enum State { Appearing, Idle, Fading, Collected }
	protected State state = State.Appearing;
	protected float time;
	protected bool paused;
	protected PackedSprite sprite;

	void Start() {
		sprite = GetComponent<PackedSprite>();
		transform.localScale = Vector3.one * 0.1f;
	}

	void Update() {
		if (paused) {
			return;
		}
		time += Time.deltaTime;
		switch (state) {
		case State.Appearing:
			transform.localScale = Vector3.one * Mathf.Lerp(0.1f, 1f, time / appearTime);
			if (time >= appearTime) {
				SetIdle();
			}
			break;
		case State.Idle:
			if (time >= idleTime) {
				state = State.Fading;
				time = 0f;
			}
			break;
		case State.Fading:
			if (sprite != null) {
				sprite.setAlpha(1f - time);
			}
			if (time >= 1f) {
				gameObject.SetActive(false);
			}
			break;
		}
	}

	public bool IsAppearing {
		get { return state == State.Appearing; }
	}

	public void SetIdle() {
		state = State.Idle;
		time = 0f;
		transform.localScale = Vector3.one;
	}

	/// <summary>Adds the medal to the score; it flies off and goes.</summary>
	public void Collect() {
		if (state == State.Collected) {
			return;
		}
		state = State.Collected;
		if (collider != null) {
			collider.enabled = false;
		}
		PlayerInfo.Score += value;
		Go.to(transform, 0.4f, new TweenConfig().position(new Vector3(0f, ScreenInfo.Height / 2f, 0f), true).setEaseType(EaseType.CubicIn)
			.onComplete(delegate(AbstractTween tween) {
				gameObject.SetActive(false);
			}));
	}

	public void Pause() {
		paused = true;
	}

	public void Unpause() {
		paused = false;
	}
}
