using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instantiates prefabs, optionally through a pool per prefab. Destroy gives a pooled object back
/// to its pool, inactive; the next pooled Instantiate of that prefab hands it out again, active
/// with all its children (callers deactivate rows recursively before giving them back), with the
/// prefab's local position, rotation and scale as a fresh instance, and with its components as
/// they were (their Awake does not run again). Other objects are destroyed.
/// </summary>
public static class InstantiateUtility {
	private static Dictionary<GameObject, Queue<GameObject>> _pools = new Dictionary<GameObject, Queue<GameObject>>(ReferenceEqualityComparer.Instance);
	private static Dictionary<GameObject, GameObject> _prefabOfPooledObject = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

	public static T Instantiate<T>(GameObject prefab, bool usePool) where T : Component {
		return Instantiate(prefab, usePool).GetComponent<T>();
	}

	public static GameObject Instantiate(GameObject prefab, bool usePool) {
		if (!usePool) {
			return (GameObject)Object.Instantiate(prefab);
		}
		Queue<GameObject> pool;
		if (_pools.TryGetValue(prefab, out pool)) {
			while (pool.Count > 0) {
				GameObject pooled = pool.Dequeue();
				// An object destroyed while pooled, say with its scene, is dropped.
				if (pooled != null) {
					pooled.SetActiveRecursively(true);
					pooled.transform.localPosition = prefab.transform.localPosition;
					pooled.transform.localRotation = prefab.transform.localRotation;
					pooled.transform.localScale = prefab.transform.localScale;
					return pooled;
				}
				_prefabOfPooledObject.Remove(pooled);
			}
		}
		GameObject instance = (GameObject)Object.Instantiate(prefab);
		_prefabOfPooledObject[instance] = prefab;
		return instance;
	}

	public static void Destroy(GameObject instance) {
		if (instance == null) {
			return;
		}
		GameObject prefab;
		if (!_prefabOfPooledObject.TryGetValue(instance, out prefab)) {
			Object.Destroy(instance);
			return;
		}
		Queue<GameObject> pool;
		if (!_pools.TryGetValue(prefab, out pool)) {
			pool = new Queue<GameObject>();
			_pools[prefab] = pool;
		}
		if (pool.Contains(instance)) {
			return;
		}
		instance.SetActive(false);
		instance.transform.parent = null;
		pool.Enqueue(instance);
	}
}
