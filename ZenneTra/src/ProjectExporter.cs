/*
 * Builds a standalone headset player folder for the current project. It publishes the project,
 * copies a platform template from streaming assets, and adds the node library and a DLL. It then
 * asks a regional API for the viewer domain and downloads the project info and every project asset
 * into a cache folder with a JSON manifest. Finally it renames the template's Base executable and
 * data folder after the project and strips .meta files. Export runs this as a coroutine inside
 * _RunExport, which steps it by hand so that any exception, such as a failed web request, closes
 * the loading popup and shows an error dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using ZenneTra.Creator;

public class ProjectExporter : ExporterBase
{
    /// <summary>
    /// Template folder names under StreamingAssets/Export_Tools; HTCVive uses the first and any
    /// other headset type uses the second.
    /// </summary>
    private const string VIVE_BUILD = "Vive_Build";
    private const string OCULUS_BUILD = "Oculus_Build";
    

    public enum HeadsetType
    {
        HTCVive,
        OculusRift
    }

    /// <summary>
    /// Set to true before publishing and cleared by the publish callback; the export coroutine
    /// polls it once per frame to wait for the upload.
    /// </summary>
    private bool _isBusySaving;

    private HeadsetType _headsetType;
    private string _savePath;

    /// <summary>
    /// Format string whose {0} is filled with the region code of the region stored in PlayerPrefs;
    /// the response body is used as the viewer API domain.
    /// </summary>
    [SerializeField]
    private string _getViewerApiUrl = "https://viewer.example/api/systemmessages/getserver?country={0}";

    /// <summary>
    /// Returns immediately, and the export continues over later frames as a coroutine on this
    /// component.
    /// </summary>
    public void Export(HeadsetType headsetType, string savePath, string splashScreenPath, bool isSync)
    {
        StartCoroutine(_RunExport(_ExportCoroutine(headsetType, savePath, splashScreenPath, isSync)));
    }

    /// <summary>
    /// Calls MoveNext inside the try and yields outside it, because C# does not allow yield return
    /// inside a try block that has a catch clause. Each value the inner routine yields, such as a
    /// WWW or null, is passed on so Unity waits on it as if the inner routine ran directly. After
    /// an exception the routine ends without resuming the inner one.
    /// </summary>
    private IEnumerator _RunExport(IEnumerator export)
    {
        while (true)
        {
            bool hasNext;
            try
            {
                hasNext = export.MoveNext();
            }
            catch (System.Exception e)
            {
                hasNext = false;
                Debug.LogException(e);
                OMap.Get<PopupManager>().Hide(LoadingPopup.instance);
                OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(195, "An error occured while exporting, please make sure you are connected to the internet or try again later", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(63, "Ok", -1), null, null, TextAnchor.UpperCenter);
            }

            if (!hasNext)
                yield break;

            yield return export.Current;
        }
    }

    /// <summary>
    /// Yields null each frame while publishing and yields a WWW for each web request. Every other
    /// step runs synchronously within a single frame, so long copies block that frame.
    /// </summary>
    public IEnumerator _ExportCoroutine(HeadsetType headsetType, string savePath, string splashScreenSourcePath, bool isSync)
    {
        ProjectManager projectManager = OMap.Get<ProjectManager>();

        OMap.Get<PopupManager>().ShowPopup( LoadingPopup.instance );

        _headsetType = headsetType;
        string platformPath = headsetType == HeadsetType.HTCVive ? VIVE_BUILD : OCULUS_BUILD;
        // Normalises separators so the "/" concatenations below stay uniform; for example,
        // C:\Exports becomes C:/Exports.
        savePath = savePath.Replace("\\", "/");
        _savePath = savePath;
        // Same value as baseDestinationPath built later, so the splash copy and the final renames
        // act on the folder the template is copied into.
        string finalDestinationPath = savePath + "/" + projectManager.projectDetails.Name;



        string saveError = string.Empty;

        _isBusySaving = true;

        LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(245, "Publishing project", -1);

        ViewingYourEntitiWindow.forceHide = true;

        // The second argument is the inverse of IsPasswordProtected. The callback records the
        // request error and releases the wait loop below.
        projectManager.PublishCurrentProject( projectManager.projectDetails.ProjectPassword, !projectManager.projectDetails.IsPasswordProtected, (resultWWW) =>
        {

            saveError = resultWWW.error;
            _isBusySaving = false;
            ViewingYourEntitiWindow.forceHide = false;
        });

        

        while (_isBusySaving)
        {
            yield return null;
        }

        // A publish failure is reported here and the routine ends without throwing, so _RunExport
        // does not show a second dialog.
        if (!string.IsNullOrEmpty(saveError))
        {
            OMap.Get<PopupManager>().Hide(LoadingPopup.instance);
            OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(195, "An error occured while exporting, please make sure you are connected to the internet or try again later", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(63, "Ok", -1), null, null, TextAnchor.UpperCenter);
            Debug.Log(saveError);
            yield break;
        }

        OMap.Get<PopupManager>().ShowPopup(LoadingPopup.instance);

        LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(246, "Copying base folder...", -1);
        string baseSourcePath = Application.streamingAssetsPath + "/Export_Tools/" + platformPath;
        string baseDestinationPath = savePath + "/" + projectManager.projectDetails.Name;

        // Any earlier export with the same project name is removed, so the template is copied into
        // an empty folder.
        if (Directory.Exists(baseDestinationPath))
        {
            System.IO.Directory.Delete(baseDestinationPath, true);
        }

        DirectoryCopy(baseSourcePath, baseDestinationPath, true);

        Debug.Log("base source path = " + baseSourcePath + "/r/n base dest path = " + baseDestinationPath);

        LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(247, "Saving Node Library...", -1);
        string nodeLibrarySourcePath = FileUtility.nodeFilePath + FileUtility.nodeLibraryFile + FileUtility.nodeLibraryFileExtention;
        string nodeLibraryDestinationPath = baseDestinationPath + "/Base_Data/StreamingAssets/Libraries/" + OMap.Get<NodeLibrary>().version + "/NodeLibrary.nib";

        // File.Copy does not create folders, so the version-named library folder is created first;
        // overwrite is on for both this copy and the DLL copy.
        if (!Directory.Exists(baseDestinationPath + "/Base_Data/StreamingAssets/Libraries/" + OMap.Get<NodeLibrary>().version))
        {
            System.IO.Directory.CreateDirectory(baseDestinationPath + "/Base_Data/StreamingAssets/Libraries/" + OMap.Get<NodeLibrary>().version);
        }

        File.Copy(nodeLibrarySourcePath, nodeLibraryDestinationPath, true);

        Debug.Log("node lib source path = " + nodeLibrarySourcePath + "/r/n node lib dest path = " + nodeLibraryDestinationPath);


        LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(248, "Saving DLL...", -1);
        string dllSourcePath = Application.streamingAssetsPath + "/Export_Tools/GalvoVo.dll";
        string dllDestinationPath = baseDestinationPath + "/Base_Data/Managed/GalvoVo.dll";

        File.Copy(dllSourcePath, dllDestinationPath, true);

        Debug.Log("dll source path = " + dllSourcePath + "/r/n dll dest path = " + dllDestinationPath);



        // PlayerPrefs.GetInt returns 0 when the region key is missing, so the first entry of
        // regionList is used by default.
        string getViewerApiDomainUrl = string.Format(_getViewerApiUrl, OMap.Get<EditorSettings>().regionList[PlayerPrefs.GetInt("region")].regionCode);
        WWW www = new WWW(getViewerApiDomainUrl);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            // Thrown errors end the export through the catch in _RunExport, which hides the popup
            // and shows the generic error dialog.
            throw new System.Exception("Error when trying to get viewer api domain: " + www.error + " | " + www.url);
        }

        string viewerApiDomain = www.text;

        Debug.Log("Viewer api domain = " + viewerApiDomain);


        // this is not good, but we don't have good way of differenciating between the external dev server which requires the viewer server and the
        // actual one which the viewer server is not needed. Refactor if proved otherwise.
        if (OMap.Get<CommunicationManager>().serverType == CommunicationManager.ServerType.development)
        {
            viewerApiDomain = "http://dev-playerapi.example/";
        }

        LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(249, "Downloading project info...", -1);


        // The domain is prefixed directly to "api/...", so it is expected to end with a slash.
        string projectInfoUrl = string.Format("{0}api/project/getsearchitem?projectId={1}&deviceId={2}", viewerApiDomain, projectManager.projectID, SystemInfo.deviceUniqueIdentifier);
        string projectInfoDestinationPath = baseDestinationPath + "/Base_Data/StreamingAssets/ProjectInfo";

        www = new WWW(projectInfoUrl);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            throw new System.Exception("Failed to get project info from the internet: " + www.error + " | " + www.url);
        }

        System.IO.File.WriteAllText(projectInfoDestinationPath, www.text);

        Debug.Log("project info dest path = " + projectInfoDestinationPath);

        LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(250, "Copying splash screen...", -1);

        // The splash image is optional; a null or empty path skips this step.
        if (!string.IsNullOrEmpty(splashScreenSourcePath))
        {
            string splashScreenDestinationPath = finalDestinationPath + "/Base_Data/StreamingAssets/Splash";
            File.Copy(splashScreenSourcePath, splashScreenDestinationPath, true);

            Debug.Log("splash source path = " + splashScreenSourcePath + "/r/n splash dest path = " + splashScreenDestinationPath);
        }

        LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(251, "Writing synchronization settings file...", -1);
        string syncDestinationPath = baseDestinationPath + "/Base_Data/StreamingAssets/Sync";
        // Written as the bool's text, a comma, then the domain; for example, isSync true with
        // domain D/ gives "True,D/".
        File.WriteAllText(syncDestinationPath, isSync + "," + viewerApiDomain);

        Debug.Log("sync dest path = " + syncDestinationPath);

        LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(252, "Downloading project assets...", -1);
		string projectDataUrl = viewerApiDomain + string.Format("api/project/getprojectdatainfoplayer?id={0}&os={1}&deviceid={2}&uversion=5&developerToken={3}&isMp4=true", OMap.Get<ProjectManager>().projectID, "windows", SystemInfo.deviceUniqueIdentifier, OMap.Get<ProjectManager>().projectDetails.DeveloperToken );
        www = new WWW(projectDataUrl);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            throw new System.Exception("Error when trying to get project data: " + www.error);
        }

        // The deserialised manifest is later written back to disk with each item's storage fields
        // filled in; its id is replaced by the local project ID.
        AssetManager.ProjectData projectData = JsonConvert.DeserializeObject<AssetManager.ProjectData>(www.text);
        projectData.id = OMap.Get<ProjectManager>().projectID;

        string cachePath = _savePath + "/" + OMap.Get<ProjectManager>().projectDetails.Name + "/Base_Data/StreamingAssets/cache/" + OMap.Get<ProjectManager>().projectID;

        // The project's cache folder is recreated empty, so no asset from a previous export
        // remains.
        if (Directory.Exists(cachePath))
        {
            System.IO.Directory.Delete(cachePath, true);
        }

        System.IO.Directory.CreateDirectory(cachePath);

        // Assets are fetched one at a time. A failed download is logged and skipped, leaving that
        // item's storage fields unset in the manifest, and the export continues.
        foreach (AssetManager.ProjectItem item in projectData.items)
        {
            www = new WWW(item.link);

            yield return www;
            
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Error when trying to download project item " + item.itemName + " | " + item.itemID + " | " + www.url);
            }
            else
            {

               
                // The file name is the item ID plus its type, except that .ogv is stored as .ogg:
                // itemID 42 with .ogv gives 42.ogg, and with .png gives 42.png. The same rule
                // builds storageLink below.
                string saveFilePath = cachePath + "/" + item.itemID + (item.itemType != ".ogv" ? item.itemType : ".ogg");

                // Rejects a name that resolves outside the cache folder, for example a type
                // containing "/../", and skips that item.
                if (!IsInsideFolder(cachePath, saveFilePath))
                {
                    Debug.LogError("Invalid file name for project item " + item.itemName + " | " + item.itemID + " | " + item.itemType);
                    continue;
                }

                System.IO.File.WriteAllBytes(saveFilePath, www.bytes);

                // Stored relative to StreamingAssets, for example /cache/<projectID>/42.png,
                // matching where the bytes were just written.
                item.storageLink = "/cache/" + OMap.Get<ProjectManager>().projectID + "/" + item.itemID + (item.itemType != ".ogv" ? item.itemType : ".ogg");
                item.savedToDisk = true;
                item.downloadProgress = 1;
                item.projectId = OMap.Get<ProjectManager>().projectID;

                Debug.Log("Downloaded " + item.itemName + " to " + item.storageLink);
            }
        }

        Debug.Log("Finished downloading project files");

        string cacheFilePath = cachePath + "/cache.obj"; 
        // cache.obj holds the manifest as it stands after the loop, so only items saved in this
        // run carry savedToDisk and a storageLink.
        File.WriteAllText(cacheFilePath, JsonConvert.SerializeObject(projectData));
        Debug.Log("Wrote cache file to disk at " + cacheFilePath);

        LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(253, "Renaming folders...", -1);
        Debug.Log("base dest path = " + baseDestinationPath + "/r/n final dest path = " + finalDestinationPath);

        // Renaming Base.exe and Base_Data to the project name comes last, because every path built
        // above still refers to Base_Data.
        string exeSourcePath = finalDestinationPath + "/Base.exe";
        string exeDestinationPath = finalDestinationPath + "/" + projectManager.projectDetails.Name + ".exe";

        File.Move(exeSourcePath, exeDestinationPath);

        Debug.Log("exe source path = " + exeSourcePath + "/r/n exe dest path = " + exeDestinationPath);

        string dataSourcePath = finalDestinationPath + "/Base_Data";
        string dataDestinationPath = finalDestinationPath + "/" + projectManager.projectDetails.Name + "_Data";

        Directory.Move(dataSourcePath, dataDestinationPath);

        Debug.Log("data source path = " + dataSourcePath + "/r/n data dest path = " + dataDestinationPath);


        LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(254, "Deleting meta files...", -1);
        // Runs on the renamed folder and removes .meta files from anywhere in the exported tree.
        DeleteMetaFiles(finalDestinationPath);

        OMap.Get<AnalyticsWebController>().NotifyHeadsetExport(OMap.Get<ProjectManager>().projectID, headsetType.ToString(), null);

        Application.OpenURL("file://" + finalDestinationPath);

        OMap.Get<PopupManager>().Hide(LoadingPopup.instance);
        OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(196, "Finised exporting", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(197, "Finished exporting project to:\n", -1) + finalDestinationPath, OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(63, "Ok", -1), null, null, TextAnchor.UpperCenter);

        Debug.Log("Project exported to " + finalDestinationPath);
    }

    /// <summary>
    /// Deletes the destination before checking that the source exists. It then copies files without
    /// overwrite, which cannot collide because the folder was just deleted, and recurses into
    /// subfolders when copySubDirs is true; each recursive call likewise deletes its own target
    /// first.
    /// </summary>
    private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs = true)
    {
        if (Directory.Exists(destDirName))
        {
            System.IO.Directory.Delete(destDirName, true);
        }

        DirectoryInfo dir = new DirectoryInfo(sourceDirName);
        // If the source directory does not exist, throw an exception.
        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException(
                "Source directory does not exist or could not be found: "
                + sourceDirName);
        }

        DirectoryInfo[] dirs = dir.GetDirectories();
        
        // If the destination directory does not exist, create it.
        if (!Directory.Exists(destDirName))
        {
            Directory.CreateDirectory(destDirName);
        }


        // Get the file contents of the directory to copy.
        FileInfo[] files = dir.GetFiles();

        foreach (FileInfo file in files)
        {
            // Create the path to the new copy of the file.
            string temppath = Path.Combine(destDirName, file.Name);

            // Copy the file.
            file.CopyTo(temppath, false);
        }

        // If copySubDirs is true, copy the subdirectories.
        if (copySubDirs)
        {

            foreach (DirectoryInfo subdir in dirs)
            {
                // Create the subdirectory.
                string temppath = Path.Combine(destDirName, subdir.Name);

                // Copy the subdirectories.
                DirectoryCopy(subdir.FullName, temppath, copySubDirs);
            }
        }
    }

    /// <summary>
    /// Resolves both paths and adds exactly one trailing separator to the base, so a sibling such
    /// as cache/123 does not pass as inside cache/12; the comparison ignores case.
    /// </summary>
    private static bool IsInsideFolder(string baseFolder, string path)
    {
        string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Searches every subfolder. The extension check keeps only files whose extension is exactly
    /// .meta, and attributes are reset so read-only files can be deleted.
    /// </summary>
    private void DeleteMetaFiles(string directoryPath)
    {
        DirectoryInfo info = new DirectoryInfo(directoryPath);
        FileInfo[] fileInfo = info.GetFiles("*.meta", SearchOption.AllDirectories);
        for (int i = 0; i < fileInfo.Length; i++)
        {
            if (fileInfo[i].Extension != ".meta")
                continue;
            fileInfo[i].Attributes = FileAttributes.Normal;
            File.Delete(fileInfo[i].FullName);



        }
    }

    private void ForcePublish(object o)
    {
        OMap.Get<ProjectManager>().OpenPublishProjectWindow();
    }


    private void PublishHandler()
    {
        OMap.Get<ProjectManager>().onProjectPublished -= PublishHandler;
        _isBusySaving = false;

        OMap.Get<ExportProgress>().ShowPublish(false);
    }
}
