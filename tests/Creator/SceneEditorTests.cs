using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The scene editor's rule under the job's copy and paste (SceneEditorJobTests), from the Creator's start: the pasted widget, loaded from what the
    // copied one saves, has each of its properties, its position taken from its anchor.
    [Collection("server")]
    public class SceneEditorTests
    {
        readonly ServerFixture server;
        public SceneEditorTests(ServerFixture server) { this.server = server; }

        static void Type(string category, string property, string text)
        {
            var field = CreatorApp.Property<WidgetProperty_TextField>(category, property);
            field.textField.text = text;
            field.OnValueChange();
        }

        [Fact]
        public void PastedWidgetHasEachPropertyOfTheCopiedOne()
        {
            CreatorApp.Start(server);
            CreatorApp.LogIn();
            CreatorApp.CreateProject("Widget copy");
            var source = CreatorApp.AddWidget<Widget2DText>(700, 400);
            // The anchor's list button opens the list of anchors; the top right one is chosen.
            CreatorApp.Property<WidgetProperty_ListBox>("position", "anchor").OnListBoxClick();
            var anchors = CreatorApp.Open<ListSelectorWindow>();
            anchors.Container.GetComponentsInChildren<ListSelectorItem>().Single(i => i.Title.text == "Top right").OnClick();
            // The top right anchor gives an anchorMin of (1, 1), which is asserted on the copy.
            anchors.OnConfirmCallback();
            Type("position", "X", "-100");
            // With that anchor, X and Y set the anchored position to (-100, -70).
            Type("position", "Y", "-70");
            Type("text", "text", "Hello");
            Type("rotation", "rotation", "15");
            var visible = CreatorApp.Property<WidgetProperty_Toggle>("object", "visible");
            visible.toggle.isOn = false;
            // Turning visible off also disables the copy's Text.
            visible.OnValueChange();

            // Pasted with the mouse over the copied widget, where the copy then stands.
            CreatorApp.Mouse(source.transform.position);
            var menus = OMap.Get<ZenneTra.MainMenus>();
            menus.OnCopyButtonClicked();
            menus.OnPasteButtonClicked();
            Engine.RunFrames(1);
            WidgetBase copy = StageManager.instance.selectedWidget;
            Assert.NotEqual(source, copy);
            var rect = copy.GetComponent<RectTransform>();
            Assert.Equal(("Hello", false), (copy.GetComponent<Text>().text, copy.GetComponent<Text>().enabled));
            Assert.Equal((new Vector2(1, 1), new Vector2(-100, -70)), (rect.anchorMin, rect.anchoredPosition));
            Assert.Equal(15f, rect.localEulerAngles.z, 3);
            // The serialized properties are compared whole, so any property the copy loses fails
            // here, not only those asserted above.
            Assert.Equal(JsonConvert.SerializeObject(source.Serialize().properties), JsonConvert.SerializeObject(copy.Serialize().properties));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
