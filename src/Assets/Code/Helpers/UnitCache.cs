using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UnitCache {
	
	/// <summary>
	/// Both tables are keyed by UnitNameEnum, and ElementComparer casts keys, so any other key type
	/// throws. cacheInd holds the next slot to try for each type.
	/// </summary>
	private static Hashtable cache = new Hashtable(new ElementComparer());
	private static Hashtable cacheInd = new Hashtable(new ElementComparer());

	private static List<BaseUnit> additionalUnits = new List<BaseUnit>();

	private static Transform parent = null;

	protected static void Init() {
		if(parent == null) {
			parent = GameObject.Find("UnitCache").transform;
		}
	}

	/// <summary>
	/// Clears the cache.
	/// </summary>
	public static void ClearCache () {
		Init();

		foreach(DictionaryEntry entry in cache) {
			BaseUnit[] objs = (BaseUnit[])entry.Value;
			if(objs != null) {
				for(int i=0; i<objs.Length;i++) {
					if(objs[i] != null) {
						objs[i].Dispose();
						objs[i] = null;
					}
				}
				objs = null;
			}
		}
		
		cache.Clear();
		cacheInd.Clear();

		for(int i=0; i < additionalUnits.Count; i++) {
			additionalUnits[i].Dispose();
			additionalUnits[i] = null;
		}

		additionalUnits.Clear();
	}


	/// <summary>
	/// Creates cache for Type of elements with specified count.
	/// </summary>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='count'>
	/// Count.
	/// </param>
	public static void CreateElementCache(UnitNameEnum type, int count) {
		Init();

		// An existing array that is already large enough is kept, and its first count slots are
		// overwritten with new units.
		if(!cache.ContainsKey(type) || cache[type] == null || ((BaseUnit[])cache[type]).Length < count) {
			cache[type] = new BaseUnit[count];
			cacheInd[type] = 0;
		}

		for(int i = 0; i < count; i++) {
			BaseUnit b = UnitFactory.CreateElement(type);
			b.transform.parent = parent;
			b.enabled = false;
			// Cached units start disabled, and a disabled BaseUnit is what GetElement treats as
			// free.
			b.gameObject.SetActiveRecursively(false);
			((BaseUnit[])cache[type])[i] = b;
		}

		cacheInd[type] = 0;
	}

	/// <summary>
	/// Must run as a coroutine; it builds the cache after 0.1 s.
	/// </summary>
	public static IEnumerator CreateElementCacheCor(UnitNameEnum type, int count) {
		yield return new WaitForSeconds(0.1f);
		CreateElementCache(type, count);
	}

	/// <summary>
	/// Gets the element of specified type with specified parent
	/// </summary>
	/// <returns>The element.</returns>
	/// <param name="type">Type.</param>
	/// <param name="spriteManager">Sprite manager (manager of units).</param>
	public static BaseUnit GetElement(UnitNameEnum type, SpriteManager spriteManager) {
		return GetElement(type, spriteManager, false);
	}


	public static BaseUnit GetElement(UnitNameEnum type, SpriteManager spriteManager, bool forceNew) {
		Init();

		BaseUnit res = null;

		//if we have cached such type
		bool cacheHasType = cache.ContainsKey(type);

		if(cacheHasType && !forceNew) {
			int tries = 0;
			// Searches round-robin from cacheInd, skipping null slots and units still enabled. If
			// nothing is free after Length tries (or immediately for an empty array), an extra
			// unit is created and tracked in additionalUnits so ClearCache disposes it.
			while(res == null || res.enabled) {
				if(tries >= ((BaseUnit[])cache[type]).Length) { // no more place in cache for this type
					res = UnitFactory.CreateElement(type, spriteManager);
					res.SetActive(true);
					res.Reset();
					UnitFactory.ResetElement(res, spriteManager);
					
					additionalUnits.Add(res);
					return res;
				} else {
					int ind = (int)cacheInd[type];
					cacheInd[type] = (ind + 1) % ((BaseUnit[])cache[type]).Length;
					res = ((BaseUnit[])cache[type])[ind];
				}
				tries++;
			}
		} else { // dont have such element in cache
			// forceNew and uncached types always create a new unit outside the round-robin.
			res = UnitFactory.CreateElement(type, spriteManager);
			additionalUnits.Add(res);
		}

		if(res != null) {
			UnitFactory.ResetElement(res, spriteManager);
			res.SetActive(true);
			res.Reset();
		}

		return res;
	}


	/// <summary>
	/// Comparer for target indexing
	/// </summary>
	private class ElementComparer : IEqualityComparer {
		public int GetHashCode(object obj) {
			return ((UnitNameEnum)obj).GetHashCode();
		}

		public new bool Equals(object x, object y) {
			return (UnitNameEnum)x == (UnitNameEnum)y;
		}
	}
}
