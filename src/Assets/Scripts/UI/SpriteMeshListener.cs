/*
 * Collects SpriteMesh objects and rebuilds each dirty one once per frame in LateUpdate. At Start
 * it registers the mesh of every dynamic PackedSprite in the scene and copies each sprite's
 * dynamic flag onto its mesh. Static Register and Unregister reach the most recently awoken
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteMeshListener : MonoBehaviour
{
	public List<SpriteMesh> meshes;
	static SpriteMeshListener instance;

	void Awake()
	{
		instance = this;
	}
	
	void Start() 
	{
		meshes = new List<SpriteMesh>();
		
		PackedSprite[] sprites = (PackedSprite[])GameObject.FindObjectsOfType(typeof(PackedSprite));
		foreach (PackedSprite sprite in sprites) {
			if (sprite.dynamic) {
				_Register(sprite.spriteMesh);
			}
			
			if (sprite.spriteMesh != null)
				sprite.spriteMesh.dynamic = sprite.dynamic;
		}
	}
	
	void LateUpdate()
	{
		foreach (SpriteMesh mesh in meshes) {
			if (mesh != null)
			if (mesh.isDirty) {
				// Only meshes flagged dirty are rebuilt, and null entries are skipped.
				mesh.UpdateMesh();
			}
		}
	}

	public static void Unregister(SpriteMesh mesh)
	{
		instance.meshes.Remove(mesh);
	}
	
	public static void Register(SpriteMesh mesh)
	{
		instance._Register(mesh);
	}
	
	public void _Register(SpriteMesh mesh)
	{
		meshes.Add(mesh);
	}
}
