/*
 * Plays a three-scene project in which each scene's On Start moves on. The first loads "Scene 2"
 * by name and the second opens index 2, the third scene. The third keeps reloading itself, so the
 * test can count scene clears and read back a saved number.
 */
using System.Linq;
using GalvoVo;
using UnityEngine;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    // Scene switching nodes (by name, by index, reload) in a played project of three scenes.
    [Collection("server")]
    public class SceneNodesTests
    {
        readonly ServerFixture server;
        public SceneNodesTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void SceneNodesLoadByNameByIndexAndReload()
        {
            var project = new ProjectBuilder();
            ObjectNodesTests.Label(project, "One");
            Chain(project.Node("On Start"), project.Node("Load Scene By Name", ("Name", "Scene 2")));
            project.AddScene("Scene 2");
            ObjectNodesTests.Label(project, "Two");
            Chain(project.Node("On Start"), project.Node("Open Scene By Index", ("Number", "2")));
            project.AddScene("Scene 3");
            ObjectNodesTests.Label(project, "Three");
            // counts its starts in a saved number and reloads itself until it has started three times
            var load = project.Node("Load Number", ("Key", "runs"));
            var add = project.Node("Add", ("B", "1"));
            var save = project.Node("Save Number", ("Key", "runs"));
            var less = project.Node("A < B?", ("B", "3"));
            var reload = project.Node("Reload Scene");
            Chain(project.Node("On Start"), load, add, save, less);
            Then(less, reload, "y");
            Wire(load, "Value", add, "A");
            Wire(add, "Result", save, "Value");
            Wire(add, "Result", less, "A");

            var platform = Player.Play(server, project);
            int cleared = 0;
            platform.OnSceneCleared += () => cleared++;
            // Four clears are expected: scene 1 to 2, scene 2 to 3, then two reloads. Counting
            // from 0, the third scene saves 1 and 2, both below 3, and reloads each time; on its
            // third start it saves 3 and stops. The thirty frames after that must not add a fifth
            // clear.
            Assert.True(Engine.RunUntil(() => cleared == 4 && PlatformManager.activityStatus == EngineActivityStatus.Running, 10f));
            Engine.RunFrames(30);

            Assert.Equal((2, 4, "3"), (PlatformManager.currentSceneIndex, cleared, PlayerPrefs.GetString(project.Data.guid + "_runs")));
            // Only the last scene's label is left, because the earlier labels went with their
            // scenes.
            Assert.Equal(new[] { "Three" }, Object.FindObjectsOfType<Text2DObject>().Select(t => t.name));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
