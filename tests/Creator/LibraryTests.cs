using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenneTra;
using ZenneTra.Library;

namespace Tests
{
    // From the Creator's start: in the library, files from the user's disk are uploaded through the file browser, a folder is
    // made and renamed, a file renamed and another deleted; the uploaded picture is shown by a 2D image widget and the project saved.
    [Collection("server")]
    public class LibraryTests
    {
        readonly ServerFixture server;
        public LibraryTests(ServerFixture server) { this.server = server; }

        static LibraryManager Library { get { return OMap.Get<LibraryManager>(); } }

        static ExplorerButton Listed(string name)
        {
            // Matches by prefix, so a name without its extension finds the file. SingleOrDefault
            // gives null when nothing matches and throws when two entries share the prefix, so
            // names listed together in one test must not start alike.
            return Library.fileExplorer.grid.GetComponentsInChildren<ExplorerButton>().SingleOrDefault(b => b.nameText.text.StartsWith(name));
        }

        // The upload button's file browser: the folder typed in its address bar, a file clicked, Upload pressed.
        internal static void Upload(string folder, string file)
        {
            // The count is taken before the browser opens, so the wait can tell that exactly one
            // new asset arrived.
            int count = Library.assets.Count;
            Library.OpenFileBrowser();
            CreatorApp.PickFile(folder, file);
            // Both must hold: the asset is known and its button is listed, without its extension.
            CreatorApp.Run(() => Library.assets.Count == count + 1 && Listed(Path.GetFileNameWithoutExtension(file)) != null, file + " was not uploaded");
        }

        // A file of the user's own with this text, written to a new folder and uploaded from the library tab.
        internal static void Upload(MainManager main, string file, string text)
        {
            // A new folder on each call keeps uploads with the same file name from meeting on
            // disk.
            string disk = Directory.CreateTempSubdirectory("upload-").FullName;
            File.WriteAllText(Path.Combine(disk, file), text);
            main.libraryTab.isOn = true;
            // One frame lets the tab switch take effect before the browser is opened.
            Engine.RunFrames(1);
            Upload(disk, file);
        }

        // The name field of the selected file's or folder's settings: typed in, then left (the caller waits).
        static void Rename(string name, string newName)
        {
            // The click selects the entry, which puts its settings into fileSettings.
            Listed(name).OnClickCallback();
            SettingsBase settings = Library.fileSettings.settingsObject;
            settings.nameInputField.text = newName;
            // Folders and files are renamed through different calls, chosen by the settings
            // object's type.
            if (settings is FolderSetting)
            {
                settings.ChangeFolderName();
                settings.EndEditFolderName();
            }
            else
            {
                settings.ChangeFileName();
                settings.EndEditFileName();
            }
        }

        static JObject Saved(ServerFixture server, string id, string file) { return JObject.Parse(CreatorApp.ServerFile(server, id, file)); }

        [Fact]
        public void UploadFolderRenameDeleteAndUseAnImage()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            string id = CreatorApp.CreateProject("Library job").projectID;
            string disk = Directory.CreateTempSubdirectory("pictures-").FullName;
            File.WriteAllBytes(Path.Combine(disk, "logo.png"), TestAssets.Png(32, 32));
            File.WriteAllText(Path.Combine(disk, "points.csv"), "x,y,z\n1,2,3\n");
            main.libraryTab.isOn = true;
            Engine.RunFrames(1);

            Upload(disk, "logo.png");
            Upload(disk, "points.csv");
            // The tuples are sorted, so the assets' own order does not matter.
            Assert.Equal(new[] { ("logo.png", AssetType.Image), ("points.csv", AssetType.Text) }, Library.assets.Values.Select(a => (a.name, a.assetType)).OrderBy(a => a));

            Library.CreateFolder();
            var dialog = CreatorApp.Open<BinaryChooseTextboxWindow>();
            dialog.textBox.text = "Pictures";
            dialog.InvokeCallback1();
            CreatorApp.Run(() => Listed("Pictures") != null, "the folder was not made");
            // In the same frame, the folder and logo.png are renamed and points.csv is deleted from the edit menu, after confirming.
            Rename("Pictures", "Photos");
            Rename("logo", "brand");
            Listed("points").OnClickCallback();
            OMap.Get<MainMenus>().OnDeleteButtonClicked();
            CreatorApp.Open<BinaryChooseWindow>().InvokeCallback1();
            // The loading popup must be gone as well, so the work it covered has ended before the
            // server is read.
            CreatorApp.Run(() => Library.assets.Count == 1 && Listed("Photos") != null && Listed("brand") != null && Listed("points") == null
                && !CreatorApp.Shown(LoadingPopup.instance), "the changes were not made");

            // The server kept all three (a rename is not answered to the Creator: it is awaited on the server).
            Func<string> kept = () => { try { return Saved(server, id, "library.json").ToString(); } catch (Exception) { return ""; } };
            // kept gives "" while the file cannot be fetched or parsed, so the wait keeps polling
            // instead of failing.
            CreatorApp.Run(() => kept() is var l && l.Contains("Photos") && l.Contains("brand.png") && !l.Contains("points.csv"), "the server did not keep the changes");
            var library = Saved(server, id, "library.json");
            Assert.Equal("Photos", (string)library["Dirs"].Single()["DirName"]);
            Assert.Equal("brand.png", (string)library["Files"].Single()["FileName"]);
            // Only one file is left at this point (Single above), so index 0 is brand.png.
            string imageId = (string)library["Files"][0]["FileId"];
            // Items without an itemName are left out.
            Assert.Equal(new[] { "brand.png" }, Saved(server, id, "items.json")["items"].Select(i => (string)i["itemName"]).Where(n => n != null));
            File.WriteAllBytes(Path.Combine(disk, "chime.aiff"), TestAssets.Wav());
            Upload(disk, "chime.aiff");
            // Only the name is typed; the saved name keeps the .aiff extension.
            Rename("chime", "bell");
            CreatorApp.Run(() => kept().Contains("bell."), "the server did not rename chime.aiff");
            Assert.Equal("bell.aiff", (string)Saved(server, id, "library.json")["Files"].Single(f => ((string)f["FileName"]).StartsWith("bell"))["FileName"]);

            // The scene editor: a 2D image shows the uploaded picture.
            main.sceneEditorTab.isOn = true;
            Engine.RunFrames(1);
            var image = CreatorApp.AddWidget<Widget2DImage>(600, 400);
            CreatorApp.ChooseAsset("image", "image", "brand.png");
            // A width of 32 is the 32×32 PNG written at the start.
            CreatorApp.Run(() => image.GetComponent<RawImage>().texture != null && image.GetComponent<RawImage>().texture.width == 32, "the picture is not shown");
            CreatorApp.Save();
            var widget = Saved(server, id, "projectdata.json")["scenes"][0]["widgetsOnStage"].Single(w => (string)w["widgetType"] == "Widget2DImage");
            // The widget stores the file's id, not its name, so the rename above does not break
            // it.
            Assert.Equal(imageId, (string)widget["properties"].Single(c => (string)c["categoryName"] == "image")["properties"][0]["data"]["mainData"]);
            Assert.Empty(Engine.Exceptions);
        }

        // A model's animation lines, sent by Reprocess, come back (from the model's bundle) when it is clicked after the library has reloaded.
        [Fact]
        public void ReprocessAModelsAnimations()
        {
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            CreatorApp.CreateProject("Animations job");
            Upload(main, "walker.obj", "o walker\nv 0 0 0\n");

            Listed("walker").OnClickCallback();
            var settings = (ModelSettings)Library.fileSettings.settingsObject;
            CreatorApp.Run(() => CreatorApp.Shown(settings), "the model was not shown");
            // Each entry is name, first frame, last frame, loop.
            foreach (var (name, first, last, loop) in new[] { ("walk", "1", "20", true), ("wave", "21", "30", false) })
            {
                settings.OnPlusButtonClick();
                // Last() is the line that the plus button just added.
                AnimationLine line = settings.grid.GetComponentsInChildren<AnimationLine>().Last();
                line.nameTextField.text = name;
                line.startingFrameTextField.text = first;
                line.endingFrameTextField.text = last;
                line.loopToggle.isOn = loop;
            }
            // The version is read before Reprocess, so the reload is seen as a changed version
            // together with readyToUse.
            string version = Library.assets.Values.Single().version;
            settings.ReprocessButton.onClick.Invoke();
            CreatorApp.Run(() => Library.assets.Values.Single() is var a && a.version != version && a.status == DataAsset.StatusType.readyToUse, "the library did not reload");

            Listed("walker").OnClickCallback();
            // Settings are fetched again after the reload instead of reusing the earlier object.
            settings = (ModelSettings)Library.fileSettings.settingsObject;
            CreatorApp.Run(() => CreatorApp.Shown(settings) && settings.grid.GetComponentsInChildren<AnimationLine>().Length == 2, "the animations did not come back");
            Assert.Equal(new[] { "walk 1 20 True", "wave 21 30 False" }, settings.grid.GetComponentsInChildren<AnimationLine>()
                .Select(l => $"{l.nameTextField.text} {l.startingFrameTextField.text} {l.endingFrameTextField.text} {l.loopToggle.isOn}"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
