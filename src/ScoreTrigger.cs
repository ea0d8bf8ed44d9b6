/*
 * Holds a GameManager and a score amount. Entering its trigger has no effect.
 */
using UnityEngine;

public class ScoreTrigger : MonoBehaviour
{
	public GameManager	gameManager;
	public float		scoreAmount = 100.0f;
	
	void OnTriggerEnter( Collider other )
	{
		
	}
}
