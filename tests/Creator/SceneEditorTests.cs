using System;
using System.Reflection;
using Creator.Localisation;
using GalvoVo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenneTra.Library;
using CreatorWidgetData = ZenneTra.Serialization.WidgetData;
using PropertyData = ZenneTra.Serialization.PropertyData;
using WidgetData = GalvoVo.WidgetData;

namespace Tests
{
    // C8: widgets on the scene editor's stage keep their properties through Serialize/Load, and what they save is what the player builds.
    [Collection("server")]
    public class SceneEditorTests
    {
        readonly ServerFixture server;
        public SceneEditorTests(ServerFixture server) { this.server = server; }

        static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new ArgumentException(field);
        }

        static T Part<T>(string name, Component parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static Text Label(Component parent, string name = "Label")
        {
            var text = Part<Text>(name, parent);
            text.gameObject.AddComponent<LocalisedText>();
            return text;
        }

        static InputField Field(Component parent)
        {
            var field = Part<InputField>("Field", parent);
            field.textComponent = Part<Text>("Text", field);
            return field;
        }

        // The scene editor's objects, with the property panel's prefabs as the editor's scene holds them.
        static StageManager Stage()
        {
            LocalisationDatabaseTests.Create();
            new GameObject("History").AddComponent<HistoryManager>().Initialize();
            new GameObject("Library").AddComponent<LibraryManager>().Initialize();

            var gui = new GameObject("GUI").AddComponent<SceneEditorGUIManager>();
            gui.customUserUI = Part<RectTransform>("Stage").gameObject;
            gui.Initialize();

            var props = new GameObject("Properties").AddComponent<GUIProperties>();
            props.propertiesListParent = Part<RectTransform>("List");
            var category = Part<PropertiesCategoryItem>("Category");
            category.propertyNameLabel = Label(category);
            category.openImage = Part<Image>("Open", category);
            category.closedImage = Part<Image>("Closed", category);
            Set(category, "_propertiesParent", Part<RectTransform>("Items", category));
            props.propertiesCategory_Prefab = category;
            var textField = Part<WidgetProperty_TextField>("TextField");
            textField.nameLabel = Label(textField);
            textField.textField = Field(textField);
            props.widgetProperty_TextField_Prefab = textField;
            var toggle = Part<WidgetProperty_Toggle>("Toggle");
            toggle.nameLabel = Label(toggle);
            toggle.toggle = Part<Toggle>("Toggle", toggle);
            props.widgetProperty_Toggle_Prefab = toggle;
            var listBox = Part<WidgetProperty_ListBox>("ListBox");
            listBox.nameLabel = Label(listBox);
            listBox.listButton = Part<Button>("Button", listBox);
            Label(listBox.listButton, "Text");
            props.widgetProperty_ListBox_Prefab = listBox;
            var vector = Part<WidgetProperty_Vector3>("Vector3");
            (vector.vector3X, vector.vector3Y, vector.vector3Z) = (Field(vector), Field(vector), Field(vector));
            props.widgetProperty_Vector3_Prefab = vector;
            var asset = Part<WidgetProperty_Asset>("Asset");
            Set(asset, "_nameLabel", Label(asset));
            Set(asset, "_uploadButton", Part<Button>("Upload", asset));
            props.widgetProperty_Asset_Prefab = asset;
            var button = Part<WidgetProperty_Button>("Button");
            button.nameLabel = Label(button);
            button.Button = Part<Button>("Button", button);
            props.widgetProperty_Button_Prefab = button;
            var label = Part<WidgetProperty_Label>("Label");
            label.nameLabel = Label(label);
            props.widgetProperty_Label_Prefab = label;
            props.widgetProperty_NoUi_Prefab = Part<WidgetProperty_NoUI>("NoUI");
            var iconList = Part<WidgetProperty_IconList>("IconList");
            Set(iconList, "_nameLabel", Label(iconList));
            Set(iconList, "_grid", Part<GridLayoutGroup>("Grid", iconList));
            var icon = Part<IconListItem>("Icon");
            Set(icon, "_iconImage", Part<Image>("Image", icon));
            Set(icon, "_tooltip", icon.gameObject.AddComponent<TooltipOnMouseOver>());
            Set(iconList, "_iconItemPrefab", icon);
            props.widgetProperty_IconList_Prefab = iconList;

            var sceneView = new GameObject("SceneView").AddComponent<GUI_SceneView>();
            sceneView.scrollRect = Part<ScrollRect>("Scroll");
            sceneView.scrollRect.content = Part<RectTransform>("Content", sceneView.scrollRect);
            sceneView.entryPrefab = Part<Toggle>("Entry");
            Part<Text>("Text", sceneView.entryPrefab);
            sceneView.Initialize();

            var stage = new GameObject("StageManager").AddComponent<StageManager>();
            stage.propertiesGuiManager = props;
            stage.sceneSelector = new GameObject("Scenes").AddComponent<GUISceneSelector>();
            stage.sceneSelector.currentSceneLabel = Part<Text>("SceneName");
            stage.cameraControlerManager = new GameObject("CameraControl").AddComponent<CameraControlManager>();
            stage.cameraControlerManager.cam = new GameObject("Camera").AddComponent<Camera>();
            stage.cameraControlerManager.cam.enabled = false;  // no main camera: adding a 2D widget leaves the selection (and the gizmo) alone
            stage.targetQuad = GameObject.CreatePrimitive(PrimitiveType.Quad).AddComponent<ImageTargetQuad>();
            stage.targetQuad.transform.SetParent(new GameObject("Root3D").transform);
            stage.graveyard = new GameObject("Graveyard");
            stage.cube3DPrefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
            stage.SceneListRoot = Part<RectTransform>("SceneList");
            stage.Initialize();
            return stage;
        }

        static Widget2DText TextPrefab()
        {
            var text = Part<Text>("Text2D");
            return text.gameObject.AddComponent<Widget2DText>();
        }

        static Widget3DModel ModelPrefab()
        {
            var model = new GameObject("Model3D").AddComponent<Widget3DModel>();
            model.anchor = GameObject.CreatePrimitive(PrimitiveType.Cube);
            model.anchor.transform.SetParent(model.transform, false);
            return model;
        }

        // A property edited the way its panel control reports an edit.
        static void Edit(WidgetBase widget, string category, string property, string value)
        {
            var field = (WidgetProperty_TextField)widget.GetPropertyInCategory(category, property);
            field.textField.text = value;
            field.OnValueChange();
        }

        [Fact]
        public void SerializeThenLoadKeepsAWidgetsProperties()
        {
            var stage = Stage();
            var prefab = TextPrefab();
            var source = stage.AddWidget(prefab);
            ((WidgetProperty_ListBox)source.GetPropertyInCategory("position", "anchor")).SelectListBoxIndex(1);
            Edit(source, "position", "X", "30");
            Edit(source, "text", "text", "Hello");
            Edit(source, "rotation", "rotation", "15");
            ((WidgetProperty_Toggle)source.GetPropertyInCategory("object", "visible")).UpdateValue(false);

            CreatorWidgetData saved = source.Serialize();
            var copy = stage.AddWidget(prefab);
            copy.Load(saved);

            var rect = copy.GetComponent<RectTransform>();
            Assert.Equal(("Hello", false), (copy.GetComponent<Text>().text, copy.GetComponent<Text>().enabled));
            Assert.Equal((new Vector2(0, 1), new Vector2(30, -50), new Vector2(200, 100)), (rect.anchorMin, rect.anchoredPosition, rect.sizeDelta));
            Assert.Equal(15f, rect.localEulerAngles.z, 3);
            Assert.Equal(JsonConvert.SerializeObject(saved), JsonConvert.SerializeObject(copy.Serialize()));
        }

        [Fact]
        public void WhatWidgetsSaveIsWhatThePlayerBuilds()
        {
            var stage = Stage();
            var text = stage.AddWidget(TextPrefab());
            ((WidgetProperty_ListBox)text.GetPropertyInCategory("position", "anchor")).SelectListBoxIndex(3);
            Edit(text, "position", "Y", "-70");
            Edit(text, "text", "font size", "24");
            Edit(text, "text", "text", "Welcome");

            var model = (Widget3DModel)stage.AddWidget(ModelPrefab());
            model.transformObject.UpdatePosition(new Vector3(1, 2, 3), true);
            model.transformObject.UpdateRotation(new Vector3(0, 90, 0), true);
            ((WidgetProperty_Vector3)model.GetPropertyInCategory("position", "offset")).UpdateValue(new Vector3(0, 0.5f, 0));
            ((WidgetProperty_Vector3)model.GetPropertyInCategory("scale", "scale")).UpdateValue(new Vector3(2, 2, 2));
            ((WidgetProperty_Vector3)model.GetPropertyInCategory("physics", "colliderDimensions")).UpdateValue(new Vector3(1, 2, 3));
            ((WidgetProperty_Toggle)model.GetPropertyInCategory("physics", "gravity")).UpdateValue(true);
            model.GetPropertyInCategory("model", "model").data = new PropertyData("m1");

            var project = new ProjectBuilder { ProjectType = "0" };
            project.AddItem("m1", ".wa", new byte[] { 1, 2, 3 });
            var saved = Array.ConvertAll(new[] { text, model }, w => JsonConvert.DeserializeObject<WidgetData>(JsonConvert.SerializeObject(w.Serialize())));
            project.Scene.widgetsOnStage.AddRange(saved);
            Player.Play(server, project);
            Engine.RunFrames(3);

            var label = Player.Object<Text2DObject>(saved[0]);
            var rect = label.GetComponent<RectTransform>();
            Assert.Equal(("Welcome", 24), (label.GetComponent<Text>().text, label.GetComponent<Text>().fontSize));
            Assert.Equal((new Vector2(1, 1), new Vector2(-100, -70), new Vector2(200, 100)), (rect.anchorMin, rect.anchoredPosition, rect.sizeDelta));

            var statue = Player.Object<MeshObject>(saved[1]);
            Assert.Equal((new Vector3(0, 90, 0), new Vector3(2, 2, 2)), (statue.transform.localEulerAngles, statue.transform.localScale));
            Assert.Equal(new Vector3(0, 0.5f, 0), statue.asset.transform.localPosition);
            var box = Assert.IsType<BoxCollider>(statue.colliderReference);
            Assert.Equal(new Vector3(1, 2, 3), box.size);
            Assert.Equal((true, true), (statue.GetComponent<Rigidbody>().useGravity, statue.GetComponent<Rigidbody>().isKinematic));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
