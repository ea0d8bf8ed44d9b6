/*
 * Three seconds after Start, hands the assigned sprite to FadeSpriteUtility.FadeOut.
 */
using UnityEngine;

public class MemoryHoldingTest : MonoBehaviour
{

    public PackedSprite spriteTest;
	
    void Start()
    {
        Invoke("DoTest", 3.0f);
    }
    void DoTest()
    {
        FadeSpriteUtility.FadeOut(spriteTest, 3);
    }
}
