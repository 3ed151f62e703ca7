/*
 * Builds small node graphs with ProjectBuilder, plays them against the server fixture and reads
 * node outputs and model transforms after a set number of frames. Each test places models through
 * ObjectNodesTests.Model and wires nodes with Chain and Then. It calls Player.Play and
 * Engine.RunFrames, and only then reads results through Out, which looks the node up by guid in
 * the running player. Immediate nodes are read after three frames; the tweened test runs 200
 * frames so its waits can finish.
 */
using GalvoVo;
using UnityEngine;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    // Transform nodes (set/get/move/rotate/scale, look-at, tweened *AndWait, MoveTowards, Stop*) in a played project.
    [Collection("server")]
    public class TransformNodesTests
    {
        readonly ServerFixture server;
        public TransformNodesTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// Returns the text a socket holds after play, so values are compared as formatted strings.
        /// Formats differ between nodes, for example "(3.0000, 2.0000, 4.0000)" from Get Position
        /// against "(5,0,0)" from Get Global Position.
        /// </summary>
        static string Out(NodeData node, string socket) { return PlatformManager.nodes[node.nodeGuid].FindSocketByName(socket).data; }

        static ProjectBuilder NewProject()
        {
            var project = new ProjectBuilder();
            project.AddItem("m1", ".wa", new byte[] { 1 });
            return project;
        }

        [Fact]
        public void SetMoveRotateScaleAndRead()
        {
            var project = NewProject();
            var box = ObjectNodesTests.Model(project, "Box", 0, 0);
            var start = project.Node("On Start");
            var setXYZ = project.Node("Set Position XYZ", ("Object", box.guid), ("X", "1"), ("Y", "2"), ("Z", "3"));
            var moveBy = project.Node("Move By", ("Object", box.guid), ("VectorType", "XYZ"), ("WorldSpace", "Local"), ("X", "1"), ("Y", "0"), ("Z", "0"), ("MovementType", "Immidiate"));
            var moveByXYZ = project.Node("Move By XYZ", ("Object", box.guid), ("X", "60"), ("Y", "0"), ("Z", "0")); // per second: one frame of 1/60 s
            // The asserted z of 4 means the move goes the unit length of (0,0,5) times speed 1,
            // not the whole vector.
            var moveDir = project.Node("Move In Direction", ("Object", box.guid), ("VectorType", "Vector"), ("Direction", "(0,0,5)"), ("Speed", "1"), ("WorldSpace", "Global"), ("MovementType", "Immidiate"));
            var getPos = project.Node("Get Position", ("Object", box.guid), ("WorldSpace", "Local"));
            var setRot = project.Node("Set Rotation", ("Object", box.guid), ("VectorType", "Vector"), ("WorldSpace", "Local"), ("Rotation", "(0,90,0)"));
            var rotBy = project.Node("Rotateby", ("Object", box.guid), ("VectorType", "XYZ"), ("X", "0"), ("Y", "45"), ("Z", "0"), ("MovementType", "Immidiate"));
            var getRot = project.Node("Get Rotation", ("Object", box.guid), ("WorldSpace", "Global"));
            var setScale = project.Node("Set Scale", ("Object", box.guid), ("VectorType", "XYZ"), ("X", "2"), ("Y", "2"), ("Z", "2"));
            var scaleBy = project.Node("Scale By", ("Object", box.guid), ("VectorType", "Scalar"), ("Scalar", "1.5"));
            var scaleByXYZ = project.Node("Scale By XYZ", ("Object", box.guid), ("X", "1"), ("Y", "0"), ("Z", "0"));
            var uniform = project.Node("Scale Uniformly By", ("Object", box.guid), ("Scalar", "2"));
            var getScale = project.Node("Get Scale", ("Object", box.guid));
            var getScaleXYZ = project.Node("Get Scale XYZ", ("Object", box.guid));
            // Chain runs the nodes in this order from On Start, so each read sees every step
            // before it.
            Chain(start, setXYZ, moveBy, moveByXYZ, moveDir, getPos, setRot, rotBy, getRot, setScale, scaleBy, scaleByXYZ, uniform, getScale, getScaleXYZ);

            Player.Play(server, project);
            Engine.RunFrames(3);

            // Position is set to (1,2,3). A local move of 1 on x gives (2,2,3), one frame at 60 a
            // second adds 1 on x to give (3,2,3), and the direction move adds 1 on z.
            Assert.Equal("(3.0000, 2.0000, 4.0000)", Out(getPos, "Position"));
            // Rotation is set to 90 on y, then turned 45 more.
            Assert.Equal("(0.0000, 135.0000, 0.0000)", Out(getRot, "Rotation"));
            // Scale is set to 2, and times 1.5 gives 3. Scale By XYZ then adds (1,0,0) to give
            // (4,3,3), and the uniform factor 2 doubles that to (8,6,6).
            Assert.Equal("(8.0000, 6.0000, 6.0000)", Out(getScale, "Scale"));
            // Get Scale XYZ gives each axis as a bare number, "8" rather than "8.0000".
            Assert.Equal(("8", "6"), (Out(getScaleXYZ, "X"), Out(getScaleXYZ, "Z")));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void LookAtNodesAndMissingTargets()
        {
            var project = NewProject();
            var eye = ObjectNodesTests.Model(project, "Eye", 0, 0);
            var box = ObjectNodesTests.Model(project, "Box", 5, 0);
            var start = project.Node("On Start");
            var lookXYZ = project.Node("Look At Point XYZ", ("Eye", eye.guid), ("X", "0"), ("Y", "0"), ("Z", "-5"));
            var rot1 = project.Node("Get Rotation XYZ", ("Object", eye.guid));
            var lookObject = project.Node("Look At Object", ("Eye", eye.guid), ("Target", box.guid));
            var rot2 = project.Node("Get Rotation XYZ", ("Object", eye.guid));
            var lookDir = project.Node("Look At Direction", ("Eye", eye.guid), ("Target", "(-1,0,0)"));
            var rot3 = project.Node("Get Rotation XYZ", ("Object", eye.guid));
            var lookPoint = project.Node("Look At Point", ("Eye", eye.guid), ("VectorType", "Object"), ("GetObject", box.guid));
            var rot4 = project.Node("Get Rotation XYZ", ("Object", eye.guid));
            var required = project.Node("Get Required Rotation For Look", ("Eye", "(0,0,0)"), ("Target", "(0,0,-1)"));
            var requiredXYZ = project.Node("Get Required Rotation For Look XYZ", ("Eye", "(1,0,0)"), ("Target", "(0,0,0)"));
            var fromObject = project.Node("Set Position From Object", ("Object", eye.guid), ("Position", box.guid));
            var global = project.Node("Get Global Position", ("Object", eye.guid));
            var lookNowhere = project.Node("Look At Object", ("Eye", eye.guid), ("Target", "no-such-object"));
            var towardsNowhere = project.Node("Move Towards Object", ("Object", eye.guid), ("Target", "no-such-object"), ("Speed", "1"));
            var end = project.Node("Get Position XYZ", ("Object", eye.guid));
            Chain(start, lookXYZ, rot1, lookObject, rot2, lookDir, rot3, lookPoint, rot4, required, requiredXYZ, fromObject, global, lookNowhere, end, towardsNowhere);

            Player.Play(server, project);
            Engine.RunFrames(3);

            // Y per look: facing negative z is 180, the box on positive x is 90, the direction
            // (-1,0,0) is 270, and Look At Point given the box as an object is 90 again.
            Assert.Equal(new[] { "180", "90", "270", "90" }, new[] { Out(rot1, "Y"), Out(rot2, "Y"), Out(rot3, "Y"), Out(rot4, "Y") });
            Assert.Equal("(0.0000, 180.0000, 0.0000)", Out(required, "Rotation"));
            // From (1,0,0) to the origin is the direction (-1,0,0), so 270. This node prints six
            // decimals.
            Assert.Equal("270.000000", Out(requiredXYZ, "Y"));
            // Set Position From Object moved the eye onto the box at x 5.
            Assert.Equal("(5,0,0)", Out(global, "Position"));
            Assert.Equal("5", Out(end, "X")); // the chain goes on past a look at a missing target; a move towards it is skipped
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TweenedNodesWaitAndStop()
        {
            var project = NewProject();
            var box = ObjectNodesTests.Model(project, "Box", 0, 0);
            var mark = ObjectNodesTests.Model(project, "Mark", 10, 0);
            var wheel = ObjectNodesTests.Model(project, "Wheel", -10, 0);
            var dial = ObjectNodesTests.Model(project, "Dial", 0, 0);
            var start = project.Node("On Start");
            // Each *AndWait node carries on from its "+" output, wired with Then, so the steps run
            // one after another.
            var move = project.Node("Move And Wait", ("Target", box.guid), ("VectorType", "XYZ"), ("X", "2"), ("Y", "0"), ("Z", "0"), ("Speed", "4"));
            var rotate = project.Node("Rotate And Wait", ("Target", box.guid), ("VectorType", "Vector"), ("Rotation", "(0,90,0)"), ("Speed", "180"));
            var scale = project.Node("Scale And Wait", ("Object", box.guid), ("Scale", "(2,2,2)"), ("Speed", "2"));
            var look = project.Node("Look To And Wait", ("Target", box.guid), ("VectorType", "XYZ"), ("X", "2"), ("Y", "0"), ("Z", "-5"), ("Speed", "360"));
            var towardsPoint = project.Node("Move Towards Point", ("Object", box.guid), ("VectorType", "Vector"), ("Point", "(2,0,3)"), ("Speed", "6"));
            var getPos = project.Node("Get Position", ("Object", box.guid), ("WorldSpace", "Global"));
            Chain(start, move);
            Then(move, rotate, "+");
            Then(rotate, scale, "+");
            Then(scale, look, "+");
            Then(look, towardsPoint, "+");
            // Get Position is chained straight after Move Towards Point, so it reads (2,0,0)
            // before that move has carried the box, while the transform later shows (2,0,3).
            Chain(towardsPoint, getPos);
            // a second chain: moves and turns objects that are stopped half way
            var start2 = project.Node("On Start");
            var towardsObject = project.Node("Move Towards Object", ("Object", mark.guid), ("Target", box.guid), ("Speed", "10"));
            var turn = project.Node("Rotate And Wait", ("Target", wheel.guid), ("VectorType", "Vector"), ("Rotation", "(0,90,0)"), ("Speed", "90"));
            // At 0.5 seconds the wait's "done" output stops both the mark and the wheel part way.
            var wait = project.Node("Wait For Seconds", ("Seconds", "0.5"));
            var stopMove = project.Node("Stop Movement", ("Object", mark.guid));
            var stopTurn = project.Node("Stop Rotation", ("Object", wheel.guid));
            Chain(start2, towardsObject, turn);
            Chain(project.Node("On Start"), wait);
            Then(wait, stopMove, "done");
            Chain(stopMove, stopTurn);
            // a third chain: a move at no speed and one to where the model is are passed by; turns a model at the origin back to no rotation, then shrinks it to nothing
            var still = project.Node("Move And Wait", ("Target", dial.guid), ("VectorType", "XYZ"), ("X", "1"), ("Y", "0"), ("Z", "0"), ("Speed", "0"));
            var stay = project.Node("Move And Wait", ("Target", dial.guid), ("VectorType", "XYZ"), ("X", "0"), ("Y", "0"), ("Z", "0"), ("Speed", "1"));
            var unturn = project.Node("Rotate And Wait", ("Target", dial.guid), ("VectorType", "Vector"), ("Rotation", "(0,0,0)"), ("Speed", "180"));
            var shrink = project.Node("Scale And Wait", ("Object", dial.guid), ("Scale", "(0,0,0)"), ("Speed", "2"));
            var dialRot = project.Node("Get Rotation", ("Object", dial.guid), ("WorldSpace", "Global"));
            var setRotation = project.Node("Set Rotation", ("Object", dial.guid), ("VectorType", "Vector"), ("WorldSpace", "Local"), ("Rotation", "(0,90,0)"));
            Chain(project.Node("On Start"), still);
            Then(still, stay, "+");
            Then(stay, setRotation, "+");
            Chain(setRotation, unturn);
            Then(unturn, shrink, "+");
            Then(shrink, dialRot, "+");

            Player.Play(server, project);
            // 200 frames are about 3.3 seconds at 60 a second, which must cover the box's whole
            // sequence. At per-second speeds, 2 units at 4, 90 degrees at 180, the turn from 90 to
            // 180 at 360 and 3 units at 6 take 0.5 + 0.5 + 0.25 + 0.5 seconds, plus the scaling.
            Engine.RunFrames(200);

            Assert.Equal("(2.0000, 0.0000, 0.0000)", Out(getPos, "Position"));
            var t = Player.Object<MeshObject>(box).transform;
            Assert.True((t.position - new Vector3(2, 0, 3)).magnitude < 1e-3f, t.position.ToString());
            // The last turn, Look To And Wait toward (2,0,-5) from the box at (2,0,0), leaves it
            // facing negative z, which is 180 on y.
            Assert.Equal(180f, t.eulerAngles.y, 1);
            Assert.Equal(new Vector3(2, 2, 2), t.localScale);
            // The mark starts at x 10 and moves at 10 a second toward the box for 0.5 seconds, so
            // about 5 units. The range allows for frame timing.
            Assert.InRange(Player.Object<MeshObject>(mark).transform.position.x, 4.5f, 5.5f);
            // The wheel turns at 90 degrees a second for 0.5 seconds before it is stopped, so
            // about 45.
            Assert.InRange(Player.Object<MeshObject>(wheel).transform.eulerAngles.y, 40f, 50f);
            // The dial was set to 90 on y first, so a zero reading shows that the tween back to
            // (0,0,0) ran to its end.
            Assert.Equal("(0.0000, 0.0000, 0.0000)", Out(dialRot, "Rotation"));
            // Scaling to zero ends on an exact zero vector, and the chain still goes on to read
            // the rotation after it.
            Assert.Equal(Vector3.zero, Player.Object<MeshObject>(dial).transform.localScale);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
