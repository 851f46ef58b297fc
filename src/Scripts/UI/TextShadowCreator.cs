/*
 * At Start, adds a TextShadow to every scene TextMesh except those named in meshesToExclude or
 * with an offsetZ of 98. It also exposes shadowPrefab statically for TextShadow to clone.
 */
using UnityEngine;

public class TextShadowCreator : MonoBehaviour
{
    public GameObject shadowPrefab;
    public static GameObject ShadowPrefab {
        get {
            // Reads the instance set in Awake, so a TextShadowCreator must have awoken before this
            // is used.
            return instance.shadowPrefab;
        }
    }

    public string[] meshesToExclude;
    
    private static TextShadowCreator instance;
    
    void Awake()
    {
        instance = this;
    }
    
    // Use this for initialization
    void Start()
    {
        TextMesh[] meshes = (TextMesh[])GameObject.FindSceneObjectsOfType(typeof(TextMesh));

        foreach (TextMesh mesh in meshes) {
            if (ShouldExclude(mesh))
                continue;
            else
                mesh.gameObject.AddComponent<TextShadow>();
        }
    }
    
    private bool ShouldExclude(TextMesh mesh)
    {
        for (int i = 0; i < meshesToExclude.Length; ++i) {
            if (meshesToExclude[i] == mesh.name)
                return true;
        }
        
        if (mesh.offsetZ == 98) {
            return true;
        }

        return false;
    }

    // Update is called once per frame
    void Update()
    {
	}
}
