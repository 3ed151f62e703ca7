/*
 * WidgetHistory collects the widgets one edit touched so HistoryManager can save them; WidgetState
 * pairs widget data with its selection and alive flags.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenneTra.Serialization;

public class WidgetHistory {
	public List<WidgetBase> widgets;

	public WidgetHistory()
	{
		widgets = new List<WidgetBase>();
	}

	public void AddWidget(WidgetBase widget)
	{
		widgets.Add(widget);
	}
}

public class WidgetState
{
	public WidgetData dataState;
	public bool isSelected;
	public bool isAlive;

	public WidgetState(WidgetData dataState, bool isSelected, bool isAlive)
	{
		this.dataState = dataState;
		this.isSelected = isSelected;
		this.isAlive = isAlive;
	}
}
