/*
 * Recycles GameObjects of one prefab. Instantiate reuses the oldest recycled object, or clones
 * Prefab when the pool is empty, and Recycle deactivates an object and queues it under this one.
 */
using UnityEngine;

public class ObjectPool : MonoBehaviour 
{
 	private GameObject prefab;
 	private CustomQueue<GameObject> pool;
 	
	public GameObject Prefab 
	{
	 get 
	 {
	  	return prefab;
	 }
		set 
		{
			prefab = value;
		}
	}
 
	public int Count 
	{
		get 
		{
			return pool.Count;
		}
	}
 	public void Awake() 
	 {

	  	pool = new CustomQueue<GameObject>(100);
	 }
 
	public GameObject Instantiate(Vector3 position, Quaternion rotation)
	{
	 	GameObject item;
	 	if (pool.Count < 1)
	 	{
	 		item = Instantiate(prefab, position, rotation) as GameObject;
	 	}
	 	else
	 	{
	 		item = pool.Dequeue();
	 		item.transform.parent = null;
	 		item.transform.position = position;
	 		item.transform.rotation = rotation;
	 		item.SetActiveRecursively(true);
	 		// Start does not run again on reactivation, so it is sent here by message; a missing
	 		// receiver is allowed.
	 		item.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
	 	}
	 	return item;
	}

	public void Recycle(GameObject item) 
	{
		item.SetActiveRecursively(false);
		item.transform.parent = gameObject.transform;	
		pool.Enqueue(item);
	}
}
