/*
 * Plays a one-label project and drives GalvoVo.Console directly, reading its text back as
 * non-empty lines after each step.
 */
using System;
using System.Linq;
using GalvoVo;
using Xunit;
using Console = GalvoVo.Console;

namespace Tests
{
    // GalvoVo.Console in a played project: the log level filter, the bounded buffer, and commands run by name.
    [Collection("server")]
    public class ConsoleTests
    {
        readonly ServerFixture server;
        public ConsoleTests(ServerFixture server) { this.server = server; }

        static string[] Lines() { return Console.text.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries); }

        [Fact]
        public void LogLevelsBufferAndCommands()
        {
            var project = new ProjectBuilder();
            project.Widget("Widget2DText", "Label", ("text", "text", "hi"));
            var platform = Player.Play(server, project);

            platform.debugMode = LogLevel.Warning;
            Console.Clear();
            // At level Warning this Engine-level message is filtered out, so only the warning and
            // the error appear. As the expected lines show, a component sender becomes its type
            // name in brackets, and the string "[Test]" is used as given.
            platform.ForceObjectsActivation(false);   // logs at the Engine level
            Console.LogWarning("careful", platform);
            Console.LogError("broken", "[Test]");
            Assert.Equal(new[] { "[PlatformManager] careful", "[Test] broken" }, Lines());

            platform.debugMode = LogLevel.Engine;
            platform.ForceObjectsActivation(true);
            // Raising the level to Engine lets the same call through.
            Assert.Equal("[PlatformManager] Forcing objects activation to True current engine status is Running", Lines().Last());

            Console.Clear();
            Console.allowedLines = 3;
            for (int i = 0; i < 6; i++) Console.Log("line " + i, null, LogLevel.Error);
            // Six lines with room for three leave only the last three.
            Assert.Equal(new[] { "line 3", "line 4", "line 5" }, Lines());
            // The limit is put back so the command output below is not cut short.
            Console.allowedLines = 300;

            Console.Clear();
            Console.Execute("PlatformManager debugMode");
            Console.Execute("PlatformManager currentSceneIndex");
            Console.Execute("run PlatformManager ClearPlatformScene");
            Console.Execute("run PlatformManager SetDebug");
            Console.Execute("run PlatformManager Nothing");
            Console.Execute("run Nothing Start");
            // A field read prints its value, and "run" calls a method by name. Unknown methods and
            // classes each get their own message. Only lines from the console itself are compared.
            Assert.Equal(new[] { "[Console] Engine", "[Console] 0", "[Console] ClearPlatformScene executed successfully", "[Console] Failed to Execute SetDebug",
                "[Console] Could not find Nothing method in PlatformManager", "[Console] Could not find Nothing class" }, Lines().Where(l => l.StartsWith("[Console]")));
            // ClearPlatformScene has taken effect: the player is clearing and no longer checks
            // conditions, and two frames later no scene object is left.
            Assert.Equal(EngineActivityStatus.Clearing, PlatformManager.activityStatus);
            Assert.False(PlatformManager.monitorConditions);
            UnityEngine.Engine.RunFrames(2);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<BasicObject>());
            Assert.Empty(UnityEngine.Engine.Exceptions);
        }
    }
}
