/*
 * Hides the PackedSprite on this GameObject in Awake, if it has one.
 */
using UnityEngine;
public class HideSpriteIfAndroid : MonoBehaviour {
    private void Awake()
    {
        PackedSprite ps = gameObject.GetComponent<PackedSprite>();
        if(ps != null) {
            ps.Hide(true);
        }
    }
}
