/*
 * Wraps a SearchEngine for a Unity UI search panel. The engine is created lazily on the first
 * search or added item, and the virtual OnItemFound and OnSearchCompleted hooks are passed in as
 * its callbacks, so subclasses react to results by overriding them.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Logic;

public class GenericSearchWindow : MonoBehaviour
{
    protected SearchEngine _searchEngine;

    public InputField SearchField;
    public Transform ResultListRoot;

    public void Search()
    {
        // Searches are ignored entirely while the logic module is loading, so OnSearchStarted is
        // not called either.
        if (LogicModule.inst.IsLoading) {
            return;
        }

        if (_searchEngine == null)
        {
            _searchEngine = new SearchEngine(OnItemFound, OnSearchCompleted);
        }

        OnSearchStarted();
        _searchEngine.Search(SearchField.text);
    }

    public void AddSearchItem(string name, string[] tags, object data, string displayName)
    {
        if (_searchEngine == null)
        {
            _searchEngine = new SearchEngine(OnItemFound, OnSearchCompleted);
        }

        SearchItem item = new SearchItem(name, tags, data, displayName);
        _searchEngine.AddItem(item);
    }

    public void RemoveItemByName(string name)
    {
        // Unlike Search and AddSearchItem, this does not create the engine, so one of those must
        // have run first.
        _searchEngine.RemoveItemByName(name);
    }

    public void RemoveItemByData(object data)
    {
        _searchEngine.RemoveItemByData(data);
    }

    public virtual void OnItemFound(SearchItem item)
    {
    }

    public virtual void OnSearchStarted()
    {
    }

    public bool Has(string nodeName)
    {
        return _searchEngine != null && _searchEngine.Has(nodeName);
    }

    public virtual void OnSearchCompleted()
    {
    }

    public void Clear()
    {
        if (_searchEngine != null)
        {
            _searchEngine.Clear();
        }
    }
}
