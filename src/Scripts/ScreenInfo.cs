using UnityEngine;

/// <summary>
/// This class should be called in the beggining of the level scene, so that it exists through the whole scene
/// and that the factors are calculated based on main camera.
/// </summary>
public class ScreenInfo : MonoBehaviour 
{
	private static ScreenInfo _instance;
	protected static float WIDTH = 640.0f;
	protected static float HEIGHT = 960.0f;
	protected float fontFactor;
	protected float cameraWidth;
	protected float cameraHeight;
	
	public ScreenInfo()
	{
		
	}
		
	void Awake()
	{
	    // Only the first instance survives. Later ones destroy their whole GameObject before any
	    // factor is computed.
	    if (_instance != null && _instance != this) 
	    {
	        Destroy(this.gameObject);
	        return;
	    } 
	    else 
	    {
		    _instance = this; 
	    }
	    DontDestroyOnLoad(this.gameObject);
		// World-unit size of the main orthographic camera. Size 5 and aspect 0.5 give 5 wide and
		// 10 high.
		cameraWidth = Camera.main.aspect * (Camera.main.orthographicSize * 2);
		cameraHeight = cameraWidth * (1/ Camera.main.aspect);
		
		// Averages the horizontal and vertical scales against the 640x960 reference. With 5 and 10
		// this is (0.0078 + 0.0104) / 2, about 0.0091.
		fontFactor = ((cameraWidth/WIDTH)+(cameraHeight/HEIGHT))/2;
	}
	
	void Start () 
	{
	}
	
	/// <summary>
	/// FontFactor and Width read the instance directly. Only the width factors fall back to 1 when
	/// there is none.
	/// </summary>
	public static float FontFactor{
		get{
			return _instance.fontFactor;
		}
	}
	/// <summary>
	/// Returns the fixed reference height, not the camera height.
	/// </summary>
	public static float Height{
		get {
			return HEIGHT;
		}
	}
	public static float Width{
		get{
			return _instance.cameraWidth;
		}
	}
	
	public static float WidthFactor{
		get{
			if (_instance == null)
				return 1;
			return _instance.cameraWidth/WIDTH;
		}
	}
	
	/// <summary>
	/// Capped at 1, so layouts can shrink below the reference width but never stretch past it.
	/// </summary>
	public static float WidthFactorNoStretch {
		get {
			if (_instance == null)
				return 1;
			else
				return Mathf.Min(1, _instance.cameraWidth/WIDTH);
		}
	}
	
	public static void FixUIToolkitCamera(Camera cam) {
		// Shows a Width x Height area with its top-left corner at the world origin, so visible y
		// runs from -Height to 0.
		cam.orthographicSize = ScreenInfo.Height/2;
		cam.aspect = ScreenInfo.Width/ScreenInfo.Height;
		cam.transform.position = new Vector3(
			ScreenInfo.Width/2, 
			-ScreenInfo.Height/2, 
			cam.transform.position.z);
	}
}
