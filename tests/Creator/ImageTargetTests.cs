using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZenneTra;
using ZenneTra.ImageTargetLibrary;

namespace Tests
{
    // From the Creator's start, in an AR project: the image target library (from the menu) lists the user's targets; two pictures
    // are uploaded as targets, assigned to the project, one deleted after confirming, the other unassigned, assigned again and previewed
    // on the stage's floor; the project is saved with its target on the server.
    [Collection("server")]
    public class ImageTargetTests
    {
        readonly ServerFixture server;
        public ImageTargetTests(ServerFixture server) { this.server = server; }

        static ImageTargetLibrary Library { get { return OMap.Get<ImageTargetLibrary>(); } }

        // The target shown with the picture of this width, in the project's list or the library's.
        static ImageTargetLibraryElement Listed(int width)
        {
            // Targets are told apart by picture width (64 and 48); Single throws if none or two
            // match.
            return Library.GetComponentsInChildren<ImageTargetLibraryElement>().Single(e => e.currentTexture != null && e.currentTexture.width == width);
        }

        /// <summary>
        /// An assigned target is listed under "_projectElementsParent"; any other parent means the
        /// library's list.
        /// </summary>
        static bool IsAssigned(int width) { return Listed(width).transform.parent.name == "_projectElementsParent"; }

        // Waits until the library has listed again (after an upload, assignment or deletion) and shows every picture.
        static void WaitForList(int count)
        {
            // Done only when the popup is gone, the count matches and every element has its
            // picture, since Listed needs the textures.
            CreatorApp.Run(() => !CreatorApp.Shown(LoadingPopup.instance) && Library.imageTargets.Count == count
                && Library.GetComponentsInChildren<ImageTargetLibraryElement>().Count(e => e.currentTexture != null) == count, "the targets are not listed");
        }

        static void Upload(string folder, string file)
        {
            // The expected count is read before the click: one more than now.
            int count = Library.imageTargets.Count + 1;
            Library.OnUploadButtonClick();
            CreatorApp.PickFile(folder, file);
            WaitForList(count);
        }

        // Clicks the target, then the assign or unassign button.
        static void Assign(int width, bool assign)
        {
            Listed(width).OnClick();
            if (assign) Library.OnSetTargetButtonClicked(); else Library.OnUnsetTargetButtonClicked();
            CreatorApp.Run(() => IsAssigned(width) == assign, "the target was not " + (assign ? "assigned" : "unassigned"));
        }

        [Fact]
        public void UploadAssignUnassignDeleteAndPreview()
        {
            CreatorApp.Start(server);
            CreatorApp.LogIn();
            string id = CreatorApp.CreateProject("Image target job", ar: true).projectID;
            string disk = Directory.CreateTempSubdirectory("targets-").FullName;
            File.WriteAllBytes(Path.Combine(disk, "poster.png"), TestAssets.Png(64, 64));
            File.WriteAllBytes(Path.Combine(disk, "flyer.png"), TestAssets.Png(48, 48));

            OMap.Get<MainMenus>().OpenImageTarget();
            Assert.True(CreatorApp.Shown(Library));
            int listed = Library.imageTargets.Count; // the user's targets, as the server lists them
            // The library lists exactly the target files in the server's imagetargets folder, none
            // if the folder is absent.
            Assert.Equal(Directory.Exists(Path.Combine(server.DataFolder, "imagetargets")) ? Directory.GetFiles(Path.Combine(server.DataFolder, "imagetargets"), "*.json").Length : 0, listed);
            Upload(disk, "poster.png");
            Upload(disk, "flyer.png");
            // Uploading alone assigns neither target.
            Assert.False(IsAssigned(64) || IsAssigned(48));

            Assign(64, true);
            Assign(48, true);
            Listed(48).OnDeleteButtonClick();
            CreatorApp.Open<BinaryChooseWindow>().InvokeCallback1(); // it is assigned to a project: deleted after confirming
            // With flyer deleted, the list holds the user's earlier targets plus poster.
            WaitForList(listed + 1);
            Assign(64, false);
            Assign(64, true);
            // Unassigning and assigning poster again leaves it as the one assigned target.
            Assert.Single(Library.assignedImageTargets);

            // The assigned target previewed on the stage's floor.
            Listed(64).OnClick();
            Library.PreviewSelectedImageTargetInScene();
            CreatorApp.Run(() => OMap.Get<ImageTargetQuad>().GetComponent<Renderer>().material.mainTexture is Texture2D t && t.width == 64, "the target is not previewed");
            // Previewing closes the library.
            Assert.False(CreatorApp.Shown(Library));

            CreatorApp.Save();
            // Only the saved user's targets that list this project count; exactly one must.
            var targets = Directory.GetFiles(Path.Combine(server.DataFolder, "imagetargets"), "*.json").Select(f => JObject.Parse(File.ReadAllText(f)))
                .Where(t => (string)t["Owner"] == ServerFixture.User && t["ProjectList"].Any(p => (string)p == id)).ToArray();
            Assert.Equal(Library.assignedImageTargets.Single().Id, (string)targets.Single()["Id"]);
            // In a PNG, bytes 16 to 19 hold the width big-endian, so byte 19 is 64: the stored
            // file is the uploaded poster.
            Assert.Equal(64, File.ReadAllBytes(Path.Combine(server.DataFolder, "imagetargets", (string)targets[0]["File"]))[19]);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
