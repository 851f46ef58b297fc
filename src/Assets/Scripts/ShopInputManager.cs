using UnityEngine;

public class ShopInputManager : MonoBehaviour {

    public ShopButtonChecker buttonChecker;
    protected bool inputResult;
    protected bool locked = false;

    // === INSTANCE VARIABLES ===

    private static ShopInputManager instance;

    // === UNITY METHODS ===

    void Awake() { instance = this; }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // Clicks are ignored while Locked is set; ShopList sets it while a modal is shown.
        if (Input.GetMouseButtonDown(0) && !locked) {
            inputResult = buttonChecker.Clicked();
        }
    }

    // === STATIC ACCESSORS ===

    public static bool Locked { get { return instance.locked; } set { instance.locked = value; } }
}
