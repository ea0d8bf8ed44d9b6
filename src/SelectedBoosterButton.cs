using System;
using UnityEngine;

/**
 * @brief	Selected booster button.
 */
public class SelectedBoosterButton : MonoBehaviour {
    /*
     	 * @var	PackedSprite
     	 * @brief	The button icon
     	 */
    public PackedSprite buttonIcon;
    /*
     	 * @var	PackedSprite
     	 * @brief	The remove icon
     	 */
    public PackedSprite removeIcon;

    /*
     	 * @var	bool
     	 * @brief	true to free
     	 */
    private bool _free;
    /*
     	 * @var	BoosterType
     	 * @brief	Type of the booster
     	 */
    private BoosterType _boosterType;
    /*
     	 * @var	SelectedBoostersBar
     	 * @brief	The selected boosters bar
     	 */
    public SelectedBoostersBar selectedBoostersBar;


    /*
     	 * @brief	Gets a value indicating whether this object is free.
     	 * @return	true if this object is free, false if not.
     	 */
    public bool IsFree {
        get { return _free; }
    }

    /*
     	 * @brief	Gets the type of the booster.
     	 * @return	The type of the booster.
     	 */
    public BoosterType BoosterType {
        get { return _boosterType; }
    }


    /*
     	 * @brief	Starts this object.
     	 */
    private void Start() {
        SetFree();
    }

    /*
     	 * @brief	Sets a free.
     	 */
    public void SetFree() {
        // A free slot hides both icons; IsFree stays true until SetToBoosterType.
        _free = true;
        removeIcon.Hide(true);
        buttonIcon.Hide(true);
    }

    /*
     	 * @brief	Sets to booster type.
     	 * @param	boosterType	Type of the booster.
     	 */
    public void SetToBoosterType(BoosterType boosterType) {
        _free = false;
        _boosterType = boosterType;
        // The animation name must match the enum name of the booster type.
        buttonIcon.PlayAnim(_boosterType.ToString());

        removeIcon.Hide(false);

        // The icon scales in with a spring over 0.2 seconds and is shown only when the animation
        // completes.
        AnimateScale.Do(buttonIcon.gameObject, EZAnimation.ANIM_MODE.By, Vector3.zero, Vector3.one,
                        EZAnimation.spring, 0.2f, 0f, (EZAnimation anim) => {
                            buttonIcon.Hide(false);
                        }, null);
    }


    /*
     	 * @brief	Removes the booster from selected.
     	 */
    private void RemoveBoosterFromSelected() {
        // Tapping an empty slot does nothing.
        if (!IsFree) {
            selectedBoostersBar.RemoveBoosterFromSelected(this);
        }
    }
}
