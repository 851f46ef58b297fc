/*
 * Turns mouse input on the level-select screen into swipes and button presses. A press records the
 * start position. On release, a horizontal drag longer than a tenth of the screen width pages the
 * photos through LevelSelectManager; otherwise the pointer is hit-tested against the objects
 * tagged "Button" that were collected in Start. While the repeat panel is open, swipes are ignored
 * and only buttons inside that panel respond.
 */
using UnityEngine;

public class LevelSelectInputManager : MonoBehaviour {

    private GameObject[] buttons;
    protected RaycastHit hitInfo = new RaycastHit();
    protected Vector3 touchStart = new Vector3();

    void Start() {
        buttons = GameObject.FindGameObjectsWithTag("Button");
        
    }

    void Update() {

        if (Input.GetMouseButtonDown(0)) {
            touchStart = Input.mousePosition;
        }

        // Swipe runs first, and only a release that did not page counts as a click.
        if (Input.GetMouseButtonUp(0) && !Swipe()) {
            Clicked();
        }
        
        if (Input.GetKeyUp(KeyCode.S)) {
            RepeatManager.Show(1);
        }
    }
    
    public bool Swipe() {
        if (LevelSelectManager.RepeatBg.activeInHierarchy) return false;
        float swipe = Input.mousePosition.x - touchStart.x;
        // With ScreenInfo.Width at 1280, a drag has to exceed 128 to count. Dragging right goes to
        // the previous photo, dragging left to the next.
        if (Mathf.Abs(swipe) > ScreenInfo.Width / 10f) {
            // A locked drag returns false, so the release falls through to Clicked.
            if (LevelSelectManager.InputLocked) return false;
            if (swipe > 0) {
                LevelSelectManager.PrevPhoto();
            } else {
                LevelSelectManager.NextPhoto();
            }
            return true;
        }
        return false;
    }

    public bool Clicked() {
        Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The ray origin is moved to z -100 and 3D colliders are cast up to 1000 units from there.
        // The 2D check uses the same point, and OverlapPoint ignores z.
        wp = ray.origin;
        wp.z = -100;
        ray.origin = wp;
        // The first matching button in FindGameObjectsWithTag order wins, and on any one object a
        // 3D collider is tried before a 2D one.
        for (int i = 0; i < buttons.Length; i++) {
            if (buttons[i].collider != null) {
                if (buttons[i].collider.Raycast(ray, out hitInfo, 1000)) {
                    if (LevelSelectManager.RepeatBg.activeInHierarchy && !buttons[i].transform.IsChildOf(LevelSelectManager.RepeatBg.transform)) continue;
                    AutoSpriteBase buttonSprite = buttons[i].GetComponent<AutoSpriteBase>();
                    if (buttonSprite != null && buttonSprite.IsHidden()) continue;
                    LevelSelectManager.ButtonClick(buttons[i]);
                    return true;
                }
            } else if (buttons[i].collider2D != null) {
                if (buttons[i].collider2D.OverlapPoint(wp)) {
                    if (LevelSelectManager.RepeatBg.activeInHierarchy && !buttons[i].transform.IsChildOf(LevelSelectManager.RepeatBg.transform)) continue;
                    AutoSpriteBase buttonSprite = buttons[i].GetComponent<AutoSpriteBase>();
                    if (buttonSprite != null && buttonSprite.IsHidden()) continue;
                    LevelSelectManager.ButtonClick(buttons[i]);
                    return true;
                }
            }
        }
        return false;
    }
}
