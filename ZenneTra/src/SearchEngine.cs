/*
 * Holds a list of SearchItems and matches them against query text in a coroutine spread over
 * frames, reporting each new match through a callback and then signalling completion. The static
 * startCoroutine MonoBehaviour must be assigned before Search, since it starts and stops that
 * coroutine. Matches accumulate in foundItems, which each Search clears and GetFoundItems exposes
 * as the live list. SearchItem pairs a name, display name and lower-cased tags with an arbitrary
 * data object, and maps that object to a category label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenneTra.Logic;

public class SearchEngine
{
    public delegate void ItemFoundDelegate(SearchItem item);
    private const int NUMBER_OF_LOOPS_TO_YIELD = 50;
    public static MonoBehaviour startCoroutine;

	private List<SearchItem> searchItems;
	private List<SearchItem> foundItems;

    private ItemFoundDelegate _onItemFoundCallback;
    private System.Action _OnSearchCompleted;
    private Coroutine _searchCoroutine;

	public SearchEngine( ItemFoundDelegate onItemFoundCallback, System.Action OnSearchCompleted )
	{
		searchItems = new List<SearchItem>();
		foundItems = new List<SearchItem>();

        _onItemFoundCallback = onItemFoundCallback;
        _OnSearchCompleted = OnSearchCompleted;
	}

    public void AddItem( SearchItem item )
    {
        searchItems.Add(item);
    }


    public void RemoveItemByName(string name)
    {
        int i = 0;
        // The index advances only when nothing is removed, so adjacent matches are not skipped:
        // removing a from [a, a, b] deletes index 0 twice, then steps past b.
        while (i < searchItems.Count)
        {
            if (searchItems[i].name == name)
            {
                searchItems.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    public void RemoveItemByData(object data)
    {
        int i = 0;
        while (i < searchItems.Count)
        {
            // Compares data by reference, not with Equals.
            if (searchItems[i].data == data)
            {
                searchItems.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    public SearchItem GetItemWithData(object data)
    {
        foreach(SearchItem item in searchItems)
        {
            if (item.data == data)
            {
                return item;
            }
        }

        return null;
    }

    public bool Has(string nodeName)
    {
        // Case-insensitive substring test on the name only; an empty nodeName matches any item.
        nodeName = nodeName.ToLower();
        for (int i = 0; i < searchItems.Count; i++)
        {
            if (searchItems[i].name.ToLower().Contains(nodeName))
            {
                return true;
               
            }
        }

        return false;
    }

    public void Search( string text )
    {
        // Only one search runs at a time, and a stopped search never reaches its completion
        // callback.
        if (_searchCoroutine != null)
        {
            startCoroutine.StopCoroutine(_searchCoroutine);
        }
		foundItems.Clear();
        _searchCoroutine = startCoroutine.StartCoroutine(_Search(text));
    }


    IEnumerator _Search( string text )
    {
        
        text = text.ToLower();

        for (int i = 0; i < searchItems.Count; i++)
        {
            // Name and display name are lower-cased for each test, while tags were lower-cased at
            // construction, so all three comparisons ignore case. An empty text matches every
            // item.
            if (searchItems[i].name.ToLower().Contains(text) || (!string.IsNullOrEmpty(searchItems[i].displayName) && searchItems[i].displayName.ToLower().Contains(text)) )
            {
                _AddToFoundList(searchItems[i]);
            }
            else
            {

                if (searchItems[i].tags != null)
                {
                    foreach (string tag in searchItems[i].tags)
                    {
                        if (tag.Contains(text))
                        {
                            _AddToFoundList(searchItems[i]);
                            break;
                        }
                    }
                }
                // Only items not matched by name or display name can yield here: the routine waits
                // for the end of the frame when such an item's index is 0, 50, 100 and so on.
                if (i % NUMBER_OF_LOOPS_TO_YIELD == 0)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        _OnSearchCompleted();
    }


    void _AddToFoundList(SearchItem item)
    {
        // Skips an item that is already present by reference, then one whose data is equal (hash
        // first, then Equals) and whose name and display name are the same. Data must be non-null
        // on both sides for GetHashCode. Only newly added items reach the callback.
        if( foundItems.Contains( item ) )
        {
            return;
        }


        int itemHashCode = item.data.GetHashCode();
        for (int i = 0; i < foundItems.Count; i++)
        {
            SearchItem current = foundItems[i];

            if (itemHashCode == current.data.GetHashCode() && item.data.Equals(current.data) && item.name == current.name && item.displayName == current.displayName)
            {
                return; //items already exists in the list
            }
        }

        foundItems.Add(item);
        _onItemFoundCallback(item);
    }
    
    public SearchItem[] GetFoundItemsArray()
    {
        // Returns a copy, unlike GetFoundItems.
        return foundItems.ToArray();
    }

    public void Clear()
    {
        searchItems.Clear();
        foundItems.Clear();
    }

    public List<SearchItem> GetFoundItems()
    {
        return foundItems;
    }
}

public class SearchItem
{
    public string name;
    public string[] tags;
    public object data;
	public string displayName;

    public SearchItem(string name, string[] tags, object data, string dispName)
    {
        this.name = name;
        this.tags = tags;
        // Tags are lower-cased in place, so the caller's array itself is changed.
        if (tags != null)
        {
            for (int i = 0; i < this.tags.Length; ++i)
            {
                // Convert to lower case once, so that in search, we don't have to convert to lower case again and again.
                this.tags[i] = this.tags[i].ToLower();
            }
        }

        this.data = data;
		displayName = dispName;
    }

    /// <summary>
    /// Checks run in order. A WidgetBase subclass gives "Scene Objects". Data of exact type Node
    /// gives "Flow" for comments, "Custom" for custom nodes, and otherwise its category. Exact
    /// NodeInfo gives its category. Anything else, including a subclass of Node, falls through to
    /// ToString.
    /// </summary>
    public string DetermineNodeCategory()
    {
        if (data.GetType().IsSubclassOf(typeof(WidgetBase)))
        {
            return "Scene Objects";
        }

        if (data.GetType() == typeof(Node))
        {
            Node node = (Node)data;

            if (node.info.nodeType == NodeType.Comment)
            {
                return "Flow";
            }

            if (node.custom)
            {
                return "Custom";
            }

            return node.info.category;

        }
        else if (data.GetType() == typeof(NodeInfo))
        {
            return ((NodeInfo)data).category;
        }

        // Default case.
        return data.ToString();
    }
}
