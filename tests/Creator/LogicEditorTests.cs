using System.Linq;
using UnityEngine;
using Xunit;
using ZenneTra.Logic;
using static Tests.LogicEditorJobTests;

namespace Tests
{
    // The logic editor's rules under the job's path (LogicEditorJobTests), from the Creator's start: a connection is refused between sockets that
    // do not match, and an undone colour change puts back each of the colour variable's components.
    [Collection("server")]
    public class LogicEditorTests
    {
        readonly ServerFixture server;
        public LogicEditorTests(ServerFixture server) { this.server = server; }

        void OpenLogicEditor()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            CreatorApp.CreateProject("Logic rules");
            main.logicTab.isOn = true;
        }

        static void Click(Vector3 position)
        {
            // A click is a press and then a release at the same point.
            CreatorApp.Mouse(position, true);
            CreatorApp.Mouse(position, false);
        }

        [Fact]
        public void ConnectionIsRefusedBetweenSocketsThatDoNotMatch()
        {
            OpenLogicEditor();
            Node start = Drop("start", "On Start", 450f, 375f), add = Drop("add", "Add", 700f, 375f), toText = Drop("number to", "Number To Text", 950f, 375f);
            Connect(start.connectionOut, add.connectionIn);
            Connect(toText.connectionIn, start.connectionOut); // a flow goes on to one node only
            Connect(start.connectionOut, Attribute(add, "A")); // a flow into a value
            Connect(Attribute(toText, "Text"), Attribute(add, "B")); // a text into a number
            Connect(Attribute(add, "Result"), toText.connectionIn); // a value into a flow

            Assert.Equal(new[] { add.connectionIn }, start.connectionOut.outConnections);
            Assert.Empty(toText.connectionIn.inConnections);
            Assert.Empty(add.attributes.Concat(toText.attributes).SelectMany(a => a.inConnections.Concat(a.outConnections)));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void UndoneColourChangeRestoresEachComponent()
        {
            OpenLogicEditor();
            // colour.attributes[0] holds the colour; the following attributes are its R, G, B and
            // A numbers.
            Node colour = Drop("color", "Color", 700f, 375f);
            Click(ScreenOf(colour.attributes[0]));
            var input = LogicModule.inst.logicCanvas.GetComponentInChildren<LogicInput_Color>();
            (input.inputVectorR.text, input.inputVectorG.text, input.inputVectorB.text, input.inputVectorA.text) = ("0.1", "0.2", "0.3", "0.4");
            // The same empty spot as in the job tests, clicked to submit the input.
            Click(new Vector3(1300f, 30f, 0f));
            float[] Components() => colour.attributes.Skip(1).Select(a => ((Socket.NumberData)a.data).number).ToArray();
            Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f }, Components());

            // The keys stay held; one frame is enough for the undo to act.
            UnityEngine.Input.SetKey(KeyCode.LeftControl, true);
            UnityEngine.Input.SetKey(KeyCode.Z, true);
            Engine.RunFrames(1);
            Assert.Equal(Color.white, ((Socket.ColorData)colour.attributes[0].data).color);
            // White means every component goes back to 1.
            Assert.Equal(new[] { 1f, 1f, 1f, 1f }, Components());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
