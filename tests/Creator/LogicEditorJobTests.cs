using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using ZenneTra.Logic;

namespace Tests
{
    // From the Creator's start: a flow built in the logic editor with the mouse and keys (nodes found in the node search window and
    // dragged onto the workspace, sockets connected, a value typed, a custom node made, entered and left, copy/paste, undo/redo, a node's
    // tooltip) is saved; values chosen from the inputs' lists and a ticked flag are saved, and a custom node's prototype is deleted.
    [Collection("server")]
    public class LogicEditorJobTests
    {
        readonly ServerFixture server;
        public LogicEditorJobTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// nodeList is where every drag from the node search window starts. emptySpot is clicked to
        /// submit an open input and close it.
        /// </summary>
        static readonly Vector3 nodeList = new Vector3(150f, 400f, 0f), emptySpot = new Vector3(1300f, 30f, 0f);

        static Node[] Nodes() { return LogicModule.inst.flowCreator.nodes.GetComponentsInChildren<Node>(); }

        /// <summary>
        /// Nodes and sockets live in the logic camera's world space; the mouse needs screen points.
        /// </summary>
        internal static Vector3 ScreenOf(Component part) { return LogicModule.inst.logicCamera.GetComponent<Camera>().WorldToScreenPoint(part.transform.position); }

        static void Mouse(Vector3 position)
        {
            UnityEngine.Input.SetMousePosition(position);
            // Each input change gets its own frame, so the editor sees it in its per-frame update.
            Engine.RunFrames(1);
        }

        static void Button(int button, bool pressed)
        {
            UnityEngine.Input.SetMouseButton(button, pressed);
            Engine.RunFrames(1);
        }

        static void Click(Vector3 position, int button = 0)
        {
            Mouse(position);
            Button(button, true);
            Button(button, false);
        }

        static void Keys(params KeyCode[] keys)
        {
            // All keys are held together for one frame and then released, so a chord like Ctrl+Z
            // acts once.
            foreach (KeyCode key in keys) UnityEngine.Input.SetKey(key, true);
            Engine.RunFrames(1);
            foreach (KeyCode key in keys) UnityEngine.Input.SetKey(key, false);
            Engine.RunFrames(1);
        }

        // Types in the search bar (in the logic editor it searches the node search window), takes the node's entry from the window's results,
        // drags it over the workspace and drops it there.
        internal static Node Drop(string search, string nodeName, float x, float y)
        {
            var window = LogicModule.inst.nodeSearch;
            MainManager.instance.topSearchBar.myText.text = search;
            Engine.RunFrames(10); // the search runs over a few frames
            LogicDraggable entry = window.ResultListRoot.GetComponentsInChildren<LogicDraggable>().First(d => d.nodeName == nodeName);
            // Nodes present before the drop are remembered; Single then fails unless the drop made
            // exactly one new node.
            Node[] before = Nodes();
            Mouse(nodeList);
            // The button is held down while the entry gets OnPointerDown, so the drag starts from
            // the entry.
            UnityEngine.Input.SetMouseButton(0, true);
            entry.OnPointerDown(new PointerEventData(EventSystem.current) { position = nodeList });
            Engine.RunFrames(1);
            Mouse(new Vector3(x, y, 0f));
            Button(0, false);
            return Nodes().Single(n => !before.Contains(n));
        }

        // Drags a connection from one socket to the other.
        internal static void Connect(Socket from, Socket to)
        {
            Mouse(ScreenOf(from));
            Button(0, true);
            // A move through the midpoint lets the drag register movement before it reaches the
            // target.
            Mouse((ScreenOf(from) + ScreenOf(to)) / 2f);
            Mouse(ScreenOf(to));
            Button(0, false);
        }

        // Clicks the socket's value, types the new one and clicks away to submit it.
        internal static void TypeIn(Socket socket, string value)
        {
            Click(ScreenOf(socket));
            var input = LogicModule.inst.logicCanvas.GetComponentInChildren<LogicInput_Text>();
            UnityEngine.Input.SetKey(KeyCode.Alpha0, true);
            input.inputField.text = value;
            Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.Alpha0, false);
            Click(emptySpot);
        }

        static void DoubleClick(Vector3 position, int button = 0)
        {
            // Each Click already spans two frames.
            Click(position, button);
            Click(position, button);
        }

        // Double-clicks a variable inside a custom node and ticks its Expose toggle in the rename input.
        internal static void Expose(Node variable)
        {
            DoubleClick(ScreenOf(variable));
            LogicModule.inst.logicCanvas.GetComponentInChildren<LogicInput_Rename>().Expose.GetComponentInChildren<UnityEngine.UI.Toggle>().isOn = true;
            Click(emptySpot);
        }

        internal static void Enter(Node custom)
        {
            DoubleClick(ScreenOf(custom));
        }

        // A right double click leaves the custom node.
        internal static void Leave()
        {
            // Button 1 is the right button. The extra frames let the editor finish leaving.
            DoubleClick(emptySpot, 1);
            Engine.RunFrames(2);
        }

        internal static Socket Attribute(Node node, string name) { return node.attributes.Single(a => a.info.name == name); }

        // Picks an item from the list that the open input offers.
        static void Pick(string item)
        {
            // Buttons without a "Text" child give null and are skipped; Single requires exactly
            // one button with the item's label.
            LogicModule.inst.logicCanvas.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.transform.Find("Text")?.GetComponent<UnityEngine.UI.Text>().text == item).onClick.Invoke();
        }

        [Fact]
        public void FlowBuiltWithTheMouseIsSaved()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            string id = CreatorApp.CreateProject("Logic flow").projectID;
            main.logicTab.isOn = true;
            Assert.Same(LogicModule.inst, main.currentActiveState());

            Node start = Drop("start", "On Start", 450f, 375f);
            Node add = Drop("add", "Add", 700f, 375f);
            Node toText = Drop("number to", "Number To Text", 950f, 375f);
            Connect(start.connectionOut, add.connectionIn);
            Connect(add.connectionOut, toText.connectionIn);
            Connect(Attribute(add, "Result"), Attribute(toText, "Number"));
            Connect(Attribute(add, "A"), Attribute(toText, "Number")); // an in socket to an in socket: refused
            TypeIn(Attribute(add, "A"), "2");
            TypeIn(Attribute(add, "B"), "3.5");
            Assert.Equal(new[] { "2", "3.5" }, add.attributes.Take(2).Select(a => a.data.GetValue()));
            // Only Result is connected; the refused in-to-in attempt added nothing.
            Assert.Equal(new[] { Attribute(add, "Result") }, Attribute(toText, "Number").inConnections);

            // Undo takes back the typed value, redo puts it back.
            Keys(KeyCode.LeftControl, KeyCode.Z);
            // "0" is B's value before anything was typed.
            Assert.Equal("0", Attribute(add, "B").data.GetValue());
            Keys(KeyCode.LeftControl, KeyCode.Y);
            Assert.Equal("3.5", Attribute(add, "B").data.GetValue());

            // A connection selected by its cone and deleted; undo brings it back.
            Click(ScreenOf(start.connectionOut.outCones.Single()));
            Keys(KeyCode.Delete);
            Assert.Empty(start.connectionOut.outConnections);
            Keys(KeyCode.LeftControl, KeyCode.Z);
            Assert.Equal(new[] { add.connectionIn }, start.connectionOut.outConnections);

            // A custom node: made from the node list, entered with a double click, given an in, an out and an exposed number, left with a right double click.
            Node custom = Drop("custom", "Custom", 700f, 150f);
            Enter(custom);
            // Entering a custom node pushes one level onto the dive stack; leaving pops it back to
            // 0.
            Assert.Equal(1, LogicModule.inst.toolbox.GetCustomNodeDiveStackCount());
            Drop("in", "In", 450f, 375f);
            Drop("out", "Out", 950f, 375f);
            Node number = Drop("number", "Number", 700f, 600f);
            Expose(number);
            Assert.True(number.expose);
            Leave();
            Assert.Equal(0, LogicModule.inst.toolbox.GetCustomNodeDiveStackCount());
            Assert.NotNull(custom.connectionIn);
            // The exposed number becomes the custom node's only attribute.
            Assert.Equal(new[] { "MyNumber1" }, custom.attributes.Select(a => a.info.name));

            // Copy and paste: the selected node comes again; undo removes the copy.
            Click(ScreenOf(toText));
            Keys(KeyCode.LeftControl, KeyCode.C);
            Keys(KeyCode.LeftControl, KeyCode.V);
            // The paste needs the extra frames before the copy is counted.
            Engine.RunFrames(2);
            // Hidden nodes are left out of the count.
            Assert.Equal(2, Nodes().Count(n => n.info.nodeName == "Number To Text" && !n.isHidden));
            Keys(KeyCode.LeftControl, KeyCode.Z);
            Assert.Equal(1, Nodes().Count(n => n.info.nodeName == "Number To Text" && !n.isHidden));

            // A node on the workspace shows its tooltip while the pointer rests on it.
            Mouse(ScreenOf(add));
            CreatorApp.Run(() => Object.FindObjectsOfType<Tooltip>().Any(t => t.text.text == add.info.nodeToolTip), "the node's tooltip did not show");

            CreatorApp.Save();
            var flow = JObject.Parse(CreatorApp.ServerFile(server, id, "projectdata.json"))["flows"][0]["nodeList"];
            // Nodes are saved in drop order; the copy removed by undo is not saved.
            Assert.Equal(new[] { "On Start", "Add", "Number To Text", "Custom 1" }, flow.Select(n => (string)n["nodeName"]));
            // Add's third attribute (Result) is listed as the source of Number To Text's first
            // attribute.
            Assert.Equal((string)flow[1]["attributes"][2]["guid"], (string)flow[2]["attributes"][0]["inGuids"][0]);
            Assert.Equal(new[] { "2", "3.5" }, flow[1]["attributes"].Take(2).Select(a => (string)a["data"]));

            // Opened from a new start, the project fills the logic editor with its flow.
            main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            CreatorApp.OpenProject("Logic flow");
            main.logicTab.isOn = true;
            Assert.Equal(new[] { "On Start", "Add", "Number To Text", "Custom 1" }, Nodes().Select(n => n.info.nodeName));
            // Nodes()[2] is Number To Text, by the order asserted above.
            Assert.Equal("Add", Attribute(Nodes()[2], "Number").inConnections.Single().GetNode().info.nodeName);
            Assert.Equal(new[] { "MyNumber1" }, Nodes()[3].attributes.Select(a => a.info.name));
            Assert.Empty(Engine.Exceptions);
        }

        // The values chosen from the inputs' lists (an option, a scene object, an option list and then its option) and a ticked flag are
        // saved; a custom node's prototype is deleted with its delete button in the node list.
        [Fact]
        public void ValuesChosenFromListsAndTickedAreSavedAndAPrototypeIsDeleted()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            string id = CreatorApp.CreateProject("Logic inputs").projectID;
            // Single: a new project's stage holds exactly one widget.
            WidgetBase camera = StageManager.instance.stageWidgets.Single();
            main.logicTab.isOn = true;
            Node position = Drop("set position", "Set Position", 450f, 375f);
            Node hide = Drop("hide", "Hide Object", 700f, 375f);
            Node option = Drop("option", "Option", 950f, 375f);
            Node flag = Drop("flag", "Flag", 700f, 600f);
            Node custom = Drop("custom", "Custom", 450f, 600f);
            Click(ScreenOf(Attribute(position, "WorldSpace")));
            Pick("Local");
            Click(ScreenOf(Attribute(hide, "Target")));
            Pick(camera.widgetName);
            Click(ScreenOf(option.attributes.Single()));
            // The option list is picked first, then its option.
            Pick("WorldSpace");
            Pick("Local");
            Click(ScreenOf(flag.attributes.Single()));
            LogicModule.inst.logicCanvas.GetComponentInChildren<LogicInput_Toggle>().inputToggle.isOn = true;
            Click(emptySpot);

            MainManager.instance.topSearchBar.myText.text = "custom";
            Engine.RunFrames(10);
            // The prototype's delete button is confirmed in the window below, and the placed
            // custom node goes with it.
            LogicModule.inst.nodeSearch.ResultListRoot.GetComponentsInChildren<LogicDraggable>().Single(d => d.nodeName == custom.info.nodeName).deleteButton.onClick.Invoke();
            CreatorApp.Open<BinaryChooseWindow>().InvokeCallback1();
            Assert.DoesNotContain(Nodes(), n => n.info.nodeName == custom.info.nodeName);

            CreatorApp.Save();
            var saved = JObject.Parse(CreatorApp.ServerFile(server, id, "projectdata.json"));
            var flow = saved["flows"][0]["nodeList"];
            Assert.Equal(new[] { "Set Position", "Hide Object", "Option", "Flag" }, flow.Select(n => (string)n["nodeName"]));
            // Set Position's third attribute is WorldSpace.
            Assert.Equal(("Local", "Local", "True"), ((string)flow[0]["attributes"][2]["data"], (string)flow[2]["attributes"][0]["data"], (string)flow[3]["attributes"][0]["data"]));
            // The target is saved as the widget's guid, not its name.
            Assert.Equal(camera.guid.ToString(), (string)flow[1]["attributes"][0]["data"]);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
