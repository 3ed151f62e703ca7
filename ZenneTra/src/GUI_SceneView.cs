/*
 * Lists the stage's widgets as toggles laid out top to bottom, keeping a map from each widget to
 * its toggle. ReloadList destroys and rebuilds the entries from StageManager. DisplaySelected
 * ticks only the selected widget's entry. Turning an entry on selects its widget on the stage with
 * history.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of the widgets on the stage; clicking an entry selects its widget
/// </summary>
public class GUI_SceneView : MonoBehaviour
{
	public ScrollRect scrollRect;
	public Toggle entryPrefab;
	public float entryHeight = 30;

	private Dictionary<WidgetBase, Toggle> _entries = new Dictionary<WidgetBase, Toggle>();

	public void Initialize()
	{
		OMap.Set<GUI_SceneView>(this);
		Clear();
	}

	public void Clear()
	{
		foreach(Toggle entry in _entries.Values)
		{
			Destroy(entry.gameObject);
		}

		_entries.Clear();
	}

	public void ReloadList()
	{
		Clear();

		WidgetBase[] widgets = StageManager.instance.stageWidgets;
		for(int i = 0; i < widgets.Length; i++)
		{
			WidgetBase widget = widgets[i];
			Toggle entry = Instantiate(entryPrefab);

			entry.transform.SetParent(scrollRect.content, false);
			// Entries are placed by hand at multiples of entryHeight: with the default 30, the
			// third widget (i = 2) sits at y = -60.
			entry.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -i * entryHeight);
			entry.GetComponentInChildren<Text>().text = widget.widgetName;
			// widget is a new local on each pass, so each listener captures its own widget.
			entry.onValueChanged.AddListener((isOn) => _OnEntryToggled(widget, isOn));

			_entries.Add(widget, entry);
		}

		DisplaySelected(StageManager.instance.selectedWidget);
	}

	public void DisplaySelected(WidgetBase selectedWidget)
	{
		foreach(KeyValuePair<WidgetBase, Toggle> entry in _entries)
		{
			// Setting isOn fires onValueChanged when the value changes, so ticking the selected
			// entry also calls SelectWidgetWithHistory; turning entries off does nothing because
			// _OnEntryToggled ignores false.
			entry.Value.isOn = entry.Key == selectedWidget;
		}
	}

	public void ScrollToWidget(WidgetBase widget)
	{
		if(widget == null || !_entries.ContainsKey(widget))
		{
			return;
		}

		// An entry at y = -60 gives entryTop 60, so the content moves up 60 and the entry reaches
		// the top of the view.
		float entryTop = -_entries[widget].GetComponent<RectTransform>().anchoredPosition.y;
		scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, entryTop);
	}

	private void _OnEntryToggled(WidgetBase widget, bool isOn)
	{
		if(isOn)
		{
			StageManager.instance.SelectWidgetWithHistory(widget);
		}
	}
}
