/*
 * Plays projects holding widgets of each type and checks the Unity objects built for them. The
 * checks cover transforms, colliders, rigidbodies, textures, text, video and audio players,
 * lights, the camera rig and point-cloud children. WithAssets supplies the model, image, video,
 * sound and CSV items the widgets refer to. Built finds an object by widget guid even when it is
 * inactive, and Shown judges whether it displays anything. Together they let the second test
 * compare a visible and a hidden copy of each widget type.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GalvoVo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using static Tests.ProjectBuilder;

namespace Tests
{
    // The scene objects that each widget type builds, played from the player's start.
    [Collection("server")]
    public class SceneObjectsTests
    {
        readonly ServerFixture server;
        public SceneObjectsTests(ServerFixture server) { this.server = server; }

        static ProjectBuilder WithAssets()
        {
            var project = new ProjectBuilder { ProjectType = "0" };  // augmented reality: the start's CameraMaster is the scene camera
            project.AddItem("m1", ".wa", new byte[] { 1, 2, 3 });
            // A 64 by 32 image, so the width 64 and the height 32 checked on the textures below
            // can be told apart.
            project.AddItem("i1", ".png", TestAssets.Png(64, 32));
            // A five-second clip; the video objects' audio clip length is checked against it.
            project.AddItem("v1", ".ogv", TestAssets.Ogv(5));
            project.AddItem("s1", ".wav", TestAssets.Wav());
            // A header and two rows. Each row becomes a point named by its first field, placed at
            // x, y, z and coloured by r, g, b on a 0–255 scale, so B sits at (4,5,6) in pure
            // green.
            project.AddItem("c1", ".csv", Encoding.UTF8.GetBytes("name,x,y,z,r,g,b\nA,1,2,3,255,0,0\nB,4,5,6,0,255,0\n"));
            return project;
        }

        // Hidden widgets are built too: found among inactive objects.
        static T Built<T>(WidgetData widget) where T : BasicObject
        {
            // Prototype copies are skipped so only the object placed in the scene is returned;
            // First throws if no such object was built.
            return Resources.FindObjectsOfTypeAll<T>().First(o => o.objectId == widget.guid && !o.isPrototype);
        }

        static bool Shown(BasicObject o)
        {
            // An object counts as shown only when it is active in the hierarchy and has a Light,
            // or an enabled renderer, collider or UI graphic on itself or a child. A Light counts
            // by its presence alone, so a hidden light passes only when its object is inactive.
            return o.gameObject.activeInHierarchy && (o.GetComponent<Light>() != null || o.GetComponentsInChildren<Renderer>().Any(r => r.enabled)
                || o.GetComponentsInChildren<Collider>().Any(c => c.enabled) || o.GetComponentsInChildren<Graphic>().Any(g => g.enabled));
        }

        [Fact]
        public void EachWidgetTypeBuildsItsSceneObject()
        {
            var project = WithAssets();
            var model = project.Widget("Widget3DModel", "Statue", ("object", "visible", "true"), ("position", "position", V(1, 2, 3)), ("position", "offset", V(0, 0.5f, 0)),
                ("rotation", "rotation", V(0, 90, 0)), ("scale", "scale", V(2, 2, 2)), ("model", "model", "m1"), ("model", "materials", "{\"materials\":{\"Body\":{\"ShaderID\":\"Standard\"}}}"),
                ("physics", "colliderData", "{\"type\":\"box\",\"size\":{\"x\":1,\"y\":2,\"z\":3},\"offset\":{\"x\":0,\"y\":1,\"z\":0}}"),
                ("physics", "kinematic", "false"), ("physics", "gravity", "true"), ("physics", "mass", "3"));
            var image2 = project.Widget("Widget2DImage", "Logo", ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", "10"), ("position", "y", "20"),
                ("rotation", "rotation", "0"), ("scale", "scale x", "200"), ("scale", "scale y", "50"), ("image", "image", "i1"));
            var image3 = project.Widget("Widget3DImage", "Poster", ("object", "visible", "true"), ("position", "position", V(0, 1, 0)), ("scale", "scale", V(1, 1, 1)),
                ("image", "image", "i1"), ("image", "stereoscopic", "false"), ("image", "light effective", "true"), ("image", "primitive type", "5"));
            var text3 = project.Widget("Widget3DText", "Sign", ("object", "visible", "true"), ("position", "position", V(0, 0, 2)), ("text", "font size", "20"), ("text", "text", "Hello"));
            var video2 = project.Widget("Widget2DVideo", "Clip", ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", "0"), ("position", "y", "0"),
                ("video", "Auto play", "true"), ("video", "transparent", "false"), ("video", "video", "v1"));
            var video3 = project.Widget("Widget3DVideo", "Screen", ("object", "visible", "true"), ("position", "position", V(0, 0, 3)),
                ("video", "Auto play", "true"), ("video", "transparent", "false"), ("video", "video", "v1"), ("video", "stereoscopic", "false"), ("video", "primitive type", "5"));
            var sound3 = project.Widget("Widget3DSound", "Birds", ("object", "visible", "true"), ("position", "position", V(0, 0, 5)), ("audio", "Auto play", "true"), ("audio", "sound", "s1"),
                ("audio", "volume", "0.25"), ("audio", "pitch", "1.5"), ("audio", "range", "4"));
            var light = project.Widget("WidgetDirectionalLight", "Sun", ("object", "visible", "true"), ("position", "position", V(0, 10, 0)), ("rotation", "rotation", V(50, 0, 0)),
                ("light", "color", "1;0.5;0;1"), ("light", "intensity", "2"), ("light", "Light Type", "Spot"), ("light", "Light Range", "7"), ("light", "Light Angle", "30"));
            project.Widget("Widget3DCamera", "Camera", ("position", "position", V(0, 1.5f, -4)), ("rotation", "rotation", V(10, 20, 0)), ("preview", "gaze_crosshair", "i1"),
                ("skybox", "Skybox Type", "SolidColor"), ("skybox", "SolidColor Color", "0;0;1;1"),
                ("postprocess", "Bloom Active", "true"), ("postprocess", "Bloom Intensity", "0.8"), ("postprocess", "Bloom Radius", "2"), ("postprocess", "SunShafts Active", "false"),
                ("postprocess", "AmbientOcclution Active", "false"), ("postprocess", "AntiAliasing Active", "true"));
            var cloud = project.Widget("ZenneTra.Creator.Widget3DPointCloud", "Cloud", ("object", "visible", "true"), ("position", "position", V(0, 0, 1)), ("inputs", "dataset", "c1"));

            Player.Play(server, project);
            Engine.RunFrames(3);

            var statue = Player.Object<MeshObject>(model);
            Assert.Equal(new Vector3(0, 90, 0), statue.transform.localEulerAngles);
            // The offset is applied to the asset child inside the object, not to the object
            // itself.
            Assert.Equal(new Vector3(0, 0.5f, 0), statue.asset.transform.localPosition);
            Assert.Equal("Standard", statue.materials.materials["Body"].ShaderID);
            // The collider sits on the asset's GameObject, sized and centred from colliderData,
            // and its MeshObjectCollider points back to the statue.
            var box = Assert.IsType<BoxCollider>(statue.colliderReference);
            Assert.Same(statue.asset, box.gameObject);
            Assert.Equal((new Vector3(1, 2, 3), new Vector3(0, 1, 0)), (box.size, box.center));
            Assert.Same(statue, box.GetComponent<MeshObjectCollider>().parentObject);
            var body = statue.GetComponent<Rigidbody>();
            Assert.Equal((false, true, 3f), (body.isKinematic, body.useGravity, body.mass));

            var logo = Player.Object<Picture2DObject>(image2);
            // 2D widgets are parented to the player's UI canvas. Their x and y become the anchored
            // position, and scale x and scale y become the size.
            Assert.Same(PlatformManager.instance.uiCanvas.transform, logo.transform.parent);
            Assert.Equal(64, logo.GetComponent<RawImage>().texture.width);
            Assert.Equal((new Vector2(10, 20), new Vector2(200, 50)), (logo.GetComponent<RectTransform>().anchoredPosition, logo.GetComponent<RectTransform>().sizeDelta));
            var poster = Player.Object<Picture3DObject>(image3);
            Assert.Equal(32, poster.GetComponent<Renderer>().material.mainTexture.height);
            // The 3D image's collider is a flat box, 0.001 deep, at the widget's unit scale.
            Assert.Equal(new Vector3(1, 1, 0.001f), poster.GetComponent<BoxCollider>().size);

            var sign = Player.Object<Text3DObject>(text3);
            Assert.Equal(("Hello", 20f), (sign.GetText(), sign.GetComponent<TextMeshPro>().fontSize));
            // The 3D text gets its own box collider, asserted here for this text and font size.
            Assert.Equal(new Vector3(5, 2, 0), sign.GetComponent<BoxCollider>().size);

            // Both video widgets auto-play: the status is Playing, the texture is running, and the
            // audio clip comes from the same five-second file.
            foreach (VideoObject video in new VideoObject[] { Player.Object<Video2DObject>(video2), Player.Object<Video3DObject>(video3) })
            {
                Assert.Equal(VideoStatus.Playing, video.status);
                Assert.True(((MovieTexture)video.material.mainTexture).isPlaying);
                Assert.Equal(5f, video.GetComponent<AudioSource>().clip.length, 3);
            }
            // The 2D video's RawImage draws with the VideoObject's own material.
            Assert.Same(Player.Object<Video2DObject>(video2).material, Player.Object<Video2DObject>(video2).GetComponent<RawImage>().material);

            var birds = Player.Object<Sound3DObject>(sound3).GetComponent<AudioSource>();
            // The range property becomes minDistance, and a spatialBlend of 1 makes the sound
            // fully 3D.
            Assert.Equal((true, 0.25f, 1.5f, 4f, 1f), (birds.isPlaying, birds.volume, birds.pitch, birds.minDistance, birds.spatialBlend));

            var sun = Player.Object<LightObject>(light);
            Assert.Equal(new Vector3(0, 10, 0), sun.transform.localPosition);
            // The "Light Type" property overrides the widget's directional kind, and the colour
            // "1;0.5;0;1" is semicolon-separated RGBA.
            Assert.Equal((LightType.Spot, new Color(1, 0.5f, 0, 1), 2f, 7f, 30f), (sun.GetComponent<Light>().type, sun.GetComponent<Light>().color, sun.GetComponent<Light>().intensity, sun.GetComponent<Light>().range, sun.GetComponent<Light>().spotAngle));

            // The camera widget gets no object of its own. Its settings land on the
            // augmented-reality CameraMaster rig, which must also render the statue's layer.
            var rig = (CameraMaster)CameraUtilities.GetCamera(ProjectType.AugmentedReality);
            Assert.Same(rig, CameraUtilities.GetCamera()); // the camera nodes' rig: the VR rig is off
            Assert.NotEqual(0, rig.usedCamera.cullingMask & (1 << statue.gameObject.layer));
            Assert.Equal(new Vector3(0, 1.5f, -4), rig.transform.localPosition);
            // Unity's Vector3 == compares within a small tolerance, whereas Assert.Equal would
            // need the Euler angles read back exactly.
            Assert.True(rig.transform.localEulerAngles == new Vector3(10, 20, 0));
            Assert.Equal((CameraClearFlags.SolidColor, new Color(0, 0, 1, 1)), (rig.usedCamera.clearFlags, rig.usedCamera.backgroundColor));
            var bloom = rig.GetComponent<UnityStandardAssets.CinematicEffects.Bloom>();
            Assert.Equal((true, 0.8f, 2f, true), (bloom.enabled, bloom.settings.intensity, bloom.settings.radius, rig.GetComponent<UnityStandardAssets.CinematicEffects.AntiAliasing>().enabled));
            Assert.True(rig.cursor.activeSelf);
            // The gaze crosshair uses image i1, so the cursor's texture is 64 wide.
            Assert.Equal(64, rig.cursor.GetComponent<Renderer>().material.mainTexture.width);

            // The cloud's direct children are its points, in CSV row order.
            var points = Player.Object<BiObject>(cloud).transform.Cast<Transform>().ToArray();
            Assert.Equal(new[] { "A", "B" }, points.Select(p => p.name));
            Assert.Equal(new Vector3(4, 5, 6), points[1].localPosition);
            // Row B's 0, 255, 0 on the 0–255 scale gives Color (0, 1, 0, 1).
            Assert.Equal(new Color(0, 1, 0, 1), points[1].GetComponent<Renderer>().material.color);
            Assert.Same(Player.Object<BiObject>(cloud), points[0].GetComponent<MeshObjectCollider>().parentObject);
            Assert.Empty(Engine.Exceptions);
        }

        // The widget's "visible" property: a hidden widget's object is built (and loads its asset) but shows nothing once the project plays.
        [Fact]
        public void HiddenWidgetsShowNothing()
        {
            var project = WithAssets();
            var box = ("physics", "colliderData", "{\"type\":\"box\",\"size\":{\"x\":1,\"y\":1,\"z\":1}}");
            (string type, (string, string, string)[] properties)[] kinds =
            {
                ("Widget3DModel", new[] { ("model", "model", "m1"), box }), ("Widget2DImage", new[] { ("image", "image", "i1") }), ("Widget3DImage", new[] { ("image", "image", "i1") }),
                ("Widget3DText", new[] { ("text", "text", "Hi") }), ("Widget2DVideo", new[] { ("video", "video", "v1") }), ("Widget3DVideo", new[] { ("video", "video", "v1") }),
                ("WidgetDirectionalLight", new[] { ("light", "Light Type", "Point"), ("light", "intensity", "1"), ("light", "color", "1;1;1;1") }), ("ZenneTra.Creator.Widget3DPointCloud", new[] { ("inputs", "dataset", "c1") }),
            };
            // Every kind is built twice, visible and hidden, with the same properties apart from
            // the visible flag. ToArray matters here. Select is lazy, so without it the widgets
            // would only be added when pairs is enumerated, after Play, and again on each pass.
            var pairs = kinds.Select(k => (shown: project.Widget(k.type, "Shown", k.properties.Append(("object", "visible", "true")).ToArray()),
                hidden: project.Widget(k.type, "Hidden", k.properties.Append(("object", "visible", "false")).ToArray()))).ToArray();

            Player.Play(server, project);
            Engine.RunFrames(3);

            // Names repeat across kinds, so objects are matched by widget guid, never by name.
            foreach (var (shown, hidden) in pairs)
            {
                // The messages carry the widget type, so a failure points at the kind that broke.
                Assert.True(Shown(Built<BasicObject>(shown)), shown.widgetType + " shown");
                Assert.False(Shown(Built<BasicObject>(hidden)), hidden.widgetType + " hidden");
                Assert.True(Built<BasicObject>(hidden).isDoneLoading, hidden.widgetType + " loaded");
            }
            Assert.Empty(Engine.Exceptions);
        }
    }
}
