using UnityEngine;

/// <summary>
/// Copies of a vector with one component replaced.
/// </summary>
public static class VectorUtility {
	public static Vector3 SetX(this Vector3 vector, float x) {
		vector.x = x;
		return vector;
	}

	public static Vector3 SetZ(this Vector3 vector, float z) {
		vector.z = z;
		return vector;
	}
}
