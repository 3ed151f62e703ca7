using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenneTra.Logic;
using Hashtable = System.Collections.Hashtable;
using UnityEngine.UI;

/// <summary>
/// The logic node search window
/// Used for searching all nodes in the system and creating new ones in drag and drop fashion.
/// </summary>
public class LogicNodeSearchWindow : GenericSearchWindow
{
    /// <summary>
    /// Category names are compared against both item names and category names. Scene and flow are
    /// always the last two categories.
    /// </summary>
    public const string SCENE_CATEGORY_NAME = "Scene Objects";      //public static string used to tell if node is in the Objects category
    public const string CUSTOM_CATEGORY_NAME = "Custom";            //public static string used to tell if node is in the custom cat
    public const string FLOW_CATEGORY_NAME = "Flow";                //public static string used to tell iif node is a reference to a flow in the scene
    

	public bool ForceDisplayAll = false;							//public bool used to return the all the nodes in the window, regardless of project type
	public RectTransform categoryPrefab;							//public RectTransform used for reference to the categoty prefab
	public RectTransform elementPrefab;							    //public RectTransform used for reference to the prefab of one search element
	public Scrollbar scrollBar;										//public Scrollbar (Scrollbar) used for reference to the scrollbar for th enode library window
    
	public Color colorVariables, colorComments, colorEvents, colorActions, colorCustom, colorFlow, colorScene;		//public Colors used to specify what color to assign nodes of this type
    
    /// <summary>
    /// Fold state keyed by category name, kept so it can be reapplied after each rebuild of the
    /// results.
    /// </summary>
    private Dictionary<string, bool> _categoryToggledCache = new Dictionary<string, bool>();

	private List<ListGUI> lists = new List<ListGUI>();
	/// <summary>
	/// Maps a category name to its position in lists. Both are built from the same sorted order in
	/// Initialize and must stay aligned.
	/// </summary>
	private Dictionary<string, int> catIndex = new Dictionary<string, int>();

	public void InitializeSearch()
	{
		Search ();
	}

    public void OnSceneObjectAdded(WidgetBase widget)
    {
        if (widget.IsLogicIgnore)
        {
            return;
        }

        // Scene widgets are searchable under the "Scene" and "Object" tags. The widget itself is
        // the item data, so RemoveItemByData can find it later.
        LogicModule.inst.nodeSearch.AddSearchItem(widget.widgetName, new string[] { "Scene", "Object" }, widget, widget.widgetName);
    }

    public void OnSceneObjectRemoved(WidgetBase widget)
    {
        LogicModule.inst.nodeSearch.RemoveItemByData(widget);
        LogicModule.inst.flowCreator.OnSceneObjectRemoved(widget.guid);
    }
	
    private IEnumerator FixTextCaret()
    {
        // The caret is looked up one frame later, then moved by a fixed offset. If the child isn't
        // found, this throws.
        yield return null;
        var caret = SearchField.transform.parent.transform.FindChild("Text Input Caret").GetComponent<RectTransform>();
        
        var pos = (Vector2)caret.position;
        pos.x -= 120.0f;
        pos.y += 15.0f;
        caret.position = pos;
    }

	public void Initialize(bool insertActionsCategory)
	{
        // Handlers are added on every call, so repeated calls subscribe more than once.
        if (StageManager.instance != null)
        {
            StageManager.instance.onWidgetAdded += OnSceneObjectAdded;
            StageManager.instance.onWidgetRemoved += OnSceneObjectRemoved;
        }

        // fetch the categories from the nodelibrary
        HashSet<string> categories = new HashSet<string>();
        foreach (var info in LogicModule.inst.nodeLibrary.GetNodeInfoCollection())
            categories.Add(info.category);
        // make sure the custom category always exists
        categories.Add(CUSTOM_CATEGORY_NAME);

        Debug.Log("Initializing search, with # categories: " + categories.Count);
        // sort the library categories, then append the scene and flow categories at the end
        List<string> categories_sorted = new List<string>(categories);
        // Only library categories are sorted; scene and flow are appended afterwards so they
        // always come last. TrimNodeLibraryCategories removes them by position.
        categories_sorted.Sort();
        categories_sorted.Add(SCENE_CATEGORY_NAME);
        categories_sorted.Add(FLOW_CATEGORY_NAME);
        // rebuild the index
        for (int i = 0; i < categories_sorted.Count; ++i)
        {
            catIndex[categories_sorted[i]] = i;
        }

        // clear all result list items
        ResultListRoot.DestroyChildren();
        lists.Clear();
        
        // create a list element for each category
        foreach (var cat in categories_sorted)
        {
            var list = Object.Instantiate(categoryPrefab).GetComponent<ListGUI>();
            list.name = cat;
            list.OnToggled += OnCategoryToggled;

            list.text.text = list.name;
            list.transform.SetParent(ResultListRoot.transform, false);
            lists.Add(list);
        }
	}

    private void OnCategoryToggled(string categoryName, bool isToggled)
    {
        _categoryToggledCache[categoryName] = isToggled;
    }

	public void SetFold(bool fold)
	{
		for (int i = 0; i < lists.Count; i++) {
			ListGUI own = lists [i];
            own.SetFold(fold);
		}
	}

	public override void OnItemFound(SearchItem item)
	{
	}

    /// <summary>
    /// Returns true to hide an item. Types are matched exactly, so subclasses of Node or NodeInfo
    /// skip those branches and get only the final name checks.
    /// </summary>
    bool ShouldFilterNode(object data, string itemName)
    {
        if (data.GetType() == typeof(Node))
        {
            // Custom scene nodes are always shown, and non-comment scene nodes are always hidden.
            // Comment nodes fall through to the name checks.
            if (((Node)data).custom)
                return false;
            if (((Node)data).info.nodeType != NodeType.Comment)
                return true;
        }
        else if (data.GetType() == typeof(NodeInfo))
        {
            NodeInfo _nInfo = (NodeInfo)data;
            if (!ForceDisplayAll)
            {
                //If no filter found, filter the node out

                if (string.IsNullOrEmpty(_nInfo.ProjectTypeFilter) && itemName != CUSTOM_CATEGORY_NAME)
                {
                    // Unless ForceDisplayAll is set, library nodes without a project filter are
                    // hidden. An item named Custom is the exception.
                    return true;
                }



                if (MainManager.instance != null)
                {
                    // Project types other than these two take no branch, so the filter does not
                    // restrict them.
                    switch (OMap.Get<ProjectManager>().fullProjectData.ProjectType)
                    {


                        case ZenneTra.Serialization.ProjectType.AugmentedReality:

                            // The check ignores case: the filter passes when it contains the
                            // letter for the current project type.
                            if (!_nInfo.ProjectTypeFilter.ToLower().Contains("a".ToLower()))
                            {
                                return true;
                            }
                            break;

                        case ZenneTra.Serialization.ProjectType.VirtualReality:
                            if (!_nInfo.ProjectTypeFilter.ToLower().Contains("v".ToLower()))
                            {
                                return true;
                            }
                            break;
                    }

                }
            }

        }

        if (LogicModule.inst != null && LogicModule.inst.toolbox != null)
        {

            //If drag count is over zero that means we are currently diving in a custom node
            if (LogicModule.inst.toolbox.GetCustomNodeDiveStackCount() > 0)
            {
                // While diving, items whose name mentions custom are hidden and everything else is
                // shown. The In/Out/Selector rule below does not apply here.
                if (itemName.Contains("custom") || itemName.Contains(CUSTOM_CATEGORY_NAME))
                    return true;

                else
                    return false;
            }
            else
            {
                //Filter out custom node specific nodes if not custom
                if (itemName == "In" || itemName == "Out" || itemName == "Selector")
                    return true;
            }



            return false;
        }

        return false;
    }
	
	/// <summary>
	/// When a search query is started, clear the old found items.
	/// </summary>
	public override void OnSearchStarted()
	{

    }

	/// <summary>
	/// When a search query is ended, handle all the items that were found in the search using OnItemFound().
	/// </summary>
	public override void OnSearchCompleted()
    {
        // Pass one updates existing draggables and removes each matched item from foundItems. Pass
        // two creates draggables only for the items left over, so no item is created twice.
        List<SearchItem> foundItems = _searchEngine.GetFoundItems();
        List<LogicDraggable> drag_remove_stack = new List<LogicDraggable>();
        // dissolve all results into corresonding categories
        foreach (ListGUI list in lists)
        {
            // get all draggables for this list
            var drags = list.GetComponentsInChildren<LogicDraggable>(true);
            foreach (var drag in drags)
            {
                bool has_item = false;
                // search to see if the item name in draggable is found in item list

                //Check each item in the list element to see if we are displaying it
                foreach (SearchItem item in foundItems)
                {
                    if (item.name == drag.nodeName)
                    {
                        // A filtered match ends the search for this draggable, so the draggable is
                        // destroyed even if a later item with the same name would pass.
                        if (ShouldFilterNode(item.data, item.name))
                        {
                            break;

                        }

                        var cName = item.DetermineNodeCategory();
                        // Flow items are never matched to an existing draggable. The old draggable
                        // is destroyed and the item is created again below.
                        if (cName == FLOW_CATEGORY_NAME)
                        {
                            continue;
                        }

                        drag.UpdateInfoWithItem(item);
                        // The break right after Remove is required, because continuing to
                        // enumerate a List after changing it throws InvalidOperationException.
                        foundItems.Remove(item);
                        has_item = true;
                        break;
                    }
                }       //Next node item


                if (!has_item)
                {
                    // destroy the draggable
                    drag_remove_stack.Add(drag);
                }
            }         //Next draggable

            // DestroyImmediate is needed because the childCount check below runs in the same
            // frame, and Destroy would still count these children.
            foreach (LogicDraggable l in drag_remove_stack)
                Object.DestroyImmediate(l.gameObject);

            // deactivate this list if there are no more results
            list.gameObject.SetActive(drag_remove_stack.Count < drags.Length);
            drag_remove_stack.Clear();

        }   //Next list

        // create the remaining found items
        for (int i = 0; i < foundItems.Count; ++i)
        {
            var item = foundItems[i];

            if (ShouldFilterNode(item.data, item.name))
            {
                continue;
            }

            var new_drag = Object.Instantiate(elementPrefab).GetComponent<LogicDraggable>();
            new_drag.UpdateInfoWithItem(item);

            // A category missing from catIndex throws KeyNotFoundException here.
            int index = catIndex[new_drag.categoryName];
            

            ListGUI list = lists[index];
            new_drag.transform.SetParent(list.transform, false);
        }

        // deactivate remaining empty lists
        {
            for (int i = 0; i < lists.Count; ++i)
                lists[i].gameObject.SetActive(lists[i].transform.childCount > 1);
        }


        // keep the toggles
        foreach (var list in lists)
        {
            // Categories the user never toggled keep their current fold state.
            if (_categoryToggledCache.ContainsKey(list.name))
            {
                list.SetFold(_categoryToggledCache[list.name]);
                Debug.Log("toggled cat " + list.name + " to " + _categoryToggledCache[list.name]);
            }
        }

        // Runs last, once every custom draggable exists.
        RemoveDuplicateCustomNodes();
    }

    /// <summary>
    /// Keeps only the first draggable per custom node name in the Custom category. Only active
    /// children are searched, and Destroy is deferred to the end of the frame.
    /// </summary>
    private void RemoveDuplicateCustomNodes()
    {

        if (MainManager.instance == null || OMap.Get<ProjectManager>().fullProjectData == null || OMap.Get<ProjectManager>().fullProjectData.customNodeInfo == null) return;

        HashSet<string> customNodeNames = new HashSet<string>();
        foreach (var cni in OMap.Get<ProjectManager>().fullProjectData.customNodeInfo)
        {
            customNodeNames.Add(cni.nodeName);
        }

        foreach (var nodeName in customNodeNames)
        {
            //Find all the draggables we have for this 
            LogicDraggable[] customDrags = this.lists[this.catIndex[LogicNodeSearchWindow.CUSTOM_CATEGORY_NAME]].GetComponentsInChildren<LogicDraggable>();
            bool firstOne = true;
            foreach (var drag in customDrags)
            {
                if (drag.nodeName == nodeName)
                {
                    if (firstOne)
                    {
                        //the first on will always be considered the primary "prototype" node for that node name
                        firstOne = false;
                        continue;
                    }

                    //Rmove the dup
                    Object.Destroy(drag.gameObject);
                }
            }
        }
    }
	
	public void ShowResultArea(bool show)
	{
        ResultListRoot.gameObject.SetActive(show);
	}

	/// <summary>
	/// Removes the last two categories, which Initialize always appends as scene then flow.
	/// SetParent(null) detaches each one at once, so the second GetChild sees the next child even
	/// though Destroy is deferred.
	/// </summary>
	public void TrimNodeLibraryCategories()
	{
        Transform toDestroy = ResultListRoot.transform.GetChild(ResultListRoot.transform.childCount - 1);
		toDestroy.SetParent (null);
		Object.Destroy (toDestroy.gameObject);

        toDestroy = ResultListRoot.transform.GetChild(ResultListRoot.transform.childCount - 1);
		toDestroy.SetParent (null);
		Object.Destroy (toDestroy.gameObject);

		lists.RemoveAt (lists.Count - 1);
		lists.RemoveAt (lists.Count - 1);
	}

	/// <summary>
	/// Returns the first active draggable whose flowNode is this node by reference, or null if
	/// there is none.
	/// </summary>
	public LogicDraggable FindDragableWithNode(Node node)
	{
		LogicDraggable draggable = null;
		foreach (ListGUI list in lists) {
			LogicDraggable[] drags = list.GetComponentsInChildren<LogicDraggable> ();
			foreach (LogicDraggable drag in drags) {
				if (drag.flowNode == node) {
					draggable = drag;
					break;
				}
			}

			if (draggable != null) {
				break;
			}
		}

		return draggable;
	}

	/// <summary>
	/// Matches by name only, so the first draggable with that name wins.
	/// </summary>
	public LogicDraggable FindDragableWithItem(SearchItem item)
	{
		LogicDraggable draggable = null;
		foreach (ListGUI list in lists) {
			LogicDraggable[] drags = list.GetComponentsInChildren<LogicDraggable> ();
			foreach (LogicDraggable drag in drags) {
				if (drag.nodeName == item.name) {
					draggable = drag;
					break;
				}
			}

			if (draggable != null) {
				break;
			}
		}

		return draggable;
	}

	/// <summary>
	/// Returns false when either the search item or its draggable is missing; nothing is updated
	/// then.
	/// </summary>
	public bool FindItemAndUpdateByNode(Node node)
	{
		SearchItem item = _searchEngine.GetItemWithData(node);
		if (item == null) return false;
		LogicDraggable drag = FindDragableWithNode (node);
		if (drag == null)
			return false;
		drag.UpdateInfoWithItem (item);
		return true;
	}
}
