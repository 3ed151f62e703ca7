/*
 * Drives a playing project through pause and resume, scene changes, a switch to another project
 * and breakpoints, checking PlatformManager's static state and the platform's events. Helpers
 * build a label starting at "before" and a boxed model, read label text, test whether an active
 * object carries a widget's guid, and hold keys for one engine step. Tests that watch events
 * attach their handlers after Player.Play. Scene and project changes are awaited with RunUntil on
 * the Running status, for up to 10 seconds, before asserting.
 */
using System.Collections.Generic;
using System.Linq;
using GalvoVo;
using UnityEngine;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    // Pause/resume, scene switching, clearing for another project; breakpoints. Played from the player's start.
    [Collection("server")]
    public class PlaybackTests
    {
        readonly ServerFixture server;
        public PlaybackTests(ServerFixture server) { this.server = server; }

        static WidgetData Label(ProjectBuilder project, string name)
        {
            return project.Widget("Widget2DText", name, ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", "0"), ("position", "y", "0"),
                ("rotation", "rotation", "0"), ("scale", "scale x", "200"), ("scale", "scale y", "50"), ("text", "text", "before"));
        }

        static WidgetData Model(ProjectBuilder project, string name)
        {
            return project.Widget("Widget3DModel", name, ("object", "visible", "true"), ("model", "model", "m1"), ("physics", "colliderData", "{\"type\":\"box\",\"size\":{\"x\":1,\"y\":1,\"z\":1}}"));
        }

        static string Text(WidgetData label) { return Player.Object<Text2DObject>(label).GetComponent<UnityEngine.UI.Text>().text; }

        /// <summary>
        /// FindObjectsOfType skips inactive objects, so a destroyed object and a deactivated one
        /// both count as absent.
        /// </summary>
        static bool Exists(WidgetData widget) { return UnityEngine.Object.FindObjectsOfType<BasicObject>().Any(o => o.objectId == widget.guid); }

        /// <summary>
        /// All keys go down together, the engine takes one step so the player reads them, and then
        /// they are released, so the press lasts exactly one frame.
        /// </summary>
        static void Press(params KeyCode[] keys)
        {
            foreach (var key in keys) Input.SetKey(key, true);
            Engine.Step();
            foreach (var key in keys) Input.SetKey(key, false);
        }

        [Fact]
        public void PauseFreezesLogicAndObjectsUntilResumed()
        {
            var project = new ProjectBuilder();
            project.AddItem("m1", ".wa", new byte[] { 1 });
            project.AddItem("s1", ".wav", TestAssets.Wav(2));
            var log = Label(project, "Log");
            var model = Model(project, "Box");
            var sound = project.Widget("Widget3DSound", "Hum", ("object", "visible", "true"), ("audio", "Auto play", "true"), ("audio", "sound", "s1"), ("audio", "volume", "1"), ("audio", "pitch", "1"), ("audio", "range", "1"));
            ProjectBuilder.Chain(project.Node("On Frame Update"), project.Node("Add Line", ("Object", log.guid), ("Line", "x")));

            var platform = Player.Play(server, project);
            Engine.RunFrames(5);
            // Each Add Line appends to the label's text, so the count grows while frames run and
            // stands still while the logic is paused.
            int Lines() { return Text(log).Split('\n').Length; }
            var collider = Player.Object<MeshObject>(model).colliderReference;
            var hum = Player.Object<Sound3DObject>(sound).GetComponent<AudioSource>();
            Assert.True(hum.isPlaying && collider.enabled && Lines() > 1);

            // Passing false pauses the project. The snapshot taken here must be unchanged after
            // ten frames.
            platform.ForceObjectsActivation(false);
            int lines = Lines();
            float runTime = PlatformManager.sceneRunTime;
            Engine.RunFrames(10);
            Assert.Equal((lines, runTime), (Lines(), PlatformManager.sceneRunTime));
            Assert.False(hum.isPlaying || collider.enabled || PlatformManager.monitorConditions);

            // Passing true brings back all four: logic, run time, sound and collider.
            platform.ForceObjectsActivation(true);
            Engine.RunFrames(5);
            Assert.True(Lines() > lines && PlatformManager.sceneRunTime > runTime);
            Assert.True(hum.isPlaying && collider.enabled);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void LoadSceneReplacesTheSceneAndItsLogic()
        {
            var project = new ProjectBuilder();
            project.AddItem("m1", ".wa", new byte[] { 1 });
            var first = Label(project, "First");
            var firstModel = Model(project, "Box");
            Chain(project.Node("On Start"), project.Node("Set Text", ("Object", first.guid), ("Text", "one")));
            project.AddScene("Scene 2");
            var second = Label(project, "Second");
            var secondModel = Model(project, "Ball");
            Chain(project.Node("On Start"), project.Node("Set Text", ("Object", second.guid), ("Text", "two")));

            var platform = Player.Play(server, project);
            Engine.RunFrames(3);
            Assert.Equal("one", Text(first));
            bool cleared = false;
            // The handler is attached after the first scene has started, so it only sees the clear
            // caused by LoadScene.
            platform.OnSceneCleared += () => cleared = true;

            // The index is zero-based, so 1 is "Scene 2".
            platform.LoadScene(1);
            Assert.True(Engine.RunUntil(() => PlatformManager.activityStatus == EngineActivityStatus.Running, 10f));
            Engine.RunFrames(3);

            Assert.True(cleared);
            Assert.False(Exists(first) || Exists(firstModel));
            Assert.Equal("two", Text(second));
            Assert.True(Player.Object<MeshObject>(secondModel).isDoneLoading);
            Assert.Equal(1, PlatformManager.currentSceneIndex);
            // Only the second scene's On Start and Set Text are left among the conditions and
            // actions, so the first scene's logic went with its objects.
            Assert.Equal(2, platform.conditions.Count + platform.actions.Count);
            Assert.Empty(Engine.Exceptions);
        }

        // Shift+D on the start's EngineTestUnit clears the playing project (its On Finished chain runs) and opens the next one.
        [Fact]
        public void OpeningAnotherProjectClearsTheFirst()
        {
            var project = new ProjectBuilder();
            var first = Label(project, "First");
            Chain(project.Node("On Finished"), project.Node("Save Text", ("Key", "bye"), ("Value", "finished")));
            var other = new ProjectBuilder();
            var second = Label(other, "Second");
            Chain(other.Node("On Start"), other.Node("Set Text", ("Object", second.guid), ("Text", "two")));

            var platform = Player.Play(server, project);
            Engine.RunFrames(3);
            // Saved values are keyed by the project's guid, an underscore and the node's key, so
            // "bye" is stored under that guid followed by "_bye".
            string savedKey = PlatformManager.fullProjectData.guid + "_bye";
            bool cleared = false;
            platform.OnEntitiCleared += () => cleared = true;
            // The published second project becomes the only id the test unit opens next.
            UnityEngine.Object.FindObjectsOfType<EngineTestUnit>().Single().projectIds = new[] { other.Publish(server) };

            Press(KeyCode.LeftShift, KeyCode.D);
            // Straight after the one-frame press the player is already clearing, and the On
            // Finished chain has already saved its value.
            Assert.Equal(EngineActivityStatus.Clearing, PlatformManager.activityStatus);
            Assert.Equal("finished", PlayerPrefs.GetString(savedKey));
            Assert.True(Engine.RunUntil(() => PlatformManager.activityStatus == EngineActivityStatus.Running, 10f));
            Engine.RunFrames(3);

            Assert.True(cleared);
            Assert.False(Exists(first));
            Assert.Equal("two", Text(second));
            // targetProject now names the second project, so the player switched projects instead
            // of replaying the first.
            Assert.Equal(other.Id, platform.targetProject.projectId);
            Assert.Empty(Engine.Exceptions);
        }

        // An action's breakPoint (ticked on PlatformManager.actions, as in the inspector) stops its chain after the node;
        // Space, or ContinueAfterBreakpoint, goes on to the next stop.
        [Fact]
        public void BreakpointsStopTheChainAndResumeStepByStep()
        {
            var project = new ProjectBuilder();
            var label = Label(project, "Label");
            var add = project.Node("Add", ("A", "2"), ("B", "3"));
            var toText = project.Node("Number To Text");
            Chain(project.Node("On Start"), add, toText, project.Node("Set Text", ("Object", label.guid)));
            Wire(add, "Result", toText, "Number");
            Wire(toText, "Text", project.Flow.nodeList.Last(), "Text");

            var platform = Player.Play(server, project);
            var stops = new List<string>();
            platform.OnBreakpointReached += node => stops.Add(node);
            // Breakpoints are set after Play but before any frame has run, so they are in place
            // before On Start fires.
            platform.actions.First(a => a.actionId == add.nodeGuid).breakPoint = true;
            platform.actions.First(a => a.actionId == toText.nodeGuid).breakPoint = true;
            Engine.RunFrames(3);
            // Taken while stopped at the breakpoint; the next three frames must leave sceneRunTime
            // unchanged.
            float runTime = PlatformManager.sceneRunTime;
            Engine.RunFrames(3);

            Assert.Equal(new[] { add.nodeGuid }, stops);
            Assert.Equal((EngineActivityStatus.BreakPoint, "before", runTime), (PlatformManager.activityStatus, Text(label), PlatformManager.sceneRunTime));

            // Space steps to the next stop: Number To Text runs and stops, but Set Text has not
            // run yet, so the label still reads "before".
            Press(KeyCode.Space);
            Assert.Equal(new[] { add.nodeGuid, toText.nodeGuid }, stops);
            Assert.Equal((toText.nodeGuid, "before"), (PlatformManager.breakPoint, Text(label)));

            // Continuing finishes the chain within the call: breakPoint becomes an empty string
            // and the label reads "5" without another frame.
            PlatformManager.ContinueAfterBreakpoint();
            Assert.Equal((EngineActivityStatus.Running, "", "5"), (PlatformManager.activityStatus, PlatformManager.breakPoint, Text(label)));
            Engine.RunFrames(2);
            Assert.True(PlatformManager.sceneRunTime > runTime);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
