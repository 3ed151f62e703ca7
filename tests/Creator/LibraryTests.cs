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
    // C10 from the Creator's start: in the library, files from the user's disk are uploaded through the file browser, a folder is
    // made and renamed, a file renamed and another deleted; the uploaded picture is shown by a 2D image widget and the project saved.
    [Collection("server")]
    public class LibraryTests
    {
        readonly ServerFixture server;
        public LibraryTests(ServerFixture server) { this.server = server; }

        static LibraryManager Library { get { return OMap.Get<LibraryManager>(); } }

        static ExplorerButton Listed(string name)
        {
            return Library.fileExplorer.grid.GetComponentsInChildren<ExplorerButton>().SingleOrDefault(b => b.nameText.text.StartsWith(name));
        }

        // The upload button's file browser: the folder typed in its address bar, a file clicked, Upload pressed.
        internal static void Upload(string folder, string file)
        {
            int count = Library.assets.Count;
            Library.OpenFileBrowser();
            CreatorApp.PickFile(folder, file);
            CreatorApp.Run(() => Library.assets.Count == count + 1 && Listed(Path.GetFileNameWithoutExtension(file)) != null, file + " was not uploaded");
        }

        // The name field of the selected file's or folder's settings: typed in, then left.
        static void Rename(string name, string newName)
        {
            Listed(name).OnClickCallback();
            SettingsBase settings = Library.fileSettings.settingsObject;
            settings.nameInputField.text = newName;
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
            CreatorApp.Run(() => Listed(newName) != null && !CreatorApp.Shown(LoadingPopup.instance), name + " was not renamed");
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
            Assert.Equal(new[] { ("logo.png", AssetType.Image), ("points.csv", AssetType.Text) }, Library.assets.Values.Select(a => (a.name, a.assetType)).OrderBy(a => a));

            Library.CreateFolder();
            var dialog = CreatorApp.Open<BinaryChooseTextboxWindow>();
            dialog.textBox.text = "Pictures";
            dialog.InvokeCallback1();
            CreatorApp.Run(() => Listed("Pictures") != null, "the folder was not made");
            Rename("Pictures", "Photos");
            Rename("logo", "brand");

            // points.csv is selected and deleted from the edit menu, after confirming.
            Listed("points").OnClickCallback();
            OMap.Get<MainMenus>().OnDeleteButtonClicked();
            CreatorApp.Open<BinaryChooseWindow>().InvokeCallback1();
            CreatorApp.Run(() => Library.assets.Count == 1 && Listed("points") == null && !CreatorApp.Shown(LoadingPopup.instance), "the file was not deleted");

            CreatorApp.Run(() => { try { return Saved(server, id, "library.json").ToString().Contains("brand.png"); } catch (Exception) { return false; } }, "the server did not keep the rename");
            var library = Saved(server, id, "library.json");
            Assert.Equal("Photos", (string)library["Dirs"].Single()["DirName"]);
            Assert.Equal("brand.png", (string)library["Files"].Single()["FileName"]);
            string imageId = (string)library["Files"][0]["FileId"];
            Assert.Equal(new[] { "brand.png" }, Saved(server, id, "items.json")["items"].Select(i => (string)i["itemName"]).Where(n => n != null));

            // The scene editor: a 2D image shows the uploaded picture.
            main.sceneEditorTab.isOn = true;
            Engine.RunFrames(1);
            var image = CreatorApp.AddWidget<Widget2DImage>(600, 400);
            CreatorApp.ChooseAsset("image", "image", "brand.png");
            CreatorApp.Run(() => image.GetComponent<RawImage>().texture != null && image.GetComponent<RawImage>().texture.width == 32, "the picture is not shown");
            CreatorApp.Save();
            var widget = Saved(server, id, "projectdata.json")["scenes"][0]["widgetsOnStage"].Single(w => (string)w["widgetType"] == "Widget2DImage");
            Assert.Equal(imageId, (string)widget["properties"].Single(c => (string)c["categoryName"] == "image")["properties"][0]["data"]["mainData"]);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
