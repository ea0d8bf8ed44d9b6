using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * @brief	Selected boosters bar.
 */
public class SelectedBoostersBar : MonoBehaviour {
    /*
     	 * @var	GameObject
     	 * @brief	The booster button prefab
     	 */
    public GameObject          boosterButtonPrefab;
    /*
     	 * @var	List<Transform>
     	 * @brief	The booster button positions
     	 */
    public List<Transform>     boosterButtonPositions;

    /*
     	 * @var	List<SelectedBoosterButton>
     	 * @brief	The booster buttons
     	 */
    private         List<SelectedBoosterButton> _boosterButtons;

    /*
     	 * @var	SelectBoostersScreen
     	 * @brief	The select boosters screen
     	 */
    public          SelectBoostersScreen        selectBoostersScreen;


    /*
     	 * @brief	Starts this object.
     	 */
    private void Start() {
        // Instantiate boosters button
        _boosterButtons = new List<SelectedBoosterButton>();

        // One button per position; the number of positions caps how many boosters can be chosen.
        foreach (Transform buttonPosition in boosterButtonPositions) {
            SelectedBoosterButton boosterButton =
                InstantiateUtility.Instantiate<SelectedBoosterButton>(boosterButtonPrefab, false);

            boosterButton.SetFree();
            boosterButton.selectedBoostersBar = this;
            boosterButton.transform.position = buttonPosition.position;
            // Parents each button to its position so it moves with that anchor.
            boosterButton.transform.parent = buttonPosition;

            _boosterButtons.Add(boosterButton);
        }

        SetButtonPositions();
    }


    /*
     	 * @brief	Clears the all.
     	 */
    public void ClearAll() {
        // Guards against calls made before Start has created the buttons.
        if (_boosterButtons != null) {
            foreach (SelectedBoosterButton boosterButton in _boosterButtons) {
                boosterButton.SetFree();
            }
        }
    }

    /*
     	 * @brief	Sets the button positions.
     	 */
    private void SetButtonPositions() {
        for (int i = 0; i < _boosterButtons.Count; i++) {
            // Buttons and positions are matched by index, so after sorting, selected buttons sit
            // in the first positions.
            _boosterButtons[i].transform.position = boosterButtonPositions[i].position;
        }
    }


    /*
     	 * @brief	Try to add booster.
     	 * @param	boosterType	Type of the booster.
     	 * @return	true if it succeeds, false if it fails.
     	 */
    public bool TryToAddBooster(BoosterType boosterType) {
        foreach (SelectedBoosterButton boosterButton in _boosterButtons) {
            if (boosterButton.IsFree) {
                boosterButton.SetToBoosterType(boosterType);
                return true;
            }
        }

        return false;
    }

    /*
     	 * @brief	Removes the booster from selected.
     	 * @param	selectedBoosterButton	The selected booster button.
     	 */
    public void RemoveBoosterFromSelected(SelectedBoosterButton selectedBoosterButton) {
        // The slot is freed before the screen is told, and its BoosterType is still read
        // afterwards because SetFree leaves it set.
        selectedBoosterButton.SetFree();
        RearrangeButtons();

        selectBoostersScreen.MarkBoosterAsUnSelected(selectedBoosterButton.BoosterType);
    }

    /*
     	 * @brief	Query if 'boosterType' is booster selected already.
     	 * @param	boosterType	Type of the booster.
     	 * @return	true if booster selected already, false if not.
     	 */
    public bool IsBoosterSelectedAlready(BoosterType boosterType) {
        foreach (SelectedBoosterButton boosterButton in _boosterButtons) {
            if (boosterButton.IsFree == false && boosterButton.BoosterType == boosterType) {
                return true;
            }
        }

        return false;
    }


    /*
     	 * @brief	Rearrange buttons.
     	 */
    private void RearrangeButtons() {
        // Selected buttons sort as 0 and free ones as 100, so gaps close toward the end; List.Sort
        // is not stable, so selected buttons may change order.
        _boosterButtons.Sort((b1, b2) => SortValueForButton(b1).CompareTo(SortValueForButton(b2)));

        SetButtonPositions();
    }

    /*
     	 * @brief	Prints the booster buttons.
     	 */
    private void PrintBoosterButtons() {
        foreach (SelectedBoosterButton boosterButton in _boosterButtons) {
            Debug.Log(boosterButton.IsFree + "   | " + boosterButton.name + " : " + boosterButton.BoosterType);
        }
    }

    /*
     	 * @brief	Sort value for button.
     	 * @param	button	The button.
     	 * @return	.
     	 */
    private int SortValueForButton(SelectedBoosterButton button) {
        // Any selected button gets the same value; only free versus used matters.
        if (button.IsFree == false) {
            return 0;
        }

        return 100;
    }


    /*
     	 * @brief	Gets the selected boosters.
     	 * @return	The selected boosters.
     	 */
    public BoosterType[] GetSelectedBoosters() {
        List<BoosterType> selectedBoosters = new List<BoosterType>();

        // Results come in slot order, which is the order TryToSelectBooster replays them in
        // BringInCompleted.
        foreach (SelectedBoosterButton boosterButton in _boosterButtons) {
            if (!boosterButton.IsFree) {
                selectedBoosters.Add(boosterButton.BoosterType);
            }
        }

        return selectedBoosters.ToArray();
    }
}
