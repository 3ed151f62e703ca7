using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The settings window: the project's name, description, category, keywords and banner (chosen from disk, shown again when the
    // project is reopened, taken off by its delete) saved to the server (a one-letter name and a picture of 2.5 MB refused), the scene's ambient colour from the
    // colour picker, and the editor's region settings.
    [Collection("server")]
    public class SettingsTests
    {
        readonly ServerFixture server;
        public SettingsTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// The field is looked up by its name as a string, so a renamed field fails only when the
        /// test runs.
        /// </summary>
        static void Type(ProjectSettings settings, string field, string text) { ((InputField)CreatorStart.Get(settings, field)).text = text; }

        [Fact]
        public void ProjectSceneAndEditorSettings()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            string id = CreatorApp.CreateProject("Settings demo", true).projectID;
            var window = OMap.Get<SettingsWindow>();
            var settings = window.projectSettings;
            // Region 0 points at the fixture's server.
            Assert.Equal(server.Url, window.editorSettings.regionList[0].serverDomain);

            main.settingsTab.isOn = true;
            Assert.True(CreatorApp.Shown(window) && settings.gameObject.activeSelf && !window.sceneSettings.gameObject.activeSelf);
            Assert.Equal("Settings demo", ((InputField)CreatorStart.Get(settings, "_entitiNameField")).text);
            Type(settings, "_entitiNameField", "X");
            settings.SaveSettingsToServer();
            // A one-letter name is refused with this alert.
            Assert.Equal("Please enter a project name that is 2 or more characters long", CreatorApp.Alert());
            CreatorApp.CloseAlert();

            Type(settings, "_entitiNameField", "Harbour walk");
            Type(settings, "_descriptionField", "A walk by the sea");
            ((Dropdown)CreatorStart.Get(settings, "_categoryDropdown")).value = 2;
            Type(settings, "_keywordsField", "sea harbour");
            // The banner's and a screenshot's pictures chosen from disk through their slots' buttons; the screenshot's is too big.
            var banners = (System.Collections.Generic.List<EditorSettingsBanner>)CreatorStart.Get(settings, "_banners");
            string disk = Directory.CreateTempSubdirectory("banner-").FullName;
            File.WriteAllBytes(Path.Combine(disk, "banner.png"), TestAssets.Png(64, 32));
            // The padding is 5 × 512 × 1024 = 2,621,440 bytes, exactly 2.5 MB. With the PNG's own
            // bytes added, the file is just over the limit.
            File.WriteAllBytes(Path.Combine(disk, "huge.png"), TestAssets.Png(64, 32).Concat(new byte[5 * 512 * 1024]).ToArray());
            foreach (var (slot, file) in new[] { (0, "banner.png"), (1, "huge.png") })
            {
                banners[slot].transform.Find("Browse").GetComponent<Button>().onClick.Invoke();
                CreatorApp.PickFile(disk, file);
                // Both pictures load and show, the oversized one too, because size is checked only
                // on save.
                Assert.Equal(64, banners[slot].display.texture.width);
            }
            settings.SaveSettingsToServer();
            Assert.Equal("The file exceeds the maximum size of 2.5 megabytes. Please choose a different image", CreatorApp.Alert());
            CreatorApp.CloseAlert();
            // The refused picture's slot is emptied, and the save goes on with the rest.
            Assert.True(banners[1].isEmptyLocal);
            // The success alert comes only after the server answers, so the test waits for it.
            CreatorApp.Run(() => CreatorApp.Alert() != null, "the settings were not saved");
            Assert.Equal("Settings updated succesfully", CreatorApp.Alert());
            CreatorApp.CloseAlert();
            Assert.False(CreatorApp.Shown(window));
            var record = JObject.Parse(CreatorApp.ServerFile(server, id, "project.json"));
            Assert.Equal(("Harbour walk", "A walk by the sea", "Entertainment", "sea harbour"),
                ((string)record["Name"], (string)record["Description"], (string)record["Category"], (string)record["Keywords"]));
            // The banner from slot 0 is stored as 1.png, and nothing is stored for the refused
            // picture.
            Assert.Equal(new[] { "1.png" }, Directory.GetFiles(Path.Combine(server.DataFolder, "projects", id, "screenshots")).Select(Path.GetFileName));
            Assert.Equal(TestAssets.Png(64, 32), File.ReadAllBytes(Path.Combine(server.DataFolder, "projects", id, "screenshots", "1.png")));
            Assert.Equal("Harbour walk", main.projectText.text);

            // The scene tab: the ambient colour from the colour picker, kept in the scene that is saved.
            window.OpenSceneSettings();
            Assert.True(window.sceneSettings.gameObject.activeSelf && !settings.gameObject.activeSelf);
            ((ZenneTra.GUI.ColorButton)CreatorStart.Get(window.sceneSettings, "colorButton")).OnClick();
            ColorPicker.instance.redSlider.value = 0.25f;
            ColorPicker.instance.greenSlider.value = 0.5f;
            ColorPicker.instance.blueSlider.value = 0.75f;
            ColorPicker.instance.OnOK();
            Assert.Equal(new Color(0.25f, 0.5f, 0.75f, 1f), RenderSettings.ambientLight);
            CreatorApp.Save();
            // The colour is saved as its four channels joined by semicolons.
            Assert.Equal("0.25;0.5;0.75;1", (string)JObject.Parse(CreatorApp.ServerFile(server, id, "projectdata.json"))["scenes"][0]["ambientColor"]);

            // The editor tab's region settings are written back when the editor closes.
            window.OpenEditorSettings();
            Assert.True(window.editorSettings.gameObject.activeSelf);
            // Region 2 is changed only in memory, and closing the application writes the list to
            // RegionDefinitions.json.
            window.editorSettings.regionList[2].websiteDomain = "http://web.example";
            main.CloseApplication();
            string saved = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "RegionDefinitions.json"));
            Assert.Equal("http://web.example", (string)JArray.Parse(saved)[2]["websiteDomain"]);
            Assert.True(Application.quitRequested);
            Assert.Empty(Engine.Exceptions);

            // Opened again from a new start, the settings window shows the banner from the server.
            main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            CreatorApp.OpenProject("Harbour walk");
            main.settingsTab.isOn = true;
            banners = (System.Collections.Generic.List<EditorSettingsBanner>)CreatorStart.Get(OMap.Get<SettingsWindow>().projectSettings, "_banners");
            // The banner arrives after the project opens, so the test waits for its 64-pixel
            // texture.
            CreatorApp.Run(() => banners[0].display.texture != null && banners[0].display.texture.width == 64, "the banner is not shown");
            // The slot's delete clears it, and the save takes the picture off the server.
            banners[0].transform.Find("Delete").GetComponent<Button>().onClick.Invoke();
            Assert.Null(banners[0].display.texture);
            OMap.Get<SettingsWindow>().projectSettings.SaveSettingsToServer();
            CreatorApp.Run(() => CreatorApp.Alert() != null, "the settings were not saved");
            Assert.Equal("Settings updated succesfully", CreatorApp.Alert());
            // After the delete and the save, the project has no screenshots left on the server.
            Assert.Empty(Directory.GetFiles(Path.Combine(server.DataFolder, "projects", id, "screenshots")));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
