using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ListExt;




/// <summary>
/// A light-weight basic object pool class, not MonoBehaviour nor ScriptableObject based.
/// </summary>
public abstract class Pool<T>
{
	/// <summary>
	/// Free stops storing objects once the count reaches max; surplus objects are dropped, not
	/// kept.
	/// </summary>
	public int max; // maximum number of free objects to store in this pool
	protected List<T> freeObjects;

	abstract protected T NewObject ();

	public Pool () : this (16, System.Int32.MaxValue)
	{
		
	}
	
	public Pool (int initialCapacity) : this(initialCapacity, System.Int32.MaxValue)
	{
		
	}
	
	public Pool (int initialCapacity, int max)
	{

		freeObjects = new List<T>(initialCapacity);
		this.max = max;
		
	}
	
	public void Fill() {
		// Tops the free list up to its current capacity. With the default constructor, an empty
		// pool gains 16 new objects.
		for(int i=freeObjects.Count; i<freeObjects.Capacity; i++) {
			Free(NewObject());
		}
	}
	
	public T Obtain ()
	{
		// An empty pool never returns default; it builds a fresh object instead.
		T obj = freeObjects.Count == 0 ? NewObject() : freeObjects.Pop();
		if (obj is Poolable)
			((Poolable)obj).Activate();
		return obj;
	}
	
	public IEnumerator GetEnumerator () {
		for(int i=0; i<freeObjects.Count; i++) {
			yield return freeObjects[i];
		}
	}
	
	public void Free (T obj)
	{
		if (obj == null)
			throw new ArgumentException ("object cannot be null.");
		// Objects beyond max are still deactivated but not stored, so they are left to the garbage
		// collector.
		if (freeObjects.Count < max)
			freeObjects.Add(obj);
		if (obj is Poolable)
			((Poolable)obj).Deactivate();
	}
	
	/** Puts the specified objects in the pool, making them eligible for reuse. If more objects are freed than the free pool, max will be filled and the
	 * extra objects will be garbage collected. */
	public void Free (List<T> objects)
	{
		// n is capped at the room left under max. With max 10, 7 free and 5 given, only the first
		// 3 are stored and deactivated.
		for(int i=0, n=Mathf.Min(objects.Count, max - freeObjects.Count); i < n; i++)
		{
			T obj = objects[i];
			freeObjects.Add(obj);

			if (obj is Poolable)
				((Poolable)obj).Deactivate();
		}
	}
	
	/** Removes all free objects from this pool. */
	public void Clear ()
	{
		freeObjects.Clear();
	}
}
