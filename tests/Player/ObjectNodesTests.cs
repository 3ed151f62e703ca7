/*
 * Plays projects whose flows drive object, physics and line nodes, then checks the nodes' output
 * sockets and the scene objects they changed. Each test builds widgets and nodes with
 * ProjectBuilder and links them with Chain, Then and Wire. It then plays the project through the
 * shared server fixture and runs ten frames before asserting. Out reads a socket from the running
 * PlatformManager.nodes by node guid, so it only works after Player.Play. Model and Label are
 * public so that other test classes can reuse the same widget setups.
 */
using System.Linq;
using GalvoVo;
using UnityEngine;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    // Object nodes (create, rename, find, show/hide, parent, type, ignore touch, destroy), physics and lines in a played project.
    [Collection("server")]
    public class ObjectNodesTests
    {
        readonly ServerFixture server;
        public ObjectNodesTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// Socket values are text, so numbers and vectors are compared in their printed form, such
        /// as "4.0000" or "(1.0000, 0.0000, 0.0000)".
        /// </summary>
        static string Out(NodeData node, string socket) { return PlatformManager.nodes[node.nodeGuid].FindSocketByName(socket).data; }

        /// <summary>
        /// Builds a 3D model at (x, 0, z) with no rotation, unit scale and the item "m1", which
        /// every caller here adds with AddItem first. Entries in more are appended after these
        /// defaults, as the physics settings are in PhysicsRayAndLineNodes.
        /// </summary>
        public static WidgetData Model(ProjectBuilder project, string name, float x, float z, params (string, string, string)[] more)
        {
            return project.Widget("Widget3DModel", name, new[] { ("object", "visible", "true"), ("position", "position", V(x, 0, z)), ("position", "offset", V(0, 0, 0)),
                ("rotation", "rotation", V(0, 0, 0)), ("scale", "scale", V(1, 1, 1)), ("model", "model", "m1") }.Concat(more).ToArray());
        }

        public static WidgetData Label(ProjectBuilder project, string name)
        {
            return project.Widget("Widget2DText", name, ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", "0"), ("position", "y", "0"),
                ("rotation", "rotation", "0"), ("scale", "scale x", "200"), ("scale", "scale y", "50"), ("text", "text", "label"));
        }

        [Fact]
        public void ObjectNodesCreateFindParentAndDestroy()
        {
            var project = new ProjectBuilder();
            project.AddItem("m1", ".wa", new byte[] { 1 });
            var model = Model(project, "Statue", 0, 0);
            var wheel = Model(project, "Wheel", 3, 0);
            var label = Label(project, "Label");
            var start = project.Node("On Start");
            // The prototype guid names no widget, yet the nodes after it still run and
            // Engine.Exceptions stays empty, so a failed create does not stop the chain.
            var createNothing = project.Node("Create Object", ("Prototype", "no-such-object"), ("Position", "(4,0,0)"));
            var create = project.Node("Create Object", ("Prototype", model.guid), ("Position", "(4,0,0)"), ("Name", "Clone"));
            // Rename and the later Destroy both take their target from create's Created socket, so
            // both act on the clone while the prototype keeps the name "Statue".
            var rename = project.Node("Rename Object", ("Name", "Twin"));
            var byName = project.Node("Get Object By Name", ("Name", "Twin"));
            var getName = project.Node("Get Object Name");
            var hide = project.Node("Hide Object", ("Target", label.guid));
            var visible = project.Node("Is Object Visible", ("Object", label.guid));
            var show = project.Node("Show Object", ("Target", label.guid));
            var attach = project.Node("Attach Child", ("Parent", model.guid), ("Child", wheel.guid));
            var parent = project.Node("Get Parent", ("Child", wheel.guid));
            // Lower-case "wheel" still finds the widget named "Wheel" once it is attached, as the
            // asserts on Result and SubObject show.
            var find = project.Node("Find Child", ("Object", model.guid), ("SubObjectName", "wheel"));
            var type = project.Node("Is Object Of Type", ("Object", model.guid), ("Type", "3D Model"));
            var ignore = project.Node("Ignore Touch", ("Object", label.guid), ("State", "true"));
            var destroy = project.Node("Destroy Object");
            var detach = project.Node("Detach From Parent", ("Child", wheel.guid));
            // Show hangs on the "n" branch of Is Object Visible, and Attach and everything after
            // it chain from Show. Those nodes therefore run only if hide made the label invisible,
            // and the label ends visible again.
            Chain(start, createNothing, create, rename, byName, getName, hide, visible);
            Then(visible, show, "n");
            Chain(show, attach, parent, find, type);
            // Ignore Touch runs only on the "y" branch, so ignoreRaycast being true also confirms
            // that the type check answered yes.
            Then(type, ignore, "y");
            Chain(ignore, destroy, detach);
            Wire(create, "Created", rename, "Target");
            Wire(byName, "Result", getName, "Source");
            Wire(create, "Created", destroy, "Object");

            var platform = Player.Play(server, project);
            Engine.RunFrames(10);

            Assert.Equal("True", Out(byName, "Exists"));
            Assert.Equal("Twin", Out(getName, "Text"));
            Assert.True(Player.Object<Text2DObject>(label).isVisible);
            Assert.True(Player.Object<Text2DObject>(label).gameObject.activeSelf);
            Assert.Equal(model.guid, Out(parent, "Parant"));
            Assert.Equal("True", Out(find, "Result"));
            Assert.Equal(wheel.guid, Out(find, "SubObject"));
            Assert.Equal("True", Out(type, "Result"));
            Assert.True(Player.Object<Text2DObject>(label).ignoreRaycast);
            Assert.False(Player.Object<Text2DObject>(label).GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.DoesNotContain(Object.FindObjectsOfType<MeshObject>(), o => o.name == "Twin");
            Assert.Equal("Statue", Player.Object<MeshObject>(model).name);
            // After Detach From Parent the wheel sits directly under the platform's transform
            // rather than under the statue.
            Assert.Same(platform.transform, Player.Object<MeshObject>(wheel).transform.parent);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PhysicsRayAndLineNodes()
        {
            var project = new ProjectBuilder();
            project.AddItem("m1", ".wa", new byte[] { 1 });
            var gun = Model(project, "Gun", 0, 0);
            // These settings make the targets kinematic, gravity-free, of mass 1 and boxed at unit
            // size. For the crate at z = 5 the box spans z 4.5 to 5.5, which gives the hit point
            // 4.5 asserted below.
            var solid = new[] { ("physics", "kinematic", "true"), ("physics", "gravity", "false"), ("physics", "mass", "1"), ("physics", "colliderData", "{\"type\":\"box\",\"size\":" + V(1, 1, 1) + "}") };
            Model(project, "Wall", 0, 12, solid); // made before the crate, behind it on both rays
            var crate = Model(project, "Crate", 0, 5, solid);
            var start = project.Node("On Start");
            // Makes the crate dynamic with mass 4 and no gravity, so Set Velocity and the blast
            // move it without it falling.
            var setParams = project.Node("Set Physics Parameters", ("Object", crate.guid), ("Kinematic", "false"), ("UseGravity", "false"), ("Mass", "4"));
            var getParams = project.Node("Get Physics Parameters", ("Object", crate.guid));
            var setVelocity = project.Node("Set Velocity", ("Object", crate.guid), ("Velocity", "(1,0,0)"));
            var getVelocity = project.Node("Get Velocity", ("Object", crate.guid));
            var setSpin = project.Node("Set Angular Velocity", ("Object", crate.guid), ("AngularVelocity", "(0,2,0)"));
            var getSpin = project.Node("Get Angular Velocity", ("Object", crate.guid));
            // Casts 20 units from the gun at the origin along +z and meets the crate's near face
            // before the wall at 12.
            var ray = project.Node("Ray From Object", ("Object", gun.guid), ("Offset", "(0,0,0)"), ("Distance", "20"));
            var rayController = project.Node("Ray From Controller", ("ControllerIndex", "1"), ("Offset", "(0,0,1)"), ("Distance", "20"));
            var explode = project.Node("Explosion Force", ("Force", "40"), ("Position", "(0,0,4)"), ("Radius", "10"));
            var rayLine = project.Node("Create Ray Line", ("StartPoint", "(0,0,0)"), ("StartWidth", "0.1"), ("EndWidth", "0.2"), ("StartColor", "(1,0,0,1)"), ("EndColor", "(0,0,1,1)"));
            var line = project.Node("Create Line", ("Object", gun.guid), ("Offset", "(0,1,0)"), ("Distance", "2"), ("StartWidth", "1"), ("EndWidth", "1"));
            Chain(start, setParams, getParams, setVelocity, getVelocity, setSpin, getSpin, ray, rayController, explode, rayLine, line);
            Wire(ray, "Point", rayLine, "EndPoint");

            Player.Play(server, project);
            Engine.RunFrames(10);

            Assert.Equal(new[] { "False", "False", "4.0000" }, new[] { Out(getParams, "Kinematic"), Out(getParams, "UseGravity"), Out(getParams, "Mass") });
            Assert.Equal("(1.0000, 0.0000, 0.0000)", Out(getVelocity, "Velocity"));
            Assert.Equal("(0.0000, 2.0000, 0.0000)", Out(getSpin, "AngularVelocity"));
            Assert.Equal(crate.guid, Out(ray, "Other"));
            Assert.Equal("(0.0000, 0.0000, 4.5000)", Out(ray, "Point"));
            Assert.Equal((crate.guid, "(0.0000, 0.0000, 4.5000)"), (Out(rayController, "Object"), Out(rayController, "Point"))); // from 1 before the start's Vive controller 1 at the origin, past the gun's model
            var body = Player.Object<MeshObject>(crate).GetComponent<Rigidbody>();
            // Velocity x keeps the 1 from Set Velocity, because the blast lies on the z axis
            // through the crate.
            Assert.Equal(1f, body.velocity.x, 3);
            // Traced: 40 × 0.9 / 60 / 4 = 0.15. Here 0.9 is 1 minus the distance 1 over the radius
            // 10, and 4 is the mass from Set Physics Parameters.
            Assert.Equal(40f * 0.9f / 60f / 4f, body.velocity.z, 3); // the blast, 1 from the crate in a radius of 10, for one step
            var lines = Object.FindObjectsOfType<LineRenderer>();
            // Lines are told apart by their BasicObject's objectId, which equals the guid each
            // create node puts out on its Line socket.
            var fromRay = lines.Single(l => l.GetComponent<BasicObject>().objectId == Out(rayLine, "Line"));
            Assert.Equal(new Vector3(0, 0, 4.5f), fromRay.GetPosition(1));
            Assert.Equal((0.1f, 0.2f, Color.red, new Color(0, 0, 1, 1)), (fromRay.startWidth, fromRay.endWidth, fromRay.startColor, fromRay.endColor));
            var fromGun = lines.Single(l => l.GetComponent<BasicObject>().objectId == Out(line, "Line"));
            // The line starts at the gun plus the (0,1,0) offset and runs the distance 2 along the
            // gun's forward +z.
            Assert.Equal((new Vector3(0, 1, 0), new Vector3(0, 1, 2)), (fromGun.GetPosition(0), fromGun.GetPosition(1)));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
