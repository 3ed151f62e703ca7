/*
 * A popup file browser that lists folders beside filtered files and hands the chosen entries to a
 * caller's callback. GoToPath is the hub: it validates the path, saves it in PlayerPrefs, and
 * rebuilds the folder list and then the file list for the current folder. Folder and file entries
 * are prefab instances tracked in two dictionaries that are cleared on each rebuild. Selection
 * lives on each FileBrowserButton and is driven by child index in FileGrid, with Shift and Control
 * extending it. Show first requires a stored upload agreement, and Confirm passes the selection to
 * the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using System;
using Creator.Localisation;

public class FileBrowserWindow : PopupBase
{
    /// <summary>
    /// PlayerPrefs key whose value must be exactly "true" for Show to open the browser rather than
    /// the agreement dialog.
    /// </summary>
    private const string playerPrefUploadAgreementName = "player_pref_upload_agreement";
    public static int maximumImageDimension = 2048;

    /// <summary>
    /// Holds the last visited path so the browser reopens there in later sessions.
    /// </summary>
    private const string PREFS_LAST_FOLDER_KEY = "last_upload_path";
    /// <summary>
    /// When set, Show deletes the stored agreement, so the dialog appears on every Show.
    /// </summary>
    public bool deleteUploadAgreement = false;

    public string supportedFormatsURL;

    public InputField       addressBar;
    public RectTransform    directoryExplorerContent;
    public RectTransform    fileExplorerContent;

    public Sprite           folderSprite;
    public Sprite           folderBackSprite;
    public Sprite           imageFileSprite;
    public Sprite           videoFileSprite;
    public Sprite           soundFileSprite;
    public Sprite           modelFileSprite;
    public Sprite           textFileSprite;

    public Transform        folderExplorer;
    public Transform        fileExplorer;
    [SerializeField]
    private Text            _title;

    public GridLayoutGroup  FileGrid;

    public FileBrowserFolder directoryPrefab;
    public FileBrowserButton filePrefab;
    public RectTransform titlePrefab;

    /// <summary>
    /// DirectoryInfo and FileInfo compare by reference, so lookups only match the instances created
    /// during the current refresh.
    /// </summary>
    Dictionary<DirectoryInfo, FileBrowserFolder> folders;
    Dictionary<FileInfo, FileBrowserButton> files;

    /// <summary>
    /// Set by _RefreshFolderExplorer before _RefreshFileExplorer lists it; GetSelectedFiles also
    /// appends it when folders are acceptable.
    /// </summary>
    DirectoryInfo currentFolder;
    Action<List<FileSystemInfo>> _onConfirm;
    /// <summary>
    /// Null means every supported extension is listed and the current folder is always returned
    /// with the selection.
    /// </summary>
    List<AssetType> _assetTypes;

    string _path;
    /// <summary>
    /// Child index of the anchor file for Shift range selection; only a plain click sets it.
    /// </summary>
    int _selectionStartIndex;

    bool _isSingleSelectionForced;

    public override void Initialize(PopupManager owner, bool ownsFocus = true)
    {
        base.Initialize(owner, ownsFocus);

        folders = new Dictionary<DirectoryInfo, FileBrowserFolder>();
        files = new Dictionary<FileInfo, FileBrowserButton>();
        // "/" is both the default when nothing is saved and what GoToPath saves for a missing
        // path, so either case opens the Desktop instead.
        _path = PlayerPrefs.GetString(PREFS_LAST_FOLDER_KEY, "/");
        if (_path == "/")
        {
            _path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }

        GoToPath(_path);
    }

    public override void Show()
    {
        base.Show();

        if (deleteUploadAgreement)
        {
            PlayerPrefs.DeleteKey(playerPrefUploadAgreementName);
        }

        // Any stored value other than "true", including no value, shows the agreement dialog.
        // Agreeing stores "true" and calls Show again, while declining closes the popup.
        if (PlayerPrefs.GetString(playerPrefUploadAgreementName) != "true")
        {
            PopupManager.instance.ShowBinaryChooseDialog(OMap.Get<LocalisationDatabase>().Get(218, "Upload agreement"),
            OMap.Get<LocalisationDatabase>().Get(219, "I confirm that I have the right to use any uploaded materials in my ENTiTi projects"),
            OMap.Get<LocalisationDatabase>().Get(220, "Agree"), 
            OMap.Get<LocalisationDatabase>().Get(221, "Decline"),            
            OnUploadAgreementVerified, OnUploadAgreementDenied);

            // Calls the base Hide, not this class's override, so the window is hidden rather than
            // destroyed while the dialog is up.
            base.Hide();
        }
        else
        {
            // Re-lists the saved path, then clears the selection, because SelectFile(null)
            // resolves to child index -1.
            GoToPath(_path);
            base.Show();            
            SelectFile(null);
        }        
    }

    public void OnUploadAgreementVerified(object param)
    {
        PlayerPrefs.SetString(playerPrefUploadAgreementName, "true");
        this.Show();
    }

    public void OnUploadAgreementDenied(object param)
    {
        this.Close();
    }

    /// <summary>
    /// Confirm invokes the callback stored here, so this must run first. assetTypes controls both
    /// which extensions are listed and whether the current folder is returned.
    /// </summary>
    public void OpenFileBrowser(Action<List<FileSystemInfo>> onConfirm, List<AssetType> assetTypes = null, bool forceSingleSelection = false, string title = "")
    {
        _isSingleSelectionForced = forceSingleSelection;
        _onConfirm = onConfirm;
        _assetTypes = assetTypes;
        if (title != string.Empty)
        {
            _title.text = title;
        }
        else
        {
            _title.text = OMap.Get<LocalisationDatabase>().Get(62, "File Browser");
        }

        // Re-lists the folder so the new asset type filter applies immediately.
        GoToPath(_path);
    }

    public void GoToPath(string path, bool updateAddressBar = true)
    {
        // Null, empty or nonexistent paths all fall back to the root "/".
        if (string.IsNullOrEmpty(path))
        {
            path = "/";
        }

        //check that directory exists
        if (!Directory.Exists(path))
        {
            path = "/";
        }

        DirectoryInfo newFolderInfo = new DirectoryInfo(path);
        _path = path;

        // Saves even the fallback root, which Initialize later maps to the Desktop.
        PlayerPrefs.SetString(PREFS_LAST_FOLDER_KEY, _path);

        //update addressBar
        if (updateAddressBar)
            addressBar.text = path;

        // Order matters: the folder refresh sets currentFolder, which the file refresh then lists.
        _RefreshFolderExplorer(newFolderInfo);
        _RefreshFileExplorer(currentFolder);
    }

    public void Confirm()
    {
        // Holds the selected files plus the current folder when folders are allowed, so the list
        // can contain only the folder.
        List<FileSystemInfo> files = GetSelectedFiles();

        _onConfirm(files);

        // Runs only after the callback has received the selection.
        owner.Hide(this);
    }

    public bool IsImageFileValid(FileInfo file)
    {
        return true;
    }

    /// <summary>
    /// Passes false so the address bar text is not rewritten while the user is typing in it.
    /// </summary>
    public void OnAddressBarChange()
    {
        GoToPath(addressBar.text, false);
    }

    void _RefreshFolderExplorer(DirectoryInfo folder)
    {
        currentFolder = folder;

        _ClearFolderExplorer();

        // On Windows, the list starts with shortcuts to Documents, Pictures, Desktop and the
        // system drive root, followed by an empty spacer title and a "Folders" heading.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            AddTitle("My PC");
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string picturesPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // The root of the drive holding the system directory, e.g. C:\ for
            // C:\Windows\system32.
            string localDrive = Path.GetPathRoot(Environment.SystemDirectory);

            _AddFolderItem(new DirectoryInfo(documentsPath), folderSprite, "Documents");
            _AddFolderItem(new DirectoryInfo(picturesPath), folderSprite, "Pictures");
            _AddFolderItem(new DirectoryInfo(desktopPath), folderSprite, "Desktop");
            _AddFolderItem(new DirectoryInfo(localDrive), folderSprite, localDrive);

            AddTitle(string.Empty);
            AddTitle("Folders");
        }

        //check if there's a valid parent and add that button
        if (folder.Parent != null)
        {
            // The parent entry uses the back icon and a label of ".." plus the parent's name; a
            // root folder has no parent and gets no such entry.
            _AddFolderItem(folder.Parent, folderBackSprite, ".." + folder.Parent.Name);
        }

        //Get all the subdirectories in the folder and add buttons
        DirectoryInfo[] subDirectories = new DirectoryInfo[0];

        // If listing subfolders fails, an alert whose Ok action goes to the parent is shown.
        // Returning skips SelectFile, and GoToPath still goes on to list this folder's files.
        try
        {
            subDirectories = folder.GetDirectories();
        }
        catch (Exception e)
        {
            //Entities we aren't allowed to access, like system folders
            Debug.LogError("Error while trying to regresh folder " + folder.FullName + ":\n");
            Debug.LogException(e);

            PopupManager.instance.ShowAlertDialog(e.GetType().ToString(),
                e.Message,
                OMap.Get<LocalisationDatabase>().Get(63, "Ok"),
                GoToParent,
                folder.Parent);
            return;
        }

        // Subfolders with the Hidden attribute are skipped; the rest are labelled by their own
        // name.
        for (int i = 0; i < subDirectories.Length; i++)
        {
            //add folder only if it isn't a hidden folder
            if ((subDirectories[i].Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                continue;

            _AddFolderItem(subDirectories[i], folderSprite, subDirectories[i].Name);
        }

        // Clears the file selection after the folder list is rebuilt.
        SelectFile(null);
    }

    /// <summary>
    /// Ok callback of the access-error alert; the parent DirectoryInfo arrives boxed as object.
    /// </summary>
    void GoToParent(object parentFolderInfo)
    {
        SelectFolder((DirectoryInfo)parentFolderInfo);
    }

    void AddTitle(string title)
    {
        // Headings are titlePrefab instances under the folder list but are not added to folders;
        // _ClearFolderExplorer destroys them with the other children.
        RectTransform titleRT = Instantiate(titlePrefab);
        titleRT.transform.SetParent(directoryExplorerContent);
        Utilities.FixUIChildFromPrefabBugg(titleRT);
        titleRT.transform.FindChild("name label").GetComponent<Text>().text = title;
    }
    
    void _AddFolderItem(DirectoryInfo folderInfo, Sprite sprite, string name)
    {
        FileBrowserFolder folder = Instantiate(directoryPrefab);
        folder.Initialize(folderInfo, this, sprite, name);
        folder.transform.SetParent(directoryExplorerContent);
        Utilities.FixUIChildFromPrefabBug(folder);
        // Separate DirectoryInfo instances for the same path are distinct keys, so a shortcut and
        // the parent entry for one directory do not collide here.
        folders.Add(folderInfo, folder);
    }

    void _ClearFolderExplorer()
    {
        for(int i = 0; i < directoryExplorerContent.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so the child count stays fixed and the
            // index loop reaches every child.
            Destroy(directoryExplorerContent.transform.GetChild(i).gameObject);
        }

        folders.Clear();
    }

    public void SelectFolder(DirectoryInfo folder)
    {
        //Deselect all the other folders
        foreach (KeyValuePair<DirectoryInfo, FileBrowserFolder> entry in folders)
        {
            // Reference comparison: only the entry built from this exact DirectoryInfo is
            // highlighted, and GoToPath then rebuilds every entry anyway.
            if (folder == entry.Key)
            {
                entry.Value.DisplayAsSelected();
            }
            else
            {
                entry.Value.DisplayAsDeselected();
            }
        }

        // Navigation rebuilds both lists from the folder's full path.
        GoToPath(folder.FullName, true);
    }
    
    void _RefreshFileExplorer(DirectoryInfo folder)
    {
        _ClearFileExplorer();

        //Get all the files in the folder and add buttons
        FileInfo[] subFiles = new FileInfo[0];

        // Listing failures are only logged, which leaves the file list empty.
        try
        {
            subFiles = folder.GetFiles();
        }
        catch (Exception e)
        {
            //Entities we aren't allowed to access, like system folders
            Debug.LogException(e);
        }

        for (int i = 0; i < subFiles.Length; i++)
        {
            string ext = subFiles[i].Extension.ToLower();

            // With no filter, every supported extension is listed. With a filter, each requested
            // type adds its own extensions; e.g. [Image, Sound] shows .png, .jpg, .wav, .mp3,
            // .ogg, .aiff and .ac3.
            if (_assetTypes == null)
            {
                if (ext == ".png" || ext == ".jpg"
                   || ext == ".mp3" || ext == ".wav" || ext == ".ogg" || ext == ".aiff" || ext == ".ac3"
                   || ext == ".mp4" || ext == ".mov" || ext == ".avi"
                   || ext == ".fbx" || ext == ".obj" || ext == ".dae" || ext == ".stl"
                   || ext == ".csv")
                {
                    // add file
                    _AddFileItem(subFiles[i]);
                }
            }
            else
            {
                // The type checks are independent, but their extension sets do not overlap, so
                // each file is added at most once. A filter holding only Folder lists no files.
                if (_assetTypes.Contains(AssetType.Image))
                {
                    if (ext == ".png" || ext == ".jpg")
                    {
                        _AddFileItem(subFiles[i]);
                    }
                }

                if (_assetTypes.Contains(AssetType.Video))
                {
                    if (ext == ".mp4" || ext == ".mov" || ext == ".avi")
                    {
                        _AddFileItem(subFiles[i]);
                    }
                }

                if (_assetTypes.Contains(AssetType.Sound))
                {
                    if (ext == ".wav" || ext == ".mp3" || ext == ".ogg" || ext == ".aiff" || ext == ".ac3")
                    {
                        _AddFileItem(subFiles[i]);
                    }
                }

                if (_assetTypes.Contains(AssetType.Model))
                {
                    if (ext == ".fbx" || ext == ".obj" || ext == ".dae" || ext == ".stl")
                    {
                        _AddFileItem(subFiles[i]);
                    }
                }

                if (_assetTypes.Contains(AssetType.Text))
                {
                    if (ext == ".csv")
                    {
                        _AddFileItem(subFiles[i]);
                    }
                }
            }
        }
    }

    void _AddFileItem(FileInfo fileInfo)
    {        
        FileBrowserButton file = Instantiate(filePrefab);
        file.Initialize(fileInfo, this);
        file.transform.SetParent(fileExplorerContent);
        Utilities.FixUIChildFromPrefabBug(file);
        // GetSelectedFiles and DeselectAll iterate this map.
        files.Add(fileInfo, file);        
    }

    void _ClearFileExplorer()
    {
        for (int i = 0; i < fileExplorerContent.transform.childCount; i++)
        {
            Destroy(fileExplorerContent.transform.GetChild(i).gameObject);
        }

        files.Clear();
    }

    List<FileSystemInfo> GetSelectedFiles()
    {
        List<FileSystemInfo> selectedFiles = new List<FileSystemInfo>();
        foreach (KeyValuePair<FileInfo, FileBrowserButton> entry in files)
        {
            if (entry.Value.IsSelected)
            {
                selectedFiles.Add(entry.Key);
            }
        }

        // The current folder is appended last whenever no filter is set or Folder is requested,
        // even when files are also selected.
        if (_assetTypes == null
            || _assetTypes.Contains(AssetType.Folder))
        {
            selectedFiles.Add(currentFolder);
        }
            

        return selectedFiles;
    }

    public void SelectFile(FileInfo file)
    {
        // In forced single mode, modifier keys are ignored: the clicked file alone is selected,
        // and a null or unknown file (index -1) selects nothing.
        if (_isSingleSelectionForced)
        {
            int fileId = GetFileChildID(file);
            DisplayButtonsSelected(fileId, fileId);
        }
        else
        {
            HandleSelectionHighlighting(file);
        }
    }

    void HandleSelectionHighlighting(FileInfo file)
    {
        int fileId = GetFileChildID(file);
        
        //if the id is invalid, then someone clicked on the directory
        if(fileId < 0)
        {
            DeselectAll();
        }

        //if shift key is being held, select everything between the most
        //recently selected file, and the currently selected file.
        else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // The range is inclusive and independent of click order: anchor 5 and click 2 selects
            // children 2 through 5 and deselects the rest.
            DisplayButtonsSelected(Mathf.Min(_selectionStartIndex, fileId), Mathf.Max(_selectionStartIndex, fileId));
        }

        //if the control key is being held, then toggle the currently selected file
        else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            // Toggling leaves the Shift anchor where it was.
            ToggleSelected(fileId);
        }



        //if no button is being held, then deselect everything but the current file.
        else
        {
            DisplayButtonsSelected(fileId, fileId);
            // A plain click becomes the anchor for the next Shift-click.
            _selectionStartIndex = fileId;
        }
    }


    /// <summary>
    /// Linear search by reference over FileGrid's children; children without a FileBrowserButton
    /// still count toward the index, and -1 means not found or null.
    /// </summary>
    int GetFileChildID(FileInfo file)
    {
        Transform root = FileGrid.transform;
        for (int i = 0; i < root.childCount; i++)
        {
            FileBrowserButton button = root.GetChild(i).GetComponent<FileBrowserButton>();
            if (button != null && button.file == file)
            {
                return i;
            }
        }

        return -1;
    }

    void DeselectAll()
    {
        foreach (KeyValuePair<FileInfo, FileBrowserButton> entry in files)
        {
            entry.Value.SetSelectedState(false);
        }
    }
    
    /// <summary>
    /// Expects a valid index; HandleSelectionHighlighting calls it only after handling the -1 case.
    /// </summary>
    void ToggleSelected(int fileId)
    {
        FileBrowserButton button = FileGrid.transform.GetChild(fileId).GetComponent<FileBrowserButton>();
        button.SetSelectedState(!button.IsSelected);
    }

    public void DisplayButtonsSelected(int selectionStartId, int selectionEndId)
    {
        Transform root = FileGrid.transform;
        for (int i = 0; i < root.childCount; i++)
        {
            FileBrowserButton button = root.GetChild(i).GetComponent<FileBrowserButton>();

            // Passing (-1, -1) deselects every button, because no index falls in that range.
            if (i >= selectionStartId &&
                i <= selectionEndId)
            {
                button.SetSelectedState(true);
            }
            else
            {
                button.SetSelectedState(false);
            }
        }
    }
    
    /// <summary>
    /// Hiding destroys the window's GameObject rather than deactivating it.
    /// </summary>
    public override void Hide()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Does nothing; Confirm is the path that returns a selection.
    /// </summary>
    public override void Submit() { }

    public void OnSupportedFormatsHyperlinkClick()
    {
        // Joins domainName, "/" and supportedFormatsURL, then opens the result with
        // Application.OpenURL.
        string url = OMap.Get<CommunicationManager>().domainName+"/" + supportedFormatsURL;
        Application.OpenURL(url);
    }
}
