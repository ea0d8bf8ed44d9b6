/*
 * Warms up the InstantiateUtility pools when the scene starts. Each configured prefab is created
 * the requested number of times and parked at x = 30. After one end-of-frame wait, every copy is
 * handed back through InstantiateUtility.Destroy. Prespawning only happens when
 * IglooAppManager.IsLoaded and usePrespawning are both true, but the helper object destroys itself
 * either way, so it only ever runs once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ObjectPoolPrespawnItem
{
	public GameObject obj;
	/// <summary>
	/// How many copies Prespawn creates and then returns for obj; zero or a negative value spawns
	/// none.
	/// </summary>
	public int numberOfItemsToSpawn;
}

public class ObjectPoolPrespawner : MonoBehaviour
{
	public ObjectPoolPrespawnItem[] objectsToPrespawn;
	public bool usePrespawning = true;
	
	void Start ()
	{	
		StartCoroutine(Prespawn());
	}
	
	IEnumerator Prespawn ()
	{
		// If either check fails nothing is spawned, but the helper object is still destroyed
		// below.
		if (IglooAppManager.IsLoaded && usePrespawning)
		{
			List<GameObject> spawnedObjects = new List<GameObject>();
			
			// Spawn the wanted objects and keep track of the spawned objects	
			foreach (ObjectPoolPrespawnItem item in objectsToPrespawn)
			{
				for (int i=0; i < item.numberOfItemsToSpawn; i++)
				{
					GameObject go = InstantiateUtility.Instantiate(item.obj, true);
					// The gameObject isn't instantiated while we haven't waited for the end of frame! Could easily clutter the scene since we'll be spawning some 30-40 objects.
					// Therefore we'll place the clutter offscreen.
					go.transform.position = new Vector3(30, 0, 0);
					// The list is kept so that the exact same instances can be returned after the
					// frame wait.
					spawnedObjects.Add(go);
				}
			}
			
			// Wait for the end of frame to fool the system of instantiating the gameobject. At the end of frame all gameobjects will be loaded!
			yield return new WaitForEndOfFrame();
			
			// Now that the spawned objects have ended their Instance creation, destroy them!! 
			// This will add to the object pools of the InstantiateUtility a few objects of each. the objects pool grows towards the spawn amount.
			foreach (GameObject go in spawnedObjects)
			{
				InstantiateUtility.Destroy(go);
			}
			spawnedObjects.Clear();
		}
		// Destroy our script object
		Destroy(gameObject);
		yield return null;
	}
	
	void OnDestroy ()
	{
		// Ends the Prespawn coroutine together with the object, including when it is destroyed
		// during the frame wait.
		StopAllCoroutines();
	}
}
