/*
 * Scene-wide spawner for combat texts. It creates each text from a prefab, clamps its x position
 * between two bounds, and starts it. It keeps a list of live texts, and each text removes itself
 * from that list through the destroyed callback, so all of them can be cleared at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatTextManager : MonoBehaviour
{
	#region PUBLIC MEMBER VARIABLES

	public GameObject combatTextPrefab = null;
	
	public float leftXBound = -999f;
	public float rightXBound = 999f;
	public float zPosition = -3f;

	#endregion

	#region PRIVATE MEMBER VARIABLES

	private List<CombatText> _shownCombatTexts = new List<CombatText>();

	#endregion


	#region PUBLIC MEMBER METHODS
	#endregion

	#region PRIVATE MEMBER METHODS

	private static CombatTextManager _current = null;
	public static CombatTextManager Current { get { return _current; } }

	private void Awake()
	{
		_current = this;
	}

	public void DestroyAllCombatTexts()
	{
		// Walks backward because each DestroyText calls CombatTextDestroyed, which removes that
		// entry from this list during the loop.
		for(int i = _shownCombatTexts.Count - 1; i >= 0; i--)
		{
			_shownCombatTexts[i].DestroyText();
		}
	}

	public void ShowCombatText(Vector3 position, CombatTextType combatTextType, string combatTextMessage, Color textColor)
	{
		CombatText combatText = InstantiateUtility.Instantiate<CombatText>(combatTextPrefab, true);
		combatText.Initialize(CombatTextDestroyed);

		Vector3 finalPosition = position;
		// Only x is clamped, and y and z pass through as given. For example, x = 1200 with the
		// default bounds of ±999 becomes 999.
		if(position.x < leftXBound)
		{
			finalPosition.x = leftXBound;
		}
		else if(position.x > rightXBound)
		{
			finalPosition.x = rightXBound;
		}

		// Normal and Score texts show alike.
		switch(combatTextType)
		{
		case CombatTextType.Normal:
		case CombatTextType.Score:
			// Both types get a fixed 1.25 s lifetime.
			combatText.ShowText(combatTextMessage, finalPosition, 0f, 1.25f, textColor);
			break;
		}

		_shownCombatTexts.Add(combatText);
	}

	private void CombatTextDestroyed(CombatText combatText)
	{
		_shownCombatTexts.Remove(combatText);
	}

	private void OnDestroy()
	{
		_current = null;
	}

	#endregion
	
}
