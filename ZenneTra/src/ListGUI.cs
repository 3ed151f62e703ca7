using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A foldable list: a header (the first child, with the list's title) over its entries; folding hides the entries, and the list's height follows what is shown.
/// </summary>
public class ListGUI : MonoBehaviour
{
	public Text text;
	public event Action<string, bool> OnToggled;

	private bool _isFolded;

	// Called by the header's button
	public void ToggleFold()
	{
		SetFold(!_isFolded);
		if (OnToggled != null)
		{
			OnToggled(name, _isFolded);
		}
	}

	public void SetFold(bool fold)
	{
		_isFolded = fold;
		// Starts at 1 to skip the header, which stays visible when folded.
		for (int i = 1; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(!fold);
		}
		Refresh();
	}

	public void Refresh()
	{
		float height = 0f;
		// Adds up only the active children, so a folded list is as tall as its header; every child
		// must be a RectTransform.
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				height += ((RectTransform)child).rect.height;
			}
		}
		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
	}
}
