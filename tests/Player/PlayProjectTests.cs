/*
 * Plays one project end to end and checks that the scene is built from its widgets and that its On
 * Start flow runs. The flow adds 2 and 3, turns the sum into text and sets it on the label, which
 * reads "5" after five frames. The same run checks the statue's position and scale and the
 * auto-playing sound.
 */
using System.IO;
using System.Linq;
using System.Text;
using GalvoVo;
using UnityEngine;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    [Collection("server")]
    public class PlayProjectTests
    {
        readonly ServerFixture server;
        public PlayProjectTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void PlayerDownloadsBuildsSceneAndRunsFlow()
        {
            var project = new ProjectBuilder();
            project.AddItem("m1", ".wa", new byte[] { 1, 2, 3 });
            project.AddItem("s1", ".wav", TestAssets.Wav());
            var model = project.Widget("Widget3DModel", "Statue", ("object", "visible", "true"), ("position", "position", V(1, 2, 3)), ("position", "offset", V(0, 0, 0)),
                ("rotation", "rotation", V(0, 90, 0)), ("scale", "scale", V(2, 2, 2)), ("model", "model", "m1"), ("physics", "kinematic", "true"), ("physics", "gravity", "false"), ("physics", "mass", "1"));
            var label = project.Widget("Widget2DText", "Label", ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", "0"), ("position", "y", "0"),
                ("rotation", "rotation", "0"), ("scale", "scale x", "200"), ("scale", "scale y", "50"), ("text", "text", "before"));
            var sound = project.Widget("Widget2DSound", "Music", ("object", "visible", "true"), ("audio", "Auto play", "true"), ("audio", "sound", "s1"), ("audio", "volume", "0.5"), ("audio", "pitch", "1"));
            var start = project.Node("On Start");
            var add = project.Node("Add", ("A", "2"), ("B", "3"));
            var toText = project.Node("Number To Text");
            var setText = project.Node("Set Text", ("Object", label.guid));
            // Chain only fixes the run order; Wire carries the data, handing the sum to Number To
            // Text and its text to Set Text, which have no fixed inputs of their own.
            Chain(start, add, toText, setText);
            Wire(add, "Result", toText, "Number");
            Wire(toText, "Text", setText, "Text");

            Player.Play(server, project);
            Engine.RunFrames(5);

            // Number To Text prints this whole sum without decimals.
            Assert.Equal("5", Player.Object<Text2DObject>(label).GetComponent<UnityEngine.UI.Text>().text);
            var statue = Player.Object<MeshObject>(model);
            Assert.Equal(new Vector3(1, 2, 3), statue.transform.localPosition);
            Assert.Equal(new Vector3(2, 2, 2), statue.transform.localScale);
            // Auto play set to true starts the sound without any node.
            Assert.True(Player.Object<SoundObject>(sound).GetComponent<AudioSource>().isPlaying);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
