/*
 * Moves PoolObject instances between a free list and an active list, reached through the static
 * main that Awake sets; getting moves one to active, while removing or Clear moves them back and
 * calls Destr.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolObjects : MonoBehaviour
{
	public void Awake()
	{
		PoolObjects.main = this;
	}

	public PoolObject GetPoolObject()
	{
		if (this.poolObjects.Count < 1)
		{
			Debug.Log("Real error");
		}
		// Always hands out the first free entry.
		PoolObject poolObject = this.poolObjects[0];
		this.poolObjects.Remove(poolObject);
		this.activePoolObject.Add(poolObject);
		return poolObject;
	}

	public void RemovePoolObject(PoolObject po)
	{
		this.activePoolObject.Remove(po);
		this.poolObjects.Add(po);
		po.Destr();
	}

	public void Clear()
	{
		foreach (PoolObject poolObject in this.activePoolObject)
		{
			poolObject.Destr();
		}
		// Each active object is returned to the free list after Destr, then a fresh active list
		// replaces the old one.
		this.poolObjects.AddRange(this.activePoolObject);
		this.activePoolObject = new List<PoolObject>();
	}

	public static PoolObjects main;

	public List<PoolObject> poolObjects;

	public List<PoolObject> activePoolObject;
}
