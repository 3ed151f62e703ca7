using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZenneTra.Logic;
using ZenneTra.Serialization;

namespace Tests
{
    // C12: the logic editor builds a flow map from a FlowData, edits it (nodes from the library, connections, values) with undo and redo, and saves it back.
    public class LogicEditorTests
    {
        static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new ArgumentException(field);
        }

        static T Part<T>(string name, Component parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static InputField Field(Component parent)
        {
            var field = Part<InputField>("Field", parent);
            field.textComponent = Part<Text>("Text", field);
            return field;
        }

        static GameObject Thing(string name, Transform parent, Vector3 position = default)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go;
        }

        static Material Look(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

        // A node's body: a sphere to click, its label and its inner colour.
        static GameObject NodePrefab(Transform prefabs, string name)
        {
            var go = Thing(name, prefabs);
            go.AddComponent<SphereCollider>().radius = 1f;
            var node = go.AddComponent<Node>();
            node.label = Thing("label", go.transform).AddComponent<TextMesh>();
            var inner = Thing("inner", go.transform);
            inner.AddComponent<MeshFilter>();
            node.inner = inner.AddComponent<MeshRenderer>();
            node.inner.sharedMaterial = Look("inner");
            return go;
        }

        // A socket on its pivot, out on the node's rim.
        static GameObject SocketPrefab(Transform prefabs)
        {
            var pivot = Thing("pivot", prefabs);
            var go = Thing("socket", pivot.transform, new Vector3(1.5f, 0f, 0f));
            go.AddComponent<SphereCollider>().radius = 0.3f;
            var socket = go.AddComponent<Socket>();
            socket.origin = Thing("origin", go.transform, new Vector3(0.3f, 0f, 0f)).transform;
            socket.label = Thing("label", go.transform).AddComponent<TextMesh>();
            return pivot;
        }

        static T Input<T>(Transform prefabs) where T : LogicInput_Base
        {
            var input = Part<T>(typeof(T).Name);
            input.transform.SetParent(prefabs, false);
            input.Title = Part<Text>("Title", input);
            return input;
        }

        // The logic editor's objects as the editor's scene holds them, started by MainManager on the shipped node library.
        internal static LogicModule Logic()
        {
            LocalisationDatabaseTests.Create();
            string libraryFolder = Path.Combine(Application.streamingAssetsPath, "Libraries", "0.001");
            Directory.CreateDirectory(libraryFolder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Libraries", "0.001", "NodeLibrary.nib"), Path.Combine(libraryFolder, "NodeLibrary.nib"));

            var project = new GameObject("Project").AddComponent<ProjectManager>();
            Set(project, "_fullProjectData", new FullProjectData("Test", Guid.NewGuid(), "0.001") { ProjectType = ProjectType.VirtualReality });
            new GameObject("EditorSettings").AddComponent<EditorSettings>();
            new GameObject("Resolution").AddComponent<ResolutionEnforcer>();
            new GameObject("Scenes").AddComponent<GUISceneSelector>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("Tooltips").AddComponent<TooltipManager>();

            var prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);

            var logic = Part<LogicModule>("Logic");
            var nodeLibrary = logic.gameObject.AddComponent<NodeLibrary>();
            Set(logic, "_uiObject", Part<RectTransform>("LogicUI"));
            logic.nodeLibrary = nodeLibrary;
            logic.logicCanvas = Part<RectTransform>("LogicCanvas");
            logic.workspace = Part<RectTransform>("Workspace", logic.logicCanvas);
            logic.workspaceBackground = new GameObject("Background");
            logic.loadingLabel = Part<RectTransform>("Loading");
            logic.loadingLabel.gameObject.SetActive(false);

            // The workspace camera looks down on the flow map from as far as its orthographic size, where it stays.
            var cameraObject = new GameObject("LogicCamera");
            cameraObject.transform.position = new Vector3(0f, 0f, 10f);
            cameraObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            var camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 10f;
            logic.logicCamera = cameraObject.AddComponent<LogicCamera>();
            logic.logicCamera.camTargetPos = cameraObject.transform.position;
            var text = Input<LogicInput_Text>(prefabs);
            text.inputField = Field(text);
            logic.logicCamera.InputTextPrefab = text;
            var color = Input<LogicInput_Color>(prefabs);
            (color.inputVectorR, color.inputVectorG, color.inputVectorB, color.inputVectorA) = (Field(color), Field(color), Field(color), Field(color));
            logic.logicCamera.InputColorPrefab = color;

            var flowCreator = new GameObject("FlowCreator").AddComponent<FlowCreator>();
            logic.flowCreator = flowCreator;
            flowCreator.nodeLibrary = nodeLibrary;
            flowCreator.nodes = Thing("Nodes", flowCreator.transform).transform;
            flowCreator.curves = Thing("Curves", flowCreator.transform).transform;
            flowCreator.cones = Thing("Cones", flowCreator.transform).transform;
            flowCreator.loadingBar = Part<ProgressBar>("LoadingBar");
            flowCreator.loadingBar.fill = Part<RectTransform>("Fill", flowCreator.loadingBar);
            flowCreator.loadingBarFlowMapName = Part<Text>("FlowName");
            flowCreator.nodePrefab = NodePrefab(prefabs, "node");
            flowCreator.commentPrefab = NodePrefab(prefabs, "comment");
            flowCreator.inPrefab = SocketPrefab(prefabs);
            flowCreator.outPrefab = SocketPrefab(prefabs);
            flowCreator.selectorPrefab = SocketPrefab(prefabs);
            flowCreator.attributePrefab = SocketPrefab(prefabs);
            var cone = Thing("cone", prefabs);
            cone.AddComponent<MeshFilter>();
            cone.AddComponent<MeshRenderer>();
            cone.AddComponent<SphereCollider>().radius = 0.2f;
            cone.AddComponent<Cone>();
            flowCreator.conePrefab = cone;
            foreach (string look in new[] { "splineMaterialFlow", "splineMaterialValid", "splineMaterialInvalid", "splineMaterialVariable", "splineMaterialVariableSelected", "splineMaterialFlowSelected" })
                Set(flowCreator, look, Look(look));

            logic.toolbox = new GameObject("Toolbox").AddComponent<Toolbox>();
            logic.toolbox.flowNameLabel = Part<Text>("FlowName");
            logic.toolbox.undo = Part<Button>("Undo");
            logic.toolbox.redo = Part<Button>("Redo");
            logic.history = new GameObject("FlowHistory").AddComponent<FlowHistory>();
            logic.flowRunner = new GameObject("FlowRunner").AddComponent<FlowRunner>();
            logic.flowRunner.stopButton = Part<Button>("Stop");
            logic.selectionBox = Part<Image>("SelectionBox").gameObject.AddComponent<SelectionBox>();
            logic.inputUI = Part<LogicInputUI>("InputUI");
            logic.inputUI.inputField = Field(logic.inputUI);
            logic.inputUI.customNodeName = Field(logic.inputUI);

            var search = Part<LogicNodeSearchWindow>("NodeSearch");
            search.SearchField = Field(search);
            search.ResultListRoot = Part<RectTransform>("Results", search);
            var category = Part<ListGUI>("Category");
            category.transform.SetParent(prefabs, false);
            category.text = Part<Text>("Header", category);
            search.categoryPrefab = (RectTransform)category.transform;
            var element = Part<LogicDraggable>("Element");
            element.transform.SetParent(prefabs, false);
            element.gameObject.AddComponent<LogicNodeListElement>().Title = Part<Text>("Title", element);
            element.gameObject.AddComponent<TooltipOnMouseOver>();
            (element.ColorKnob, element.OnceIcon, element.FrameIcon) = (Part<Image>("Knob", element), Part<Image>("Once", element), Part<Image>("Frame", element));
            element.deleteButton = Part<Button>("Delete", element);
            element.deleteButton.targetGraphic = element.deleteButton.gameObject.AddComponent<Image>();
            element.deleteButton.gameObject.SetActive(false);
            search.elementPrefab = (RectTransform)element.transform;
            logic.nodeSearch = search;

            var toolTip = Part<ToolTip>("ToolTip");
            toolTip.text = Part<Text>("Text", toolTip);
            toolTip.image = Part<Image>("Image", toolTip);
            toolTip.centerStage = logic.workspace;
            var tooltip = Part<Tooltip>("Tooltip", toolTip);
            (tooltip.sizer, tooltip.frame, tooltip.text) = (Part<RectTransform>("Sizer", tooltip), Part<RectTransform>("Frame", tooltip), Part<Text>("Text", tooltip));
            tooltip.canvasGroup = tooltip.gameObject.AddComponent<CanvasGroup>();
            toolTip.toolTip = tooltip.gameObject;
            logic.toolTipSinglton = toolTip;

            var mainObject = new GameObject("Main");
            mainObject.SetActive(false);
            var main = mainObject.AddComponent<MainManager>();
            // The scene editor's history (it follows the scene editor module, not made here) sits idle.
            var sceneHistory = new GameObject("History");
            sceneHistory.SetActive(false);
            main.historyManager = sceneHistory.AddComponent<HistoryManager>();
            main.popupManager = Part<PopupManager>("Popups");
            main.versionText = Part<Text>("Version");
            main.topSearchBar = Part<SearchBar>("SearchBar");
            main.topSearchBar.myText = Field(main.topSearchBar);
            main.modules = new StateModule[] { logic };
            (main.sceneEditorTab, main.logicTab, main.libraryTab) = (Part<Toggle>("SceneTab"), Part<Toggle>("LogicTab"), Part<Toggle>("LibraryTab"));
            mainObject.SetActive(true);

            Assert.True(Engine.RunUntil(() => search.ResultListRoot.childCount > 0));
            main.SwitchState(logic);
            Engine.RunFrames(10);
            return logic;
        }

        static NodeData NodeData(string nodeName, Vector3 position, int attributes, int selectors = 0, bool connectionIn = false, bool connectionOut = false)
        {
            var node = new NodeData { nodeName = nodeName, variableName = nodeName, nodeGuid = Guid.NewGuid(), position = position };
            if (connectionIn) node.connectionIn = new SocketData { guid = Guid.NewGuid() };
            if (connectionOut) node.connectionOut = new SocketData { guid = Guid.NewGuid() };
            for (int i = 0; i < attributes; i++) node.attributes.Add(new SocketData { guid = Guid.NewGuid() });
            for (int i = 0; i < selectors; i++) node.selectors.Add(new SocketData { guid = Guid.NewGuid() });
            return node;
        }

        // On Start -> A > B? (A from the variable Count) -> y: Set Number (into the variable Total), n: Wait For Seconds.
        static FlowData SampleFlow()
        {
            var start = NodeData("On Start", new Vector3(-6, 0, 0), 0, connectionOut: true);
            var compare = NodeData("A > B?", new Vector3(0, 0, 0), 2, 2, connectionIn: true);
            var count = NodeData("Number", new Vector3(0, 5, 0), 1);
            var set = NodeData("Set Number", new Vector3(6, 3, 0), 2, connectionIn: true, connectionOut: true);
            var total = NodeData("Number", new Vector3(12, 3, 0), 1);
            var wait = NodeData("Wait For Seconds", new Vector3(6, -3, 0), 1, 1, connectionIn: true);
            count.variableName = "Count";
            total.variableName = "Total";
            count.attributes[0].data = "5";
            compare.attributes[1].data = "3";
            set.attributes[0].data = "1.5";
            wait.attributes[0].data = "2";
            compare.selectors[1].angle = 60f;
            start.connectionOut.outGuids.Add(compare.connectionIn.guid);
            count.attributes[0].outGuids.Add(compare.attributes[0].guid);
            compare.selectors[0].outGuids.Add(set.connectionIn.guid);
            compare.selectors[1].outGuids.Add(wait.connectionIn.guid);
            set.attributes[1].outGuids.Add(total.attributes[0].guid);
            var flow = new FlowData { fileName = "Scene 1" };
            flow.nodeList.AddRange(new[] { start, compare, count, set, total, wait });
            return flow;
        }

        static FlowData Load(LogicModule logic, FlowData flow)
        {
            MainManager.instance.StartCoroutine(logic.toolbox.LoadFlowFromData(flow));
            Assert.True(Engine.RunUntil(() => !FlowCreator.IsLoading));
            Engine.RunFrames(10);
            return logic.flowCreator.GetFlowData();
        }

        static Node Find(LogicModule logic, string variableName)
        {
            return logic.flowCreator.nodes.GetComponentsInChildren<Node>().Single(n => n.variableName == variableName);
        }

        [Fact]
        public void FlowMapMadeFromAFlowSavesBackItsNodesSocketsAndConnections()
        {
            var logic = Logic();
            FlowData flow = SampleFlow();

            FlowData saved = Load(logic, flow);

            Assert.Equal(6, logic.flowCreator.nodes.childCount);
            Assert.Equal(5, logic.flowCreator.cones.childCount);
            Assert.Equal(flow.nodeList.Select(n => n.nodeGuid), saved.nodeList.Select(n => n.nodeGuid));
            Assert.Equal(flow.nodeList.Select(n => n.position), saved.nodeList.Select(n => n.position));
            NodeData compare = saved.nodeList[1], count = saved.nodeList[2], set = saved.nodeList[3];
            Assert.Equal(new[] { "0", "3" }, compare.attributes.Select(a => a.data));
            Assert.Equal(new[] { "A", "B" }, compare.attributes.Select(a => a.attributeName));
            Assert.Equal(new[] { "y", "n" }, compare.selectors.Select(s => s.data));
            Assert.Equal(60f, compare.selectors[1].angle);
            Assert.Equal("5", count.attributes[0].data);
            Assert.Equal("1.5", set.attributes[0].data);
            // Every connection is kept at both its ends, as the player reads it (an attribute's value from its first in-connection).
            Assert.Equal(new[] { flow.nodeList[0].connectionOut.guid }, compare.connectionIn.inGuids);
            Assert.Equal(new[] { count.attributes[0].guid }, compare.attributes[0].inGuids);
            Assert.Equal(new[] { set.connectionIn.guid }, compare.selectors[0].outGuids);
            Assert.Equal(new[] { saved.nodeList[4].attributes[0].guid }, set.attributes[1].outGuids);
            Assert.Equal(new[] { set.attributes[1].guid }, saved.nodeList[4].attributes[0].inGuids);

            // A second load of what was saved gives the same flow.
            Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(saved), Newtonsoft.Json.JsonConvert.SerializeObject(Load(logic, saved)));
            Assert.Empty(Engine.Exceptions);
        }

        // A node dragged from the node list and dropped on the workspace at the given share of the screen.
        static Node Drop(LogicModule logic, string nodeName, float x, float y)
        {
            var before = logic.flowCreator.nodes.GetComponentsInChildren<Node>();
            UnityEngine.Input.SetMousePosition(new Vector3(Screen.width * x, Screen.height * y, 0f));
            LogicCamera.isMouseInsideWorkspace = true;
            var draggable = Part<LogicDraggable>("Dragged");
            draggable.nodeName = nodeName;
            draggable.StopDragging();
            return logic.flowCreator.nodes.GetComponentsInChildren<Node>().Single(n => !before.Contains(n));
        }

        static void DoubleClick(Node node)
        {
            node.isTouchDown = true;
            node.isTouchDown = false;
            node.isTouchDown = true;
            node.isTouchDown = false;
        }

        [Fact]
        public void NodeDroppedFromTheNodeListIsUndoneAndRedone()
        {
            var logic = Logic();
            Load(logic, SampleFlow());

            Node flag = Drop(logic, "Flag", 0.5f, 0.25f);

            Assert.Equal("MyFlag1", flag.variableName);
            Assert.Equal("False", flag.attributes[0].data.GetValue());
            Assert.Equal(7, logic.flowCreator.GetFlowData().nodeList.Count);
            Assert.True(logic.toolbox.undo.interactable);

            logic.toolbox.Undo();
            Assert.True(flag.isHidden);
            Assert.Equal(6, logic.flowCreator.GetFlowData().nodeList.Count);
            Assert.True(logic.toolbox.redo.interactable);

            logic.toolbox.Redo();
            Assert.False(flag.isHidden);
            Assert.Contains(logic.flowCreator.GetFlowData().nodeList, n => n.variableName == "MyFlag1" && n.nodeName == "Flag");
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ConnectionIsMadeOnlyBetweenMatchingSocketsAndIsUndoneAndRedone()
        {
            var logic = Logic();
            Load(logic, SampleFlow());
            Node count = Find(logic, "Count"), total = Find(logic, "Total"), wait = Find(logic, "Wait For Seconds"), set = Find(logic, "Set Number");
            var segment = new GameObject("end").AddComponent<CurvySplineSegment>();

            Assert.True(wait.attributes[0].IsCanConnect(count.attributes[0], segment));
            Assert.False(set.attributes[0].IsCanConnect(wait.attributes[0], segment));
            Assert.False(wait.connectionIn.IsCanConnect(set.connectionIn, segment));
            Assert.False(set.connectionOut.IsCanConnect(total.attributes[0], segment));

            wait.attributes[0].ConnectTo(count.attributes[0]);
            HistoryEngine.inst.AddRecord(new HistoryRecSocketConnect(wait.attributes[0], count.attributes[0]));
            HistoryEngine.inst.SaveState();
            Assert.Equal(new[] { count.attributes[0].guid }, wait.SaveNodeData().attributes[0].inGuids);
            Assert.False(wait.attributes[0].ConnectionIsAvailable());

            logic.toolbox.Undo();
            Engine.RunFrames(1);
            Assert.Empty(wait.SaveNodeData().attributes[0].inGuids);
            Assert.DoesNotContain(wait.attributes[0].guid, count.SaveNodeData().attributes[0].outGuids);
            Assert.Equal(5, logic.flowCreator.cones.childCount);

            logic.toolbox.Redo();
            Engine.RunFrames(1);
            Assert.Contains(wait.attributes[0].guid, count.SaveNodeData().attributes[0].outGuids);
            Assert.Equal(6, logic.flowCreator.cones.childCount);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ValueTypedIntoASocketsInputIsSavedAndUndone()
        {
            var logic = Logic();
            Load(logic, SampleFlow());
            Socket seconds = Find(logic, "Wait For Seconds").attributes[0];

            seconds.isTouchDown = true;
            seconds.isTouchDown = false;
            var input = logic.logicCanvas.GetComponentInChildren<LogicInput_Text>();
            Assert.Equal("2", input.inputField.text);
            input.inputField.text = "4.25";
            UnityEngine.Input.SetKey(KeyCode.Alpha4, true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.Alpha4, false);
            input.FinishUp();
            Engine.RunFrames(1);

            Assert.Equal("4.25", Find(logic, "Wait For Seconds").SaveNodeData().attributes[0].data);
            logic.toolbox.Undo();
            Assert.Equal("2", seconds.data.GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        // A custom node is made from the node list, entered, given an in, an out and an exposed variable, and left: it then has their sockets.
        [Fact]
        public void CustomNodeTakesTheSocketsOfWhatIsMadeInsideIt()
        {
            var logic = Logic();
            FullProjectData project = OMap.Get<ProjectManager>().fullProjectData;
            var scene = new SceneData { guid = Guid.NewGuid(), sceneName = "Scene 1" };
            var flow = new FlowData { fileName = "Scene 1" };
            project.scenes.Add(scene);
            project.flows.Add(flow);
            var scenes = OMap.Get<GUISceneSelector>();
            scenes.AddScene(scene, flow);
            // The scene is the one being edited (ChooseScene without the stage, which is not made here).
            Set(scenes, "_currentScene", scene);
            Load(logic, flow);

            Node custom = Drop(logic, "Custom", 0.5f, 0.5f);
            Assert.Equal("Custom 1", custom.info.nodeName);
            Assert.NotNull(project.FindCustomNode("Custom 1"));
            DoubleClick(custom);
            Engine.RunFrames(2);
            Assert.True(custom.isHidden);
            Assert.Equal(1, logic.toolbox.GetCustomNodeDiveStackCount());

            Drop(logic, "In", 0.3f, 0.5f);
            Drop(logic, "Out", 0.7f, 0.5f);
            Drop(logic, "Number", 0.5f, 0.8f).expose = true;
            logic.toolbox.JumpOutCustomNode();
            Engine.RunFrames(2);

            Assert.False(custom.isHidden);
            Assert.NotNull(custom.connectionIn);
            Assert.NotNull(custom.connectionOut);
            Assert.Equal(new[] { "MyNumber1" }, custom.attributes.Select(a => a.info.name));
            NodeData saved = logic.flowCreator.GetFlowData().nodeList.Single();
            Assert.True(saved.custom);
            Assert.Equal("Custom 1", saved.nodeName);
            Assert.Equal(new[] { "In", "Out", "Number" }, project.FindCustomNode("Custom 1").nodeList.Select(n => n.nodeName));
            Assert.Empty(Engine.Exceptions);
        }

        // A colour variable shows its components on its R, G, B and A sockets; undoing a colour change puts each back.
        [Fact]
        public void UndoneColourChangeRestoresEachComponent()
        {
            var logic = Logic();
            var colour = NodeData("Color", Vector3.zero, 5);
            colour.attributes[0].data = "(0.1, 0.2, 0.3, 0.4)";
            Load(logic, new FlowData { nodeList = { colour } });
            Node node = logic.flowCreator.nodes.GetComponentInChildren<Node>();
            var data = (Socket.ColorData)node.attributes[0].data;

            data.color = new Color(1f, 1f, 1f, 1f);
            HistoryEngine.inst.AddRecord(new HistoryRecSocketAttrColor(node.attributes[0], new Color(0.1f, 0.2f, 0.3f, 0.4f), data.color));
            HistoryEngine.inst.SaveState();
            logic.toolbox.Undo();

            Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 0.4f), data.color);
            Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f }, node.attributes.Skip(1).Select(a => ((Socket.NumberData)a.data).number));
        }
    }
}
