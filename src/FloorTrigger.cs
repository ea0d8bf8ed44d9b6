/*
 * Destroys the ColorBlock found on the parent of any collider that enters this trigger.
 */
using UnityEngine;

public class FloorTrigger : MonoBehaviour 
{
	#region UnityFunctions
	
	private void OnTriggerEnter(Collider other)
	{
		ColorBlock c = other.transform.parent.GetComponent<ColorBlock>();
		if(c != null)
		{
			c.DestroyBlock();
		}
	}
	
	#endregion
}
