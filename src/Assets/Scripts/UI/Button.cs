using UnityEngine;

/// <summary>
/// A button in the scene (tag "Button", with a collider); a button checker calls Clicked when it is tapped.
/// </summary>
public class Button : MonoBehaviour {
	public virtual void Clicked() {
	}
}
