/*
 * Runs a Vive export through the Creator's windows against the test server, then inspects the
 * folder written to disk. Copied files are compared with the running program's own files, and the
 * project id and cached viewer data are read back as JSON. The last check waits for the server's
 * creator.jsonl log to report the headset.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZenneTra;

namespace Tests
{
    // A VR project exported for the HTC Vive: the export window, the folder chosen in the file browser, and the player build folder
    // that ProjectExporter makes (renamed executable and data folder, node library, runtime, project info, sync file, cached items).
    [Collection("server")]
    public class ExportTests
    {
        readonly ServerFixture server;
        public ExportTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void ExportAViveBuild()
        {
            CreatorApp.Start(server);
            CreatorApp.LogIn();
            string id = CreatorApp.CreateProject("Vive tour").projectID;
            SaveProjectTests.AddText("In the headset");
            string target = Directory.CreateTempSubdirectory("export-").FullName;

            OMap.Get<MainMenus>().OpenHTCExport();
            ExportProjectWindow window = CreatorApp.Open<ExportProjectWindow>();
            // The Vive toggle, a private field read through CreatorStart.Get, is already on when
            // the window is opened from the HTC menu entry.
            Assert.True(((UnityEngine.UI.Toggle)CreatorStart.Get(window, "_viveToggle")).isOn);
            window.OnExportClick();
            CreatorApp.Open<BinaryChooseWindow>().InvokeCallback1(); // the upload agreement, asked once
            FileBrowserWindow browser = CreatorApp.Open<FileBrowserWindow>();
            // The path is typed into the address bar and applied through OnAddressBarChange before
            // Confirm picks that folder.
            browser.addressBar.text = target;
            browser.OnAddressBarChange();
            browser.Confirm();
            // The export ends with an alert, so the test waits for one and then checks its text.
            CreatorApp.Run(() => CreatorApp.Alert() != null, "the export did not finish");
            Assert.StartsWith("Finished exporting project to:", CreatorApp.Alert());

            // The build folder, the executable and the data folder all take the project's name.
            string build = Path.Combine(target, "Vive tour"), data = Path.Combine(build, "Vive tour_Data"), assets = Path.Combine(data, "StreamingAssets");
            Assert.True(File.Exists(Path.Combine(build, "Vive tour.exe")));
            // The executable is renamed, so no Base.exe is left beside it.
            Assert.False(File.Exists(Path.Combine(build, "Base.exe")));
            // The exported GalvoVo.dll must be byte for byte the assembly the test is running.
            Assert.Equal(File.ReadAllBytes(typeof(GalvoVo.PlatformManager).Assembly.Location), File.ReadAllBytes(Path.Combine(data, "Managed", "GalvoVo.dll")));
            Assert.Equal(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Libraries", "0.001", "NodeLibrary.nib")),
                File.ReadAllText(Path.Combine(assets, "Libraries", "0.001", "NodeLibrary.nib")));
            Assert.Equal(id, (string)JObject.Parse(File.ReadAllText(Path.Combine(assets, "ProjectInfo")))["projectId"]);
            // The Sync file is "False," followed by the server address with a trailing slash.
            Assert.Equal("False," + server.Url + "/", File.ReadAllText(Path.Combine(assets, "Sync")));
            var cache = JObject.Parse(File.ReadAllText(Path.Combine(assets, "cache", id, "cache.obj")));
            // The cache entry for viewer.obj links to /cache/{id}/{id}viewer.obj, the file read
            // next.
            Assert.Equal("/cache/" + id + "/" + id + "viewer.obj", (string)cache["items"].Single(i => (string)i["itemType"] == "viewer.obj")["storageLink"]);
            // The cached viewer data carries the label text typed into the scene.
            Assert.Contains("In the headset", File.ReadAllText(Path.Combine(assets, "cache", id, id + "viewer.obj")));
            string log = Path.Combine(server.DataFolder, "log", "creator.jsonl");
            CreatorApp.Run(() => File.Exists(log) && File.ReadAllText(log).Contains("\"headset\":\"HTCVive\""), "the headset export was not reported");
            Assert.Empty(Engine.Exceptions);
        }
    }
}
