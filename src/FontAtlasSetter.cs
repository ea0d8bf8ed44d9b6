using UnityEngine;

public class FontAtlasSetter : MonoBehaviour 
{
	public TextMesh textMesh = null;
	
	// Use this for initialization
	void Start () 
	{
		// This loop has an empty body, so Start does nothing.
		for(int i = 0; i < 125; ++i)
		{
		}
	}
}
