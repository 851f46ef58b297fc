/*
 * Turns mouse presses into survival-screen actions. Update stores the press position and acts on
 * release. A horizontal drag longer than a tenth of the screen width flips photos. Anything else
 * casts a ray against the Button-tagged objects found at Start.
 */
using UnityEngine;

public class SurvivalInputManager : MonoBehaviour {
	protected RaycastHit hitInfo = new RaycastHit();
	protected Vector3 touchStart = new Vector3();
	
	GameObject[] buttons;
	
	void Start() {
		buttons = GameObject.FindGameObjectsWithTag("Button");
	}
	
	void Update() {
		if(Input.GetMouseButtonDown(0)) {
			touchStart = Input.mousePosition;
		}
		
		if(Input.GetMouseButtonUp(0)) {
			if(!Swipe())
				Clicked();
		}
	}
	
	public bool Swipe() {
		
		float xDiff = Input.mousePosition.x - touchStart.x;
		// With a width of 800, a drag of more than 80 pixels is a swipe. A rightward drag goes to
		// the previous photo.
		if(Mathf.Abs(xDiff) > ScreenInfo.Width / 10f) {
			// While input is locked, a long drag returns false, so Update handles it as a click.
			if(SurvivalManager.InputLocked) {
				return false;
			}
			if(xDiff > 0) {
				SurvivalManager.PrevPhoto();
			}
			else {
				SurvivalManager.NextPhoto();
			}
			return true;
		}
		return false;
	}
	
	public bool Clicked() { 
		var position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		var origin = ray.origin;
		// The ray keeps the camera's direction but starts at z -100 and is tested over 1000 units.
		origin.z = -100;
		ray.origin = origin;

		for(int i = 0; i < buttons.Length; i++) {
			if(buttons[i].collider.Raycast(ray, out hitInfo, 1000)) {
				var button = buttons[i].GetComponent<AutoSpriteBase>();
				// The first button in array order whose collider is hit wins, unless its sprite is
				// hidden; then the search moves on.
				if(button != null && button.IsHidden()) continue;
				
				SurvivalManager.ButtonClick(buttons[i]);
				return true;
			}
		}
		return false;
	}
}
