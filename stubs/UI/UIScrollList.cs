// Stand-in for the UI plug-in's scroll list (UIScrollList): holds rows under it, laid out top to bottom, and a scroll position.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour {
	readonly List<UIListItemContainer> items = new List<UIListItemContainer>();
	float scrollPosition;
	// World units between the tops of two rows, and the height of the list's window (set by the scene).
	public float itemSpacing = 1f;
	public float viewHeight = 5f;

	// 0 shows the top row first, 1 the end of the list.
	public float ScrollPosition {
		get { return scrollPosition; }
		set {
			scrollPosition = Mathf.Clamp01(value);
			RepositionItems();
		}
	}

	public void AddItem(UIListItemContainer item) {
		items.Add(item);
		// A row keeps its own scale: the list lays it out in its own space, even while the list is scaled out.
		Vector3 scale = item.transform.localScale;
		item.transform.parent = transform;
		item.transform.localScale = scale;
		item.gameObject.SetActive(true);
		RepositionItems();
	}

	public void RemoveItem(UIListItemContainer item, bool destroy) {
		items.Remove(item);
		TakeOut(item, destroy);
		RepositionItems();
	}

	public void ClearList(bool destroy) {
		foreach (UIListItemContainer item in items) TakeOut(item, destroy);
		items.Clear();
		scrollPosition = 0f;
	}

	void TakeOut(UIListItemContainer item, bool destroy) {
		if (item == null) return;
		item.gameObject.SetActive(false);
		if (destroy) Destroy(item.gameObject);
	}

	// Rows from the list's origin downwards, moved up by the part of the list scrolled past.
	public void RepositionItems() {
		items.RemoveAll(i => i == null);
		float offset = scrollPosition * Mathf.Max(0f, items.Count * itemSpacing - viewHeight);
		for (int i = 0; i < items.Count; i++) items[i].transform.localPosition = new Vector3(0f, offset - i * itemSpacing, 0f);
	}
}
