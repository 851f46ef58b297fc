using System;
using UnityEngine;
using ListExt;

public class PoolWithPrefab<T>: Pool<T> where T: UnityEngine.Object
{
	protected Transform parent;
	protected T prefab = null;
	protected bool dontDestroyOnLoad;
	
	public PoolWithPrefab () : base()
	{
		
	}
	
	public PoolWithPrefab (int initialCapacity) : base (initialCapacity)
	{
		
	}
	
	public PoolWithPrefab (int initialCapacity, int max) : base (initialCapacity, max)
	{
		
	}
	
	/// <summary>
	/// A prefab must be set with SetPrefab before Obtain or Fill creates objects; otherwise this
	/// throws.
	/// </summary>
	protected override T NewObject ()
	{
		if(prefab == null) {
			throw new ArgumentNullException("prefab is null!");
		}
		
		// create a gameobject based on prefab
		UnityEngine.Object obj = UnityEngine.Object.Instantiate(prefab);
		
		// set sprite's parent if object is a GameObject
		GameObject go = obj as GameObject;
		// Only GameObject instances get the parent. Other Object types are returned without being
		// reparented.
		if(go != null)
			go.transform.parent = parent;
		
		// Marked before it is handed out, so the instance also survives scene loads while it is in
		// use.
		if(dontDestroyOnLoad)
			UnityEngine.Object.DontDestroyOnLoad(obj);
		
		return (T)obj;
	}
	
	public void SetPrefab(T prfb) {
		prefab = prfb;
	}
	
	/**
	 * Calls gameObject.SetActiveRecursively(active) on all game objects in pool, if the underlying
	 * object is GameObject. Else does nothing!
	 */
	public void SetActive(Boolean active) {
		// Touches only pooled free objects. Instances already handed out by Obtain are left alone.
		for(int i=0; i<freeObjects.Count; i++)
		{
			GameObject gameObj = freeObjects[i] as GameObject;
			if(gameObj != null)
				gameObj.SetActiveRecursively(active);
		}
	}
	
	public void SetParent(Transform par) {
		parent = par;
	}
	
	public void SetDontDestroyOnLoad(Boolean dontDestr) {
		dontDestroyOnLoad = dontDestr;
	}
	
	public Transform Parent {
		get { return parent; }
	}
}
