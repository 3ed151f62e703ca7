/*
 * Adds a text widget, saves twice and reads projectdata.json and viewer.json back from the server
 * fixture through SavedText. The two saves leave two backups, which RestoreProjectWindow lists
 * newest first. Opening the older one changes only the open project and not the server copy. The
 * copy changes when the exit dialog saves.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The Save button sends the project (and its viewer JSON) to the server, every save is kept as a backup, an older backup is
    // restored from the settings window, and closing the editor asks to save first.
    [Collection("server")]
    public class SaveProjectTests
    {
        readonly ServerFixture server;
        public SaveProjectTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// AddText and SetText are shared with other test classes.
        /// </summary>
        public static Widget2DText AddText(string text)
        {
            var widget = (Widget2DText)StageManager.instance.AddWidget(StageManager.instance.widgetPrefabs.OfType<Widget2DText>().First());
            SetText(widget, text);
            return widget;
        }

        public static void SetText(Widget2DText widget, string text)
        {
            var field = (WidgetProperty_TextField)widget.GetPropertyInCategory("text", "text");
            field.textField.text = text;
            field.OnValueChange();
        }

        /// <summary>
        /// Walks the saved JSON: first scene, its first Widget2DText, the text category, then the
        /// text property's mainData; First throws if any step is missing.
        /// </summary>
        static string SavedText(JToken project)
        {
            return (string)project["scenes"][0]["widgetsOnStage"].First(w => (string)w["widgetType"] == "Widget2DText")["properties"]
                .First(c => (string)c["categoryName"] == "text")["properties"].First(p => (string)p["propertyName"] == "text")["data"]["mainData"];
        }

        [Fact]
        public void SaveRestoreABackupAndSaveOnExit()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            string id = CreatorApp.CreateProject("Saved").projectID;
            Widget2DText text = AddText("First");
            CreatorApp.Save();
            Assert.Equal("First", SavedText(JObject.Parse(CreatorApp.ServerFile(server, id, "projectdata.json"))));
            Assert.Equal("First", SavedText(JObject.Parse(CreatorApp.ServerFile(server, id, "viewer.json"))));
            Assert.Equal("Save", OMap.Get<ZenneTra.MainMenus>().saveButton.GetComponentInChildren<Text>().text);
            // A ViewingYourEntitiWindow is open after a save and is closed before going on.
            CreatorApp.Open<ViewingYourEntitiWindow>().Close();

            SetText(text, "Second");
            CreatorApp.Save();
            CreatorApp.Open<ViewingYourEntitiWindow>().Close();
            Assert.Equal("Second", SavedText(JObject.Parse(CreatorApp.ServerFile(server, id, "projectdata.json"))));

            // The settings window lists the backups, newest first; the older one is opened.
            OMap.Get<SettingsWindow>().OpenRestoreProjectWindow();
            var restore = CreatorApp.Open<RestoreProjectWindow>();
            CreatorApp.Run(() => restore.container.childCount == 2, "the backups are not listed");
            var items = restore.container.GetComponentsInChildren<RestoreProjectItem>();
            // Index 0 is the newer backup, holding Second, and index 1 the older, holding First.
            Assert.True(items[0].projectBackup.CreationDate > items[1].projectBackup.CreationDate);
            bool loaded = false;
            OMap.Get<ProjectManager>().onProjectLoaded += () => loaded = true;
            items[1].OnClick();
            CreatorApp.Run(() => loaded, "the backup was not opened");
            Assert.Equal("First", StageManager.instance.stageWidgets.OfType<Widget2DText>().Single().GetComponent<Text>().text);
            // Opening a backup does not write it to the server, so projectdata.json still holds
            // Second.
            Assert.Equal("Second", SavedText(JObject.Parse(CreatorApp.ServerFile(server, id, "projectdata.json"))));

            // Closing with a project open asks to save; saving closes the editor with the restored project on the server.
            main.Exit();
            var dialog = OMap.Get<OnExitSaveDialog>();
            Assert.True(CreatorApp.Shown(dialog));
            dialog.OnSaveClick();
            CreatorApp.Run(() => Application.quitRequested, "the editor did not close");
            // The save from the dialog writes the restored text before the editor quits.
            Assert.Equal("First", SavedText(JObject.Parse(CreatorApp.ServerFile(server, id, "projectdata.json"))));
            Assert.Null(CreatorApp.Open<ViewingYourEntitiWindow>());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
