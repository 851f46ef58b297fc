using UnityEngine;

/// <summary>
/// A special weapon's button: press it, drag the crosshair onto the field and let go to fire there.
/// The overlay shows the weapon reloading.
/// </summary>
public class ButtonToSwipe : Button {
	public BunkerWeapon weapon;
	public PackedSprite sprite;
	public PackedSprite overlay;
	public Crosshair crosshair;

	protected bool dragging;
	protected bool paused;

	void Start() {
		ShowCrosshair(false);
	}

	void Update() {
		if (paused || weapon == null) {
			return;
		}
		if (overlay != null) {
			overlay.TruncateTop(Mathf.Clamp01(weapon.NextShotProgress));
		}
		bool tutorial = StateManager.CurrentState.Type() == StateManager.TUTORIAL;
		if (!dragging || !tutorial && StateManager.CurrentState.Type() != StateManager.GAME) {
			return;
		}
		// a tutorial drags with its finger
		Vector3 pos = tutorial ? TutorialObjects.Finger.transform.position : Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pos.z = crosshair.transform.position.z;
		crosshair.transform.position = pos;
		if (!tutorial && Input.GetMouseButtonUp(0)) {
			Unclicked();
		}
	}

	/// <summary>Pressed: the crosshair shows, if the weapon is ready.</summary>
	public override void Clicked() {
		if (paused || weapon == null || !weapon.CanShoot) {
			return;
		}
		dragging = true;
		crosshair.transform.position = transform.position;
		crosshair.Reset();
		ShowCrosshair(true);
	}

	/// <summary>Released: fires at the crosshair.</summary>
	public void Unclicked() {
		if (!dragging) {
			return;
		}
		dragging = false;
		weapon.Shoot(crosshair.transform);
		ShowCrosshair(false);
	}

	public void Clear() {
		dragging = false;
		ShowCrosshair(false);
	}

	public void Pause() {
		paused = true;
	}

	public void Unpause() {
		paused = false;
	}

	protected void ShowCrosshair(bool show) {
		if (crosshair != null) {
			crosshair.inner.Hide(!show);
			crosshair.outer.Hide(!show);
		}
	}
}
