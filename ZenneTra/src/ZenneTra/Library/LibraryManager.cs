/*
 * Manages the project's media library in the editor. It downloads the library listing and project
 * data, rebuilds a LibraryFolder tree and an id-to-DataAsset map from them, and hands the tree to
 * the Explorer for display. The selection lives in SelectedAssets, which is refreshed from the
 * explorer after each click and restored by id across rebuilds. Create, delete and move requests
 * go to the server, and their callbacks then download the library again to rebuild local state.
 * Initialize sets the singleton and creates the map, so it has to run before the other members are
 * used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using ZenneTra.Library;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UnityEngine.Networking;
using Creator.Localisation;
using Newtonsoft.Json;

namespace ZenneTra.Library
{
    public class LibraryManager : MonoBehaviour
    {   

        /// <summary>
        /// Set by Initialize; callbacks in this file reach the manager through it or through OMap.
        /// </summary>
        public static LibraryManager instance;
        /// <summary>
        /// Every loaded asset keyed by file id; LoadLibrary fills it and Clear empties it, and Add
        /// throws if the same id appears twice.
        /// </summary>
        private Dictionary<string, DataAsset> _assets;
        /// <summary>
        /// Seconds within which a second click on the same folder counts as a double click and
        /// opens that folder.
        /// </summary>
        private const float TIME_FOR_DOUBLE_CLICK = 0.5f;
        /// <summary>
        /// Increased by frame time in Update and reset to zero on each folder click; starting at
        /// the threshold makes the very first click a single click.
        /// </summary>
        private float _timeSinceLastClick;
        /// <summary>
        /// Folder button from the previous folder click, compared in SelectFolder to recognise a
        /// double click.
        /// </summary>
        private ExplorerButton _lastFolder = null;
        private LibraryFolder _moveFolderClipboard;

        public FileBrowserWindow fileBrowser { get; set; }
        public LibraryFolder library;
        public Explorer fileExplorer;
        public FileSettings fileSettings;

        public LibraryFolder moveFolderClipboard { get; set; }

        /// <summary>
        /// Explorer buttons currently selected; it is replaced by a fresh set from the explorer
        /// after every click and read by delete, download and LoadLibrary.
        /// </summary>
        public HashSet<ExplorerButton> SelectedAssets = new HashSet<ExplorerButton>();
        [HideInInspector]
        public bool isDownloadingLibrary;

        /// <summary>
        /// Anchor index for shift-click range selection; only a plain click moves it.
        /// </summary>
        private int _selectionStartIndex = 0;

        /// <summary>
        /// Returns a copy, so callers can change it without touching the manager's map; each read
        /// allocates a new dictionary.
        /// </summary>
        public Dictionary<string, DataAsset> assets { get { return new Dictionary<string, DataAsset>(_assets); } }

        public void Initialize()
        {
            instance = this;
            library = new LibraryFolder("Library");
            _assets = new Dictionary<string, DataAsset>();
            _timeSinceLastClick = TIME_FOR_DOUBLE_CLICK;
        }

        private void Update()
        {
            _timeSinceLastClick += Time.deltaTime;
        }

        public void OpenFileBrowser()
        {
            // Files chosen in the browser are uploaded into the folder the explorer currently
            // shows.
            var popup = PopupManager.instance.CreatePopup<FileBrowserWindow>(true);
            popup.OpenFileBrowser((selectedFiles) =>
            {
                OMap.Get<FilesWebController>().UploadFiles(selectedFiles, fileExplorer.currentFolder);
            }, null, false, string.Empty);
        }

        public void DeleteButtonCallback()
        {
            // With nothing selected, no confirmation dialog is shown.
            if (SelectedAssets.Count == 0)
            {
                return;
            }
            // Yes calls DeleteFileConfirmed; No has no callback.
            PopupManager.instance.ShowBinaryChooseDialog(OMap.Get<LocalisationDatabase>().Get(207, "Delete file", -1), OMap.Get<LocalisationDatabase>().Get(208, "Are you sure you want to delete these files? \nThis may result in broken Scene object. \n<color=red>Warning: This action can not be undone!</color>", -1), OMap.Get<LocalisationDatabase>().Get(209, "Yes", -1), OMap.Get<LocalisationDatabase>().Get(210, "No", -1), DeleteFileConfirmed, null, "#8D4545", "#55832B");
        }

        public void DeleteFileConfirmed(object param)
        {
            Tooltip[] tooltips = FindObjectsOfType<Tooltip>();
            foreach (Tooltip tooltip in tooltips)
            {
                tooltip.Hide(true);
            }
            PopupManager.instance.ShowPopup(LoadingPopup.instance);
            LoadingPopup.instance.Label.text = OMap.Get<LocalisationDatabase>().Get(233, "Deleting files", -1);
            // The server deletes every selected file and folder. The callback clears the preview
            // and settings panel, downloads the library again, hides the loading popup, empties
            // the selection and sets the explorer scrollbar to 1.
            OMap.Get<FilesWebController>().DeleteFilesAndDirectories(SelectedAssets, () =>
                {
                    Preview.instance.ClearPreview();
                    FileSettings.instance.Clear();
                    Debug.Log("Delete done");
                    OMap.Get<LibraryManager>().DownloadLibrary(OMap.Get<ProjectManager>().projectID);
                    PopupManager.instance.Hide(LoadingPopup.instance);
                    instance.SelectedAssets.Clear();
                    Scrollbar scrollBar = MainManager.instance.libraryModule.fileExplorer.GetComponentInChildren<Scrollbar>();
                    scrollBar.value = 1;
                }
            );
        }

        public DataAsset GetAsset(string assetID)
        {
            // A null or unknown id returns null instead of throwing.
            if (assetID != null && _assets.ContainsKey(assetID))
            {
                return _assets[assetID];
            }
            return null;
        }

        public void RemoveAsset(string assetID)
        {
            Debug.Log("attempting to remove asset with id: " + assetID);
            // Empty or unknown ids are ignored. Only the map entry is removed; the asset stays in
            // its LibraryFolder list until the next rebuild.
            if (!string.IsNullOrEmpty(assetID) && _assets.ContainsKey(assetID))
            {
                _assets.Remove(assetID);
            }
        }

        public void Clear()
        {
            // LoadLibrary calls this before each rebuild, so the map, tree and explorer view all
            // start empty.
            _assets.Clear();
            library = new LibraryFolder("Library");
            fileExplorer.ClearExplorer();
        }

        public bool DoesAssetExistInLibrary(string assetID)
        {
            return _assets.ContainsKey(assetID);
        }

        // We need to compensate for substring not accpeting -1
        public string ChangeFileName(DataAsset file, string fileName)
        {
            string extension;
            // A name without any dot gets an empty extension and keeps its full length as the
            // base.
            extension = fileName.LastIndexOf(".") == -1 ? string.Empty : fileName.Substring(fileName.LastIndexOf("."));
            fileName = fileName.Substring(0, fileName.LastIndexOf(".") == -1 ? fileName.Length : fileName.LastIndexOf("."));
            fileName = new Regex("[^a-zA-Z0-9 ()_ -]").Replace(fileName, string.Empty);
            fileName = fileName.Replace(".", string.Empty); // By security reasons, we don't want "." in the middle of the filename
            fileName += extension;
            file.name = fileName;
            return fileName;
        }
        
        /// <summary>
        /// Applies the same character filter to the whole name with no extension split, so a name
        /// made only of filtered characters, such as "...", becomes empty. Only the local folder
        /// object is renamed.
        /// </summary>
        public string ChangeFolderName(LibraryFolder folder, string name)
        {
            name = new Regex("[^a-zA-Z0-9 ()_ -]").Replace(name, string.Empty);
            name = name.Replace(".", string.Empty); // By security reasons, we don't want "." in the middle of the filename
            folder.name = name;
            return name;
        }

        public List<CommunicationManager.Request> DownloadLibrary() 
        {
            // Uses the project currently held by ProjectManager.
            return DownloadLibrary(OMap.Get<ProjectManager>().projectID);
        }

        /// <summary>
        /// Returns null and sends no request when there is no project id. Both JSON bodies go to
        /// LoadLibrary only if neither download reports an error; otherwise the existing library
        /// stays, and isDownloadingLibrary is not cleared, since only LoadLibrary clears it.
        /// </summary>
        public List<CommunicationManager.Request> DownloadLibrary(string projectID)
        {
            if (string.IsNullOrEmpty(projectID))
            {
                return null;
            }
            return OMap.Get<ProjectWebController>().GetLibrary(projectID, (libraryDownloader, projectDataDownloader) =>
            {
                if (string.IsNullOrEmpty(libraryDownloader.error) && string.IsNullOrEmpty(projectDataDownloader.error))
                {
                    AssetManager.ProjectData projectData = JsonConvert.DeserializeObject<AssetManager.ProjectData>(projectDataDownloader.text);
                    ProjectMedia files = JsonConvert.DeserializeObject<ProjectMedia>(libraryDownloader.text);
                    LoadLibrary(projectData, files);
                }
            });
        }

        /// <summary>
        /// For each selected button, finds the project item with the same id and opens a URL built
        /// from its link. The link is cut at its first underscore, or at its last dot if there is
        /// no underscore, and the item name's extension is added in lower case. For example, the
        /// link "abc_small.jpg" with the item name "Photo.PNG" gives "abc.png". The break stops at
        /// the first matching item.
        /// </summary>
        public void DownloadOriginalAssetInBrowser()
        {
            foreach (var asset in SelectedAssets)
            {
                foreach (var item in OMap.Get<ProjectManager>().projectData.items)
                {
                    if (item.itemID == asset.asset.id)
                    {
                        int start = item.link.IndexOf("_") == -1 ? item.link.LastIndexOf(".") : item.link.IndexOf("_");
                        string path = item.link.Substring(0, start);
                        path += item.itemName.Substring(item.itemName.LastIndexOf(".")).ToLower();
                        Application.OpenURL(path);
                        break;
                    }
                }
            }
        }

        public void OnLibraryDownloadFail(string error) 
        {
        }

        /// <summary>
        /// Rebuilds the whole library from downloaded data. It stores the project data, remembers
        /// the selection, clears everything, then builds folders and files. Finally it redraws the
        /// explorer, restores the selection and notifies stage widgets.
        /// </summary>
        public void LoadLibrary(AssetManager.ProjectData projectData, ProjectMedia files) 
        {
            OMap.Get<ProjectManager>().projectData = projectData;
            
            // The selection is kept as ids because Clear and the rebuild replace the explorer
            // buttons; the ids are used to select the new buttons afterwards.
            var selectedAssets = new HashSet<string>();
            foreach (var item in SelectedAssets)
            {
                if (item._asset != null)
                {
                    selectedAssets.Add(item._asset.id);
                }
                else if (item._folderData != null)
                {
                    selectedAssets.Add(item._folderData.id);
                }
            }

            Clear();
            Dictionary<string, LibraryFolder> folderMap = new Dictionary<string, Library.LibraryFolder>();
            // Recursion starts only from directories with no parent. AddLibraryFolder reaches
            // their descendants and registers each one in folderMap, so a directory whose parent
            // id matches no directory is never added.
            foreach (var item in files.Dirs)
            {
                if (item.ParentId == null || item.ParentId == string.Empty)
                {
                    AddLibraryFolder(library, item, files, folderMap);
                }
            }

            foreach (var item in files.Files)
            {
                // Files of type Other are skipped entirely and appear neither in the map nor in
                // the tree.
                if (item.FileType == "Other")
                {
                    continue;
                }
                // The server names Audio and CSV are renamed to the AssetType names Sound and Text
                // so that Enum.Parse below accepts them.
                if (item.FileType == "Audio")
                {
                    item.FileType = AssetType.Sound.ToString();
                }
                if (item.FileType == "CSV")
                {
                    item.FileType = AssetType.Text.ToString();
                }
                // Server status strings are mapped to StatusType names, with processing and
                // uploading both becoming beingProcessed; any other string is left unchanged.
                if (item.FileStatus == "completed" || item.FileStatus == "Completed")
                {
                    item.FileStatus = DataAsset.StatusType.readyToUse.ToString();
                }
                else if (item.FileStatus == "processing")
                {
                    item.FileStatus = DataAsset.StatusType.beingProcessed.ToString();
                }
                else if (item.FileStatus == "Uploading" || item.FileStatus == "uploading")
                {
                    item.FileStatus = DataAsset.StatusType.beingProcessed.ToString();
                }

                string id = item.FileId;
                // This parse is case-sensitive and throws for any type name that AssetType lacks.
                AssetType type = (AssetType)Enum.Parse(typeof(AssetType), item.FileType);
                DataAsset.StatusType status = DataAsset.StatusType.readyToUse;

                try
                {
                    status = (DataAsset.StatusType)Enum.Parse(typeof(DataAsset.StatusType), item.FileStatus);
                }
                catch (ArgumentException)
                {
                    // An unmatched status is retried in lower case, so for example "Error" is read
                    // as "error"; a second failure propagates.
                    status = (DataAsset.StatusType)Enum.Parse(typeof(DataAsset.StatusType), item.FileStatus.ToLower());
                }
                // The project data must hold an item for every file id, because its version and
                // additionalData go into the asset.
                AssetManager.ProjectItem projectItem = OMap.Get<ProjectManager>().projectData[id];
                var asset = new DataAsset(item.FileName, id, type, status, projectItem.version, string.Empty, projectItem.additionalData);
                
                _assets.Add(id, asset);
                // Files with an empty or whitespace parent id go to the root. A parent id missing
                // from folderMap logs an error, and the file also stays in the root.
                LibraryFolder folder = library;
                if (item.ParentId != null && item.ParentId.Trim() != string.Empty)
                {
                    if (folderMap.ContainsKey(item.ParentId))
                    {
                        folder = folderMap[item.ParentId];
                    }
                    else
                    {
                        Debug.LogError("Failed finding parent folder with id: " + item.ParentId + " for " + item.FileName + ", status: " + item.FileStatus + ", type: " + item.FileType + " fileID: " + item.FileId);
                    }
                }
                if (folder != null)
                {
                    folder.AddAsset(asset);
                }
                else
                {
                    Debug.LogError("Can not add asset, didn't find folder: " + item.ParentId);
                }
            }

            // If a folder was open, the view is rebuilt at that folder's id with the current
            // search text and the saved ids are selected again by toggling their buttons;
            // otherwise the view is built from the root.
            if (fileExplorer.currentFolder != null)
            {
                fileExplorer.BuildLibraryFolder(instance.fileExplorer.currentFolder.id, library, MainManager.instance.topSearchBar.myText.text);
                foreach (var item in selectedAssets)
                {
                    var button = fileExplorer.GetExplorerButtonByItemID(item);
                    fileExplorer.ToggleSelected(fileExplorer.GetItemChildID(button));
                }
            }
            else
            {
                fileExplorer.BuildLibraryFolder(library, MainManager.instance.topSearchBar.myText.text);
            }
            // Stage widgets are notified only after the map and tree are complete, so lookups they
            // make find the new assets.
            StageManager.instance.NotifyWidgetsOnStageOfNewTextureAsset();
            StageManager.instance.NotifyWidgetsOnStageOfNewModelAsset();
            StageManager.instance.NotifyWidgetsOnStageOfNewSoundAsset();
            StageManager.instance.NotifyWidgetsOnStageOfNewVideoAsset();
            isDownloadingLibrary = false;
        }

        /// <summary>
        /// Depth-first build: for each directory the full list is scanned for its children, and the
        /// children are attached before the directory itself is added to its parent and to
        /// folderMap. For example, A (root), B (parent A) and C (parent B) give Library/A/B/C, and
        /// folderMap receives C, B and A in that order. A duplicate DirId throws in folderMap.Add.
        /// </summary>
        private void AddLibraryFolder(LibraryFolder parentFolder, ProjectDir dir, ProjectMedia files, Dictionary<string, LibraryFolder> folderMap)
        {
            var currentFolder = new LibraryFolder(dir.DirName);
            currentFolder.parentFolder = parentFolder;
            currentFolder.id = dir.DirId;
            foreach (var item in files.Dirs)
            {
                if (item.ParentId == dir.DirId)
                {
                    AddLibraryFolder(currentFolder, item, files, folderMap);
                }
            }
            parentFolder.AddFolder(currentFolder);
            folderMap.Add(dir.DirId, currentFolder);
        }

        /// <summary>
        /// Builds a folder subtree from XML. Each Asset child becomes a DataAsset whose id also
        /// serves as its name, with version "0". Each Folder child other than the node itself is
        /// built recursively as a new folder named by its name attribute.
        /// </summary>
        private LibraryFolder _ReorganizeLibrary(XmlNode node, LibraryFolder currentFolder, LibraryFolder parentFolder)
        {
            var assets = node.SelectNodes("Asset");
            var folders = node.SelectNodes("Folder");
            currentFolder.parentFolder = parentFolder;
            for (int i = 0; i < assets.Count; i++)
            {
                var assetNode = assets.Item(i);
                string name = assetNode.Attributes["id"].InnerXml;
                AssetType type = (AssetType)Enum.Parse(typeof(AssetType), assetNode.Attributes["type"].InnerXml);
                DataAsset.StatusType status = (DataAsset.StatusType)Enum.Parse(typeof(DataAsset.StatusType), assetNode.Attributes["status"].InnerXml);
                DataAsset asset = new DataAsset(name, name, type, status, "0", string.Empty, null);
                _assets.Add(name, asset);
                currentFolder.AddAsset(asset);
            }
            for (int i = 0; i < folders.Count; i++)
            {
                if (folders.Item(i) == node)
                {
                    continue;
                }
                currentFolder.AddFolder(_ReorganizeLibrary(folders.Item(i), new LibraryFolder(folders.Item(i).Attributes["name"].InnerXml), currentFolder));
            }

            return currentFolder;
        }

        public void GoBackOneFolderInExplorer()
        {
            fileExplorer.GoBackOneFolder();
        }

        /// <summary>
        /// Highlights the clicked button first. After more than half a second since the last folder
        /// click, the click counts as single: it clears the preview and shows the folder in the
        /// settings panel. A quicker click on the same button opens the folder, while a quick click
        /// on a different folder only changes highlighting. For example, clicks at 0 s and 0.3 s on
        /// one folder open it, but a second click at 0.7 s only shows its settings again.
        /// </summary>
        public void SelectFolder(ExplorerButton container, LibraryFolder folder)
        {
            HandleSelectionHighlighting(container);
            if (_timeSinceLastClick > TIME_FOR_DOUBLE_CLICK)
            {
                Preview.instance.ClearPreview();
                FileSettings.instance.SetFolder(folder);
            }
            else if (container == _lastFolder)
            {
                fileExplorer.BuildLibraryFolder(folder, OMap.Get<MainManager>().topSearchBar.myText.text);
            }
            _lastFolder = container;
            _timeSinceLastClick = 0;
            // The timer is reset on every folder click, so a third quick click on the same folder
            // is treated as another double click.
            SelectedAssets = new HashSet<ExplorerButton>(fileExplorer.GetSelectedAssets());
        }

        public void SelectFile(ExplorerButton container, DataAsset asset)
        {
            HandleSelectionHighlighting(container);
            // Preview and settings change only when the click leaves this button selected and it
            // was not in the previous selection, so ctrl-deselecting or clicking an already
            // selected file does not reload the preview.
            if (container.IsSelected && !SelectedAssets.Contains(container))
            {
                fileSettings.SetFile(asset);
                Preview.instance.ChangePreview(asset);
            }
            SelectedAssets = new HashSet<ExplorerButton>(fileExplorer.GetSelectedAssets());
        }

        /// <summary>
        /// An index below zero clears the whole selection. Shift selects the inclusive range from
        /// the anchor to the clicked item, ctrl toggles one item, and a plain click selects only
        /// this item and makes it the anchor. Shift is checked first, so shift plus ctrl acts as
        /// shift. For example, with the anchor at 2, shift-clicking 5 selects 2 to 5, and then
        /// shift-clicking 0 selects 0 to 2.
        /// </summary>
        private void HandleSelectionHighlighting(ExplorerButton container)
        {
            int index = fileExplorer.GetItemChildID(container);
            if (index < 0)
            {
                fileExplorer.DeselectAll();
            }
            else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                fileExplorer.DisplayButtonsSelected(Mathf.Min(_selectionStartIndex, index), Mathf.Max(_selectionStartIndex, index));
            }
            else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                fileExplorer.ToggleSelected(index);
            }
            else
            {
                fileExplorer.DisplayButtonsSelected(index, index);
                _selectionStartIndex = index;
            }
        }

        public void DeselectExplorer()
        {
            // Clears the preview, the selection set and the settings panel; the explorer's
            // highlighting is not changed here.
            Preview.instance.ClearPreview();
            SelectedAssets.Clear();
            fileSettings.Clear();
        }

        public void CreateFolder() 
        {
            // The name entered in the dialog is passed to _CreateFolderConfirmed.
            PopupManager.instance.ShowBinaryChooseTextboxDialog(OMap.Get<LocalisationDatabase>().Get(203, "Create folder", -1), OMap.Get<LocalisationDatabase>().Get(204, "Folder name", -1), OMap.Get<LocalisationDatabase>().Get(41, "Create", -1), OMap.Get<LocalisationDatabase>().Get(64, "Cancel", -1), _CreateFolderConfirmed);
        }

        private void _CreateFolderConfirmed(object param, string directoryName)
        {
            // The folder is created inside the folder the explorer currently shows; a null id, as
            // the root has, is sent as an empty string.
            string currentFolderID = fileExplorer.currentFolder.id;
            currentFolderID = currentFolderID == null ? string.Empty : currentFolderID;
            
            if(directoryName == null || directoryName == string.Empty)
            {
                // An empty name is replaced by the localised default folder name.
                directoryName = OMap.Get<LocalisationDatabase>().Get(326, "MyFolder", -1);
            }
            
            OMap.Get<DirectoryWebController>().CreateDirectory(OMap.Get<ProjectManager>().projectID, currentFolderID, directoryName, (requestData) =>
            {
                // On error the alert is shown and the library is not downloaded again.
                if (!string.IsNullOrEmpty(requestData.error))
                {
                    PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(158, "Error Creating Folder", -1), requestData.error, OMap.Get<LocalisationDatabase>().Get(63, "Ok", -1), null, null, TextAnchor.UpperCenter);
                    return;
                }

                OMap.Get<LibraryManager>().DownloadLibrary(OMap.Get<ProjectManager>().projectID);
            });
        }

        public void MoveFolder(LibraryFolder folderToMove, LibraryFolder newParentFolder)
        {
            // Refuses to move a folder into itself or any of its descendants.
            if (Contains(folderToMove, newParentFolder))
            {
                Debug.Log("Cancled move folder - tried to move a folder into one of its children");
                return;
            }
            // The library is downloaded again whether or not the move request reports an error;
            // the error is only logged.
            OMap.Get<DirectoryWebController>().MoveDirectory(folderToMove.id, newParentFolder.id, (requestData) =>
            {
                Debug.Log("Folder moved " + requestData.error);
                OMap.Get<LibraryManager>().DownloadLibrary(OMap.Get<ProjectManager>().projectID);
            });
        }

        /// <summary>
        /// Returns true if any folder in root's subtree, root included, has the same id as
        /// contains; folders are matched by id string, not by reference.
        /// </summary>
        public static bool Contains(LibraryFolder root, LibraryFolder contains)
        {
            if (root.id == contains.id)
            {
                return true;
            }
            foreach (var folder in root.folders)
            {
                if (folder.id == contains.id)
                {
                    return true;
                }
                if (Contains(folder, contains))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
