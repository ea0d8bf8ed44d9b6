/*
 * Shows one energy slot by playing its Full or Empty animation, records which state it is in for
 * IsFull, and starts empty.
 */
using UnityEngine;

public class EnergySlot : MonoBehaviour {
    public PackedSprite energySprite;

    private bool _full;

    public bool IsFull { get { return _full; } }

    void Start() {
        SetEmpty();
    }

    public void SetFull() {
        _full = true;
        energySprite.PlayAnim("Full");
    }

    public void SetEmpty() {
        _full = false;
        energySprite.PlayAnim("Empty");
    }
}
