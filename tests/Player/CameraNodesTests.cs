/*
 * Plays a VR project whose On Start runs one long chain of camera nodes, then checks what each
 * getter wrote and where the camera and objects ended up. The camera widget sets the starting
 * position and angles, the crosshair image and a solid-colour background. One model serves as a
 * parent for the camera, and the other as a child attached to it.
 */
using GalvoVo;
using UnityEngine;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    // The camera widget and the camera nodes on the VR rig (CameraMasterRift) in a played VR project.
    [Collection("server")]
    public class CameraNodesTests
    {
        readonly ServerFixture server;
        public CameraNodesTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// Reads the player's own copy of the node by guid rather than the builder's NodeData, so
        /// it sees the values written during play.
        /// </summary>
        static string Out(NodeData node, string socket) { return PlatformManager.nodes[node.nodeGuid].FindSocketByName(socket).data; }

        [Fact]
        public void CameraNodesMoveTurnAndParentTheCamera()
        {
            var project = new ProjectBuilder();
            project.AddItem("m1", ".wa", new byte[] { 1 });
            project.AddItem("i1", ".png", TestAssets.Png(64, 32));
            // The crosshair is item i1, a 64 by 32 PNG, and the cursor texture width check below
            // relies on that.
            project.Widget("Widget3DCamera", "Camera", ("position", "position", V(2, 1.6f, -5)), ("rotation", "rotation", V(0, 30, 0)), ("preview", "gaze_crosshair", "i1"),
                ("skybox", "Skybox Type", "SolidColor"), ("skybox", "SolidColor Color", "0.6;0.1;0.1;1"));
            var dolly = ObjectNodesTests.Model(project, "Dolly", 10, 0);
            var badge = ObjectNodesTests.Model(project, "Badge", -10, 0);
            var start = project.Node("On Start");
            var widgetPos = project.Node("Get Camera Position");
            var widgetAngles = project.Node("Get Camera Orientation");
            var setPos = project.Node("Set Camera Position", ("Position", "(1,2,3)"));
            var movePos = project.Node("Change Camera Position By", ("Delta", "(1,0,0)"));
            var getPos = project.Node("Get Camera Position");
            var setAngles = project.Node("Set Camera Orientation", ("Angles", "(0,90,0)"));
            var turn = project.Node("Change Camera Orientation By", ("Delta", "(0,10,0)"));
            var globalPos = project.Node("Get Camera Global Position");
            var globalAngles = project.Node("Get Camera Global Orientation");
            var setFov = project.Node("Set Camera Field Of View", ("FOV", "40"));
            var getFov = project.Node("Get Camera Field Of View");
            var lookAt = project.Node("Set Camera Look At Point", ("LookAtPoint", "(2,2,-7)"));
            var getLookAt = project.Node("Get Camera Look At Point");
            var getDir = project.Node("Get Camera Direction");
            var changeDir = project.Node("Change Camera Direction By", ("Delta", "(1,0,0)"));
            var getDir2 = project.Node("Get Camera Direction");
            var attachCamera = project.Node("Attach Camera As Child", ("Parent", dolly.guid));
            var moveDolly = project.Node("Move By XYZ", ("Object", dolly.guid), ("X", "60"), ("Y", "0"), ("Z", "0"));
            var globalPos2 = project.Node("Get Camera Global Position");
            var attachChild = project.Node("Attach Child To Camera", ("Child", badge.guid));
            var detach = project.Node("Detach Camera From Parent");
            var cursor = project.Node("Set Cursor Activation", ("State", "true"));
            Chain(start, widgetPos, widgetAngles, setPos, movePos, getPos, setAngles, turn, globalPos, globalAngles, setFov, getFov, lookAt, getLookAt, getDir, changeDir, getDir2,
                attachCamera, moveDolly, globalPos2, attachChild, detach, cursor);

            Player.Play(server, project);
            var camera = Assert.IsType<CameraMasterRift>(CameraUtilities.GetCamera());
            Assert.Equal(64, camera.cursor.GetComponent<Renderer>().material.mainTexture.width);
            // Three frames run before any socket is read.
            Engine.RunFrames(3);

            Assert.Equal(("(2.0, 1.6, -5.0)", "(0.0, 30.0, 0.0)"), (Out(widgetPos, "Position"), Out(widgetAngles, "Angles")));
            Assert.Equal((CameraClearFlags.SolidColor, new Color(0.6f, 0.1f, 0.1f, 1)), (camera.usedCamera.clearFlags, camera.usedCamera.backgroundColor));

            // Set to (1,2,3) and then moved by (1,0,0), the camera is at (2,2,3).
            Assert.Equal("(2.0, 2.0, 3.0)", Out(getPos, "Position"));
            Assert.Equal("(2.0, 2.0, 3.0)", Out(globalPos, "Position"));
            // Set to (0,90,0) and then turned by (0,10,0), the angles are (0,100,0).
            Assert.Equal("(0.0, 100.0, 0.0)", Out(globalAngles, "Angles"));
            Assert.Equal("40", Out(getFov, "FOV"));
            // (2,2,2) equals the camera position (2,2,3) plus the one-unit direction (0,0,-1)
            // towards the look-at point (2,2,-7).
            Assert.Equal("(2.0, 2.0, 2.0)", Out(getLookAt, "LookAtPoint"));
            Assert.Equal("(0.0, 0.0, -1.0)", Out(getDir, "Direction"));
            // (0,0,-1) changed by (1,0,0) gives (1,0,-1). At unit length that is about
            // (0.707,0,-0.707), printed with one decimal.
            Assert.Equal("(0.7, 0.0, -0.7)", Out(getDir2, "Direction"));
            Assert.Equal("(3.0, 2.0, 3.0)", Out(globalPos2, "Position"));
            // The badge hangs under the Unity camera's transform, while the rig itself has no
            // parent after the detach node.
            Assert.Same(camera.usedCamera.transform, Player.Object<MeshObject>(badge).transform.parent);
            Assert.Null(camera.transform.parent);
            Assert.True(camera.cursor.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
