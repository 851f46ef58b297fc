using UnityEngine;
using System;

public class TextureLoader : MonoBehaviour
{
    public static Texture2D LoadTexture(string path)
    {
        Texture2D tex = LoadTextureFromFile("Resources/" + path);
        
        if (tex == null) {
            tex = LoadTextureFromResources(Func.StripExtension(path));
        }
        
        return tex;
    }
    
    /** 
     * Loads Texture2D from path 'Resources'. 
     */
    public static Texture2D LoadTextureFromResources(string path)
    {
        return (Texture2D)Resources.Load(Func.StripExtension(path), typeof(Texture2D));
    }
    
    /**
     * Loads Texture2D from a path relative to the data folder
     */
    public static Texture2D LoadTextureFromFile(string path) 
    {
        string absolutePath = "file://" + Application.dataPath + "/" + path;
        WWW www = new WWW(absolutePath);
        
        // Spins until the request finishes, so the method returns only after the read has
        // completed or failed.
        while(!www.isDone) { }
        
        if (www.error != null) {
            Debug.LogError("Error while loading texture from '" + absolutePath + "': " + www.error);
            // Errors become null here, and a null result is what sends LoadTexture on to the
            // Resources fallback.
            return null;
        }
            
        return www.texture;
    }
}
