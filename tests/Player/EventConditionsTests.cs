using System.Collections.Generic;
using System.Linq;
using Devices;
using GalvoVo;
using UnityEngine;
using UnityEngine.EventSystems;
using Valve.VR;
using Xunit;
using static Tests.DeviceNodesTests;
using static Tests.ProjectBuilder;

namespace Tests
{
    // Controller, touch, gaze, collision, keyboard and media conditions, played from the player's start with input set as the host.
    [Collection("server")]
    public class EventConditionsTests
    {
        readonly ServerFixture server;
        public EventConditionsTests(ServerFixture server) { this.server = server; }

        static string V(float x, float y, float z) { return "{\"x\":" + x + ",\"y\":" + y + ",\"z\":" + z + "}"; }

        // A 3D model widget with no model asset: its cube is its collider.
        static WidgetData Model(ProjectBuilder project, string name, Vector3 position)
        {
            return project.Widget("Widget3DModel", name, ("object", "visible", "true"), ("position", "position", V(position.x, position.y, position.z)), ("position", "offset", V(0, 0, 0)),
                ("rotation", "rotation", V(0, 0, 0)), ("scale", "scale", V(1, 1, 1)), ("physics", "kinematic", "true"), ("physics", "gravity", "false"), ("physics", "mass", "1"));
        }

        static ControllerObject Controller(int index) { return Object.FindObjectsOfType<ControllerObject>().First(c => c.controllerIndex == index); }

        // The Vive controller's trigger, pressed and released on the SteamVR device, runs the Vive and generic controller conditions
        // through HardcodedControllerBehaviour and ControllerObject; the controller nodes act on the controller it names.
        [Fact]
        public void ViveControllerDrivesConditionsAndControllerNodes()
        {
            var project = new ProjectBuilder();
            var ball = Model(project, "Ball", new Vector3(0, 0, 3));
            var released = Label(project, "Released");
            var xbox = Label(project, "Xbox");
            var touchStarted = project.Node("On Controller Collision Started");
            var buttonStarted = project.Node("On Vive Controller Button Started", ("ButtonName", "Trigger"));
            var triggerDown = project.Node("On Vive Trigger Down");
            var touching = project.Node("Controller Touching");
            var attach = project.Node("Attach Child To Controller", ("Child", ball.guid));
            var children = project.Node("Get Controller Children");
            var velocity = project.Node("Get Controller Velocity");
            var position = project.Node("Get Controller Position");
            var hide = project.Node("Set Controller Graphics Visibility", ("Visible", "false"));
            var indexes = project.Node("Get Controllers Index");
            Chain(triggerDown, touching, attach, children, velocity, position, hide, indexes);
            foreach (var node in new[] { touching, attach, children, velocity, position, hide })
                Wire(triggerDown, "ControllerIndex", node, "ControllerIndex");
            Chain(project.Node("On Controller Button", ("ControllerType", "Vive"), ("ButtonName", "Trigger"), ("ButtonPhase", "Ended")),
                project.Node("Set Text", ("Object", released.guid), ("Text", "released")));
            Chain(project.Node("On Controller Button", ("ControllerType", "XboxOne"), ("ButtonName", "Trigger"), ("ButtonPhase", "Ended")),
                project.Node("Set Text", ("Object", xbox.guid), ("Text", "xbox")));

            Player.Play(server, project);
            Engine.RunFrames(2);
            // The tracked poses: controller 1 in the ball, controller 2 away from it.
            Controller(1).transform.position = new Vector3(0, 0, 3);
            Controller(2).transform.position = new Vector3(0, -5, 0);
            var device = SteamVR_Controller.Input(1);
            device.deviceClass = ETrackedDeviceClass.Controller;
            device.velocity = new Vector3(0, 1, 0);
            Engine.RunFrames(1);
            Assert.Equal(("1", ball.guid), (Out(touchStarted, "ControllerIndex"), Out(touchStarted, "Object")));

            device.pressedButtons = SteamVR_Controller.ButtonMask.Trigger;
            Engine.RunFrames(1);
            device.pressedButtons = 0;
            Engine.RunFrames(1);

            Assert.Equal("1", Out(buttonStarted, "ControllerIndex"));
            Assert.Equal(ball.guid, Out(touching, "Object"));
            Assert.Same(Controller(1).childrenContainer.transform, Player.Object<MeshObject>(ball).transform.parent);
            Assert.Equal(ball.guid, Out(children, "Child"));
            Assert.Equal(new Vector3(0, 1, 0).ToString(), Out(velocity, "Velocity"));
            Assert.Equal(new Vector3(0, 0, 3).ToString(), Out(position, "Position"));
            Assert.False(Controller(1).controllerGraphics.activeSelf);
            Assert.Equal(("1", "2", "3"), (Out(indexes, "FirstControllerIndex"), Out(indexes, "SecondControllerIndex"), Out(indexes, "Amount")));
            Assert.Equal(("released", "-"), (Text(released), Text(xbox)));
            device.deviceClass = ETrackedDeviceClass.Invalid;
            device.velocity = Vector3.zero;
            Assert.Empty(Engine.Exceptions);
        }

        // The Xbox pad's stand-in feeds ControllerObject (buttons through its static calls, sticks through SetControllerJoystickAxis).
        [Fact]
        public void XboxPadDrivesXboxConditionsAndJoystickAxis()
        {
            var project = new ProjectBuilder();
            var released = Label(project, "Released");
            var pressed = project.Node("On Xbox One Button", ("ButtonName", "A"), ("ButtonPhase", "Started"));
            var axis = project.Node("Get Xbox One Joystick Axis", ("JoystickName", "Left"));
            Then(pressed, axis);
            Wire(pressed, "ControllerIndex", axis, "ControllerIndex");
            ShowOn(project, project.Node("On Xbox One Any Button", ("ButtonPhase", "Ended")), "ButtonName", released);

            Player.Play(server, project);
            var pad = Object.FindObjectOfType<XboxPad>();
            pad.SetStick("Left", new Vector2(0.5f, -1f));
            pad.SetButton("A", true);
            Engine.RunFrames(2);
            Assert.Equal("-", Text(released));
            pad.SetButton("A", false);
            Engine.RunFrames(1);

            Assert.Equal(("0", "0.5", "-1.0"), (Out(pressed, "ControllerIndex"), Out(axis, "X"), Out(axis, "Y")));
            Assert.Equal("A", Text(released));
            Assert.Empty(Engine.Exceptions);
        }

        // The host's part of Unity's input module: the pointer (mouse button 0) at a screen point, raycast through the EventSystem
        // to the 2D object under it, which gets the pointer-down and, on release, the pointer-up.
        static GameObject pressed;

        static void Pointer(Vector2 at, bool down)
        {
            Input.SetMousePosition(at);
            Input.SetMouseButton(0, down);
            var eventSystem = Object.FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
            var data = new PointerEventData(eventSystem) { position = at };
            var hits = new List<RaycastResult>();
            eventSystem.RaycastAll(data, hits);
            data.pointerCurrentRaycast = hits.FirstOrDefault();
            if (down) pressed = data.pointerCurrentRaycast.gameObject;
            if (pressed == null) return;
            if (down) pressed.GetComponentInParent<IPointerDownHandler>()?.OnPointerDown(data);
            else pressed.GetComponentInParent<IPointerUpHandler>()?.OnPointerUp(data);
        }

        // On a screen-space canvas a 2D object's position is its point on the screen.
        static Vector2 ScreenPoint(WidgetData widget) { return Player.Object<Text2DObject>(widget).transform.position; }

        [Fact]
        public void TouchConditionsOn2DAnd3DObjectsAndScreen()
        {
            var project = new ProjectBuilder();
            var button = Label(project, "Button", -300);
            var other = Label(project, "Other", 300);
            var screen = Label(project, "Screen");
            var holding = Label(project, "Holding", 600);
            var ball = Model(project, "Ball", new Vector3(0, 0, 3));
            Chain(project.Node("On Touch Started", ("Touched", button.guid)), project.Node("Set Text", ("Object", button.guid), ("Text", "started")));
            Chain(project.Node("On Touch Ended", ("Touched", button.guid)), project.Node("Set Text", ("Object", button.guid), ("Text", "ended")));
            Chain(project.Node("On Touch Started", ("Touched", other.guid)), project.Node("Set Text", ("Object", other.guid), ("Text", "wrong")));
            var held = project.Node("On Touch", ("Touched", button.guid));
            Chain(held, project.Node("Set Text", ("Object", holding.guid), ("Text", "held")));
            ShowOn(project, project.Node("On Touch Screen Started"), "Position", screen);
            var ballTouched = project.Node("On Touch Started", ("Touched", ball.guid));

            Player.Play(server, project);
            Vector2 at = ScreenPoint(button);
            Pointer(at, true);
            Engine.RunFrames(1);
            Assert.Equal(("started", "-", "held", ((Vector3)at).ToString()), (Text(button), Text(other), Text(holding), Text(screen)));
            Pointer(at, false);
            Engine.RunFrames(1);
            Assert.Equal("ended", Text(button));
            Assert.Equal("", Out(ballTouched, "Position"));

            // The middle of the screen: the main camera's ray meets the ball's near face.
            Pointer(new Vector2(Screen.width / 2, Screen.height / 2), true);
            Engine.RunFrames(2);
            Pointer(new Vector2(Screen.width / 2, Screen.height / 2), false);
            Assert.Equal(new Vector3(0, 0, 2.5f).ToString(), Out(ballTouched, "Position"));
            Assert.Empty(Engine.Exceptions);
        }

        // The main camera looks down +z at the ball: the gaze conditions see it, then lose it when the head turns away.
        [Fact]
        public void GazeConditionsFollowTheMainCamerasView()
        {
            var project = new ProjectBuilder();
            var ball = Model(project, "Ball", new Vector3(0, 0, 3));
            var gazed = Label(project, "Gazed");
            var gaze = project.Node("On Gaze");
            var started = project.Node("On Gaze Started", ("Time", "0.1"));
            ShowOn(project, started, "Object", gazed);
            Chain(project.Node("On Gaze Ended", ("Time", "0.1")), project.Node("Set Text", ("Object", gazed.guid), ("Text", "ended")));

            Player.Play(server, project);
            Engine.RunFrames(3);
            Assert.Equal("-", Text(gazed));
            Engine.RunFrames(10);
            Assert.Equal(ball.guid, Text(gazed));
            Assert.Equal((ball.guid, new Vector3(0, 0, 2.5f).ToString()), (Out(gaze, "Object"), Out(started, "Position")));
            Assert.InRange(float.Parse(Out(gaze, "Time")), 0.15f, 0.25f);

            Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0);
            Engine.RunFrames(1);
            Assert.Equal("ended", Text(gazed));
            Assert.Empty(Engine.Exceptions);
        }

        // Keys move a body (non-kinematic, box collider) into a kinematic box and out again: the physics stand-in's contact messages
        // reach each MeshObject, and each collision condition runs only for the object it names.
        [Fact]
        public void CollisionConditionsBetweenTwoModelsMovedByKeys()
        {
            const string box = "{\"type\":\"box\",\"size\":{\"x\":1,\"y\":1,\"z\":1}}";
            var project = new ProjectBuilder();
            var mover = project.Widget("Widget3DModel", "Mover", ("object", "visible", "true"), ("position", "position", V(-3, 0, 10)), ("scale", "scale", V(1, 1, 1)),
                ("physics", "colliderData", box), ("physics", "kinematic", "false"), ("physics", "gravity", "false"), ("physics", "mass", "1"));
            var wall = project.Widget("Widget3DModel", "Wall", ("object", "visible", "true"), ("position", "position", V(0, 0, 10)), ("scale", "scale", V(1, 1, 1)),
                ("physics", "colliderData", box), ("physics", "kinematic", "true"), ("physics", "gravity", "false"), ("physics", "mass", "1"));
            Chain(project.Node("On Button", ("Button", "Space")), project.Node("Set Position", ("Object", mover.guid), ("VectorType", "XYZ"), ("WorldSpace", "Global"), ("X", "-0.5"), ("Z", "10")));
            Chain(project.Node("On Button", ("Button", "Return")), project.Node("Set Position", ("Object", mover.guid), ("VectorType", "XYZ"), ("WorldSpace", "Global"), ("X", "-3"), ("Z", "10")));
            var started = project.Node("Collision Started", ("Object", mover.guid));
            var colliding = project.Node("Colliding", ("Object", mover.guid));
            var ended = project.Node("Collision Ended", ("Object", mover.guid));
            var wallStarted = project.Node("Collision Started", ("Object", wall.guid));

            Player.Play(server, project);
            Engine.RunFrames(3);
            Assert.Equal("", Out(started, "Other"));
            Input.SetKey(KeyCode.Space, true);
            Engine.RunFrames(2);
            Input.SetKey(KeyCode.Space, false);
            Engine.RunFrames(1);
            Assert.Equal((wall.guid, new Vector3(-0.25f, 0, 10).ToString()), (Out(started, "Other"), Out(started, "Point")));
            Assert.Equal(mover.guid, Out(wallStarted, "Other"));
            Assert.Equal(wall.guid, Out(colliding, "Other"));
            Assert.Equal("", Out(ended, "Other"));
            Input.SetKey(KeyCode.Return, true);
            Engine.RunFrames(2);
            Input.SetKey(KeyCode.Return, false);

            Assert.Equal(wall.guid, Out(ended, "Other"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
