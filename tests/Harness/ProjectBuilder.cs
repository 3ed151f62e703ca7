using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalvoVo;
using GalvoVo.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Tests
{
    // Writes a project into the server stand-in's folder the way the Creator publishes one: searchitem.json, items.json,
    // the viewer JSON (FullProjectData) as the "viewer.obj" item, and asset items.
    public sealed class ProjectBuilder
    {
        public readonly string Id;
        public readonly FullProjectData Data = new FullProjectData { guid = Guid.NewGuid().ToString() };
        public string ProjectType = "1";
        readonly List<(string id, string type, byte[] bytes)> items = new List<(string, string, byte[])>();

        public ProjectBuilder(string id = null)
        {
            // Without an id, a short random one is made from "p" and the first eight hex digits of
            // a new guid, e.g. "p3f9a01bc".
            Id = id ?? "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
            AddScene("Scene 1");
        }

        /// <summary>
        /// Both read the last list entry, so widgets and nodes always go into the most recently
        /// added scene and flow.
        /// </summary>
        public SceneData Scene { get { return Data.scenes[Data.scenes.Count - 1]; } }
        public FlowData Flow { get { return Data.flows[Data.flows.Count - 1]; } }

        public SceneData AddScene(string name)
        {
            var scene = new SceneData { guid = Guid.NewGuid().ToString(), sceneName = name, ambientColor = "0.5;0.5;0.5;1", widgetsOnStage = new List<WidgetData>() };
            Data.scenes.Add(scene);
            // Each scene gets its flow at the same index, and Scene and Flow rely on the two lists
            // staying the same length.
            Data.flows.Add(new FlowData { nodeList = new List<NodeData>() });
            return scene;
        }

        // A widget; properties are (category, property, value) triples.
        public WidgetData Widget(string type, string name, params (string category, string property, string value)[] properties)
        {
            var widget = new WidgetData { guid = Guid.NewGuid().ToString(), widgetName = name, widgetType = type, isInteractable = true, properties = new List<WidgetPropertyCategoryData>() };
            // Triples that share a category become one category entry, in the order the categories
            // first appear, and each value is stored as a text-field property.
            foreach (var group in properties.GroupBy(p => p.category))
                widget.properties.Add(new WidgetPropertyCategoryData(group.Key, group.Select(p => new WidgetPropertyData(p.property, new PropertyData(p.value, null), PropertySubItemType.textField)).ToList()));
            Scene.widgetsOnStage.Add(widget);
            return widget;
        }

        public void AddItem(string itemId, string itemType, byte[] bytes) { items.Add((itemId, itemType, bytes)); }

        static SocketData NewSocket(string name = null, string data = "")
        {
            return new SocketData { guid = Guid.NewGuid().ToString(), attributeName = name, data = data };
        }

        // A node of the shipped library with its attribute values; attributes not given are created empty from the library.
        public NodeData Node(string nodeName, params (string name, string value)[] values)
        {
            // First throws if the library has no node of this name, and the library entry decides
            // which flow sockets the node gets.
            var info = NodeLibraryFile.Load().First(n => (string)n["nodeName"] == nodeName);
            var node = new NodeData { nodeName = nodeName, nodeGuid = Guid.NewGuid().ToString() };
            if ((bool)info["connectionIn"]) node.connectionIn = NewSocket();
            if ((bool)info["connectionOut"]) node.connectionOut = NewSocket();
            foreach (var selector in info["connectionOutSelectors"]) node.selectors.Add(NewSocket((string)selector["name"]));
            foreach (var attribute in info["attributes"])
                node.attributes.Add(NewSocket((string)attribute["name"], values.Where(v => v.name == (string)attribute["name"]).Select(v => v.value).FirstOrDefault() ?? ""));
            Flow.nodeList.Add(node);
            return node;
        }

        public NodeData Variable(string nodeName, string variableName, string value)
        {
            var node = Node(nodeName);
            node.variableName = variableName;
            // The value goes into whichever attribute the library lists first.
            node.attributes[0].data = value;
            return node;
        }

        // A vector property's value as the Creator writes it (JSON).
        public static string V(float x, float y, float z) { return "{\"x\":" + x + ",\"y\":" + y + ",\"z\":" + z + "}"; }

        public static void Link(SocketData from, SocketData to)
        {
            // Each socket records the other's guid: the sender in its outGuids and the receiver in
            // its inGuids.
            from.outGuids.Add(to.guid);
            to.inGuids.Add(from.guid);
        }

        // Flow link from a node's out (or the named selector) to the next node's in.
        public static void Then(NodeData from, NodeData to, string selector = null)
        {
            // With a selector, the first selector socket of that attribute name is used, and First
            // throws if there is none.
            Link(selector == null ? from.connectionOut : from.selectors.First(s => s.attributeName == selector), to.connectionIn);
        }

        // Chains the nodes' flow in order.
        public static void Chain(params NodeData[] nodes)
        {
            // Links each node to the next, so three nodes give two links, A to B and B to C.
            for (int i = 0; i + 1 < nodes.Length; i++) Then(nodes[i], nodes[i + 1]);
        }

        public static void Wire(NodeData from, string output, NodeData to, string input)
        {
            // A data link between sockets found by name, e.g. a condition's output into a Set Text
            // node's Text input.
            Link(from.FindSocketByName(output), to.FindSocketByName(input));
        }

        public string Publish(ServerFixture server)
        {
            string folder = Path.Combine(server.DataFolder, "projects", Id);
            Directory.CreateDirectory(Path.Combine(folder, "items"));
            // The project data is stored as item v1 of type viewer.obj, so its file is named
            // v1viewer.obj.
            File.WriteAllText(Path.Combine(folder, "items", "v1viewer.obj"), JsonConvert.SerializeObject(Data));
            var records = new List<object> { new { itemID = "v1", itemType = "viewer.obj" } };
            foreach (var item in items)
            {
                // An item's file name is its id followed by its type, e.g. "i1" and ".png" give
                // i1.png.
                File.WriteAllBytes(Path.Combine(folder, "items", item.id + item.type), item.bytes);
                records.Add(new { itemID = item.id, itemType = item.type });
            }
            File.WriteAllText(Path.Combine(folder, "items.json"), JsonConvert.SerializeObject(new { items = records }));
            File.WriteAllText(Path.Combine(folder, "searchitem.json"), JsonConvert.SerializeObject(new { projectId = Id, projectName = Id, projectType = ProjectType, creatorVersion = "0.001", published = true }));
            return Id;
        }
    }

    static class NodeLibraryFile
    {
        static JArray nodes;

        public static JArray Load()
        {
            // Parsed on the first call and then kept in the static field for the rest of the
            // process.
            return nodes ?? (nodes = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Libraries", "0.001", "NodeLibrary.nib")))["nodes"]);
        }
    }
}
