/*
 * Measures space taken by objects: one method merges every renderer's world bounds under an
 * object, and two others push a reference point out to the lowest or highest corner reached by a
 * list of transforms.
 */
using UnityEngine;

public class RendererExtents : BasicExtents
{
	public static Bounds GetHierarchyBounds(GameObject activeGO)
    {
        Bounds returnBounds;
        // this function returns the bounds of the objects and its children.
        Renderer[] childRenderers = activeGO.GetComponentsInChildren<Renderer>();
        // Set up the initial values of the renderer
        if (activeGO.renderer)
        {
            // Seeding from a real renderer keeps the box from being stretched to include the
            // object's pivot; GetComponentsInChildren also returns the object's own renderer, so
            // it is merged again harmlessly, and it skips inactive children.
            returnBounds = activeGO.renderer.bounds;
        }
        else if (childRenderers.Length > 0)
        {
            returnBounds = childRenderers[0].bounds;
        }
        else
        {
            // With no renderers at all, the result is a zero-size box at the object's position.
            returnBounds = new Bounds(activeGO.transform.position, Vector3.zero);
        }
        foreach (Renderer childRenderer in childRenderers)
        {
            returnBounds.Encapsulate(childRenderer.bounds);
        }
       
        return returnBounds;
    }
	
	public static Vector3 GetMinMarkPosition(Vector3 referencePosition, Transform[] transformList)
	{
		// Seeded with the reference point, so an empty list returns it unchanged. Example:
		// reference (0,0,0), one transform at (2,1,0) with extents 0.5 gives candidate
		// (1.5,0.5,-0.5) and result (0,0,-0.5).
		Vector3 minMarkPosition = referencePosition;

		foreach (Transform itemTransform in transformList) 
		{
			Bounds itemBounds = new Bounds(itemTransform.position, Vector3.zero);
			
			if (itemTransform.renderer)
			{
				itemBounds = itemTransform.renderer.bounds;
			}
			
			// Uses the pivot position plus the renderer's half-size, not the bounds center;
			// without a renderer the extents are zero, so only the position counts.
			if ((itemTransform.position.x - itemBounds.extents.x) < minMarkPosition.x) 
			{
				minMarkPosition.x = (itemTransform.position.x - itemBounds.extents.x);
			}
			
			if ((itemTransform.position.y - itemBounds.extents.y) < minMarkPosition.y) 
			{
				minMarkPosition.y = (itemTransform.position.y - itemBounds.extents.y);
			}
			
			if ((itemTransform.position.z - itemBounds.extents.z) < minMarkPosition.z) 
			{
				minMarkPosition.z = (itemTransform.position.z - itemBounds.extents.z);
			}
		}
		return minMarkPosition;
	}

	public static Vector3 GetMaxMarkPosition(Vector3 referencePosition, Transform[] transformList)
	{		
		// Mirror of the minimum: for the same example the result is (2.5,1.5,0.5).
		Vector3 maxMarkPosition = referencePosition;

		foreach (Transform itemTransform in transformList) 
		{
			Bounds itemBounds = new Bounds(itemTransform.position, Vector3.zero);
			
			if (itemTransform.renderer)
			{
				itemBounds = itemTransform.renderer.bounds;
			}
			
			if ((itemTransform.position.x + itemBounds.extents.x) > maxMarkPosition.x) 
			{
				maxMarkPosition.x = (itemTransform.position.x + itemBounds.extents.x);
			}
			
			if ((itemTransform.position.y + itemBounds.extents.y) > maxMarkPosition.y) 
			{
				maxMarkPosition.y = (itemTransform.position.y + itemBounds.extents.y);
			}
			
			if ((itemTransform.position.z + itemBounds.extents.z) > maxMarkPosition.z) 
			{
				maxMarkPosition.z = (itemTransform.position.z + itemBounds.extents.z);
			}
		}
		return maxMarkPosition;
	}
}
