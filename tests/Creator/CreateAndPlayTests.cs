/*
 * Drives the Creator through its own UI against the shared test server, building the flow with the
 * logic-editor helpers imported statically from LogicEditorJobTests (Drop, Enter, Connect, Expose,
 * Leave, TypeIn, Attribute), then saves and publishes. Engine and static state are then reset, and
 * the player starts in a new empty temporary folder. It gets only the project's id and the
 * server's address, so it must load the published project from the server.
 */
using System.IO;
using System.Linq;
using GalvoVo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenneTra;
using static Tests.LogicEditorJobTests;

namespace Tests
{
    // The whole path: a scene and its flow built in the Creator from its start, saved, published, and played by the player:
    // On Start -> Add (2 + 3.5) -> a custom node (Number To Text inside) -> Set Text on the scene's 2D text, which the player then shows as "5.5".
    [Collection("server")]
    public class CreateAndPlayTests
    {
        readonly ServerFixture server;
        public CreateAndPlayTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void SceneAndFlowBuiltInTheCreatorArePlayed()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            ProjectManager projects = CreatorApp.CreateProject("Create and play");
            // The label starts with other text, so "5.5" can only come from the flow's Set Text.
            Widget2DText label = SaveProjectTests.AddText("not computed");

            main.logicTab.isOn = true;
            Node start = Drop("start", "On Start", 400f, 500f);
            Node add = Drop("add", "Add", 600f, 500f);
            Node custom = Drop("custom", "Custom", 800f, 500f);
            Node setText = Drop("set text", "Set Text", 1000f, 500f);
            // A node named after the label's widgetName gives the scene object that Set Text
            // writes to.
            Node widget = Drop(label.widgetName, label.widgetName, 1000f, 250f);

            // Inside the custom node: In -> Number To Text -> Out, from an exposed number into an exposed text.
            Enter(custom);
            Node inside = Drop("in", "In", 450f, 375f), toText = Drop("number to", "Number To Text", 700f, 375f), outside = Drop("out", "Out", 950f, 375f);
            Node number = Drop("number", "Number", 550f, 600f), text = Drop("text", "Text", 850f, 150f);
            Connect(inside.connectionOut, toText.connectionIn);
            Connect(toText.connectionOut, outside.connectionIn);
            // The Number node's only attribute feeds Number To Text, whose result goes to the
            // exposed Text node.
            Connect(number.attributes[0], Attribute(toText, "Number"));
            Connect(Attribute(toText, "Text"), text.attributes[0]);
            Expose(number);
            Expose(text);
            Leave();

            Connect(start.connectionOut, add.connectionIn);
            Connect(add.connectionOut, custom.connectionIn);
            Connect(custom.connectionOut, setText.connectionIn);
            // Exposed nodes become ports of the custom node, named by their variable names. The
            // sum goes into the inner Number, and the inner Text comes out to Set Text.
            Connect(Attribute(add, "Result"), Attribute(custom, number.variableName));
            Connect(Attribute(custom, text.variableName), Attribute(setText, "Text"));
            Connect(widget.attributes[0], Attribute(setText, "Object"));
            // The typed inputs give 2 + 3.5 = 5.5, the text the player must show.
            TypeIn(Attribute(add, "A"), "2");
            TypeIn(Attribute(add, "B"), "3.5");
            CreatorApp.Save();

            OMap.Get<MainMenus>().publishButton.onClick.Invoke();
            OMap.Get<PublishProjectWindow>().OnPublishButtonClick();
            // Publishing counts as done only once the status reads Published and the loading popup
            // is gone.
            CreatorApp.Run(() => projects.projectPublishStatus == ProjectManager.ProjectPublishedStatus.Published && !CreatorApp.Shown(LoadingPopup.instance), "the project was not published");
            // The Creator half must end without exceptions before the engine is reset for the
            // player.
            Assert.Empty(Engine.Exceptions);

            Engine.Reset();
            StaticState.Reset();
            PlayerStart.Create(projects.projectID, server.Url, Directory.CreateTempSubdirectory("player-").FullName, LogLevel.Nothing);
            // The player may take up to 30 to reach the Running activity status.
            Assert.True(Engine.RunUntil(() => PlatformManager.activityStatus == EngineActivityStatus.Running, 30f), "the project did not play");
            // Gives the flow started by On Start frames to reach Set Text.
            Engine.RunFrames(3);
            // The prototype copy is excluded, and exactly one shown 2D text must remain.
            Assert.Equal("5.5", Object.FindObjectsOfType<Text2DObject>().Single(t => !t.isPrototype).GetComponent<Text>().text);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
