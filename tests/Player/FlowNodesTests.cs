/*
 * Builds one flow with a breakable Repeat X Times, a Wait For Seconds, a Do Every and an On Frame
 * Update, each counting its runs in its own number variable. It plays the flow and reads the
 * variables' Number sockets after 20 and after 80 frames. Data looks up the node the player
 * created for a NodeData by its nodeGuid and returns the named socket's data.
 */
using GalvoVo;
using UnityEngine;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    // Flow and timers (Repeat X Times, Wait For Seconds "done", Do Every, On Frame Update) played from the player's start.
    [Collection("server")]
    public class FlowNodesTests
    {
        readonly ServerFixture server;
        public FlowNodesTests(ServerFixture server) { this.server = server; }

        static string Data(NodeData node, string socket) { return PlatformManager.nodes[node.nodeGuid].FindSocketByName(socket).data; }

        // A chain that adds one to a number variable each time it runs.
        static NodeData Counter(ProjectBuilder project, string name)
        {
            // Two variable nodes with the same name close the loop. The first feeds the count into
            // A, and the sum is written back through the second, so each run adds one.
            var add = project.Node("Add", ("B", "1"));
            Wire(project.Variable("Number", name, "0"), "Number", add, "A");
            Wire(add, "Result", project.Variable("Number", name, ""), "Number");
            return add;
        }

        [Fact]
        public void RepeatWaitAndTimers()
        {
            var project = new ProjectBuilder();
            // Repeat 5 times, with a loop body that sets the Break flag once it has counted 2.
            var repeat = project.Node("Repeat X Times", ("Repeat", "5"));
            var stop = project.Variable("Flag", "stop", "False");
            var loop = Counter(project, "loops");
            var enough = project.Node("A >= B?", ("B", "2"));
            var setStop = project.Node("Set Flag", ("Flag", "True"));
            Chain(project.Node("On Start"), repeat, loop, enough);
            Then(enough, setStop, "y");
            Wire(loop, "Result", enough, "A");
            Wire(setStop, "Set", stop, "Flag");
            // Break reads the stop flag. On the second pass loops reaches 2, Set Flag makes the
            // flag True, and the repeat stops with Index 1, its zero-based last pass.
            Wire(project.Variable("Flag", "stop", ""), "Flag", repeat, "Break");
            var wait = project.Node("Wait For Seconds", ("Seconds", "0.5"));
            Chain(project.Node("On Start"), wait);
            Then(wait, Counter(project, "waited"), "done");
            Chain(project.Node("Do Every", ("Interval", "0.25")), Counter(project, "ticks"));
            Chain(project.Node("On Frame Update"), Counter(project, "frames"));
            var loops = project.Variable("Number", "loops", "");
            var waited = project.Variable("Number", "waited", "");
            var ticks = project.Variable("Number", "ticks", "");
            var frameCount = project.Variable("Number", "frames", "");

            Player.Play(server, project);
            Engine.RunFrames(20);
            Assert.Equal(("2", "1"), (Data(loops, "Number"), Data(repeat, "Index")));
            Assert.Equal("0", Data(waited, "Number"));
            // The 60-frame checks use differences from these readings, because both counters
            // already ran during the first 20 frames.
            float before = float.Parse(Data(frameCount, "Number")), ticksBefore = float.Parse(Data(ticks, "Number"));
            Engine.RunFrames(60);

            Assert.Equal("1", Data(waited, "Number"));
            Assert.Equal(before + 60, float.Parse(Data(frameCount, "Number")));
            // Three or four 0.25 s ticks fit in the 60 frames, depending on where the interval
            // boundaries fall.
            Assert.InRange(float.Parse(Data(ticks, "Number")) - ticksBefore, 3, 4);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
