using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZenneTra.Library;
using ModelEditor;

namespace Tests
{
    // From the Creator's start: a model uploaded to the library is shown by a 3D model widget; its Select Materials button opens the
    // model editor, where the model's material gets a new colour (through the colour picker) and smoothness; saved, the widget's
    // ModelMaterials JSON holds them and its model shows the colour.
    [Collection("server")]
    public class ModelMaterialEditorTests
    {
        readonly ServerFixture server;
        public ModelMaterialEditorTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void EditAModelsMaterials()
        {
            // Each test starts the editor afresh against the shared server fixture; the "server"
            // collection keeps these tests from running at once.
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            string id = CreatorApp.CreateProject("Material job").projectID;
            LibraryTests.Upload(main, "statue.obj", "o statue\nv 0 0 0\n");
            // Single() holds only while the upload is the library's one asset, so its id is the
            // model's id.
            string modelId = OMap.Get<LibraryManager>().assets.Values.Single().id;

            main.sceneEditorTab.isOn = true;
            Engine.RunFrames(1);
            var model = CreatorApp.AddWidget<Widget3DModel>(700, 300);
            CreatorApp.ChooseAsset("model", "model", "statue.obj");
            // GetAsset gives null until the download ends; the prefab below can only be changed
            // after that.
            CreatorApp.Run(() => OMap.Get<DataManager>().GetAsset(modelId, null, null) != null, "the model was not downloaded");
            // The downloaded model's content (the engine stand-in's asset bundles hold a plain cube): its renderer's material made
            // "Body"; a second model shows it, and the first when it is chosen again.
            GameObject content = ((DataManager.ModelData)OMap.Get<DataManager>().GetAsset(modelId, null, null)).modelPrefab;
            content.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Body", color = Color.red };
            var unedited = CreatorApp.AddWidget<Widget3DModel>(800, 300);
            CreatorApp.ChooseAsset("model", "model", "statue.obj");
            CreatorApp.Select(model);
            CreatorApp.ChooseAsset("model", "model", "statue.obj");
            Engine.RunFrames(1);

            CreatorApp.Property<WidgetProperty_Button>("model", "materials").OnButtonPress();
            var window = CreatorApp.Open<ModelEditorWindow>();
            var editor = window.GetComponentInChildren<ModelMaterialEditor>();
            // The cube has one renderer with one material; the title is the material name, then
            // the shader name in brackets.
            ListElement body = editor.MaterialListRoot.GetComponentsInChildren<ListElement>().Single();
            Assert.Equal("Body[Standard]", body.Title.text);
            body.SelectElement();
            WidgetProperty_Base[] properties = editor.PropertiesContent.PropertiesRoot.GetComponentsInChildren<WidgetProperty_Base>();
            // Colours are written as "r;g;b;a", so red is "1;0;0;1"; 0.5 is the Standard shader's
            // default smoothness.
            Assert.Equal(new[] { "Color 1;0;0;1", "Smoothness 0.5" }, properties.Select(p => p.propertyName + " " + p.data.mainData));

            var smoothness = properties.OfType<SliderProperty>().Single();
            smoothness.slider.value = 0.8f;
            // The slider value is set directly, so OnValueChange is called here to pass it on.
            smoothness.OnValueChange();
            properties.OfType<ColorProperty>().Single().colorButton.OnClick();
            Assert.True(ColorPicker.instance.isOpen);
            // Green 0.5 over red gives "1;0.5;0;1", the colour checked on the model and in the
            // saved JSON.
            ColorPicker.instance.greenSlider.value = 0.5f;
            ColorPicker.instance.OnOK();
            editor.Save();
            Assert.False(CreatorApp.Shown(window));
            Assert.Equal(new Color(1, 0.5f, 0, 1), model.anchor.GetComponent<Renderer>().sharedMaterial.color);

            CreatorApp.Save();
            // Two model widgets are on stage, so the edited one is found by its guid.
            var widget = JObject.Parse(CreatorApp.ServerFile(server, id, "projectdata.json"))["scenes"][0]["widgetsOnStage"].Single(w => (string)w["guid"] == model.guid.ToString());
            // The property's mainData is itself a JSON string, so it is parsed a second time.
            var saved = JObject.Parse((string)widget["properties"].Single(c => (string)c["categoryName"] == "model")["properties"].Single(p => (string)p["propertyName"] == "materials")["data"]["mainData"]);
            // Shader properties sit in groups; they are flattened to name → value, and _Glossiness
            // holds the smoothness.
            var shader = saved["materials"]["Body"]["Properties"].SelectMany(p => p["properties"]).ToDictionary(p => (string)p["PropertyName"], p => (string)p["Value"]);
            Assert.Equal(("Standard", "1;0.5;0;1", "0.8"), ((string)saved["materials"]["Body"]["shaderID"], shader["_Color"], shader["_Glossiness"]));

            // The scene opened again from the scene list: the edited model keeps its colour, the other one its own.
            StageManager.instance.sceneSelector.OpenSceneList();
            CreatorApp.Open<SceneSelectWindow>().OnConfirmCallback();
            CreatorApp.Run(() => StageManager.instance.stageWidgets.OfType<Widget3DModel>().Count(m => m.anchor.GetComponent<Renderer>() != null) == 2, "the models were not shown again");
            // The unedited widget stays red: the edit belongs to the widget, not to the shared
            // prefab.
            Assert.Equal(new[] { new Color(1, 0.5f, 0, 1), Color.red }, new[] { model.guid, unedited.guid }.Select(g => StageManager.instance.FindWidget(g).anchor.GetComponent<Renderer>().sharedMaterial.color));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
