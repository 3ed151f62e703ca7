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

        static string V(float x, float y, float z) { return "{\"x\":" + x + ",\"y\":" + y + ",\"z\":" + z + "}"; }

        // A one-second 8 kHz mono 16-bit WAV.
        public static byte[] Wav(int seconds = 1)
        {
            int samples = 8000 * seconds;
            var s = new MemoryStream();
            var w = new BinaryWriter(s);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples * 2); w.Write(new byte[samples * 2]);
            return s.ToArray();
        }

        [Fact]
        public void PlayerDownloadsBuildsSceneAndRunsFlow()
        {
            var project = new ProjectBuilder();
            project.AddItem("m1", ".wa", new byte[] { 1, 2, 3 });
            project.AddItem("s1", ".wav", Wav());
            var model = project.Widget("Widget3DModel", "Statue", ("object", "visible", "true"), ("position", "position", V(1, 2, 3)), ("position", "offset", V(0, 0, 0)),
                ("rotation", "rotation", V(0, 90, 0)), ("scale", "scale", V(2, 2, 2)), ("model", "model", "m1"), ("physics", "kinematic", "true"), ("physics", "gravity", "false"), ("physics", "mass", "1"));
            var label = project.Widget("Widget2DText", "Label", ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", "0"), ("position", "y", "0"),
                ("rotation", "rotation", "0"), ("scale", "scale x", "200"), ("scale", "scale y", "50"), ("text", "text", "before"));
            var sound = project.Widget("Widget2DSound", "Music", ("object", "visible", "true"), ("audio", "Auto play", "true"), ("audio", "sound", "s1"), ("audio", "volume", "0.5"), ("audio", "pitch", "1"));
            var start = project.Node("On Start");
            var add = project.Node("Add", ("A", "2"), ("B", "3"));
            var toText = project.Node("Number To Text");
            var setText = project.Node("Set Text", ("Object", label.guid));
            Chain(start, add, toText, setText);
            Wire(add, "Result", toText, "Number");
            Wire(toText, "Text", setText, "Text");

            Player.Play(server, project);
            Engine.RunFrames(5);

            Assert.Equal("5", Player.Object<Text2DObject>(label).GetComponent<UnityEngine.UI.Text>().text);
            var statue = Player.Object<MeshObject>(model);
            Assert.Equal(new Vector3(1, 2, 3), statue.transform.localPosition);
            Assert.Equal(new Vector3(2, 2, 2), statue.transform.localScale);
            Assert.True(Player.Object<SoundObject>(sound).GetComponent<AudioSource>().isPlaying);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
