/*
 * Tests the player's event conditions end to end by building a project of widgets and flow nodes
 * with ProjectBuilder and playing it on the shared server fixture. Each test then drives input by
 * writing to SteamVR devices, the Xbox pad, Unity's Input, the EventSystem or object transforms,
 * advances frames with Engine.RunFrames, and checks condition outputs and the label texts the
 * flows set. The "server" collection makes xUnit run these tests one after another. Several tests
 * put static device and input state back before their last check. Every test ends by asserting
 * that the engine recorded no exceptions.
 */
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
        /// <summary>
        /// xUnit injects the fixture of the "server" collection, so all test classes in that
        /// collection play their projects on the same server.
        /// </summary>
        readonly ServerFixture server;
        public EventConditionsTests(ServerFixture server) { this.server = server; }

        // A 3D model widget with no model asset: its cube is its collider.
        static WidgetData Model(ProjectBuilder project, string name, Vector3 position)
        {
            // Kinematic with gravity off, so physics never moves the cube and only the test or
            // flow nodes place it. At scale 1 the collider is a unit cube, so a model centred at z
            // 3 has its near face at z 2.5.
            return project.Widget("Widget3DModel", name, ("object", "visible", "true"), ("position", "position", V(position.x, position.y, position.z)), ("position", "offset", V(0, 0, 0)),
                ("rotation", "rotation", V(0, 0, 0)), ("scale", "scale", V(1, 1, 1)), ("physics", "kinematic", "true"), ("physics", "gravity", "false"), ("physics", "mass", "1"));
        }

        /// <summary>
        /// Picks the ControllerObject with the given controllerIndex. LINQ's First throws if there
        /// is none, which fails the test at that point.
        /// </summary>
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
            // Has no object filter; the test checks which controller and which object it reports.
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
            // Every controller node runs after On Vive Trigger Down. The Wire loop below feeds
            // each of them the index that condition reports, so they act on the controller that
            // pressed, here 1. Get Controllers Index is left out of the loop because it takes no
            // controller.
            Chain(triggerDown, touching, attach, children, velocity, position, hide, indexes);
            foreach (var node in new[] { touching, attach, children, velocity, position, hide })
                Wire(triggerDown, "ControllerIndex", node, "ControllerIndex");
            // These two generic button conditions differ only in ControllerType. The Vive one must
            // fire on release, and the XboxOne one must not; the last text assertion checks both.
            Chain(project.Node("On Controller Button", ("ControllerType", "Vive"), ("ButtonName", "Trigger"), ("ButtonPhase", "Ended")),
                project.Node("Set Text", ("Object", released.guid), ("Text", "released")));
            Chain(project.Node("On Controller Button", ("ControllerType", "XboxOne"), ("ButtonName", "Trigger"), ("ButtonPhase", "Ended")),
                project.Node("Set Text", ("Object", xbox.guid), ("Text", "xbox")));

            // Frames run before Controller() is called, so the lookups below find the player's
            // controllers.
            Player.Play(server, project);
            Engine.RunFrames(2);
            // The tracked poses: controller 1 in the ball, controller 2 away from it.
            Controller(1).transform.position = new Vector3(0, 0, 3);
            Controller(2).transform.position = new Vector3(0, -5, 0);
            // The device object for index 1, the index controller 1 carries. The velocity set here
            // is the value Get Controller Velocity must report.
            var device = SteamVR_Controller.Input(1);
            device.deviceClass = ETrackedDeviceClass.Controller;
            device.velocity = new Vector3(0, 1, 0);
            // Controller 1 sits at the ball's centre and controller 2 at y -5, outside the cube.
            // One frame is enough for the collision condition to report controller 1 and the ball.
            Engine.RunFrames(1);
            Assert.Equal(("1", ball.guid), (Out(touchStarted, "ControllerIndex"), Out(touchStarted, "Object")));

            // The trigger is held for one frame. The Ended-phase label must keep its initial "-"
            // until the release frame.
            device.pressedButtons = SteamVR_Controller.ButtonMask.Trigger;
            Engine.RunFrames(1);
            Assert.Equal("-", Text(released));
            device.pressedButtons = 0;
            Engine.RunFrames(1);

            Assert.Equal("1", Out(buttonStarted, "ControllerIndex"));
            // Touching reports the ball because controller 1 is still inside it when the trigger
            // goes down.
            Assert.Equal(ball.guid, Out(touching, "Object"));
            Assert.Same(Controller(1).childrenContainer.transform, Player.Object<MeshObject>(ball).transform.parent);
            Assert.Equal(ball.guid, Out(children, "Child"));
            // Vector3.ToString formats each part with one decimal, so comparing strings of (0, 1,
            // 0) and (0, 0, 3) is exact.
            Assert.Equal(new Vector3(0, 1, 0).ToString(), Out(velocity, "Velocity"));
            Assert.Equal(new Vector3(0, 0, 3).ToString(), Out(position, "Position"));
            Assert.False(Controller(1).controllerGraphics.activeSelf);
            Assert.Equal(("1", "2", "3"), (Out(indexes, "FirstControllerIndex"), Out(indexes, "SecondControllerIndex"), Out(indexes, "Amount")));
            Assert.Equal(("released", "-"), (Text(released), Text(xbox)));
            // SteamVR_Controller keeps its device objects between tests. The device is therefore
            // set back to an invalid, still device; the trigger bits were already cleared on
            // release.
            device.deviceClass = ETrackedDeviceClass.Invalid;
            device.velocity = Vector3.zero;
            Assert.Empty(Engine.Exceptions);
        }

        // Touching the Vive touchpad runs the Vive touch condition (phase, X, Y) and the generic controller touch conditions (a position vector).
        [Fact]
        public void ViveTouchpadRunsControllerTouchConditions()
        {
            var project = new ProjectBuilder();
            // Filtered to the Started phase, so its ControllerIndex, X and Y are checked after the
            // first touched frame.
            var vive = project.Node("On Vive Controller Touch", ("TouchPhase", "Started"));
            var started = project.Node("On Controller Touch Started");
            var touching = project.Node("On Controller Touch");
            var ended = project.Node("On Controller Touch Ended");

            Player.Play(server, project);
            // Index 2 is used here, so every condition must report controller "2".
            var device = SteamVR_Controller.Input(2);
            // The touchpad axis is set before the touched flag, so the first touched frame already
            // has a position to report.
            device.axes[EVRButtonId.k_EButton_SteamVR_Touchpad] = new Vector2(0.5f, -0.5f);
            device.touchedButtons = SteamVR_Controller.ButtonMask.Touchpad;
            Engine.RunFrames(1);
            Assert.Equal(("2", "0.5", "-0.5"), (Out(vive, "ControllerIndex"), Out(vive, "X"), Out(vive, "Y")));
            // TouchPosition is the 2D axis widened to a vector with z 0. Ended's output is still
            // empty because the finger has not lifted.
            Assert.Equal(("2", "(0.5, -0.5, 0.0)", ""), (Out(started, "ControllerIndex"), Out(started, "TouchPosition"), Out(ended, "TouchPosition")));
            // The finger moves while still touching, so the ongoing-touch condition must pick up
            // the new axis (0, 1).
            device.axes[EVRButtonId.k_EButton_SteamVR_Touchpad] = new Vector2(0f, 1f);
            Engine.RunFrames(1);
            Assert.Equal("(0.0, 1.0, 0.0)", Out(touching, "TouchPosition"));
            // The touched flag clears without any change to the axis, so Ended reports the last
            // position, (0.0, 1.0, 0.0).
            device.touchedButtons = 0;
            Engine.RunFrames(1);
            Assert.Equal("(0.0, 1.0, 0.0)", Out(ended, "TouchPosition"));
            // Clears the shared device's axes so no touchpad value is left for later tests.
            device.axes.Clear();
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
            // The axis node runs after the A press and reads the stick of the controller index the
            // press reports, which must be 0.
            Then(pressed, axis);
            Wire(pressed, "ControllerIndex", axis, "ControllerIndex");
            // The Any Button condition puts the ended button's name on the label, so the label
            // shows which button went up.
            ShowOn(project, project.Node("On Xbox One Any Button", ("ButtonPhase", "Ended")), "ButtonName", released);

            Player.Play(server, project);
            var pad = Object.FindObjectOfType<XboxPad>();
            // The stick is set before the button, so the axis node, run on the press, already sees
            // (0.5, -1).
            pad.SetStick("Left", new Vector2(0.5f, -1f));
            pad.SetButton("A", true);
            Engine.RunFrames(2);
            // Two frames with A held must not end the press; the label keeps its initial "-" until
            // A goes up.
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

        /// <summary>
        /// Sets Unity's mouse state first, then raycasts at the point. A press that hits nothing
        /// leaves pressed null, and no handler runs. A release sends the up event to the object
        /// remembered from the last press rather than to the object under the point now. Releasing
        /// does not clear pressed.
        /// </summary>
        static void Pointer(Vector2 at, bool down)
        {
            Input.SetMousePosition(at);
            Input.SetMouseButton(0, down);
            // Uses the scene's EventSystem, or creates one if the player has none, because
            // RaycastAll needs an instance.
            var eventSystem = Object.FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
            var data = new PointerEventData(eventSystem) { position = at };
            var hits = new List<RaycastResult>();
            eventSystem.RaycastAll(data, hits);
            // RaycastAll sorts its results, so the first is the front-most hit. An empty list
            // gives a default result whose gameObject is null.
            data.pointerCurrentRaycast = hits.FirstOrDefault();
            if (down) pressed = data.pointerCurrentRaycast.gameObject;
            if (pressed == null) return;
            // GetComponentInParent searches the hit object and its parents, so a handler on a
            // parent of the hit graphic still gets the event.
            if (down) pressed.GetComponentInParent<IPointerDownHandler>()?.OnPointerDown(data);
            else pressed.GetComponentInParent<IPointerUpHandler>()?.OnPointerUp(data);
        }

        // On a screen-space canvas a 2D object's position is its point on the screen.
        static Vector2 ScreenPoint(WidgetData widget) { return Player.Object<Text2DObject>(widget).transform.position; }

        /// <summary>
        /// Presses and releases the mouse on the button label, then on the screen centre over the
        /// ball, then sends a one-finger touch. The test checks that each object condition fires
        /// for its Touched object and no other.
        /// </summary>
        [Fact]
        public void TouchConditionsOn2DAnd3DObjectsAndScreen()
        {
            var project = new ProjectBuilder();
            // The labels are spread to x -300, 300 and 600 so that a press at the button's screen
            // point lands on the button label.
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
            // The screen conditions take no object. Started shows its position on the screen
            // label; Ended is read from its output.
            var screenStarted = project.Node("On Touch Screen Started");
            ShowOn(project, screenStarted, "Position", screen);
            var screenEnded = project.Node("On Touch Screen Ended");
            var ballTouched = project.Node("On Touch Started", ("Touched", ball.guid));

            Player.Play(server, project);
            Vector2 at = ScreenPoint(button);
            Pointer(at, true);
            Engine.RunFrames(1);
            // The mouse press also counts as a screen touch, so the screen label shows the pressed
            // point as a Vector3 with z 0. The other label keeps "-" because its condition names a
            // different object.
            Assert.Equal(("started", "-", "held", ((Vector3)at).ToString()), (Text(button), Text(other), Text(holding), Text(screen)));
            Pointer(at, false);
            Engine.RunFrames(1);
            Assert.Equal("ended", Text(button));
            // The 2D press never reached the ball, so its Started condition has no position yet.
            Assert.Equal("", Out(ballTouched, "Position"));

            // The middle of the screen: the main camera's ray meets the ball's near face.
            Pointer(new Vector2(Screen.width / 2, Screen.height / 2), true);
            // The ball is a unit cube centred at z 3, so the centre ray hits its face at 3 - 0.5 =
            // 2.5, the point asserted below.
            Engine.RunFrames(2);
            // The release comes before any further frame; the position was already reported during
            // the press frames.
            Pointer(new Vector2(Screen.width / 2, Screen.height / 2), false);
            Assert.Equal(new Vector3(0, 0, 2.5f).ToString(), Out(ballTouched, "Position"));

            // A finger on a touch screen: the screen conditions give its position as a vector.
            Input.SetTouches(new Touch { position = new Vector2(100, 200), phase = TouchPhase.Began });
            // Each touch phase gets its own frame. Began at (100, 200) fires Started, and Ended at
            // (120, 200) fires Ended.
            Engine.RunFrames(1);
            Input.SetTouches(new Touch { position = new Vector2(120, 200), phase = TouchPhase.Ended });
            Engine.RunFrames(1);
            // A call with no touches clears them, so none are left for later tests.
            Input.SetTouches();
            // The output is parsed back with Expressions.StringToVector3, so the check compares
            // vectors, not their text.
            Assert.Equal(new Vector3(100, 200, 0), Expressions.StringToVector3(Out(screenStarted, "Position")));
            Assert.Equal(new Vector3(120, 200, 0), Expressions.StringToVector3(Out(screenEnded, "Position")));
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
            // Started carries a Time of 0.1. Three frames are not enough for it to fire; thirteen
            // are.
            var started = project.Node("On Gaze Started", ("Time", "0.1"));
            ShowOn(project, started, "Object", gazed);
            Chain(project.Node("On Gaze Ended", ("Time", "0.1")), project.Node("Set Text", ("Object", gazed.guid), ("Text", "ended")));

            Player.Play(server, project);
            Engine.RunFrames(3);
            Assert.Equal("-", Text(gazed));
            Engine.RunFrames(10);
            Assert.Equal(ball.guid, Text(gazed));
            // The gaze point is the ball's near face at z 2.5, the same point the centre touch ray
            // hits.
            Assert.Equal((ball.guid, new Vector3(0, 0, 2.5f).ToString()), (Out(gaze, "Object"), Out(started, "Position")));
            // On Gaze's Time has grown past Started's 0.1 over the thirteen frames; the range
            // allows for frame timing.
            Assert.InRange(float.Parse(Out(gaze, "Time")), 0.15f, 0.25f);

            // A 90-degree yaw points the camera down +x, away from the ball on the z axis. One
            // frame is then enough for Ended to set its text.
            Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0);
            Engine.RunFrames(1);
            Assert.Equal("ended", Text(gazed));
            Assert.Empty(Engine.Exceptions);
        }

        // Keys move a model with a body (non-kinematic, solid box collider) into a kinematic solid box, then out of it into a trigger box:
        // the physics stand-in's collision and trigger messages reach each MeshObject, and each collision condition runs only for the object it names.
        [Fact]
        public void CollisionConditionsBetweenModelsMovedByKeys()
        {
            var project = new ProjectBuilder();
            // Each Box names this model item; its collider comes from the colliderData JSON built
            // in Box.
            project.AddItem("m1", ".wa", new byte[] { 1, 2, 3 });
            WidgetData Box(string name, float x, bool kinematic, bool trigger)
            {
                return project.Widget("Widget3DModel", name, ("object", "visible", "true"), ("position", "position", V(x, 0, 10)), ("scale", "scale", V(1, 1, 1)), ("model", "model", "m1"),
                    ("physics", "colliderData", "{\"type\":\"box\",\"isTrigger\":" + (trigger ? "true" : "false") + ",\"size\":" + V(1, 1, 1) + "}"),
                    ("physics", "kinematic", kinematic ? "true" : "false"), ("physics", "gravity", "false"), ("physics", "mass", "1"));
            }
            // Unit boxes centred at x -3, 0 and -6: the mover spans -3.5 to -2.5, the wall -0.5 to
            // 0.5 and the zone -6.5 to -5.5, so nothing overlaps at the start.
            var mover = Box("Mover", -3, false, false);
            var wall = Box("Wall", 0, true, false);
            var zone = Box("Zone", -6, true, true);
            // Space moves the mover to x -0.5, where it spans -1 to 0 and overlaps the wall
            // between -0.5 and 0. Return moves it to x -6, onto the zone and clear of the wall.
            Chain(project.Node("On Button", ("Button", "Space")), project.Node("Set Position", ("Object", mover.guid), ("VectorType", "XYZ"), ("WorldSpace", "Global"), ("X", "-0.5"), ("Z", "10")));
            Chain(project.Node("On Button", ("Button", "Return")), project.Node("Set Position", ("Object", mover.guid), ("VectorType", "XYZ"), ("WorldSpace", "Global"), ("X", "-6"), ("Z", "10")));
            // Three conditions watch the mover. The wall and the zone each get a Started
            // condition, to show that each condition reports only for the object it names.
            var started = project.Node("Collision Started", ("Object", mover.guid));
            var colliding = project.Node("Colliding", ("Object", mover.guid));
            var ended = project.Node("Collision Ended", ("Object", mover.guid));
            var wallStarted = project.Node("Collision Started", ("Object", wall.guid));
            var zoneStarted = project.Node("Collision Started", ("Object", zone.guid));

            Player.Play(server, project);
            Engine.RunFrames(3);
            // After three frames with nothing overlapping, no Started condition has fired.
            Assert.Equal("", Out(started, "Other"));
            Input.SetKey(KeyCode.Space, true);
            Engine.RunFrames(2);
            Input.SetKey(KeyCode.Space, false);
            Engine.RunFrames(1);
            // The expected contact point x -0.25 is the middle of the overlap from -0.5 to 0.
            Assert.Equal((wall.guid, new Vector3(-0.25f, 0, 10).ToString()), (Out(started, "Other"), Out(started, "Point")));
            Assert.Equal((mover.guid, wall.guid, "", ""), (Out(wallStarted, "Other"), Out(colliding, "Other"), Out(ended, "Other"), Out(zoneStarted, "Other")));

            Input.SetKey(KeyCode.Return, true);
            Engine.RunFrames(2);
            Input.SetKey(KeyCode.Return, false);
            // Leaving the wall ends that collision. Entering the trigger zone starts a new one,
            // reported at (-6, 0, 10), where the mover's and zone's centres coincide.
            Assert.Equal(wall.guid, Out(ended, "Other"));
            Assert.Equal((zone.guid, new Vector3(-6, 0, 10).ToString()), (Out(started, "Other"), Out(started, "Point")));
            Assert.Equal((mover.guid, new Vector3(-6, 0, 10).ToString()), (Out(zoneStarted, "Other"), Out(zoneStarted, "Point")));
            Assert.Empty(Engine.Exceptions);
        }

        // A sound and a video played from the flow raise AudioStarted/VideoStarted, and AudioEnded/VideoEnded when they play out.
        [Fact]
        public void MediaConditionsFollowSoundAndVideoPlayback()
        {
            var project = new ProjectBuilder();
            project.AddItem("s1", ".wav", TestAssets.Wav());
            project.AddItem("v1", ".ogv", TestAssets.Ogv(0.5f));
            var sound = project.Widget("Widget2DSound", "Music", ("object", "visible", "true"), ("audio", "Auto play", "false"), ("audio", "sound", "s1"), ("audio", "volume", "1"), ("audio", "pitch", "1"));
            var video = project.Widget("Widget2DVideo", "Clip", ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", "0"), ("position", "y", "0"),
                ("video", "Auto play", "false"), ("video", "transparent", "false"), ("video", "video", "v1"));
            // Still is played and paused at once. Clip is therefore the only video that plays out,
            // and both video labels end up naming it.
            var still = project.Widget("Widget2DVideo", "Still", ("object", "visible", "true"), ("video", "Auto play", "false"), ("video", "video", "v1"));
            // Labels at x -400, -150, 100 and 350, in the order AudioStarted, AudioEnded,
            // VideoStarted, VideoEnded.
            var labels = new[] { "AudioStarted", "AudioEnded", "VideoStarted", "VideoEnded" }.Select((name, i) => Label(project, name, i * 250 - 400)).ToArray();
            var audioStarted = project.Node("Audio Started");
            ShowOn(project, audioStarted, "Object", labels[0]);
            ShowOn(project, project.Node("Audio Ended"), "Object", labels[1]);
            ShowOn(project, project.Node("Video Started"), "Object", labels[2]);
            ShowOn(project, project.Node("Video Ended"), "Object", labels[3]);
            Chain(project.Node("On Start"), project.Node("Wait For Seconds", ("Seconds", "0.2")));
            // C# evaluates arguments left to right, so Last() is read before project.Node runs and
            // is the newest node in the flow when each line starts. Here that node is Wait For
            // Seconds, left through its "done" exit.
            Then(project.Flow.nodeList.Last(), project.Node("Play Video", ("Target", still.guid)), "done");
            Then(project.Flow.nodeList.Last(), project.Node("Pause Video", ("Target", still.guid)));
            Then(project.Flow.nodeList.Last(), project.Node("Play Audio", ("Target", sound.guid)));
            Then(project.Flow.nodeList.Last(), project.Node("Play Video", ("Target", video.guid)));

            Player.Play(server, project);
            // After 20 frames both media have started, but neither has played out.
            Engine.RunFrames(20);
            Assert.Equal(new[] { "Music", "-", "Clip", "-" }, labels.Select(Text));
            // The sound was never paused, so Frompause reports False.
            Assert.Equal((sound.guid, "False"), (Out(audioStarted, "EngineObject"), Out(audioStarted, "Frompause")));
            // Sixty more frames let the sound and Clip play to their end.
            Engine.RunFrames(60);
            Assert.Equal(new[] { "Music", "Music", "Clip", "Clip" }, labels.Select(Text));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
