using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Creator.Localisation;

/// <summary>
/// A popup whose pages are tabs: every registered page gets a tab toggle (made from the tab prefab) that shows it.
/// </summary>
public abstract class TabsWindow : PopupBase
{
    private class Tab
    {
        public string name;
        public RectTransform content;
        public Toggle toggle;
    }

    [Header("Tabs")]
    public Toggle tabPrefab;
    public RectTransform tabsRoot;

    private List<Tab> _tabs = new List<Tab>();

    public override void Initialize(PopupManager owner, bool ownsFocus = true)
    {
        base.Initialize(owner, ownsFocus);

        // Pages are registered after base initialisation. Then the first registered tab is shown
        // and the rest are hidden.
        _RegisterTabs();

        if (_tabs.Count > 0)
        {
            SelectTab(_tabs[0].name, true);
        }
    }

    protected virtual void _RegisterTabs()
    {
    }

    public void RegisterTab(string tabName, RectTransform content, int localisationId)
    {
        Toggle toggle = Instantiate<Toggle>(tabPrefab);
        toggle.transform.SetParent(tabsRoot, false);
        toggle.gameObject.SetActive(true);
        toggle.GetComponentInChildren<Text>(true).text = OMap.Get<LocalisationDatabase>().Get(localisationId, tabName);
        // Only a toggle turning on selects a page; a toggle turning off is ignored. The toggles
        // are left alone because the clicked one is already on.
        toggle.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
            {
                SelectTab(tabName, false);
            }
        });

        _tabs.Add(new Tab { name = tabName, content = content, toggle = toggle });
    }

    /// <summary>
    /// Shows the named tab's page and hides the others; updateToggles also sets the tab toggles.
    /// </summary>
    public void SelectTab(string tabName, bool updateToggles)
    {
        foreach (Tab tab in _tabs)
        {
            // Tabs match by name. Duplicate names show every matching page, and an unknown name
            // hides all pages.
            bool selected = tab.name == tabName;
            tab.content.gameObject.SetActive(selected);

            if (updateToggles)
            {
                // Setting isOn fires onValueChanged, so a toggle switched on here also reaches
                // SelectTab through its listener, with updateToggles false.
                tab.toggle.isOn = selected;
            }
        }
    }
}
