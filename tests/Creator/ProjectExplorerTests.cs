/*
 * Checks the project explorer against the shared server fixture across two editor sessions. The
 * first session saves a project with one text widget and writes templates.json into the server's
 * data folder. The second session uses that file to create a project from template 7 and find the
 * text in it. It then checks the AR/VR filter toggles and module tab switching, copies through the
 * copy window, and reads the copies' owners from the server's project.json files. Finally it
 * deletes the source project, and each relisting waits on onProjectsInserted.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenneTra;

namespace Tests
{
    // The project explorer lists the user's projects (AR/VR filter), creates one from a template, opens it (the editor switches to
    // the scene editor, and the tabs switch modules), copies it to the user and to another account, and deletes it.
    [Collection("server")]
    public class ProjectExplorerTests
    {
        readonly ServerFixture server;
        public ProjectExplorerTests(ServerFixture server) { this.server = server; }

        static Widget2DText AddText(string text)
        {
            // The new widget comes from the first Widget2DText prefab in the stage's prefab list.
            var widget = (Widget2DText)StageManager.instance.AddWidget(StageManager.instance.widgetPrefabs.OfType<Widget2DText>().First());
            var field = (WidgetProperty_TextField)widget.GetPropertyInCategory("text", "text");
            field.textField.text = text;
            // OnValueChange is called after the text is set, so the change reaches the widget.
            field.OnValueChange();
            return widget;
        }

        [Fact]
        public void CreateFromTemplateOpenCopyAndDelete()
        {
            // A saved project becomes the server's template 7.
            CreatorApp.Start(server);
            CreatorApp.LogIn();
            string sourceId = CreatorApp.CreateProject("Template source").projectID;
            AddText("From the template");
            CreatorApp.Save();
            // The record ties template id 7 to the saved project's id through TemplateProjectId;
            // its key names are kept exactly as written, Tumbnail included.
            File.WriteAllText(Path.Combine(server.DataFolder, "templates.json"), new JArray(new JObject { ["ProjectToTemplateId"] = 7,
                ["TemplateName"] = "Text demo", ["TemplateDescription"] = "", ["Category"] = 0, ["projectType"] = 1, ["TemplateProjectId"] = sourceId, ["Tumbnail"] = "" }).ToString());

            // Starting again gives a fresh session in which the saved project is listed.
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            var explorer = OMap.Get<ProjectExplorer>();
            var source = CreatorApp.Listed().First(p => p.data.id == sourceId);
            Assert.Equal(("VR", "Template source"), (source.typeText.text, source.nameText.text));
            explorer.showArProjectsToggle.isOn = true;
            explorer.showBothProjectsToggle.isOn = false;
            // With AR on and both off, the VR source is hidden; switching both back on shows it
            // again unchanged.
            Assert.False(source.gameObject.activeSelf);
            explorer.showBothProjectsToggle.isOn = true;
            Assert.Equal((true, "VR", "Template source"), (source.gameObject.activeSelf, source.typeText.text, source.nameText.text));

            // The third argument picks template 7, so the new project gets its own id but carries
            // the template's text widget.
            ProjectManager projects = CreatorApp.CreateProject("From template", false, 7);
            Assert.NotEqual(sourceId, projects.projectID);
            Assert.Equal("From template", main.projectText.text);
            Assert.Contains(StageManager.instance.stageWidgets.OfType<Widget2DText>(), w => w.GetComponent<Text>().text == "From the template");
            Assert.Equal(main.sceneEditorModule, main.currentActiveState());
            main.logicTab.isOn = true;
            // The tabs exclude each other: turning one on turns the other off and changes the
            // active module.
            Assert.Equal((main.logicModule, false), (main.currentActiveState(), main.sceneEditorTab.isOn));
            main.sceneEditorTab.isOn = true;
            Assert.Equal((main.sceneEditorModule, false), (main.currentActiveState(), main.logicTab.isOn));

            var copy = OMap.Get<CopyProjectWindow>();
            OMap.Get<MainMenus>().OpenCopyProjectWindow();
            ((InputField)CreatorStart.Get(copy, "projectNameInputField")).text = "My copy";
            copy.OnEmailToSelfPressed();
            // Copying finishes later, so the test waits for the alert before reading it.
            CreatorApp.Run(() => CreatorApp.Alert() != null, "the copy did not finish");
            Assert.Equal("Project succesfully copied to your account", CreatorApp.Alert());
            CreatorApp.CloseAlert();
            OMap.Get<MainMenus>().OpenCopyProjectWindow();
            ((InputField)CreatorStart.Get(copy, "emailInputField")).text = "friend@example.com";
            copy.OnEmailToSomeoneElseButtonPressed();
            CreatorApp.Run(() => CreatorApp.Alert() != null, "the copy did not finish");
            CreatorApp.CloseAlert();
            // Every project.json under the server's projects folder is read. Sorted, the lines are
            // the other account's copy, which keeps the name From template, and the user's own
            // copy named My copy.
            var owners = Directory.GetFiles(Path.Combine(server.DataFolder, "projects"), "project.json", SearchOption.AllDirectories).Select(f => JObject.Parse(File.ReadAllText(f)))
                .Where(p => (string)p["Name"] == "My copy" || (string)p["Owner"] == "friend@example.com").Select(p => (string)p["Owner"] + " " + p["Name"]).OrderBy(s => s);
            Assert.Equal(new[] { "friend@example.com From template", "tester My copy" }, owners);

            // Back in the explorer: the copy is listed; the template's source is deleted after confirming.
            bool listed = false;
            // The handler flags each completed listing; the flag is cleared before the delete so
            // the second wait needs a new listing.
            explorer.onProjectsInserted += () => listed = true;
            explorer.ChangeProject();
            CreatorApp.Run(() => listed, "the projects are not listed");
            Assert.Contains(CreatorApp.Listed(), p => p.nameText.text == "My copy");
            int count = CreatorApp.Listed().Length;
            listed = false;
            explorer.DeleteProject(CreatorApp.Listed().First(p => p.data.id == sourceId).data);
            // InvokeCallback1 on the confirmation window goes ahead with the delete.
            CreatorApp.Open<BinaryChooseWindow>().InvokeCallback1();
            CreatorApp.Run(() => listed, "the projects are not listed again");
            Assert.Equal(count - 1, CreatorApp.Listed().Length);
            Assert.DoesNotContain(CreatorApp.Listed(), p => p.data.id == sourceId);
            // Deleting also removes the project's folder on the server.
            Assert.False(Directory.Exists(Path.Combine(server.DataFolder, "projects", sourceId)));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
