/*
 * Builds, saves, swaps and queries the node graph shown in the flow editor, whose objects sit
 * under three parent transforms: nodes, connection curves and cones. LoadFlow turns FlowData into
 * nodes in two passes: the first creates every node and registers each socket in a dictionary
 * keyed by its saved guid, and the second connects output sockets to the targets found in that
 * dictionary. The static isLoading flag stops a second load from starting while one is marked as
 * running, and CleanFlow resets it. PushSceneFlow and PopSceneFlow form a stack: a push saves the
 * visible nodes into a scene's FlowData, then hides them and deactivates their curves and cones,
 * and a pop destroys whatever is active and restores the saved objects. Queries, saving and
 * display toggles skip hidden nodes, so they only see the flow on top of the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenneTra.Logic;
using ZenneTra.GUI;
using Creator.Localisation;
using UnityEngine.UI;

public class FlowCreator : MonoBehaviour
{
	public static float nodesZ = 0;

	/// <summary>
	/// NodeInfo passed to Node.CreateNode by the CreateNode context-menu command.
	/// </summary>
	public NodeInfo nodeBrush = null;
	/// <summary>
	/// Progress bar and title text that LoadFlow updates while nodes are created and connected.
	/// </summary>
	public ProgressBar loadingBar = null;
	public Text loadingBarFlowMapName = null;
	public Text flowMapName = null;
	public GameObject commentPrefab = null;
	public GameObject nodePrefab = null;
	public GameObject inPrefab = null;
	public GameObject outPrefab = null;
	public GameObject selectorPrefab = null;
	public GameObject attributePrefab = null;
	public GameObject conePrefab = null;
	public GameObject fullInOutPrefab = null;
	public GameObject fullSelectorPrefab = null;
	/// <summary>
	/// Parent transforms for cones, curves and nodes. Clearing, pushing, popping and the queries
	/// walk their direct children, so each graph object must be parented under the matching one.
	/// Each child of nodes is expected to carry a Node component.
	/// </summary>
	public Transform cones = null;
	public Transform curves = null;
	public Transform nodes = null;
	public Color unSelectedColorAction;
	public Color unSelectedColorEvent;
	public Color unSelectedColorVariable;
	public Color unselectedCustomNodeColor;
    public Color UnselectedSceneNodeColor;
    public Color selectedColorAction;
	public Color selectedColorEvent;
	public Color selectedColorVariable;
	public Color selectedCustomNodeColor;
    public Color SelectedSceneNodeColor;
    public Vector3 splineScale = new Vector3(0.025f, 0.025f, 0.025f);
	public Material splineMaterialFlow = null;
	public Material splineMaterialValid = null;
	public Material splineMaterialInvalid = null;
	public Material splineMaterialVariable = null;
	public Material splineMaterialVariableSelected = null;
	public Material splineMaterialFlowSelected = null;
	/// <summary>
	/// Created by Initialize with no sockets or spline, parented under this object and left
	/// inactive.
	/// </summary>
	public Cone activeCone = null;
	public NodeLibrary nodeLibrary = null;
	/// <summary>
	/// Holds the state last applied by ShowAttributeValues, so a call with the same value does
	/// nothing.
	/// </summary>
	public static bool showAttributeValues = false;

	// Scene Flow Stack
	public class SceneStack
	{
		/// <summary>
		/// Node whose nodeName PopSceneFlow matches against the restored nodes, refreshing those
		/// that share it.
		/// </summary>
		public Node parentNode;
		/// <summary>
		/// FlowData whose nodeList PushSceneFlow overwrote with the nodes that were visible at push
		/// time.
		/// </summary>
		public FlowData flowData;
		/// <summary>
		/// The cones, curves and nodes that were visible when the scene was pushed and that are
		/// restored on pop.
		/// </summary>
		public List<GameObject> objects = new List<GameObject>();

		/// <summary>
		/// Only drops the references. UpdateSplines still holds the list object itself, refreshes
		/// it a frame later and then empties it.
		/// </summary>
		public void Clear()
		{
			objects = null;
			flowData = null;
			parentNode = null;
		}
	}
	/// <summary>
	/// One entry per PushSceneFlow. PopSceneFlow calls Stack.Pop, which throws on an empty stack,
	/// so every pop must follow a matching push.
	/// </summary>
	private Stack<SceneStack> sceneStack = new Stack<SceneStack>();

	public Material[] splineMaterials = null;
	public static string commentName = "Comment";
	public static string coneName = "cone(Clone)";
	public static string socketName = "socket";
	public static string socketPivotName = "pivot";
	public static float selectionZ = 0.5f;
	public static float commentsZ = 1;
	/// <summary>
	/// Static, so it is shared by every FlowCreator. LoadFlow sets it while loading and clears it
	/// on success or on an unknown node, and CleanFlow clears it as well.
	/// </summary>
	private static bool isLoading = false;

	/// <summary>
	/// One-shot request. A load that completes centers the camera if the flag is set and then
	/// clears it, but a load aborted on an unknown node leaves it set.
	/// </summary>
	public static bool centerCameraAfterLoading = false;

	// Public Property
	public static bool IsLoading
	{
		get
		{
			return isLoading;
		}
	}

	public void Start()
	{
		Initialize();
	}

	/// <summary>
	/// The cone is created with all four arguments null and starts hidden.
	/// </summary>
	void Initialize()
	{
		activeCone = Cone.CreateCone(null, null, null, null);
		activeCone.transform.parent = this.transform;
		activeCone.gameObject.SetActive(false);
	}

	[ContextMenu("Create Node")]
	public Node CreateNode()
	{
		return Node.CreateNode(nodeBrush);
	}

	/// <summary>
	/// Removes every child of nodes, curves and cones, visible or hidden, and clears the selection.
	/// Children are first gathered and then destroyed, because DestroyImmediate detaches a child at
	/// once and would shift the indices of an index-based loop, so every other child would be
	/// skipped.
	/// </summary>
	public void ClearNodes()
	{
		List<Transform> toDelete = new List<Transform>();
		for (int i = 0; i < nodes.childCount; ++i)
		{
			// Remove node from search
			toDelete.Add(nodes.GetChild(i));
			// Each node leaves the search index before it is destroyed, so search never keeps a
			// destroyed node.
			LogicModule.inst.nodeSearch.RemoveItemByData(nodes.GetChild(i).GetComponent<Node>());
		}

		for (int i = 0; i < curves.childCount; ++i)
		{
			toDelete.Add(curves.GetChild(i));
		}

		for (int i = 0; i < cones.childCount; ++i)
		{
			toDelete.Add(cones.GetChild(i));
		}


		foreach (Transform item in toDelete)
		{
			DestroyImmediate(item.gameObject);
		}

		// Clear selection
		foreach (Node node in LogicModule.inst.logicCamera.nodesSelected)
		{
			// Selected nodes were just destroyed. Unity's overloaded equality reports a destroyed
			// object as null, so this check skips them.
			if (node != null)
			{
				node.isSelect = false;
			}
		}
		LogicModule.inst.logicCamera.nodesSelected.Clear();
	}

	/// <summary>
	/// Returns a new FlowData that carries the toolbox's current flow name and the node library's
	/// version, with its node list filled from the visible nodes.
	/// </summary>
	public FlowData GetFlowData() 
	{
		FlowData flowData = new FlowData();
		flowData.fileName = LogicModule.inst.toolbox.GetCurrentFlowName();
		flowData.version = LogicModule.inst.nodeLibrary.version;
		return SaveFlowData(flowData);
	}

    /// <summary>
    /// Changes and returns the same FlowData. The node list is emptied and then refilled with one
    /// NodeData per visible node, in child order. Hidden nodes belong to pushed scenes and are left
    /// out.
    /// </summary>
    public FlowData SaveFlowData(FlowData data)
    {
        Debug.LogWarning("SaveFlowData: " + data.fileName);
        data.nodeList.Clear();

        foreach (Transform transform in nodes)
        {
            Node node = transform.GetComponent<Node>();
            if (node.isHidden)
            {
                continue;
            }

            NodeData nodeData = node.SaveNodeData();

            data.nodeList.Add(nodeData);
        }
        return data;
    }

    /// <summary>
    /// Saves the visible graph into the project's scene FlowData named currentFlow and then hides
    /// it, so a nested flow can be edited in the same transforms. Cones and curves are deactivated,
    /// while nodes are only marked isHidden. Every hidden object is recorded in the new stack entry
    /// together with parentNode.
    /// </summary>
    public void PushSceneFlow(string currentFlow, Node parentNode)
    {
        FlowData flowData = OMap.Get<ProjectManager>().fullProjectData.FindSceneFlow(currentFlow);
        Debug.LogWarning("PushSceneFlow: " + flowData.fileName);

        SceneStack oneScene = new SceneStack();
        oneScene.flowData = flowData;
        oneScene.parentNode = parentNode;

        // The scene's earlier node list is replaced outright by the nodes saved below.
        flowData.nodeList.Clear();

        for (int i = 0; i < cones.childCount; ++i)
        {
            GameObject obj = cones.GetChild(i).gameObject;
            // Objects that are already inactive are skipped, so objects hidden by an earlier push
            // stay with that earlier stack entry.
            if (!obj.activeSelf)
            {
                continue;
            }

            oneScene.objects.Add(obj);
            obj.SetActive(false);
        }

        for (int i = 0; i < curves.childCount; ++i)
        {
            GameObject obj = curves.GetChild(i).gameObject;
            if (!obj.activeSelf)
            {
                continue;
            }

            oneScene.objects.Add(obj);
            obj.SetActive(false);
        }

        foreach (Transform transform in nodes)
        {
            Node node = transform.GetComponent<Node>();
            if (node.isHidden)
            {
                continue;
            }

            // Hidden nodes leave the search index here. PopSceneFlow adds them back.
            Node.RemoveNodeFromSearch(node);

            // Save the node in flowData
            NodeData nodeData = node.SaveNodeData();
            flowData.nodeList.Add(nodeData);

            oneScene.objects.Add(node.gameObject);
            node.isHidden = true;
        }

        sceneStack.Push(oneScene);
    }

	/// <summary>
	/// Ends the current nested flow. Active children of nodes, curves and cones are destroyed along
	/// with their search entries, and the selection is cleared. Then the top stack entry is
	/// restored, its splines are refreshed a frame later, and the toolbox flow name is set from
	/// data.fileName. Curves and cones deactivated by the matching push are inactive, so this pass
	/// leaves them alone.
	/// </summary>
	public void PopSceneFlow(FlowData data)
	{
		List<Transform> toDelete = new List<Transform>();
        for (int i = 0; i < nodes.childCount; ++i)
        {
            Transform obj = nodes.GetChild(i);
            if (obj.gameObject.activeSelf)
            {
                toDelete.Add(obj);
                LogicModule.inst.nodeSearch.RemoveItemByData(nodes.GetChild(i).GetComponent<Node>());
            }
        }

        for (int i = 0; i < curves.childCount; ++i)
		{
            Transform obj = curves.GetChild(i);
            if (obj.gameObject.activeSelf)
            {
                toDelete.Add(obj);
            }
        }

		for (int i = 0; i < cones.childCount; ++i)
		{
            Transform obj = cones.GetChild(i);
            if (obj.gameObject.activeSelf)
            {
                toDelete.Add(obj);
            }
        }

		foreach (Transform item in toDelete)
		{
			DestroyImmediate(item.gameObject);
		}

        // Clear selection
        foreach (Node node in LogicModule.inst.logicCamera.nodesSelected)
        {
            node.isSelect = false;
        }
		LogicModule.inst.logicCamera.nodesSelected.Clear();


        // Load previous flow
        SceneStack pop = sceneStack.Pop();
        // The library's current definition of the parent node's type. It is applied below to each
        // restored node with the same nodeName.
        NodeInfo info = nodeLibrary.GetNodeInfo(pop.parentNode.info.nodeName);

        int count = pop.objects.Count;
        for (int i = 0; i < count; ++i)
        {
            GameObject obj = pop.objects[i];
            // The first test catches objects that were destroyed while the scene was pushed,
            // because of Unity's overloaded equality. The second catches plain null references.
            if (obj == null || object.ReferenceEquals(obj, null))
            {
                Debug.LogError("PopSceneFlow: Empty object found!\n");
                continue;
            }

            Node node = obj.GetComponent<Node>();
            // Restored nodes come back by clearing isHidden and rejoining search. Curves and
            // cones, which have no Node component, come back through SetActive.
            if (node != null)
            {
                node.isHidden = false;
                if (node.info.nodeName == pop.parentNode.info.nodeName)
                {
                    node.UpdateNameData();
                    node.UpdateInfoData(info);
                }

                Node.AddNodeToSearch(node);
            }
            else
            {
                obj.SetActive(true);
            }
        }

        // Init lines (curve3D)
        MainManager.instance.StartCoroutine(UpdateSplines(pop.objects));

        pop.Clear();
        LogicModule.inst.toolbox.SetCurrentFlowName(data.fileName);


        // The search runs again so its results include the restored nodes.
        LogicModule.inst.nodeSearch.Search();
    }

    // Init lines (curve3D)
    private IEnumerator UpdateSplines(List<GameObject> objects)
    {
        // The refresh is put off one frame after the objects are reactivated.
        yield return null; // Wait one frame
        
        int ie = objects.Count;
        for (int i = 0; i < ie; ++i)
        {
            GameObject go = objects[i];
            if (go == null || object.ReferenceEquals(go, null))
            {
                continue;
            }

            // Only objects with a CurvySpline are refreshed, so nodes and cones in the list are
            // passed over.
            CurvySpline spline = go.GetComponent<CurvySpline>();
            if (spline != null)
            {
                spline.RefreshImmediately();
            }
        }

        // Empties the popped entry's list after use.
        objects.Clear();
    }

	/// <summary>
	/// Full reload: the loading flag is reset and the scene is cleared, then the flow is loaded
	/// with its saved guids, without history records, and with a search afterwards.
	/// </summary>
	public void LoadFlowMap(FlowData flowData)
	{
		Debug.Log("Loading flow map: " + flowData.fileName + " with " + flowData.nodeList.Count + " nodes, version: " + flowData.version);
		CleanFlow();
		MainManager.instance.StartCoroutine(LoadFlow(flowData, true, false));
	}

	public void CleanFlow()
	{
		isLoading = false;
		ClearNodes();
	}
	
	/// <summary>
    /// A bunch of checks whether the node can be inserted or not.
    /// </summary>
    /// <param name="nodeName">Is the name of the node to be inserted eg: In.</param>
    /// <param name="bCustomNode">Determines if the node has already been constructed or has been constructed in the current session.</param>
	public bool IsNodeInsertionAllowed(string nodeName, bool bCustomNode)
	{
		if(LogicModule.inst.toolbox.GetCustomNodeDiveStackCount() > 0)
		{
			//it is inside a nested Custom Node flow map
			if(bCustomNode)
			{
				PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(135, "Operation Canceld"), OMap.Get<LocalisationDatabase>().Get(136, "Paste operation canceld because nested custom nodes are not allowed."), OMap.Get<LocalisationDatabase>().Get(63, "Ok"));
				Debug.Log("Canceling - Nested custom nodes are not allowed .");
				return false;
			}

			// FindNodeByName skips hidden nodes, so only the flow on top of the stack is checked.
			Node inNode = LogicModule.inst.flowCreator.FindNodeByName(Node.In);
			Node outNode = LogicModule.inst.flowCreator.FindNodeByName(Node.Out);
			Node selector = LogicModule.inst.flowCreator.FindNodeByName(Node.Selector);

			//it is inside a Custom Node flow
			if(nodeName == Node.In)
			{
				if(inNode != null)
				{
					PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(135, "Operation Canceld"), OMap.Get<LocalisationDatabase>().Get(137, "Paste operation canceld because multiple In nodes are not allowed."), OMap.Get<LocalisationDatabase>().Get(63, "Ok"));
					Debug.Log("Canceling - create new In node, found an existing In node.");
					return false;
				}
			}

			if(nodeName == Node.Out)
			{
				if(outNode != null || selector != null)
				{
					PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(135, "Operation Canceld"), OMap.Get<LocalisationDatabase>().Get(138, "Paste operation canceld because multiple Out nodes, or a Selector Node and an Out Node together are not allowed."), OMap.Get<LocalisationDatabase>().Get(63, "Ok"));
					Debug.Log("Canceling - create new Out node, found an existing Selector or Out node.");
					return false;
				}
			}

			if(nodeName == Node.Selector)
			{
				if(outNode != null)
				{
					PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(135, "Operation Canceld"), OMap.Get<LocalisationDatabase>().Get(139, "Paste operation canceld because multiple Out nodes, or a Selector Node and an Out Node together are not allowed."), OMap.Get<LocalisationDatabase>().Get(63, "Ok"));
					Debug.Log("Canceling - create new selector node, found an existing Out node.");
					return false;
				}
			}
		}
		//It is in the created nodes flow map - not in a custom node flow.
		else
		{
			if(nodeName == Node.In || nodeName == Node.Out || nodeName == Node.Selector)
			{
				PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(135, "Operation Canceld"), OMap.Get<LocalisationDatabase>().Get(140, "Nodes Insertion Operation canceld because inserting In, Out, or Selector nodes outside of a custom node is not allowed."), OMap.Get<LocalisationDatabase>().Get(63, "Ok"));
				Debug.Log("Canceling - create new custom flow node, not in a custom node flow map.");
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Creates the nodes of flowData and connects them. With originalGuids, node and socket guids
	/// are copied from the data, and otherwise the new objects keep their own guids. The sockets
	/// map is still keyed by the saved guids, so saved connections resolve either way. The caller
	/// may pass in the nodes dictionary to get back the mapping from saved node guid to created
	/// node. isNeedSaveToHistory records every creation and connection and then saves one history
	/// state.
	/// </summary>
	public IEnumerator LoadFlow(FlowData flowData, bool originalGuids, bool isNeedSaveToHistory, Dictionary<Guid, Node> nodes = null, bool isSearcAfter = true)
	{
		// Refuses to start while isLoading is set. The caller must check IsLoading or call
		// CleanFlow first.
		if (isLoading)
		{
			Debug.LogError("Trying to load a flow while a flow is being loaded - before loading check for FlowCreator.IsLoading or call CleanFlow");
			yield break;
		}

		isLoading = true;
		Debug.Log(flowData.fileName + " is loading... node count: " + flowData.nodeList.Count);

		float loadingProgress = 0;
		// Each node adds to the progress bar once in each of the two passes, so a step is half of
		// 1/count. With 4 nodes the step is 0.125: the bar reaches 0.5 after creation and 1.0
		// after connection. An empty list divides by 1 and so avoids dividing by zero.
		float loadingProgressStep = 1.0f / (flowData.nodeList.Count == 0 ? 1.0f : flowData.nodeList.Count);
		loadingProgressStep *= 0.5f; // It will be twice

		// Init header
		loadingBarFlowMapName.text = flowData.fileName;
		// While a paste is running, the toolbox keeps the current flow name.
		if (!LogicModule.inst.insidePasteFlow)
		{
		    LogicModule.inst.toolbox.SetCurrentFlowName(flowData.fileName);
		}

		// Show loading bar

		LogicModule.inst.ShowLoading(true);
		LogicModule.inst.nodeSearch.ShowResultArea(false);
		loadingBar.UpdateProgress(loadingProgress);

		// Flow runner have to stop to avoid collections updating
		LogicModule.inst.flowRunner.Sleep();

		// Clears the dive stack, so IsNodeInsertionAllowed treats the loaded flow as being outside
		// a custom node.
		LogicModule.inst.toolbox.ClearCustomNodeDiveStack();
		
		// Loading nodes
		var sockets = new Dictionary<Guid, global::ZenneTra.Logic.Socket>();

		if (nodes == null)
		{
			nodes = new Dictionary<Guid, Node>();
		}

		// Time logging
        float timeST = Time.realtimeSinceStartup;
        // timeAL marks the start of the whole load for the final log. timeST is reset for each
        // phase's log.
        float timeAL = timeST;
        // When 0.08 s have passed since timeLoadStart, the timestamp is only reset.
        float timePerFrameMax = 0.08f;
        float timeLoadStart = timeST;
        #region Nodes loading
        int nodeCount = flowData.nodeList.Count;
		for (int i = 0; i < nodeCount; ++i)
		{
			NodeData nodeData = flowData.nodeList[i];

			loadingProgress += loadingProgressStep;
			// Update loading bar
			loadingBar.UpdateProgress(loadingProgress);

            // Time per frame logging
            timeLoadStart = Time.realtimeSinceStartup;


            NodeInfo info = nodeLibrary.GetNodeInfo(nodeData.nodeName);
            // A node name missing from the library aborts the whole load. The loading UI is hidden
            // and isLoading is cleared, but nodes that were already created stay in the scene.
            if (info == null)
            {
                Debug.LogError("Cancled loading flow - NodeInfo not found for: " + nodeData.variableName);
                LogicModule.inst.ShowLoading(false);
                LogicModule.inst.nodeSearch.ShowResultArea(true);
                isLoading = false;
                yield break;
            }

			// A guid that is already in the dictionary, including one the caller passed in, keeps
			// its first node, and the later entry is not created.
			if (nodes.ContainsKey(nodeData.nodeGuid))
			{
				Debug.LogError("A node with the same Guid key already exists in the dictionary (" + nodeData.nodeName + ")");
				continue;
			}

			Node node = Node.CreateNodeWithNodeData(info, nodeData);
	        
            if (isNeedSaveToHistory)
            {
                HistoryEngine.inst.AddRecord(new HistoryRecCreate(node));
            }
            if (originalGuids)
			{
				node.guid = nodeData.nodeGuid;
			}
			nodes.Add(nodeData.nodeGuid, node);

			// During a load, only custom, comment and variable nodes are added to the search
			// index.
			if (info.custom || info.nodeType == NodeType.Comment || info.nodeType == NodeType.Variable)
			{
                Node.AddNodeToSearch(node);
            }
			
			// A socket that is present in the data is registered under its saved guid and gets its
			// saved angle back. One that is missing is registered under its new guid, which no
			// saved connection refers to. Dictionary.Add throws if two saved sockets share a guid.
			if (info.connectionIn)
			{
				if (nodeData.connectionIn != null)
				{
					if (originalGuids)
					{
						node.connectionIn.guid = nodeData.connectionIn.guid;
					}

					node.connectionIn.SetAngle(nodeData.connectionIn.angle);
					sockets.Add(nodeData.connectionIn.guid, node.connectionIn);
				}
				else
				{
					sockets.Add(node.connectionIn.guid, node.connectionIn);
				}
			}


			if (info.connectionOut)
			{
				if (nodeData.connectionOut != null)
				{
					if (originalGuids)
					{
						node.connectionOut.guid = nodeData.connectionOut.guid;
					}

					node.connectionOut.SetAngle(nodeData.connectionOut.angle);
					sockets.Add(nodeData.connectionOut.guid, node.connectionOut);
				}
				else
				{
					sockets.Add(node.connectionOut.guid, node.connectionOut);
				}
			}
			
			// Selector sockets the data lacks are spread from angle 0 by socketRotationStep. With
			// 3 selectors in the definition and 1 saved, selector 1 gets 0 and selector 2 gets one
			// step.
			float selectionRotation = 0.0f;
			for (int j = 0; j < info.connectionOutSelectors.Count; j++)
			{
				if (j < nodeData.selectors.Count)
				{
					if (originalGuids)
					{
						node.connectionOutSelectors[j].guid = nodeData.selectors[j].guid;
					}

					node.connectionOutSelectors[j].SetAngle(nodeData.selectors[j].angle);
					sockets.Add(nodeData.selectors[j].guid, node.connectionOutSelectors[j]);
				}
				else
				{
					sockets.Add(node.connectionOutSelectors[j].guid, node.connectionOutSelectors[j]);

					node.connectionOutSelectors[j].SetAngle(selectionRotation);
					selectionRotation += Node.socketRotationStep;
				}
			}

			for (int j = 0; j < info.attributes.Count; j++)
			{
                // Time log
                float timeCurr = Time.realtimeSinceStartup;
                if (timeCurr - timeLoadStart >= timePerFrameMax)
                {
                    timeLoadStart = timeCurr;
                }
                
                Socket attribute = node.attributes[j];

                if (j < nodeData.attributes.Count)
				{
					SocketData attributeData = nodeData.attributes[j];
                    // The saved string is parsed as the type the definition declares. If parsing
                    // throws, the attribute falls back to the definition's default value. Options
                    // attributes get their metadata parsed from info.parameter on every path.
                    try
                    {
                        attribute.data = global::ZenneTra.Logic.Socket.CreateAttribute(
                            attributeData.data,
                            info.attributes[j].type);

                        if (attribute.info.type == SocketType.Attribute_Options)
                        {
                            ((Socket.OptionsData)attribute.data).metadata = Utilities.ParseEnumerable(attribute.info.parameter);
                        }
                    }
                    catch (Exception ex)
                    {
                        attribute.data = global::ZenneTra.Logic.Socket.CreateAttribute(
                                             info.attributes[j].defaultValue,
                                             info.attributes[j].type);

                        if (attribute.info.type == SocketType.Attribute_Options)
                        {
                            ((Socket.OptionsData)attribute.data).metadata = Utilities.ParseEnumerable(attribute.info.parameter);
                        }

                        Debug.LogError("Load attribute error (it's ok - setting default value)" + ex);
                    }

					if (originalGuids)
					{
						attribute.guid = attributeData.guid;
					}

					attribute.SetAngle(attributeData.angle);
					sockets.Add(attributeData.guid, attribute);
				}
				else
				{
					// Attributes the data lacks take the definition's default and are registered
					// under their new guid.
					attribute.data = global::ZenneTra.Logic.Socket.CreateAttribute(info.attributes[j].defaultValue, info.attributes[j].type);
					if (attribute.info.type == SocketType.Attribute_Options)
					{
						((Socket.OptionsData)attribute.data).metadata = Utilities.ParseEnumerable(attribute.info.parameter);
					}

					sockets.Add(attribute.guid, attribute);
				}

				// For a custom node, each attribute takes the first attribute value of the first
				// node in the custom node's flow whose variableName equals the attribute's name.
				// This overrides the value loaded above. If no node matches, or the match has no
				// attributes, the loaded value stays.
				if (info.custom)
				{
					FlowData customFlow = OMap.Get<ProjectManager>().fullProjectData.FindCustomNode(info.nodeName);
					if (customFlow == null)
					{
						Debug.Log("LoadFlow() - Can't find the custom node's contents.");
					}
					else
					{
					    for (var customNodeIndex = 0; customNodeIndex < customFlow.nodeList.Count; ++customNodeIndex)
					    {
					        NodeData internalNode = customFlow.nodeList[customNodeIndex];
					        if (internalNode.variableName == attribute.info.name)
					        {
					            if (internalNode.attributes.Count > 0 && attribute.data != null)
					            {
					                attribute.data.SetValue(internalNode.attributes[0].data);
					            }
					            break;
					        }
					    }
					}
				} // if (info.custom)
			} // attributes
			// Runs once the attribute values are set, because dependency visibility depends on
			// those values.
			UpdateSocketVisibility(node);
		}
        #endregion

        Debug.LogFormat("Loading nodes is complete, spent time = {1}\n", flowData.fileName, Time.realtimeSinceStartup - timeST);
        timeST = Time.realtimeSinceStartup;
        timeLoadStart = Time.realtimeSinceStartup;
        #region Var nodes
        // Reset thoose variable nodes left in limbo
        Dictionary<Guid, Node>.ValueCollection nodesDictVals = nodes.Values;
        var enumNodesDictVals = nodesDictVals.GetEnumerator();
        Node varNode;
        Socket varNodeSocket;
        while (enumNodesDictVals.MoveNext())
        {
        	varNode = enumNodesDictVals.Current;
        	if (varNode.info.nodeType == NodeType.Variable)
        	{
        		// Variable nodes have only 1 attribute
        		varNodeSocket = varNode.attributes[0];
				if (varNodeSocket.data.GetType() == typeof(Socket.ObjectData) &&
                    ((Socket.ObjectData)varNodeSocket.data).objectGuid == Guid.Empty)
				{
					varNode.SetObjectMissingReference();
				}
        	}

            // Time log
            float timeCurr = Time.realtimeSinceStartup;
            if (timeCurr - timeLoadStart >= timePerFrameMax)
            {
                timeLoadStart = timeCurr;
            }
        }
        #endregion

        timeLoadStart = Time.realtimeSinceStartup;
        #region Out nodes

        // Sockets are created hookup them together
        for (int i = 0; i < nodeCount; ++i)
        {
            // Second pass: every socket now exists in sockets, so saved target guids can be
            // resolved.
            NodeData nodeData = flowData.nodeList[i];

            // Clamped because the float steps can add up to slightly more than 1.
            loadingProgress += loadingProgressStep;
            if (loadingProgress > 1.0f)
            {
                loadingProgress = 1.0f;
            }
            // Update loading bar
            loadingBar.UpdateProgress(loadingProgress);

            // Don't show any curves until loading is complete
            ShowCurves(false);

            if (!nodes.ContainsKey(nodeData.nodeGuid))
            {
                continue;
            }

            float timeCurr = Time.realtimeSinceStartup;
            if (timeCurr - timeLoadStart >= timePerFrameMax)
            {
                timeLoadStart = timeCurr;
            }

            NodeInfo info = nodeLibrary.GetNodeInfo(nodeData.nodeName);
            Node node = nodes[nodeData.nodeGuid];

			// The plain output is connected only when the node saved no selectors. Target guids
			// that are not in sockets are ignored. A null connectionOut means the current
			// definition has no output socket, and that case is logged.
			if (nodeData.connectionOut != null && nodeData.selectors.Count == 0)
			{
				foreach (Guid outGuid in nodeData.connectionOut.outGuids)
				{
					if (sockets.ContainsKey(outGuid))
					{
						Socket socketFrom = node.connectionOut;
						Socket socketTo = sockets[outGuid];
						if (socketFrom == null)
						{
							Debug.LogError("Failed establishing a socket connection (this may be due to a change in the node deffinition that is not compatible with the current flow connections)");
						}
						else
						{
							socketFrom.ConnectTo(socketTo);
                            
                            if (isNeedSaveToHistory)
                            {
                                HistoryEngine.inst.AddRecord(new HistoryRecSocketConnect(socketFrom, socketTo));
                            }
						}
					}
				}
			}

			// Runs over the selectors present in both the definition and the data.
			for (int j = 0; j < info.connectionOutSelectors.Count; j++)
			{
				if (j >= nodeData.selectors.Count) { break; }

				SocketData socketData = nodeData.selectors[j];
				foreach (Guid outGuid in socketData.outGuids)
				{
					if (sockets.ContainsKey(outGuid))
					{
						Socket socketFrom = node.connectionOutSelectors[j];
                        Socket socketTo = sockets[outGuid];
                        socketFrom.ConnectTo(socketTo);
                        
                        if (isNeedSaveToHistory)
                        {
                            HistoryEngine.inst.AddRecord(new HistoryRecSocketConnect(socketFrom, socketTo));
                        }
                    }
				}
			}

			for (int j = 0; j < info.attributes.Count; j++)
			{
				if (j >= nodeData.attributes.Count) { break; }
				SocketData socketData = nodeData.attributes[j];
				foreach (Guid outGuid in socketData.outGuids)
				{
					if (sockets.ContainsKey(outGuid))
					{
						AttributeInfo socketInfo = info.attributes[j];
						// Attribute links are made only from Out or Variable attributes, so saved
						// outGuids on In attributes create no connection.
						if (socketInfo.direction == SocketDirection.Out || socketInfo.direction == SocketDirection.Variable)
						{
							Socket socketFrom = node.attributes[j];
                            Socket socketTo = sockets[outGuid];
                            socketFrom.ConnectTo(socketTo);
                            
                            if (isNeedSaveToHistory)
                            {
                                HistoryEngine.inst.AddRecord(new HistoryRecSocketConnect(socketFrom, socketTo));
                            }
                        }
					}
				}
			}
		}
        #endregion

        // One history state covers all the records added during the load.
        if (isNeedSaveToHistory)
        {
            HistoryEngine.inst.SaveState();
        }

        Debug.LogFormat("Hook up sockets is complete, spent time = {1}\n", flowData.fileName, Time.realtimeSinceStartup - timeST);
        timeST = Time.realtimeSinceStartup;

        // Cones are repositioned a frame later. Curves are shown only when the logic module's
        // current state is active.
        RefreshAllCones();
		ShowCurves(LogicModule.inst.IsCurrentActiveState());

		// Refresh comments and attributes
		LogicModule.inst.toolbox.RefreshShowCommentsAndAttributeValues();

		// Hide loading bar
		LogicModule.inst.ShowLoading(false);
		LogicModule.inst.nodeSearch.ShowResultArea(true);

		if (centerCameraAfterLoading)
		{
			LogicModule.inst.toolbox.CenterCamera();
		}
		centerCameraAfterLoading = false;
		

		isLoading = false;

		Debug.LogFormat("'{0}' loading is complete, spent time = {1}\n", flowData.fileName, Time.realtimeSinceStartup - timeAL);

		if (isSearcAfter)
		{
			LogicModule.inst.nodeSearch.Search();
		}
	}

	/// <summary>
	/// For each attribute A, every attribute B whose dependantSocketName equals A's name is turned
	/// on only when A's value is non-empty and equals B's dependantSocketValue. For example, if A
	/// holds "Loop" and B expects "Loop", B is active. If A is empty, B is inactive. Every pair is
	/// compared, so the cost grows with the square of the attribute count.
	/// </summary>
	public void UpdateSocketVisibility(Node node)
	{
		// Check every attribute, some attributes might be reliant on others
		for (int i = 0; i < node.attributes.Count; i++)
		{
			Socket attribute = node.attributes[i];
			// Check that it's not dependant on anything else
			for (int findDependantAttr = 0; findDependantAttr < node.attributes.Count; ++findDependantAttr)
			{
				Socket inAttr = node.attributes[findDependantAttr];
				if (inAttr.info.dependantSocketName.Equals(attribute.info.name))
				{
					// For options we check that something is selected, for the rest that values isn't null or empty
					bool isSelected = string.IsNullOrEmpty(attribute.data.GetValue()) ? false : true;

					// Check that it's the right option in the array of options
					bool isActivated = inAttr.info.dependantSocketValue.Equals(attribute.data.GetValue());

					inAttr.ToggleActiveByDpendency(isSelected && isActivated);
				}
			}
		}
	}

	/// <summary>
	/// Deletes node if its guid appears in the list. It stops at the first match and does nothing
	/// for a null node.
	/// </summary>
	private void DeleteNodesByNodeDataList(ref List<NodeData> nodeDataList, ref Node node)
	{
		if (node == null)
			return;

		for (int i = 0; i < nodeDataList.Count; i++)
		{
			if (nodeDataList[i].nodeGuid == node.guid)
			{
				node.DeleteNode();
				break;
			}
		}
	}

	/// <summary>
	/// Cones are placed one frame later through MainManager.instance. Every child of cones must
	/// have a Cone component.
	/// </summary>
	public void RefreshAllCones()
	{
		MainManager.instance.StartCoroutine(UpdateAllCones());
	}

	private IEnumerator UpdateAllCones()
	{
		yield return null;

		foreach (Transform coneT in cones)
		{
			coneT.GetComponent<Cone>().PositionOnSpline();
		}
	}

    /// <summary>
    /// Every node is checked, hidden ones included, so variable nodes in pushed scenes are renamed
    /// as well. A match needs the first attribute to be object data holding sceneObjectGuid.
    /// </summary>
    public void OnSceneObjectRename(Guid sceneObjectGuid, string newName)
    {
        for (int i = 0; i < nodes.childCount; ++i)
        {
            Node node = nodes.GetChild(i).GetComponent<Node>();
            if (node.info.nodeType == NodeType.Variable)
            {
                Socket socket = node.attributes[0];
                if (socket.data.GetType() == typeof(Socket.ObjectData) &&
                    ((Socket.ObjectData)socket.data).objectGuid == sceneObjectGuid)
                {
                    node.SetName(newName, false);
                }
            }
        }
    }

    /// <summary>
    /// Like OnSceneObjectRename, this checks every node, hidden ones included, and marks matching
    /// variable nodes as missing their object.
    /// </summary>
    public void OnSceneObjectRemoved(Guid sceneObjectGuid)
    {
        for (int i = 0; i < nodes.childCount; ++i)
        {
            Node node = nodes.GetChild(i).GetComponent<Node>();
            if (node.info.nodeType == NodeType.Variable)
            {
                Socket socket = node.attributes[0];
                if (socket.data.GetType() == typeof(Socket.ObjectData) &&
                    ((Socket.ObjectData)socket.data).objectGuid == sceneObjectGuid)
                {
                    node.SetObjectMissingReference();
                }
            }
        }
    }

	/// <summary>
	/// Copies the first attribute's value to every other variable node with the same variableName,
	/// hidden ones included. For vector variables, attributes 1 to 3 also take x, y and z. For
	/// colors, attributes 1 to 4 take r, g, b and a. So those nodes must have that many attributes.
	/// </summary>
	public void SyncDuplicateVariables(Node variableNode)
	{
		foreach (Transform transform in nodes)
		{
			var node = transform.GetComponent<Node>();
			if (node.info.nodeType == NodeType.Variable && node != variableNode)
			{
				if (node.variableName == variableNode.variableName)
				{
					Debug.Log("Setting duplicate variable node value");
					var data = node.attributes[0].data;
					data.SetValue(variableNode.attributes[0].data.GetValue());

					if(node.attributes[0].info.type == SocketType.Attribute_Vector)
					{
						((Socket.NumberData)(node.attributes[1].data)).number = ((Socket.VectorData)(node.attributes[0].data)).vector.x;
						((Socket.NumberData)(node.attributes[2].data)).number = ((Socket.VectorData)(node.attributes[0].data)).vector.y;
						((Socket.NumberData)(node.attributes[3].data)).number = ((Socket.VectorData)(node.attributes[0].data)).vector.z;
					}
					else if(node.attributes[0].info.type == SocketType.Attribute_Color)
					{
						((Socket.NumberData)(node.attributes[1].data)).number = ((Socket.ColorData)(node.attributes[0].data)).color.r;
						((Socket.NumberData)(node.attributes[2].data)).number = ((Socket.ColorData)(node.attributes[0].data)).color.g;
						((Socket.NumberData)(node.attributes[3].data)).number = ((Socket.ColorData)(node.attributes[0].data)).color.b;
						((Socket.NumberData)(node.attributes[4].data)).number = ((Socket.ColorData)(node.attributes[0].data)).color.a;
					}
				}
			}
		}
	}

	/// <summary>
	/// Counts every node, hidden and non-variable ones included, so a name used in a pushed scene
	/// also counts as taken.
	/// </summary>
	public bool CheckVariableNameExists(string variableName)
	{
		for (int i = 0; i < nodes.childCount; ++i)
		{
			if (nodes.GetChild(i).GetComponent<Node>().variableName == variableName)
			{
				return true;
			}
		}

		return false;
	}

	public void SetActiveSplineSegmentPosition(Vector3 position)
	{
	}

	/// <summary>
	/// Hidden nodes are skipped, so nodes in pushed scenes keep the display state they had when
	/// they were hidden.
	/// </summary>
	public void ShowAttributeValues(bool show)
	{
		if (show != showAttributeValues)
		{
			for (int i = 0; i < nodes.childCount; ++i)
			{
				Node node = nodes.GetChild(i).GetComponent<Node>();
				if (node.isHidden)
				{
					continue;
				}

				node.ShowAttributeValues(show);
			}
			showAttributeValues = show;
		}
	}

	/// <summary>
	/// Comment nodes are shown or hidden with SetActive. Hidden nodes are left alone.
	/// </summary>
	public void EnableCommentNodes(bool enable)
	{
		for (int i = 0; i < nodes.childCount; ++i)
		{
			Node node = nodes.GetChild(i).GetComponent<Node>();
			if (node.isHidden)
			{
				continue;
			}

			if (node.info.nodeType == NodeType.Comment)
			{
				node.gameObject.SetActive(enable);
			}
		}
	}

	/// <summary>
	/// Returns the first visible node in child order whose nodeName matches, or null if there is
	/// none.
	/// </summary>
	public Node FindNodeByName(string nodeName)
	{
		for (int i = 0; i < nodes.childCount; ++i)
		{
			Node node = nodes.GetChild(i).GetComponent<Node>();
			if (node.isHidden)
			{
				continue;
			}

			if (node.info.nodeName == nodeName)
			{
				return node;
			}
		}

		return null;
	}

	/// <summary>
	/// Deletes every visible node with the given nodeName. History is saved once, and only if
	/// something was removed.
	/// </summary>
	public void RemoveNodesByName(string nodeName)
	{
		bool removed = false;
		for (int i = 0; i < nodes.childCount; ++i)
		{
			Node node = nodes.GetChild(i).GetComponent<Node>();
			if (node.isHidden)
			{
				continue;
			}

			if (node.info.nodeName == nodeName)
			{
				node.DeleteNode();
				removed = true;
			}
		}

		if (removed)
		{
			LogicModule.inst.SaveHistory();
		}
	}

	/// <summary>
	/// Returns a new list of the visible nodes of the given type, in child order. The list is empty
	/// when none match.
	/// </summary>
	public List<Node> FindNodesByType(NodeType type)
	{
		List<Node> result = new List<Node>();

		for (int i = 0; i < nodes.childCount; ++i)
		{
			Node node = nodes.GetChild(i).GetComponent<Node>();
			if (node.isHidden)
			{
				continue;
			}

			if (node.info.nodeType == type)
			{
				result.Add(node);
			}
		}

		return result;
	}

	/// <summary>
	/// GetComponentsInChildren leaves out inactive objects by default, so curves deactivated by a
	/// scene push keep their renderer state.
	/// </summary>
	public void ShowCurves(bool show)
	{
		foreach (var curve in curves.GetComponentsInChildren<MeshRenderer>())
		{
			curve.enabled = show;
		}
	}
}
