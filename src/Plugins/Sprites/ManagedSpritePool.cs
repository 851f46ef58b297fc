/*
 * Pools sprite components created through a SpriteManager instead of plain instantiation.
 * NewObject has the manager build a sprite from the prefab's GameObject, marks it managed, parents
 * it under the pool's parent and returns its T component. SetPrefab and SetSpriteManager must both
 * run before Fill, or before Obtain on an empty pool, or NewObject throws.
 */
using UnityEngine;
using System;

/// <summary>
/// Pool that creates its sprites through a sprite manager.
/// </summary>
public class ManagedSpritePool<T>: PoolWithPrefab<T> where T: Component
{
	protected SpriteManager spriteManager;
	
	public ManagedSpritePool() : base()
	{
		
	}
	
	public ManagedSpritePool(int initialCapacity) : base(initialCapacity)
	{
		
	}
	
	public ManagedSpritePool(int initialCapacity, int max) : base(initialCapacity, max)
	{
		
	}
	
	protected override T NewObject() {
		if(prefab == null)
			throw new ArgumentNullException("prefab is null!");
		if(spriteManager == null)
			throw new ArgumentNullException("spriteManager is null!");
		
		SpriteRoot sprite = spriteManager.CreateSprite(prefab.gameObject);
		sprite.managed = true;
		sprite.transform.parent = parent;
		return sprite.GetComponent<T>();
		
	}
	
	public void SetSpriteManager(SpriteManager manager) {
		this.spriteManager = manager;
	}
}
