/*
 * Waits until the end of the first frame of Start, then loads the scene named in jumpToScene.
 */
using UnityEngine;
using System.Collections;

public class JumpToSceneAfterOneFrame : MonoBehaviour {
	public string jumpToScene = "GameScene";

	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame ();

		Application.LoadLevel (jumpToScene);
	}
}
