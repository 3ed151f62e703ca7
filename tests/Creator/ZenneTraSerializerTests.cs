/*
 * Builds one sample project and reads its JSON in two ways. The first test sends it through
 * ZenneTraSerializer and back, and requires the second serialization to equal the first and nested
 * values such as property data, node positions and socket links to survive. The second reads the
 * same JSON, without custom nodes, with plain Json.NET into the player's GalvoVo classes.
 * Project() makes a new project with new guids on each call, so each test owns its data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using ZenneTra.Logic;
using ZenneTra.Serialization;

namespace Tests
{
    public class ZenneTraSerializerTests
    {
        // A VR project of one scene with a 3D text widget and a flow "On Start" -> "Set Text", and one custom node.
        static FullProjectData Project()
        {
            // Colours are kept as semicolon-separated red, green, blue and alpha strings, here for
            // the project settings and below for the scene.
            var project = new FullProjectData("Demo", Guid.NewGuid(), "0.001") { ProjectType = ProjectType.VirtualReality, projectSettings = new SettingsData("0.7;0.7;0.7;1", false) };
            var widget = new WidgetData { guid = Guid.NewGuid(), widgetName = "Label", widgetType = "Widget3DText", isInteractable = true };
            // The font property has two data values and no UI type; the round trip reads it back
            // at properties[0].properties[1] and checks its main data.
            widget.properties.Add(new WidgetPropertyCategoryData("text", new List<WidgetPropertyData> {
                new WidgetPropertyData("text", new PropertyData("Hello"), PropertySubItemType.textField),
                new WidgetPropertyData("font", new PropertyData("arial", "bold"), PropertySubItemType.noUi) }));
            var scene = new SceneData { guid = Guid.NewGuid(), sceneName = "Scene 1", ambientColor = "0.5;0.5;0.5;1" };
            scene.widgetsOnStage.Add(widget);
            project.scenes.Add(scene);

            // Only the start node has an outgoing socket and only Set Text an incoming one; only
            // the start node gets a position to check.
            var start = new NodeData { nodeName = "On Start", nodeGuid = Guid.NewGuid(), connectionOut = new SocketData { guid = Guid.NewGuid() }, position = new Vector3(1, 2, 0) };
            var setText = new NodeData { nodeName = "Set Text", nodeGuid = Guid.NewGuid(), connectionIn = new SocketData { guid = Guid.NewGuid() } };
            // The Object attribute names the widget by its guid as text, which is how the player
            // test ties the node to the widget.
            setText.attributes.Add(new SocketData { guid = Guid.NewGuid(), attributeName = "Object", data = widget.guid.ToString() });
            setText.attributes.Add(new SocketData { guid = Guid.NewGuid(), attributeName = "Text", data = "Hi" });
            // The link is stored on both ends: the out socket lists the in socket's guid, and the
            // in socket lists the out socket's guid.
            start.connectionOut.outGuids.Add(setText.connectionIn.guid);
            setText.connectionIn.inGuids.Add(start.connectionOut.guid);
            // The flow's file name is the scene's name, which is what FindSceneFlow looks it up
            // by.
            var flow = new FlowData { fileName = "Scene 1" };
            flow.nodeList.Add(start);
            flow.nodeList.Add(setText);
            project.flows.Add(flow);

            project.customNodes.Add(new FlowData { fileName = "My Node" });
            project.customNodeInfo.Add(new NodeInfo { nodeName = "My Node", custom = true, nodeType = NodeType.Action });
            return project;
        }

        [Fact]
        public void FullProjectDataWithSceneAndFlowRoundTrips()
        {
            FullProjectData project = Project();

            string json = ZenneTraSerializer.Serialize(project);
            FullProjectData loaded = ZenneTraSerializer.Deserialize<FullProjectData>(json);

            // Serializing the loaded project must give back the same string, so nothing is lost or
            // reordered by a round trip.
            Assert.Equal(json, ZenneTraSerializer.Serialize(loaded));
            Assert.Equal(project.guid, loaded.guid);
            Assert.Equal(ProjectType.VirtualReality, loaded.ProjectType);
            Assert.Equal("0.7;0.7;0.7;1", loaded.projectSettings.ambientColor);
            WidgetPropertyData font = loaded.scenes[0].widgetsOnStage[0].properties[0].properties[1];
            Assert.Equal(PropertySubItemType.noUi, font.dataType);
            Assert.Equal("arial", font.data.mainData);
            FlowData flow = loaded.FindSceneFlow("Scene 1");
            Assert.Equal(new Vector3(1, 2, 0), flow.nodeList[0].position);
            Assert.Equal(flow.nodeList[1].connectionIn.guid, flow.nodeList[0].connectionOut.outGuids[0]);
            Assert.Equal("Hi", flow.nodeList[1].attributes[1].data);
            Assert.True(loaded.FindCustomNodeInfo("My Node").custom);
        }

        // What the Creator publishes (Toolbox.Export: the project's JSON without its custom nodes) is what the player reads.
        [Fact]
        public void ProjectJsonDeserializesIntoThePlayersClasses()
        {
            FullProjectData project = Project();
            project.customNodes.Clear();
            project.customNodeInfo.Clear();

            // Json.NET is used directly here with the player's classes, whose guid fields are
            // strings, hence the ToString comparisons below.
            GalvoVo.FullProjectData played = JsonConvert.DeserializeObject<GalvoVo.FullProjectData>(ZenneTraSerializer.Serialize(project));

            Assert.Equal(project.guid.ToString(), played.guid);
            GalvoVo.SceneData scene = played.scenes[0];
            Assert.Equal(project.scenes[0].guid.ToString(), scene.guid);
            Assert.Equal("0.5;0.5;0.5;1", scene.ambientColor);
            GalvoVo.WidgetData widget = scene.widgetsOnStage[0];
            Assert.Equal("Widget3DText", widget.widgetType);
            Assert.True(widget.isInteractable);
            Assert.Equal("text", widget.properties[0].categoryName);
            Assert.Equal("Hello", widget.properties[0].properties[0].data.mainData);
            Assert.Equal(GalvoVo.PropertySubItemType.textField, widget.properties[0].properties[0].dataType);
            GalvoVo.NodeData setText = played.flows[0].nodeList[1];
            Assert.Equal(project.flows[0].nodeList[1].nodeGuid.ToString(), setText.nodeGuid);
            Assert.Equal(project.flows[0].nodeList[0].connectionOut.guid.ToString(), setText.connectionIn.inGuids[0]);
            // Here widget is the player's widget, whose guid is already a string, matched to the
            // Set Text socket found by its name.
            Assert.Equal(widget.guid, setText.FindSocketByName("Object").data);
        }
    }
}
