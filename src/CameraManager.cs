/*
 * Static helpers that turn transforms toward a camera or slide them onto the ray through the
 * screen center, keeping each one's depth along that ray.
 */
using UnityEngine;

public class CameraManager 
{
	public static void OrientToCamera(Transform[] transformList, Camera camera)
	{
		foreach (var t in transformList) 
		{
			t.LookAt(camera.transform.position);
		}
	}
	
	public static void CenterInScreen(Transform[] transformList, Camera camera)
	{
		Ray ray = camera.ScreenPointToRay(new Vector3(camera.pixelWidth / 2f, camera.pixelHeight / 2f, 0.0f)); 
		
		float hitDistance;
		
		foreach (var t in transformList) 
		{
			// Raycast fails for objects behind the camera, which stay put.
			Plane plane = new Plane(ray.direction, t.position);
			// Position game object in the center
			if (plane.Raycast(ray, out hitDistance)) 
			{
				t.position = ray.GetPoint(hitDistance);
			}
		}
	}

}
