// Stand-in for the UI plug-in's list row (UIListItemContainer): the object a scroll list holds as one row.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour {
}
