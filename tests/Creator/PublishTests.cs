/*
 * Runs the creator's publish flow against the shared server fixture, then checks the result in the
 * player. The static Publish helper opens the publish window from the main menu, sets privacy and
 * password through the window's fields by name with CreatorStart.Get, and clicks publish. The
 * single test calls it repeatedly on one project and checks the server's searchitem.json and
 * project.json after each step. It then resets engine and static state to play the same project
 * id, and finally locks the project on disk and reopens it in a new creator.
 */
using System.IO;
using System.Linq;
using GalvoVo;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenneTra;

namespace Tests
{
    // Publishing from the publish window (public, or private with a password of 4 or more letters), the publish status that the
    // editor polls, unpublishing; the project published here is the one that the player downloads and plays.
    [Collection("server")]
    public class PublishTests
    {
        readonly ServerFixture server;
        public PublishTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// Needs a project open in the creator. It only fills the fields and clicks, so each caller
        /// waits for the outcome itself with CreatorApp.Run.
        /// </summary>
        internal static void Publish(bool isPublic, string password)
        {
            OMap.Get<MainMenus>().publishButton.onClick.Invoke();
            var window = OMap.Get<PublishProjectWindow>();
            ((Toggle)CreatorStart.Get(window, isPublic ? "_publicPrivacyToggle" : "_privatePrivacyToggle")).isOn = true;
            ((InputField)CreatorStart.Get(window, "_passwordInputField")).text = password;
            window.OnPublishButtonClick();
        }

        [Fact]
        public void PublishRepublishUnpublishAndPlay()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            ProjectManager projects = CreatorApp.CreateProject("Published");
            string id = projects.projectID;
            Widget2DText text = SaveProjectTests.AddText("First version");
            var window = OMap.Get<PublishProjectWindow>();

            // Three characters is one short of the minimum, so the window raises an alert and the
            // status stays Unpublished. The alert is closed before the next step.
            Publish(false, "abc");
            Assert.Equal("Please enter a password of 4 or more characters", CreatorApp.Alert());
            CreatorApp.CloseAlert();
            Assert.Equal(ProjectManager.ProjectPublishedStatus.Unpublished, projects.projectPublishStatus);

            Publish(true, "");
            // Publishing finishes after the click returns, so the test polls until the status
            // reads Published and the loading popup has closed before it reads the server file.
            CreatorApp.Run(() => projects.projectPublishStatus == ProjectManager.ProjectPublishedStatus.Published && !CreatorApp.Shown(LoadingPopup.instance), "the project was not published");
            Assert.True(((GameObject)CreatorStart.Get(window, "_publicSuccessUI")).activeSelf);
            Assert.True((bool)JObject.Parse(CreatorApp.ServerFile(server, id, "searchitem.json"))["published"]);
            window.Close();

            // Saved again: the status that the editor polls every 5 seconds asks for a republish.
            SaveProjectTests.SetText(text, "Second version");
            CreatorApp.Save();
            // 360 frames at 60 a second are six seconds, more than one five-second poll, so at
            // least one status check runs before the wait below.
            Engine.RunFrames(6 * 60);
            CreatorApp.Run(() => projects.projectPublishStatus == ProjectManager.ProjectPublishedStatus.RepublishRequired, "no republish asked");
            Assert.True(OMap.Get<MainMenus>().publishButton.gameObject.activeSelf && OMap.Get<MainMenus>().unpublishButton.gameObject.activeSelf);

            // The second password holds a space, &, + and #, which must come back unchanged in
            // both the window's label and the server's project.json.
            foreach (string password in new[] { "open sesame", "a&b+c #1" })
            {
                Publish(false, password);
                CreatorApp.Run(() => ((GameObject)CreatorStart.Get(window, "_privateSuccessUI")).activeSelf, "the project was not published with its password");
                Assert.Equal(password, ((Text)CreatorStart.Get(window, "_passwordLabel")).text);
                var record = JObject.Parse(CreatorApp.ServerFile(server, id, "project.json"));
                Assert.Equal((true, true, password), ((bool)record["Published"], (bool)record["IsPasswordProtected"], (string)record["ProjectPassword"]));
                window.Close();
            }

            OMap.Get<MainMenus>().unpublishButton.onClick.Invoke();
            CreatorApp.Run(() => projects.projectPublishStatus == ProjectManager.ProjectPublishedStatus.Unpublished && !CreatorApp.Shown(LoadingPopup.instance), "the project was not unpublished");
            Assert.False((bool)JObject.Parse(CreatorApp.ServerFile(server, id, "searchitem.json"))["published"]);
            // Unpublishing also removes the project's viewer.obj item from the server's data
            // folder, besides clearing the published flag.
            Assert.False(File.Exists(Path.Combine(server.DataFolder, "projects", id, "items", id + "viewer.obj")));

            Publish(true, "");
            CreatorApp.Run(() => projects.projectPublishStatus == ProjectManager.ProjectPublishedStatus.Published && !CreatorApp.Shown(LoadingPopup.instance), "the project was not published again");
            Assert.Empty(Engine.Exceptions);

            // The player downloads the published project and shows the text saved in the editor.
            Engine.Reset();
            // Both resets clear the editor's engine and static state, so the player starts from
            // only the project id, server URL and a new temporary folder.
            StaticState.Reset();
            PlayerStart.Create(id, server.Url, Directory.CreateTempSubdirectory("player-").FullName, LogLevel.Nothing);
            Assert.True(Engine.RunUntil(() => PlatformManager.activityStatus == EngineActivityStatus.Running, 30f), "the project did not play");
            Engine.RunFrames(3);
            // Only "Second version" passes, so the player must receive the last saved text rather
            // than the first published one.
            Assert.Contains(Object.FindObjectsOfType<Text2DObject>(), t => !t.isPrototype && t.GetComponent<Text>().text == "Second version");
            Assert.Empty(Engine.Exceptions);

            // Locked on the server, the project opened again keeps its publish buttons off after a save.
            string details = Path.Combine(server.DataFolder, "projects", id, "project.json");
            // The lock is set by text replacement on the server copy, so it takes effect only if
            // the file holds "Locked": false with exactly that spacing.
            File.WriteAllText(details, CreatorApp.ServerFile(server, id, "project.json").Replace("\"Locked\": false", "\"Locked\": true"));
            CreatorApp.Start(server);
            CreatorApp.LogIn();
            CreatorApp.OpenProject("Published");
            CreatorApp.Save();
            Assert.Equal((false, false), (OMap.Get<MainMenus>().publishButton.interactable, OMap.Get<MainMenus>().unpublishButton.interactable));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
