/*
 * Gives a TextMesh a drop shadow by cloning a text object and placing the clone slightly below and
 * behind the original as its child. Every frame the clone copies the original's text, alpha and
 * renderer visibility. Clones are spawned at a marker coordinate so that their copy of this
 * component removes itself in Awake. Start picks a light shadow for dark text and a dark one
 * otherwise.
 */
using UnityEngine;

public class TextShadow : MonoBehaviour
{
    public static Color SHADOW_COLOR = new Color(0.05f, 0.05f, 0.05f, 1.00f);
    public static Color INV_SHADOW_COLOR = new Color(0.95f, 0.95f, 0.75f, 1.00f);
    
    public static float offsetFactor = 0.4f;
    
    public TextMesh main;
    public TextMesh shadow;
    
    public Transform mainTr;
    public Transform shadowTr;

    public Material mainMat;
    public Material shadowMat;
	
	public Renderer mainRend;
	public Renderer shadowRend;
	
	/// <summary>
	/// Marker coordinate for freshly spawned shadow clones; Awake compares the x position against
	/// it.
	/// </summary>
	public static int IS_INSTANTIATED = 9876;
	
	protected string lastText = string.Empty;
    
    void Awake() 
    {
        main = GetComponent<TextMesh>();
        mainTr = transform;
        mainMat = renderer.material;
		
        mainRend = renderer;
		
		// A clone spawned below starts at this marker x, so it drops this component instead of
		// creating a shadow of its own.
		if (mainTr.position.x == IS_INSTANTIATED) {
			Destroy(this);
			return;
		}
		
        if (shadow == null) {
            GameObject obj = TextShadowCreator.ShadowPrefab != null ? TextShadowCreator.ShadowPrefab : this.gameObject;
            GameObject go = (GameObject)Instantiate(obj, new Vector3(IS_INSTANTIATED, IS_INSTANTIATED, IS_INSTANTIATED), Quaternion.identity);
            go.active = this.gameObject.active;
			go.layer = this.gameObject.layer;
            
            shadow = go.GetComponent<TextMesh>();
            shadow.lineSpacing = main.lineSpacing;
            shadow.anchor = main.anchor;
            shadow.characterSize = main.characterSize;
            shadow.alignment = main.alignment;
            
            shadowMat = shadow.renderer.material;
            shadowMat.color = SHADOW_COLOR;

            shadowTr = shadow.transform;
            
            shadowRend = shadow.renderer;
            
            // Moves the clone from the marker into place before it is parented.
            UpdatePos();
            
            shadowTr.parent = mainTr;
        }
        shadowMat = shadow.renderer.material;
        shadowTr = shadow.transform;
        shadowRend = shadow.renderer;
    }

    // Use this for initialization
    void Start()
    {
        Color mainCol = mainMat.color;
        Color shadowCol = shadowMat.color;
        
        float brightnessThreshold = 0.15f;
        
        // Text with every channel at or below 0.15 gets the light shadow. For example, (0.1, 0.1,
        // 0.2) has blue above 0.15, so it gets the dark one.
        if (mainCol.r <= brightnessThreshold && mainCol.g <= brightnessThreshold && mainCol.b <= brightnessThreshold) {
            shadowCol.r = INV_SHADOW_COLOR.r;
            shadowCol.g = INV_SHADOW_COLOR.g;
            shadowCol.b = INV_SHADOW_COLOR.b;
            shadowCol.a = INV_SHADOW_COLOR.a;
        } else {
            shadowCol.r = SHADOW_COLOR.r;
            shadowCol.g = SHADOW_COLOR.g;
            shadowCol.b = SHADOW_COLOR.b;
            shadowCol.a = SHADOW_COLOR.a;
        }

        shadowMat.color = shadowCol;
    }
    
    // Update is called once per frame
    void Update()
    {
        UpdateCol();
        UpdateText();
		
		shadowRend.enabled = mainRend.enabled;
    }

    public void UpdatePos()
    {
        Vector3 tmpPos = mainTr.position;
        // The offset scales with the text's y scale: at scale 2 the shadow sits 0.8 units lower
        // and 1 unit further along z.
        tmpPos.y -= mainTr.localScale.y * offsetFactor;
        tmpPos.z += 1;
        
        shadowTr.position = tmpPos;
        shadowTr.localScale = mainTr.localScale;
        shadowTr.rotation = mainTr.rotation;
    }

    public void UpdateCol()
    {
        Color col = shadowMat.color;
        // Only alpha follows the main text, so the shadow fades with it but keeps its own color.
        col.a = mainMat.color.a;
        
        shadowMat.color = col;
    }
    
    public void UpdateText()
    {
        // Copies the text only when it has changed since the last copy.
        if (main.text != lastText) {
            shadow.text = main.text;
            lastText = main.text;
        }
    }
}
