using System.Linq;
using GalvoVo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZenneTra.Creator;

namespace Tests
{
    // From the Creator's start: in a new scene, a widget of each type is dragged from the toolset onto the stage and one of its
    // properties changed in the property panel; a widget is selected and dragged, undone and redone, copied, pasted and deleted; a 2D
    // image is resized by its gizmo's corner, a 3D model showing a model from the library clicked and moved, turned and scaled by its gizmo's handles; the camera orbits,
    // zooms and moves; the template's scene is removed; the saved project is published and the player builds the widgets with the
    // changed properties.
    [Collection("server")]
    public class SceneEditorJobTests
    {
        readonly ServerFixture server;
        public SceneEditorJobTests(ServerFixture server) { this.server = server; }

        // A button of the scene, pressed.
        static void Click(Transform panel, string button) { panel.Find(button).GetComponent<Button>().onClick.Invoke(); }

        /// <summary>
        /// The keys are held through one frame and released through the next, so a shortcut's
        /// modifier and letter are read together and two calls in a row are two separate presses.
        /// </summary>
        static void Keys(params KeyCode[] keys)
        {
            foreach (KeyCode key in keys) UnityEngine.Input.SetKey(key, true);
            Engine.RunFrames(1);
            foreach (KeyCode key in keys) UnityEngine.Input.SetKey(key, false);
            Engine.RunFrames(1);
        }

        // What each control's own event calls: an input field's end of edit, a toggle's or a slider's change.
        static void Type(string category, string property, string text)
        {
            var field = CreatorApp.Property<WidgetProperty_TextField>(category, property);
            field.textField.text = text;
            field.OnValueChange();
        }

        static void Tick(string category, string property)
        {
            var toggle = CreatorApp.Property<WidgetProperty_Toggle>(category, property);
            // The toggle is flipped from whatever it shows, so its starting value decides what the
            // played widget gets.
            toggle.toggle.isOn = !toggle.toggle.isOn;
            toggle.OnValueChange();
        }

        static void Slide(string category, string property, float value)
        {
            var slider = CreatorApp.Property<WidgetProperty_Slider>(category, property);
            slider.slider.value = value;
            slider.OnValueChange();
        }

        static void TypeVector(string category, string property, Vector3 value)
        {
            var vector = CreatorApp.Property<WidgetProperty_Vector3>(category, property);
            (vector.vector3X.text, vector.vector3Y.text, vector.vector3Z.text) = (value.x.ToString(), value.y.ToString(), value.z.ToString());
            vector.OnValueChange();
        }

        // Presses the mouse on a handle of the 3D gizmo, a pause after the last click, and drags it sideways.
        static void DragHandle(string axis, float dx)
        {
            // One frame as long as the double-click interval, so this press is a new click and not
            // the second half of a double click on what was just clicked.
            Engine.RunFrames(1, StageManager.DOUBLE_CLICK_INTERVAL);
            // The press aims at the centre of the handle's collider, as the main camera sees it.
            Vector3 at = Camera.main.WorldToScreenPoint(GizmoManager.instance.gizmoObject.transform.Find(axis).GetComponent<Collider>().bounds.center);
            CreatorApp.Mouse(at, true);
            CreatorApp.Mouse(at + new Vector3(dx, 0f), false);
        }

        static void ChooseScene(string name, bool delete = false)
        {
            StageManager.instance.sceneSelector.OpenSceneList();
            var list = CreatorApp.Open<SceneSelectWindow>();
            // Single throws unless exactly one listed scene has that title.
            list.Container.GetComponentsInChildren<ListSelectorItem>().Single(i => i.Title.text == name).OnClick();
            if (!delete) list.OnConfirmCallback();
            else
            {
                list.DeleteItem();
                // The deletion's confirmation is answered with its second button.
                CreatorApp.Open<BinaryChooseWindow>().InvokeCallback2();
            }
            Engine.RunFrames(1);
        }

        [Fact]
        public void AddEachWidgetEditMoveUndoCopyDeleteAndPlay()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            ProjectManager projects = CreatorApp.CreateProject("Scene editor job");
            LibraryTests.Upload(main, "statue.obj", "o statue\nv 0 0 0\n");
            main.logicTab.isOn = true;
            main.sceneEditorTab.isOn = true;
            Engine.RunFrames(1);
            var stage = StageManager.instance;

            stage.sceneSelector.OpenNewSceneDialog();
            var dialog = CreatorApp.Open<BinaryChooseTextboxWindow>();
            dialog.textBox.text = "Stage";
            dialog.InvokeCallback1();
            // The new scene becomes the current one and starts with no widgets.
            Assert.Equal(("Stage", 0), (stage.sceneSelector.currentSceneLabel.text, stage.stageWidgets.Length));

            var image2D = CreatorApp.AddWidget<Widget2DImage>(400, 600);
            // Its gizmo's top right corner, pressed and dragged by (20, 10), makes it as much larger.
            Transform corner = GizmoManager.instance.gizmoObject.transform.Find("top right");
            Vector3 cornerAt = corner.position - new Vector3(2f, 2f);
            CreatorApp.Mouse(cornerAt);
            UnityEngine.Input.SetMouseButton(0, true);
            corner.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData(EventSystem.current) { position = cornerAt });
            Engine.RunFrames(1);
            CreatorApp.Mouse(cornerAt + new Vector3(20f, 10f), false);
            // The image starts at 100 by 100, and the drag of (20, 10) makes it (120, 110).
            Assert.Equal(new Vector2(120f, 110f), image2D.GetComponent<RectTransform>().sizeDelta);
            Type("rotation", "rotation", "30");
            var sound2D = CreatorApp.AddWidget<Widget2DSound>(500, 600);
            Slide("audio", "volume", 0.8f);
            var text2D = CreatorApp.AddWidget<Widget2DText>(700, 400);
            Type("text", "text", "Hello stage");
            var video2D = CreatorApp.AddWidget<Widget2DVideo>(900, 600);
            Tick("video", "transparent");
            var image3D = CreatorApp.AddWidget<Widget3DImage>(500, 300);
            Tick("image", "stereoscopic");
            var video3D = CreatorApp.AddWidget<Widget3DVideo>(600, 300);
            Tick("video", "transparent");
            var model = CreatorApp.AddWidget<Widget3DModel>(700, 300);
            CreatorApp.ChooseAsset("model", "model", "statue.obj");
            // The test waits until the model's anchor has a renderer before it changes the model's
            // light.
            CreatorApp.Run(() => model.anchor.GetComponent<Renderer>() != null, "the model was not loaded");
            Tick("light", "shadow cast");
            var sound3D = CreatorApp.AddWidget<Widget3DSound>(800, 300);
            Type("audio", "range", "12");
            var text3D = CreatorApp.AddWidget<Widget3DText>(900, 300);
            Type("text", "text", "Hello space");
            var camera = CreatorApp.AddWidget<Widget3DCamera>(950, 300);
            TypeVector("position", "position", new Vector3(0, 1.6f, -3));
            var light = CreatorApp.AddWidget<WidgetDirectionalLight>(1000, 300);
            Type("light", "intensity", "2.5");
            var cloud = CreatorApp.AddWidget<Widget3DPointCloud>(1100, 300);
            TypeVector("rotation", "rotation", new Vector3(0, 45, 0));

            // The 2D text is clicked on the stage and dragged; Ctrl+Z puts it back, Ctrl+Y moves it again.
            CreatorApp.Mouse(new Vector3(700, 400), true);
            Assert.Equal(text2D, stage.selectedWidget);
            CreatorApp.Mouse(new Vector3(720, 420));
            CreatorApp.Mouse(new Vector3(750, 450), false);
            Assert.Equal(new Vector3(750, 450), text2D.transform.position);
            // For the screen point (750, 450) the panel shows (-67, 75), the same local position
            // the player gives the text further on.
            Assert.Equal(("-67", "75"), (CreatorApp.Property<WidgetProperty_TextField>("position", "X").textField.text, CreatorApp.Property<WidgetProperty_TextField>("position", "Y").textField.text));
            // One undo puts the text back at (700, 400), so the drag through (720, 420) is a
            // single undo step.
            Keys(KeyCode.LeftControl, KeyCode.Z);
            Assert.Equal(new Vector3(700, 400), text2D.transform.position);
            Keys(KeyCode.LeftControl, KeyCode.Y);
            Assert.Equal(new Vector3(750, 450), text2D.transform.position);

            // Copied and pasted from the edit menu, the copy is deleted; undo brings it back and redo deletes it again.
            var menus = OMap.Get<ZenneTra.MainMenus>();
            menus.OnCopyButtonClicked();
            menus.OnPasteButtonClicked();
            Engine.RunFrames(1);
            WidgetBase copy = stage.selectedWidget;
            Assert.NotEqual(text2D, copy);
            // Twelve widgets were added above, and the copy makes thirteen.
            Assert.Equal(("Hello stage", 13), (copy.GetComponent<Text>().text, stage.stageWidgets.Length));
            menus.OnDeleteButtonClicked();
            Engine.RunFrames(1);
            Assert.DoesNotContain(copy, stage.stageWidgets);
            Keys(KeyCode.LeftControl, KeyCode.Z);
            // Undo restores the very widget object that was deleted.
            Assert.Contains(copy, stage.stageWidgets);
            Keys(KeyCode.LeftControl, KeyCode.Y);
            // Redo deletes the copy again, which leaves the twelve.
            Assert.Equal(12, stage.stageWidgets.Length);

            // The model, clicked on the stage, is moved along x, turned about y and scaled along x by its gizmo's handles.
            CreatorApp.Mouse(Camera.main.WorldToScreenPoint(model.transform.position), true);
            CreatorApp.Mouse(Camera.main.WorldToScreenPoint(model.transform.position), false);
            Assert.Equal(model, stage.selectedWidget);
            Vector3 modelAt = model.transform.localPosition;
            DragHandle("x", 50f);
            // Fifty pixels along the x handle move the model one unit. Vector3.ToString rounds to
            // one decimal, so comparing strings leaves out float noise.
            Assert.Equal((modelAt + Vector3.right).ToString(), model.transform.localPosition.ToString());
            Click(GizmoManager.instance.gizmoUI, "Rotate");
            DragHandle("y", 30f);
            // Thirty pixels on the y handle turn the model by -30 degrees, which the euler angles
            // report as 330.
            Assert.Equal("(0.0, 330.0, 0.0)", model.transform.localEulerAngles.ToString());
            Click(GizmoManager.instance.gizmoUI, "Scale");
            DragHandle("x", 50f);
            // Fifty pixels on the x handle scale x from 1 to 1.5.
            Assert.Equal("(1.5, 1.0, 1.0)", model.transform.localScale.ToString());

            // The camera: a right-drag orbits it, the wheel brings it no nearer than its limit, W (in the WASD mode) moves it forward.
            Camera view = stage.cameraControlerManager.cam;
            CreatorApp.Mouse(new Vector3(1000f, 150f));
            UnityEngine.Input.SetMouseButton(1, true);
            CreatorApp.Mouse(new Vector3(1100f, 150f));
            UnityEngine.Input.SetMouseButton(1, false);
            // The orbit is read on the camera manager's transform, and the zoom below on the
            // camera's local z.
            Assert.Equal("(45.0, 30.0, 0.0)", stage.cameraControlerManager.transform.eulerAngles.ToString());
            // Three full wheel steps drive the zoom to its limit, where the camera's local z rests
            // at -1.
            for (int i = 0; i < 3; i++)
            {
                UnityEngine.Input.SetAxis("Mouse ScrollWheel", 1f);
                Engine.RunFrames(1);
            }
            Assert.Equal(-1f, view.transform.localPosition.z);
            Click(stage.transform, "Camera Type");
            Vector3 viewAt = view.transform.position;
            UnityEngine.Input.SetMouseButton(1, true);
            UnityEngine.Input.SetKey(KeyCode.W, true);
            // One frame of 0.5 s, with the right button and W held, moves the camera 1.5 units
            // along its forward.
            Engine.RunFrames(1, 0.5f);
            UnityEngine.Input.SetKey(KeyCode.W, false);
            UnityEngine.Input.SetMouseButton(1, false);
            Assert.Equal((viewAt + view.transform.forward * 1.5f).ToString(), view.transform.position.ToString());

            // The template's scene is chosen, the new one chosen again with its widgets, and the template's scene removed.
            ChooseScene("My First Scene");
            // The template's scene holds only a camera, and none of Stage's widgets stay on the
            // stage after the switch.
            Assert.Equal(new[] { "Widget3DCamera" }, stage.stageWidgets.Select(w => w.GetType().Name));
            ChooseScene("Stage");
            // Switching back builds Stage again with its widgets and their changed properties.
            Assert.Equal("Hello stage", stage.stageWidgets.OfType<Widget2DText>().Single().GetComponent<Text>().text);
            // Stage is the current scene when the template's scene is deleted.
            ChooseScene("My First Scene", delete: true);
            Assert.Equal(new[] { "Stage" }, stage.sceneSelector.getSceneDataList.Select(s => s.sceneName));

            CreatorApp.Save();
            var saved = JObject.Parse(CreatorApp.ServerFile(server, projects.projectID, "projectdata.json"));
            // One scene with the twelve widgets is saved, along with one flow.
            Assert.Equal(("Stage", 12, 1), ((string)saved["scenes"].Single()["sceneName"], saved["scenes"][0]["widgetsOnStage"].Count(), saved["flows"].Count()));
            var savedCamera = saved["scenes"][0]["widgetsOnStage"].Single(w => (string)w["guid"] == camera.guid.ToString())["properties"];
            // The position's mainData is a JSON string of its own and is parsed a second time. The
            // distance check allows for float rounding through text.
            var cameraPosition = JsonConvert.DeserializeObject<Vector3>((string)savedCamera.Single(c => (string)c["categoryName"] == "position")["properties"][0]["data"]["mainData"]);
            Assert.True(Vector3.Distance(new Vector3(0, 1.6f, -3), cameraPosition) < 1e-4f);
            Assert.Empty(Engine.Exceptions);

            // Published and played: the player's scene has each widget with its changed property.
            string id = projects.projectID;
            // This order sets the indices Played is asked for below. The camera is not in it, so
            // the light is 9 and the point cloud is 10.
            var guids = new WidgetBase[] { image2D, sound2D, text2D, video2D, image3D, video3D, model, sound3D, text3D, light, cloud }.Select(w => w.guid.ToString()).ToArray();
            PublishTests.Publish(true, "");
            // The player starts only once the project is marked published and the loading popup is
            // gone.
            CreatorApp.Run(() => projects.projectPublishStatus == ProjectManager.ProjectPublishedStatus.Published && !CreatorApp.Shown(LoadingPopup.instance), "the project was not published");
            Player.Play(server, id);
            Engine.RunFrames(3);
            // Each widget's played object carries its guid as objectId. Prototypes are skipped,
            // and exactly one other must exist.
            T Played<T>(int i) where T : BasicObject => Object.FindObjectsOfType<T>().Single(o => o.objectId == guids[i] && !o.isPrototype);
            // The last argument is the number of decimals the float comparison keeps.
            Assert.Equal(30f, Played<Picture2DObject>(0).transform.localEulerAngles.z, 3);
            Assert.Equal(0.8f, Played<SoundObject>(1).GetComponent<AudioSource>().volume, 3);
            Assert.Equal(("Hello stage", new Vector3(-67, 75)), (Played<Text2DObject>(2).GetComponent<Text>().text, Played<Text2DObject>(2).transform.localPosition));
            Assert.True(Played<Video2DObject>(3).isTransparent);
            Assert.True(Played<Picture3DObject>(4).isStereoscopic);
            Assert.True(Played<Video3DObject>(5).isTransparent);
            // The shadow toggle was flipped in the editor, so the played model casts no shadows:
            // the toggle started on.
            Assert.False(Played<MeshObject>(6).castShadows);
            Assert.Equal(12f, Played<Sound3DObject>(7).GetComponent<AudioSource>().minDistance);
            Assert.Equal("Hello space", Played<Text3DObject>(8).GetText());
            Assert.Equal(2.5f, Played<LightObject>(9).GetComponent<Light>().intensity);
            Assert.Equal(45f, Played<BiObject>(10).transform.localEulerAngles.y, 3);
            Assert.Empty(Engine.Exceptions);
        }

        // The point cloud: a CSV of the user's own, uploaded to the library and chosen as the widget's data set, is shown as its
        // points; they are there again after a scene switch, and the widget is saved with its data set.
        [Fact]
        public void PointCloudShowsItsDataSet()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            string id = CreatorApp.CreateProject("Point cloud job").projectID;
            // A header and five rows make five points. The last row, (1, 1, 1), becomes child 4.
            LibraryTests.Upload(main, "cloud.csv", "x,y,z\n0,0,0\n1,0,0\n0,1,0\n0,0,1\n1,1,1\n");
            main.sceneEditorTab.isOn = true;
            Engine.RunFrames(1);
            var cloud = CreatorApp.AddWidget<Widget3DPointCloud>(600, 300);
            CreatorApp.ChooseAsset("inputs", "dataset", "cloud.csv");
            CreatorApp.Run(() => cloud._maker.transform.childCount == 5, "the points are not shown");
            Assert.Equal(new Vector3(1, 1, 1), cloud._maker.transform.GetChild(4).localPosition);

            StageManager.instance.sceneSelector.OpenNewSceneDialog();
            var dialog = CreatorApp.Open<BinaryChooseTextboxWindow>();
            dialog.textBox.text = "Other";
            dialog.InvokeCallback1();
            // Making "Other" switched to it. Choosing the template's scene again builds its
            // widgets anew, so the cloud is fetched again.
            ChooseScene("My First Scene");
            cloud = StageManager.instance.stageWidgets.OfType<Widget3DPointCloud>().Single();
            CreatorApp.Run(() => cloud._maker.transform.childCount == 5, "the points are not shown after the scene switch");

            CreatorApp.Save();
            // All scenes are searched, because the cloud is found by its guid alone.
            var saved = JObject.Parse(CreatorApp.ServerFile(server, id, "projectdata.json"))["scenes"].SelectMany(s => s["widgetsOnStage"])
                .Single(w => (string)w["guid"] == cloud.guid.ToString())["properties"].Single(c => (string)c["categoryName"] == "inputs");
            // The saved data set is the library asset's id, and the upload is the library's only
            // asset.
            Assert.Equal(OMap.Get<ZenneTra.Library.LibraryManager>().assets.Values.Single().id, (string)saved["properties"][0]["data"]["mainData"]);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
