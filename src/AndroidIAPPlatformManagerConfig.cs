/*
 * Inspector component with a debug flag, which OnPrepareForRelease clears after showing a message
 * box.
 */
using UnityEngine;

public class AndroidIAPPlatformManagerConfig : MonoBehaviour {
	
	public bool debugAlwaysReturnSuccess = false;

	
	public void OnPrepareForRelease()
	{
		MsgBox.Show ("AndroidIAPPlatformManagerConfig prepared for release");
		debugAlwaysReturnSuccess = false;
	}
	
	
	
}
