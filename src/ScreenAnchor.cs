/*
 * Moves a transform to a corner, edge midpoint or center of the screen area, measured in world
 * units. This happens once in Start unless fixManually is set; the parameterless AnchorTransform
 * repeats it on demand. The static AnchorTransform reads the actual and virtual screen world sizes
 * from IglooSceneManager.Current and clamps the actual size to the virtual one. It then sets x,
 * plus y or z depending on upDirection, and leaves the third axis as it was.
 */
using UnityEngine;

public class ScreenAnchor : MonoBehaviour
{
	public ScreenAnchorPosition anchorPosition = ScreenAnchorPosition.MiddleCenter;

	public ScreenAnchorUpDirection upDirection;

	public bool fixManually;

	public bool useActualScreenBorders;

	private void Start()
	{
		if (!fixManually)
		{
			AnchorTransform(base.transform, anchorPosition, upDirection, useActualScreenBorders);
		}
	}

	private void OnEnable()
	{
	}

	public void AnchorTransform()
	{
		AnchorTransform(base.transform, anchorPosition, upDirection, useActualScreenBorders);
	}

	public static void AnchorTransform(Transform trans, ScreenAnchorPosition screenAnchorPosition, ScreenAnchorUpDirection upDirection, bool useActualScreenBorders)
	{
		// Start calls this only once, so if the app is not loaded by then, the transform stays
		// where it is until AnchorTransform is called again.
		if (!IglooAppManager.IsLoaded)
		{
			return;
		}
		Vector3 position = trans.position;
		float screenWorldWidth = IglooSceneManager.Current.GetScreenWorldWidth();
		float screenWorldHeight = IglooSceneManager.Current.GetScreenWorldHeight();
		VirtualScreenType usedVirtualScreenType = IglooAppManager.GetUsedVirtualScreenType();
		float virtualScreenWorldWidth = IglooSceneManager.Current.GetVirtualScreenWorldWidth(usedVirtualScreenType);
		float virtualScreenWorldHeight = IglooSceneManager.Current.GetVirtualScreenWorldHeight(usedVirtualScreenType);
		// With actual borders, the virtual size equals the screen size, so the clamps below never
		// change anything.
		if (useActualScreenBorders)
		{
			virtualScreenWorldWidth = screenWorldWidth;
			virtualScreenWorldHeight = screenWorldHeight;
		}
		// Each axis is clamped on its own to the smaller of the two sizes; e.g. screen width 20
		// and virtual width 16 give x = -8 or 8 for left or right anchors.
		if (screenWorldWidth > virtualScreenWorldWidth)
		{
			screenWorldWidth = virtualScreenWorldWidth;
		}
		if (screenWorldHeight > virtualScreenWorldHeight)
		{
			screenWorldHeight = virtualScreenWorldHeight;
		}
		// Edges sit at plus or minus half the width or height around the world origin; the axis
		// not chosen by upDirection keeps the transform's current value.
		switch (screenAnchorPosition)
		{
		case ScreenAnchorPosition.UpperLeft:
			position.x = -screenWorldWidth / 2f;
			if (upDirection == ScreenAnchorUpDirection.Y)
			{
				position.y = screenWorldHeight / 2f;
			}
			else
			{
				position.z = screenWorldHeight / 2f;
			}
			break;
		case ScreenAnchorPosition.UpperCenter:
			if (upDirection == ScreenAnchorUpDirection.Y)
			{
				position.y = screenWorldHeight / 2f;
			}
			else
			{
				position.z = screenWorldHeight / 2f;
			}
			position.x = 0f;
			break;
		case ScreenAnchorPosition.UpperRight:
			position.x = screenWorldWidth / 2f;
			if (upDirection == ScreenAnchorUpDirection.Y)
			{
				position.y = screenWorldHeight / 2f;
			}
			else
			{
				position.z = screenWorldHeight / 2f;
			}
			break;
		case ScreenAnchorPosition.MiddleLeft:
			if (upDirection == ScreenAnchorUpDirection.Y)
			{
				position.y = 0f;
			}
			else
			{
				position.z = 0f;
			}
			position.x = -screenWorldWidth / 2f;
			break;
		case ScreenAnchorPosition.MiddleCenter:
			if (upDirection == ScreenAnchorUpDirection.Y)
			{
				position.y = 0f;
			}
			else
			{
				position.z = 0f;
			}
			position.x = 0f;
			break;
		case ScreenAnchorPosition.MiddleRight:
			if (upDirection == ScreenAnchorUpDirection.Y)
			{
				position.y = 0f;
			}
			else
			{
				position.z = 0f;
			}
			position.x = screenWorldWidth / 2f;
			break;
		case ScreenAnchorPosition.BottomLeft:
			if (upDirection == ScreenAnchorUpDirection.Y)
			{
				position.y = -screenWorldHeight / 2f;
			}
			else
			{
				position.z = -screenWorldHeight / 2f;
			}
			position.x = -screenWorldWidth / 2f;
			break;
		case ScreenAnchorPosition.BottomCenter:
			if (upDirection == ScreenAnchorUpDirection.Y)
			{
				position.y = -screenWorldHeight / 2f;
			}
			else
			{
				position.z = -screenWorldHeight / 2f;
			}
			position.x = 0f;
			break;
		case ScreenAnchorPosition.BottomRight:
			if (upDirection == ScreenAnchorUpDirection.Y)
			{
				position.y = -screenWorldHeight / 2f;
			}
			else
			{
				position.z = -screenWorldHeight / 2f;
			}
			position.x = screenWorldWidth / 2f;
			break;
		}
		// Only the world position is written; rotation and scale are left unchanged.
		trans.position = position;
	}
}
