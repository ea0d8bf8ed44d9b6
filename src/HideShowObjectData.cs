/*
 * Serializable record of a transform, its original position and a hidden flag.
 */
using UnityEngine;

[System.Serializable]
public class HideShowObjectData {
    public Transform obj;
    public Vector3 originalPosition;
    public bool hidden = false;
}
