using UnityEngine;
using Creator.Localisation;
using UnityEngine.UI;
using ZenneTra.Logic;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;


/// <summary>
/// This script handles the drag and drop behavior for node creation from search window
/// When a node is selected for drag, the prefab for that node is created and assigned to the mouse position
/// When the user drops the node back into logic window, the node is acctually created
/// </summary>
public class LogicDraggable : Draggable
{


    /// <summary>
    /// Set from outside this class. When true, StartDragging does nothing, so no clone is made and
    /// no drag begins.
    /// </summary>
    public static bool nodeLibraryTool;                 //The node is dragged from inside the node library menu in the Toolbox (uncollapse/collapse button)

    /// <summary>
    /// Shared by every instance. It is set in StartDragging and cleared in StopDragging, but only
    /// on the path that calls base.StopDragging.
    /// </summary>
    public static bool draggingAndDropping;             //We are dragging a node from the node library


    public string nodeName;                             //The name of the node, assigned at creation

    /// <summary>
    /// A Guid is a value type, so when no scene object is assigned this holds Guid.Empty, not null.
    /// </summary>
    public System.Guid sceneObjectGuid;                 //A reference to the object in the scene this node belongs to, only non-null if node is in scene objects category

    public Node flowNode;                               //A reference to the flow node if that node is a flow node

    public Button deleteButton;                         //Reference for the delete button on the draggable nodes

    public string displayName;                          //Display name of the node (assigned at creation)


    public Image ColorKnob;                             //Image representation of color knob, used to set node color
    public Image OnceIcon;                              //Image representation of the disable icon, used to show if node is disabled
    public Image FrameIcon;                             //Image representation of frame selection, used for helping to preview selection mode for frame node expansion

    public Vector2 DragOffset = new Vector2(15f, 15f);  //Used to shift the dragabble when it is duplicated for unity draggable
    public string categoryName;

    /// <summary>
    /// Shared by all draggables and only ever incremented. It numbers the default names of
    /// variables, comments and text attributes, so numbers keep rising across drops and are never
    /// reused.
    /// </summary>
    static int initCounter = 0;

    /// <summary>
    /// Sets the color knob
    /// </summary>
    public void SetColor(Color col)
    {
        ColorKnob.color = col;
    }

    #region Draggable

    /// <summary>
    /// If called this will begin the node search drag and drop
    /// </summary>
    public override void StartDragging()
    {
        // Do not instantiate a new NodeSearch prefab if we're dragging a flow node to the scene (we're dragging to the camera)
        if (flowNode != null || nodeLibraryTool)
            return;


        // Duplicate the node that was clicked on and the original node will remain in it's place
        var _clone = GameObject.Instantiate(this.gameObject);
        // Passing false keeps the clone's local layout values, so it sits in the same list as the
        // original.
        _clone.transform.SetParent(transform.parent, false);

        // The clone takes this item's index, which pushes this item one place down. The clone
        // fills the original slot while this object becomes the one that is dragged.
        _clone.transform.SetSiblingIndex(transform.GetSiblingIndex());

        //Update the display location by the drag offset to make it easier to see and not obstruct the view
        GetComponent<RectTransform>().anchoredPosition += DragOffset;

        base.StartDragging();
        draggingAndDropping = true;


        // Returns null for names that are not in the node library, such as dragged scene objects.
        NodeInfo _ninfo = LogicModule.inst.flowCreator.nodeLibrary.GetNodeInfo(this.nodeName);

        //Need to diable the delete button for dragging to work if the dragging node is custom
        if (_ninfo != null && _ninfo.custom && this.deleteButton != null)
        {
            // Turned back on in StopDragging once the node is dropped.
            deleteButton.targetGraphic.enabled = false;
        }


    }
    /// <summary>
    /// Updates all Node specific properties based on the search item info
    /// </summary>
    public void UpdateInfoWithItem(SearchItem itm)
    {
        nodeName = itm.name;
        displayName = itm.displayName;

        // The exact type is compared, so subclasses of NodeInfo never show the icon. Null data
        // would throw here.
        OnceIcon.gameObject.SetActive(itm.data.GetType() == typeof(NodeInfo) && ((NodeInfo)itm.data).showWarning);
        GetComponent<LogicNodeListElement>().Title.text = string.IsNullOrEmpty(itm.displayName) ? itm.name : itm.displayName;

        if (itm.data is NodeInfo)
        {
            GetComponent<TooltipOnMouseOver>().text = ((NodeInfo)itm.data).nodeToolTip;

        }

        // Depends on nodeName, which is assigned above.
        if (IsCustomNode())
        {
            deleteButton.gameObject.SetActive(true);
        }

        // Must be set before DetermineNodeColor, because the color lookup reads categoryName.
        this.categoryName = itm.DetermineNodeCategory();

        Color _customNodeColor = DetermineNodeColor(itm.data);
        SetColor(_customNodeColor);

        if (this.categoryName == LogicNodeSearchWindow.SCENE_CATEGORY_NAME)
        {
            // This cast throws if the scene category ever carries data that is not a WidgetBase.
            this.sceneObjectGuid = ((WidgetBase)itm.data).guid;
        }
        else if (this.categoryName == LogicNodeSearchWindow.FLOW_CATEGORY_NAME)
        {
            this.flowNode = (Node)itm.data;
        }

    }

    /// <summary>
    /// Assigns the node color based on it's category type in the window
    /// </summary>
    Color DetermineNodeColor(object data)
    {
        // Order matters: the custom category wins over the data type, and widgets are checked
        // before NodeInfo. Types not handled here fall through to white.
        LogicModule logicModule = LogicModule.inst;

        if (logicModule.nodeSearch == null)
        {
            return new Color(1, 1, 1);
        }

        var nodeSearch = logicModule.nodeSearch;
        if (this.categoryName == LogicNodeSearchWindow.CUSTOM_CATEGORY_NAME)
        {
            return nodeSearch.colorCustom;
        }

        else if (data.GetType().IsSubclassOf(typeof(WidgetBase)))
        {
            return nodeSearch.colorScene;
        }


        //Else data is a NodeInfo
        else if (data.GetType() == typeof(NodeInfo))
        {
            NodeInfo _ninfo = (NodeInfo)data;

            switch (_ninfo.nodeType)
            {
                case NodeType.Event:
                    return nodeSearch.colorEvents;

                case NodeType.Action:
                    return nodeSearch.colorActions;

                case NodeType.Variable:
                    // A variable named "Object" gets the scene color, matching the node that
                    // dragged widgets are turned into in StopDragging.
                    return _ninfo.nodeName == "Object" ? nodeSearch.colorScene : nodeSearch.colorVariables;

                case NodeType.Comment:
                    return nodeSearch.colorComments;
            }
        }

        return Color.white;
    }

    /// <summary>
    /// Stop dragging and drop the node if cursor is over the logic window
    /// </summary>
    public override void StopDragging()
    {
        // When dropping a flow node to the scene, we do not want to instantiate a new node. Just focus the camera to the node.
        if (flowNode != null)
        {
            // Returns before base.StopDragging, so a flow node only moves the camera and no node
            // is created.
            CameraGoToFlowNode(flowNode);
            return;
        }

        base.StopDragging();
        draggingAndDropping = false;

        //If the selection box is active, turn it off or it will get stuck on in appearance only
        LogicModule.inst.selectionBox.GetComponent<Image>().enabled = false;


        // determine if the stop dragging was on the logic screen and determine node placement in logic space
        NodeInfo _nodeInfo = LogicModule.inst.flowCreator.nodeLibrary.GetNodeInfo(nodeName);
        string objectName = null;


        if (_nodeInfo != null)
        {
            if (_nodeInfo.custom && this.deleteButton != null)
            {

                deleteButton.targetGraphic.enabled = true;

            }
        }
        else
        {
            //Must not be one of the base search nodes, we might be dragging an obejct (widget)
            objectName = nodeName;
            // Any name that is not in the library is treated as a scene object. The original name
            // is kept in objectName, and the node is built from the generic "Object" info.
            nodeName = "Object";
            _nodeInfo = LogicModule.inst.flowCreator.nodeLibrary.GetNodeInfo(nodeName);
        }



        LogicCamera _logicCamera = LogicModule.inst.logicCamera;
        //If outside the camera bounds than delete this node search prefab
        if (!LogicCamera.isMouseInsideWorkspace)
        {
            // Only this dragged object is destroyed. The clone made in StartDragging stays in the
            // list.
            GameObject.Destroy(gameObject);
            LogicModule.inst.nodeSearch.Search();
            return;
        }


        Debug.Log("Dragged and dropped logic node: " + this.nodeName);


        if (_nodeInfo == null)
        {
            LogicModule.inst.nodeSearch.Search();
            Debug.Log("ERROR - Canceling drag and drop create new node, NodeInfo not found");
            return;
        }

        // When insertion is refused, the list is refreshed and nothing is created.
        if (!LogicModule.inst.flowCreator.IsNodeInsertionAllowed(_nodeInfo.nodeName, _nodeInfo.custom)) 
        {
            LogicModule.inst.nodeSearch.Search();
            return;
        }



        //This node is custom so update _nodeInfo in node creation and then change back to "custom" for proper name insertion in creation instructions
        if (_nodeInfo.nodeName == Node.Custom)
        {
            // This runs before the copy, so the library's template entry is also left without in
            // and out connections.
            _nodeInfo.connectionIn = _nodeInfo.connectionOut = false;
            // The copy gets the fresh unique name and the custom flag, so the template keeps its
            // Node.Custom name.
            NodeInfo _ninfo = _nodeInfo = new NodeInfo(_nodeInfo);
            _nodeInfo = _ninfo;

            _nodeInfo.nodeName = LogicModule.inst.toolbox.CreateANewCustomNodeName();
            _nodeInfo.custom = true;

        }

        Node _nodeStart = Node.CreateNode(_nodeInfo);

        //Do this afeter new custom info is create with populated data
        if (_nodeInfo.custom)
        {
            // Runs after CreateNode so the search entry is built from the populated node.
            Node.AddNodeToSearch(_nodeStart);
        }


        if (_nodeInfo.nodeName == Node.Custom)
        {
            _nodeStart.SetName(_nodeInfo.nodeName);
        }


        // The mouse position is converted through the logic camera, because the dragged UI object
        // may sit at an offset from the cursor.
        Vector3 worldPosition = _logicCamera.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);       //Always use the mouse position to create the next node, not it's current position

        worldPosition.z = FlowCreator.nodesZ;
        _nodeStart.transform.position = worldPosition;



        // Must run after positioning. It also advances initCounter, which sets the default names.
        InitializeData(_nodeStart);


        //Update dispay of the comments and object references for this new node (must be AFTER node is put in position so renders properly)
        if (_nodeStart.info.nodeType == NodeType.Comment)
        {

            Toolbox.SetShowComments(true);
            // Comments are placed at their own depth instead of nodesZ.
            worldPosition.z = FlowCreator.commentsZ;
            _nodeStart.transform.position = worldPosition;
        }

        if (objectName != null)
        {
            _nodeStart.SetName(objectName, true);
            // The stored Guid comes from UpdateInfoWithItem. For items outside the scene category
            // it is still Guid.Empty.
            _nodeStart.SetObjectReference(sceneObjectGuid);
        }

        if (_nodeInfo.custom)
        {
            //Add prototype to Full Project Data if not already added.
            if (OMap.Get<ProjectManager>().fullProjectData.customNodeInfo == null)
            {
                OMap.Get<ProjectManager>().fullProjectData.customNodes = new List<FlowData>();
                OMap.Get<ProjectManager>().fullProjectData.customNodeInfo = new List<NodeInfo>();

            }

            var _proto = new FlowData();
            _proto.fileName = _nodeStart.info.nodeName;
            _proto.version = LogicModule.inst.nodeLibrary.version;

            // A prototype file is added only once per node name.
            if (OMap.Get<ProjectManager>().fullProjectData.FindCustomNode(_proto.fileName) == null)
            {
                OMap.Get<ProjectManager>().fullProjectData.customNodes.Add(_proto);
            }



            var _ninfo = OMap.Get<ProjectManager>().fullProjectData.FindCustomNodeInfo(_nodeStart.info.nodeName);
            if (_ninfo == null)
            {
                //Save node info back to project data
                OMap.Get<ProjectManager>().fullProjectData.customNodeInfo.Add(_nodeInfo);
            }
            

            if (!LogicModule.inst.nodeLibrary.ContainsNodeInfo(_nodeInfo.nodeName))
            {
                LogicModule.inst.nodeLibrary.AddNodeType(_nodeInfo);
            }
        }

        //so that attributes for sockets will show correctly on drag and drop
        _nodeStart.ShowAttributeValues(Toolbox.showAttributeValues);

        LogicModule.inst.selectionBox.PreventOverlap(_nodeStart);

        HistoryEngine.inst.AddRecord(new HistoryRecCreate(_nodeStart));
        HistoryEngine.inst.SaveState();

        if (_nodeInfo.nodeType == NodeType.Comment || _nodeInfo.nodeType == NodeType.Variable)
        {
            // Comments and variables refresh only their own entry. Every other type reruns the
            // whole search.
            Node.RefreshNodeInSearch(_nodeStart);
        }
        else
        {
            LogicModule.inst.nodeSearch.Search();
        }
    }

    private void InitializeData(Node node)
    {
        // One counter is shared by comments and variables. For example, from 0, a comment becomes
        // "My Comment 1" and the next variable labelled Number becomes "MyNumber2".
        if (node.info.nodeType == NodeType.Comment || node.info.nodeType == NodeType.Variable)
        {
            initCounter++;
        }

        if (node.info.nodeType == NodeType.Variable)
        {
            string newName = "My" + node.label.text + initCounter;

            // Skips numbers already in use, so the counter can jump several steps. It never goes
            // back down.
            while (LogicModule.inst.flowCreator.CheckVariableNameExists(newName))
            {
                initCounter++;
                newName = "My" + node.label.text + initCounter;
            }

            node.SetName(newName, true);
        }
        else if (node.info.nodeType == NodeType.Comment)
        {
            node.SetName("My Comment " + initCounter, true);
        }

        for (int i = 0; i < node.attributes.Count; i++)
        {
            Socket s = node.attributes[i];

            switch (s.info.type)
            {
                case SocketType.Attribute_Flag:
                    // bool.Parse throws on any text other than true or false (case ignored). Empty
                    // text gives false.
                    s.data = new Socket.FlagData(!string.IsNullOrEmpty(s.info.defaultValue) ? bool.Parse(s.info.defaultValue) : false);
                    break;

                case SocketType.Attribute_Number:
                    // Invariant culture makes a default of "1.5" parse the same way on every
                    // system locale.
                    s.data = new Socket.NumberData(!string.IsNullOrEmpty(s.info.defaultValue) ? float.Parse(s.info.defaultValue, System.Globalization.CultureInfo.InvariantCulture) : 0);
                    break;

                case SocketType.Attribute_Object:
                    s.data = new Socket.ObjectData(!string.IsNullOrEmpty(s.info.defaultValue) ? Utilities.ParseGuid(s.info.defaultValue) : System.Guid.Empty);
                    // Every variable with an object attribute is marked as a missing reference,
                    // whatever its default value.
                    if (node.info.nodeType == NodeType.Variable)
                        node.SetObjectMissingReference();

                    break;

                case SocketType.Attribute_Text:
                    // Nodes that are neither comments nor variables do not advance the counter, so
                    // several of them can get the same "MyText n".
                    s.data = new Socket.TextData(!string.IsNullOrEmpty(s.info.defaultValue) ? s.info.defaultValue : ("MyText " + initCounter));
                    break;

                case SocketType.Attribute_Vector:
                    s.data = new Socket.VectorData(!string.IsNullOrEmpty(s.info.defaultValue) ? Utilities.ParseVector3(s.info.defaultValue) : Vector3.zero);
                    break;

                case SocketType.Attribute_Asset:
                    s.data = new Socket.AssetData(!string.IsNullOrEmpty(s.info.defaultValue) ? s.info.defaultValue : string.Empty);
                    break;
                case SocketType.Attribute_Options:
                    s.data = new Socket.OptionsData(!string.IsNullOrEmpty(s.info.defaultValue) ? s.info.defaultValue : string.Empty);
                    ((Socket.OptionsData)s.data).metadata = Utilities.ParseEnumerable(s.info.parameter);
                    break;
                case SocketType.Attribute_Enumerable:
                    s.data = new Socket.EnumerableData(!string.IsNullOrEmpty(s.info.defaultValue) ? s.info.defaultValue : string.Empty);
                    break;
                case SocketType.Attribute_Color:
                    s.data = new Socket.ColorData(!string.IsNullOrEmpty(s.info.defaultValue) ? Utilities.ParseColor(s.info.defaultValue) : Color.clear);
                    break;

                default:
                    break;
            }
        }
    }

    private void CameraGoToFlowNode(Node flowNode)
    {
        Vector3 newPos = flowNode.transform.position;
        // Keeps the camera's own depth, so only x and y move to the node.
        newPos.z = LogicModule.inst.logicCamera.transform.position.z;
        LogicModule.inst.logicCamera.CameraGoTo(newPos);
    }

    /// <summary>
    /// Opens confirmation dialog into deleting prototype
    /// </summary>
    public void DeletePrototype()
    {
        string title = OMap.Get<LocalisationDatabase>().Get(223, "Delete Confirmation");
        string body = OMap.Get<LocalisationDatabase>().Get(222, "Are you sure you want to delete this custom node prototype and all of its instances? \n<color=red>Warning : This action can not be undone!</color>");
        string yesText = OMap.Get<LocalisationDatabase>().Get(209, "Yes");
        string noText = OMap.Get<LocalisationDatabase>().Get(210, "No");

        // DeletePrototypeConfirmed runs only on the yes answer. No handler is given for no.
        PopupManager.instance.ShowBinaryChooseDialog(title, body, yesText, noText, DeletePrototypeConfirmed, null, "#8D4545", "#55832B");
    }

    /// <summary>
    /// Removes prototype from custom NodeLibrary
    /// </summary>
    public void DeletePrototypeConfirmed(object param)
    {
        LogicModule module = OMap.Get<LogicModule>();

        //Take nodeinfo off of node library list
        module.flowCreator.nodeLibrary.RemoveNodeType(this.nodeName);
        module.nodeSearch.Search();

        //Alert the system on the removed Nodes
        module.flowCreator.RemoveNodesByName(this.nodeName);


        //It's Necessary to remove the nde from the full ProjectData so that is does not get added again when flow gets loaded
        OMap.Get<ProjectManager>().fullProjectData.DeleteCustomNodeFlowData(this.nodeName);
        OMap.Get<ProjectManager>().fullProjectData.DeleteCustomNode_NodeInfo(this.nodeName);
    }

    /// <summary>
    /// Destroys the whole button object, not just its graphic.
    /// </summary>
    public void RemoveDeleteMarker()
    {
        Destroy(deleteButton.gameObject);
    }

    /// <summary>
    /// Returns false when the module, flow creator or library entry is missing. It also returns
    /// false for the generic Node.Custom template, so the template never gets a delete button.
    /// </summary>
    public bool IsCustomNode()
    {
        LogicModule module = OMap.Get<LogicModule>();
        if (module == null) return false;
        if (module.flowCreator == null) return false;

        NodeInfo nodeInfo = module.flowCreator.nodeLibrary.GetNodeInfo(nodeName);
        if (nodeInfo == null) return false;
        if (nodeInfo.nodeName == Node.Custom) return false;

        return nodeInfo.custom;
    }

    #endregion
}
