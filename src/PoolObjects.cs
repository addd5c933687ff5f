/*
 * Keeps a pool of copies of prefabObject parented under this transform, 20 of them made on Start.
 * pooledObject activates and returns the first inactive copy, adding 10 more when none is free, so
 * callers give an object back by deactivating it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolObjects : MonoBehaviour {
	List<GameObject> pooledObjects = new List<GameObject>();
	public GameObject prefabObject;
	int amountPool;

	// Use this for initialization
	void Start () {
		this.increasePool (20);
	}

	public GameObject pooledObject() {
		GameObject result = pooledObjects.Find (obj => !obj.activeInHierarchy);
		if (result == null) {
			this.increasePool (10);
			// After the pool grows, the last copy added is still inactive, so it is the one handed
			// out.
			result = pooledObjects [pooledObjects.Count - 1];
		}
		result.SetActive (true);
		return result;
	}

	void increasePool(int count) {
		int before = amountPool;
		amountPool += count;

		for(int i=before; i<amountPool; i++) {
			GameObject obj = Instantiate(prefabObject);
			obj.transform.parent = transform;
			pooledObjects.Add (obj);
			obj.SetActive (false);
		}
	}
}
