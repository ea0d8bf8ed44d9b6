using System;
using UnityEngine;

/// <summary>
/// Shows the tutorial before the first round only. Whether it was shown is kept in PlayerPrefs.
/// </summary>
public class TutorialManager : MonoBehaviour {
	private const string TutorialShownKey = "TutorialShown";

	public GameObject tutorialScreenPrefab;

	private static TutorialManager _current;

	public static TutorialManager Current {
		get {
			return _current;
		}
	}

	private void Awake() {
		_current = this;
	}

	private void OnDestroy() {
		if (_current == this) {
			_current = null;
		}
	}

	/// <summary>
	/// 0 while the tutorial has not been shown, 1 after.
	/// </summary>
	public int HaveWeShownTutorial() {
		return PlayerPrefs.GetInt(TutorialShownKey, 0);
	}

	/// <summary>
	/// The first time, shows the tutorial through the menu and records it; tutorialDoneCallback runs
	/// when the player closes it. After that tutorialDoneCallback runs at once.
	/// </summary>
	public void ShowTutorial(Action tutorialDoneCallback) {
		if (HaveWeShownTutorial() != 0) {
			tutorialDoneCallback();
			return;
		}
		PlayerPrefs.SetInt(TutorialShownKey, 1);
		PlayerPrefs.Save();
		MenuManager.Current.ShowTutorialScreen(tutorialDoneCallback);
	}
}
