/*
 * Plays projects whose On Start chains drive audio, video, text, animation and asset nodes. It
 * then checks node outputs through Out and the Unity components behind the played widgets.
 * Branching nodes send a chain down their "y", "n", "+" or "done" exits, so one wrong answer stops
 * the rest of that chain and the later assertions fail. Where a chain needs scene state such as
 * animation clips, a material, or a saved file with its PlayerPrefs entry, the test sets it right
 * after Player.Play and before any frame runs.
 */
using System;
using System.IO;
using System.Text;
using GalvoVo;
using GalvoVo.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    // Audio, video, animation, text-object and asset nodes in a played project.
    [Collection("server")]
    public class MediaNodesTests
    {
        readonly ServerFixture server;
        public MediaNodesTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// Looks up the played node by the NodeData's nodeGuid and returns the data on the named
        /// socket, always as a string.
        /// </summary>
        static string Out(NodeData node, string socket) { return PlatformManager.nodes[node.nodeGuid].FindSocketByName(socket).data; }

        [Fact]
        public void AudioNodesPlayPauseAndSetTheSound()
        {
            var project = new ProjectBuilder();
            project.AddItem("s1", ".wav", TestAssets.Wav(2));
            var music = project.Widget("Widget2DSound", "Music", ("object", "visible", "true"), ("audio", "Auto play", "false"), ("audio", "sound", "s1"), ("audio", "volume", "1"), ("audio", "pitch", "1"));
            var start = project.Node("On Start");
            var play = project.Node("Play Audio", ("Target", music.guid));
            var setVolume = project.Node("Set Audio Volume", ("Target", music.guid), ("Volume", "0.3"));
            var getVolume = project.Node("Get Audio Volume", ("Object", music.guid));
            var setPitch = project.Node("Set Audio Pitch", ("Object", music.guid), ("Pitch", "2"));
            var getPitch = project.Node("Get Audio Pitch", ("Object", music.guid));
            var mute = project.Node("Mute Audio", ("Target", music.guid));
            var unmute = project.Node("Unmute Audio", ("Target", music.guid));
            var setMute = project.Node("Set Mute", ("Target", music.guid), ("State", "true"));
            var setTime = project.Node("Set Audio Playtime", ("Target", music.guid), ("Time", "0.5"));
            var wait = project.Node("Wait For Seconds", ("Seconds", "0.25"));
            var getTime = project.Node("Get Audio Playtime", ("Target", music.guid));
            var playing = project.Node("Is Audio Playing?", ("Sound", music.guid));
            var pause = project.Node("Pause Audio", ("Target", music.guid));
            var playing2 = project.Node("Is Audio Playing?", ("Sound", music.guid));
            var resume = project.Node("Play Audio", ("Target", music.guid));
            var stop = project.Node("Stop Audio", ("Target", music.guid));
            var waitAudio = project.Node("Wait For Audio");
            var getTime2 = project.Node("Get Audio Playtime", ("Target", music.guid));
            // Mute, then Unmute, then Set Mute true leaves the sound muted, which the final mute
            // check relies on.
            Chain(start, play, setVolume, getVolume, setPitch, getPitch, mute, unmute, setMute, setTime, wait);
            // Get Audio Playtime runs after the 0.25 s wait, with playback at pitch 2 from 0.5 s:
            // 0.5 + 2 × 0.25 gives 1.0.
            Then(wait, getTime, "done");
            Chain(getTime, playing);
            // Playing must answer "y" right after the wait and "n" after Pause, or the chain never
            // reaches the resume.
            Then(playing, pause, "y");
            Chain(pause, playing2);
            Then(playing2, resume, "n");
            // Wait For Audio follows Stop, and getTime2 must then read 0.
            Chain(resume, stop, waitAudio, getTime2);

            Player.Play(server, project);
            Engine.RunFrames(40);

            var source = Player.Object<SoundObject>(music).GetComponent<AudioSource>();
            // Volume comes back with six decimals and pitch as a plain "2", so each is compared in
            // its own format.
            Assert.Equal(("0.300000", "2"), (Out(getVolume, "Volume"), Out(getPitch, "Pitch")));
            Assert.InRange(float.Parse(Out(getTime, "Time")), 1f, 1.1f); // from 0.5 s, a little over 0.25 s at twice the pitch
            Assert.Equal("0", Out(getTime2, "Time"));
            // Final state: stopped, muted, and volume and pitch still as the chain set them.
            Assert.Equal((false, true, 0.3f, 2f), (source.isPlaying, source.mute, source.volume, source.pitch));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void VideoNodesSetPlayPauseAndStop()
        {
            var project = new ProjectBuilder();
            // v1 is built with 5 and v2 with 3. The played texture's audio length of 3 shows that
            // v2 replaced v1.
            project.AddItem("v1", ".ogv", TestAssets.Ogv(5));
            project.AddItem("v2", ".ogv", TestAssets.Ogv(3));
            var clip = project.Widget("Widget2DVideo", "Clip", ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", "0"), ("position", "y", "0"),
                ("video", "Auto play", "false"), ("video", "transparent", "false"), ("video", "video", "v1"));
            var start = project.Node("On Start");
            var get1 = project.Node("Get Video", ("Target", clip.guid));
            var set = project.Node("Set Video", ("Target", clip.guid), ("AssetId", "v2"));
            var wait = project.Node("Wait For Seconds", ("Seconds", "1"));
            var get2 = project.Node("Get Video", ("Target", clip.guid));
            var play = project.Node("Play Video", ("Target", clip.guid));
            var playing = project.Node("Is Video Playing?", ("Video", clip.guid));
            var pause = project.Node("Pause Video", ("Target", clip.guid));
            var playing2 = project.Node("Is Video Playing?", ("Video", clip.guid));
            var resume = project.Node("Play Video", ("Target", clip.guid));
            var stop = project.Node("Stop Video", ("Target", clip.guid));
            var playing3 = project.Node("Is Video Playing?", ("Video", clip.guid));
            var waitVideo = project.Node("Wait For Video");
            var get3 = project.Node("Get Video", ("Target", clip.guid));
            // Get Video reads v1 before Set Video swaps in v2; the one-second wait separates the
            // swap from the second Get Video.
            Chain(start, get1, set, wait);
            Then(wait, get2, "done");
            Chain(get2, play, playing);
            Then(playing, pause, "y");
            Chain(pause, playing2);
            Then(playing2, resume, "n");
            Chain(resume, stop, playing3);
            Then(playing3, waitVideo, "n");
            Chain(waitVideo, get3);

            Player.Play(server, project);
            // Runs until the chain's last node reports v2, with a limit of 10, so the test goes on
            // as soon as the chain completes.
            Engine.RunUntil(() => Out(get3, "AssetId") == "v2", 10f);

            var video = Player.Object<Video2DObject>(clip);
            Assert.Equal(("v1", "True", "v2"), (Out(get1, "AssetId"), Out(get1, "Result"), Out(get2, "AssetId")));
            // The third argument makes xUnit compare to three decimal places.
            Assert.Equal(3f, ((MovieTexture)video.material.mainTexture).audioClip.length, 3);
            Assert.Equal(VideoStatus.Stopped, video.status);
            Assert.False(((MovieTexture)video.material.mainTexture).isPlaying);
            Assert.Equal("v2", Out(get3, "AssetId")); // the chain took "y" while playing, "n" when paused and stopped
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TextNodesOn2DAnd3DText()
        {
            var project = new ProjectBuilder();
            var label = ObjectNodesTests.Label(project, "Label");
            var sign = project.Widget("Widget3DText", "Sign", ("object", "visible", "true"), ("position", "position", "{\"x\":0,\"y\":0,\"z\":2}"), ("text", "font size", "20"), ("text", "text", "Hello"));
            var start = project.Node("On Start");
            var set2 = project.Node("Set Text", ("Object", label.guid), ("Text", "one"));
            var add2 = project.Node("Add Line", ("Object", label.guid), ("Line", "two"));
            var get2 = project.Node("Get Text", ("Source", label.guid));
            var add3 = project.Node("Add Line", ("Object", sign.guid), ("Line", "World"));
            var get3 = project.Node("Get Text", ("Source", sign.guid));
            var set3 = project.Node("Set Text", ("Object", sign.guid), ("Text", "Bye"));
            var color2 = project.Node("Set Text Color RGBA", ("Object", label.guid), ("R", "1"), ("G", "0"), ("B", "0"), ("A", "1"));
            var color3 = project.Node("Set Text Color RGBA", ("Object", sign.guid), ("R", "0"), ("G", "1"), ("B", "0"), ("A", "0.5"));
            var variable = project.Node("Set Text Variable", ("Text", "kept"));
            // Add Line appends after a newline, giving "one\ntwo" on the label and "Hello\nWorld"
            // on the sign. The sign is read before Set Text replaces its text with Bye.
            Chain(start, set2, add2, get2, add3, get3, set3, color2, color3, variable);

            Player.Play(server, project);
            Engine.RunFrames(3);

            Assert.Equal(("one\ntwo", "Hello\nWorld", "kept"), (Out(get2, "Text"), Out(get3, "Text"), Out(variable, "Target")));
            var text = Player.Object<Text2DObject>(label).GetComponent<Text>();
            var mesh = Player.Object<Text3DObject>(sign).GetComponent<TextMeshPro>();
            // Color.red is (1, 0, 0, 1), the colour R 1, G 0, B 0, A 1 sets.
            Assert.Equal(("one\ntwo", Color.red), (text.text, text.color));
            Assert.Equal(("Bye", new Color(0, 1, 0, 0.5f)), (mesh.text, mesh.color));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnimationNodesOnTheModelsClips()
        {
            var project = new ProjectBuilder();
            project.AddItem("m1", ".wa", new byte[] { 1 });
            var model = ObjectNodesTests.Model(project, "Dancer", 0, 0);
            var start = project.Node("On Start");
            var has = project.Node("Has Animation", ("Model", model.guid), ("AnimationName", "Walk"));
            var play = project.Node("Play Animation", ("Model", model.guid), ("Animation", "Walk"), ("Frame", "30"));
            var playing = project.Node("Animation Playing?", ("Model", model.guid), ("AnimationName", "Walk"));
            var wait = project.Node("Wait For Seconds", ("Seconds", "0.5"));
            var time = project.Node("Get Animation Time", ("Model", model.guid));
            var frame = project.Node("Get Animation Frame", ("Model", model.guid));
            var playWait = project.Node("Play Animation And Wait", ("Target", model.guid), ("Name", "Wave"));
            var playing2 = project.Node("Animation Playing?", ("Model", model.guid), ("AnimationName", "Wave"));
            var play2 = project.Node("Play Animation", ("Model", model.guid), ("Animation", "Walk"));
            var stop = project.Node("Stop Animation", ("Model", model.guid));
            var waitAnimation = project.Node("Wait For Animation");
            var has2 = project.Node("Has Animation", ("Model", model.guid), ("AnimationName", "Run"));
            var time2 = project.Node("Get Animation Time", ("Model", model.guid));
            // Has Animation must answer "y" for Walk and "n" for Run. Play Animation And Wait
            // leaves through "+", after which Wave must no longer be playing. Every branch has to
            // go this way for time2 to run.
            Chain(start, has);
            Then(has, play, "y");
            Chain(play, playing);
            Then(playing, wait, "y");
            Then(wait, time, "done");
            Chain(time, frame, playWait);
            Then(playWait, playing2, "+");
            Then(playing2, play2, "n");
            Chain(play2, stop, waitAnimation, has2);
            Then(has2, time2, "n");

            Player.Play(server, project);
            // the model's clips, as its asset bundle brings them
            var animation = Player.Object<MeshObject>(model).asset.AddComponent<Animation>();
            // Walk lasts 2 s, 120 frames at 60 a second; Wave lasts only 0.5 s.
            animation.AddClip(new AnimationClip { name = "Walk", length = 2f }, "Walk");
            animation.AddClip(new AnimationClip { name = "Wave", length = 0.5f }, "Wave");
            Engine.RunFrames(90);

            Assert.InRange(float.Parse(Out(time, "Time")), 1f, 1.05f); // from frame 30 of 120 (0.5 s), then a little over 0.5 s
            // The frame is the time at 60 a second: 1 s to 1.05 s gives 60 to 63.
            Assert.InRange(float.Parse(Out(frame, "Frame")), 60f, 63f);
            // The chain reached its last node after Stop Animation, and the time reads 0 there.
            Assert.Equal("0", Out(time2, "Time"));
            Assert.False(animation.isPlaying);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AssetNodesSwapImagesModelsAndTextures()
        {
            var project = new ProjectBuilder();
            project.AddItem("m1", ".wa", new byte[] { 1 });
            project.AddItem("m2", ".wa", new byte[] { 2 });
            project.AddItem("i1", ".png", TestAssets.Png(64, 64));
            project.AddItem("i2", ".png", TestAssets.Png(16, 16));
            var logo = project.Widget("Widget2DImage", "Logo", ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", "0"), ("position", "y", "0"),
                ("rotation", "rotation", "0"), ("scale", "scale x", "100"), ("scale", "scale y", "100"), ("image", "image", "i1"));
            var statue = ObjectNodesTests.Model(project, "Statue", 0, 0);
            var twin = ObjectNodesTests.Model(project, "Twin", 3, 0);
            // Switches the twin's first model property to m2, so the first Compare Assets sees
            // different models and takes "n".
            twin.properties.Find(c => c.categoryName == "model").properties[0] = new WidgetPropertyData("model", new PropertyData("m2", null), PropertySubItemType.textField);
            var start = project.Node("On Start");
            var getImage = project.Node("Get Image", ("Object", logo.guid));
            var setImage = project.Node("Set Image", ("Object", logo.guid), ("AssetId", "i2"));
            var getImage2 = project.Node("Get Image", ("Object", logo.guid));
            var compare = project.Node("Compare Assets", ("Object 1", statue.guid), ("Object 2", twin.guid));
            var setModel = project.Node("Set Model", ("Object", twin.guid), ("AssetId", "m1"));
            var wait = project.Node("Wait For Seconds", ("Seconds", "0.2"));
            var getModel = project.Node("Get Model", ("Object", twin.guid));
            var compare2 = project.Node("Compare Assets", ("Object 1", statue.guid), ("Object 2", twin.guid));
            var setTexture = project.Node("Set Main Texture", ("Object", twin.guid), ("AssetId", "i2"), ("MaterialName", "Body"));
            var wait2 = project.Node("Wait For Seconds", ("Seconds", "0.5"));
            var setCustom = project.Node("Set Custom Texture", ("Object", twin.guid), ("AssetId", "C1"), ("MaterialName", "Body"));
            Chain(start, getImage, setImage, getImage2, compare);
            Then(compare, setModel, "n");
            Chain(setModel, wait);
            Then(wait, getModel, "done");
            Chain(getModel, compare2);
            Then(compare2, setTexture, "y");
            Chain(setTexture, wait2);
            Then(wait2, setCustom, "done");

            Player.Play(server, project);
            // m1's model content: its renderer with the material "Body"; and a picture the device saved as the custom texture "c1"
            var body = new Material(Shader.Find("Standard")) { name = "Body" };
            // Gives the statue's prototype the material Body, which the texture nodes name. The
            // assertions watch this one material receive i2 and then the custom picture.
            PlatformManager.instance.prototypeObjects[statue.guid].GetComponent<MeshObject>().asset.GetComponent<MeshRenderer>().sharedMaterial = body;
            // The custom picture is an 8-pixel PNG written under persistentDataPath. Its path is
            // stored under the project id followed by "_c1".
            File.WriteAllBytes(Application.persistentDataPath + "/custom.png", TestAssets.Png(8, 8));
            PlayerPrefs.SetString(project.Id + "_c1", "/custom.png");

            // A width of 16 shows that i2 arrived first. A width of 8 then shows that the custom
            // texture replaced it after the second wait.
            Assert.True(Engine.RunUntil(() => body.mainTexture != null, 2f));
            Assert.Equal(16, body.mainTexture.width);
            Assert.True(Engine.RunUntil(() => body.mainTexture.width == 8, 2f));
            Assert.Equal(("i1", "True", "i2"), (Out(getImage, "AssetId"), Out(getImage, "Result"), Out(getImage2, "AssetId")));
            // The logo's RawImage now holds i2's 16-pixel texture instead of i1's 64-pixel one.
            Assert.Equal(16, Player.Object<Picture2DObject>(logo).GetComponent<RawImage>().texture.width);
            // After Set Model puts m1 on the twin, Get Model reports m1 and the second comparison
            // finds the two models equal.
            Assert.Equal(("False", "m1", "True", "True"), (Out(compare, "Result"), Out(getModel, "AssetId"), Out(getModel, "Result"), Out(compare2, "Result")));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
