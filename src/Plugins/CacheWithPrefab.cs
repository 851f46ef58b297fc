using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A fixed ring of copies of a prefab: Obtain hands out the next one, the oldest in use coming round again.
/// </summary>
public class CacheWithPrefab<T> : IEnumerable<T> where T : Component {
	protected T prefab;
	protected List<T> items;
	protected int size;
	protected int next;

	public CacheWithPrefab(int size) {
		this.size = size;
		items = new List<T>(size);
	}

	public void SetPrefab(T prefab) {
		this.prefab = prefab;
	}

	public void Fill() {
		while (items.Count < size) {
			items.Add(Object.Instantiate(prefab));
		}
	}

	public T Obtain() {
		// Obtain fills the ring itself. Hand-outs cycle, so with size 3 they go 0, 1, 2, 0,
		// reusing an item even if it is still in use.
		Fill();
		T item = items[next];
		next = (next + 1) % items.Count;
		return item;
	}

	public IEnumerator<T> GetEnumerator() {
		return items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}
