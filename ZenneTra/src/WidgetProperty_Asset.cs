/*
 * A property row that stores a library asset id, shows the asset's name or status in a label, and
 * lets the user pick an asset from the explorer or upload a file. Initialize stores the callbacks
 * and accepted types, starts with empty data and subscribes to language changes; OnDestroy
 * unsubscribes. Both UpdateValue overloads store the id, set the label and choose between the
 * change callback and the waiting-for-process callback from the asset's status. They do nothing
 * while _blockUpdate is set. The processing flag stays set until the same id comes back
 * readyToUse, which widgets poll through waitingForAssetProcess.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;
using Creator.Localisation;
using TMPro;

public class WidgetProperty_Asset : WidgetProperty_Base {

    [SerializeField]
    [Tooltip("Text label to display asset name")]
    private Text _nameLabel;

    [SerializeField]
    [Tooltip("Input field for the vector's X value")]
    private Button _uploadButton;

    /// <summary>
    /// Called with the chosen asset, or null, when the value becomes usable.
    /// </summary>
    protected System.Action<DataAsset> _onChangeCallback;
    /// <summary>
    /// Optional; called instead of the change callback while the asset is still being processed.
    /// </summary>
    protected System.Action<DataAsset> _onWaitingForProcessCallback;

    /// <summary>
    /// Accepted types, passed to both the asset explorer and the file browser.
    /// </summary>
    protected List<AssetType> _assetType;

    /// <summary>
    /// Set when an upload starts; cleared by any value update or by the upload completing.
    /// </summary>
    protected bool _waitingForAssetUpload;
    protected bool _waitingForAssetProcess;

    public WidgetProperty_Asset() {

    }

    public override ZenneTra.Serialization.PropertySubItemType propertyType {
        get {
            return ZenneTra.Serialization.PropertySubItemType.listBox;
        }
    }

    public bool waitingForAssetUpload {
        get {
            return _waitingForAssetUpload;
        }
    }

    public bool waitingForAssetProcess {
        get {
            return _waitingForAssetProcess;
        }
    }

    /// <summary>
    /// Disabling the row only disables the upload button.
    /// </summary>
    public override bool isEnabled {
        get {
            return _isEnabled;
        }
        set {
            _uploadButton.enabled = value;
            _isEnabled = value;
        }
    }


    /// <summary>
    /// Assigning data sends its stored id through UpdateValue(string), so the same callbacks fire
    /// as for a user change unless updates are blocked.
    /// </summary>
    public override ZenneTra.Serialization.PropertyData data {
        set {
            UpdateValue(value.mainData);
        }
    }

    /// <summary>
    /// The single-type overload wraps the type in a one-element list; otherwise it matches the list
    /// overload.
    /// </summary>
    public void Initialize(string propertyName, AssetType assetType, System.Action<DataAsset> onChangeCallback, System.Action<DataAsset> onWaitingForProcess = null) {
        _onChangeCallback = onChangeCallback;
        _onWaitingForProcessCallback = onWaitingForProcess;
        _propertyName = propertyName;
        _assetType = new List<AssetType> { assetType };
        _data = new ZenneTra.Serialization.PropertyData(string.Empty, null);
        // Removing the handler before adding it keeps a repeated Initialize from subscribing
        // twice.
        OMap.Get<LocalisationDatabase>().onLanguageChanged -= onLanguageChanged;
        OMap.Get<LocalisationDatabase>().onLanguageChanged += onLanguageChanged;
        // Runs once now so the label is set immediately; with the empty starting data it shows the
        // "No asset was selected" text.
        onLanguageChanged();
    }

    public void Initialize(string propertyName, List<AssetType> assetTypes, System.Action<DataAsset> onChangeCallback, System.Action<DataAsset> onWaitingForProcess = null) {
        _onChangeCallback = onChangeCallback;
        _onWaitingForProcessCallback = onWaitingForProcess;
        _propertyName = propertyName;
        _assetType = assetTypes;
        _data = new ZenneTra.Serialization.PropertyData(string.Empty, null);
        OMap.Get<LocalisationDatabase>().onLanguageChanged -= onLanguageChanged;
        OMap.Get<LocalisationDatabase>().onLanguageChanged += onLanguageChanged;
        onLanguageChanged();
    }

    
    void onLanguageChanged() {
        if (!string.IsNullOrEmpty(data.mainData)) {
            string assetID = data.mainData;
            DataAsset asset = OMap.Get<ZenneTra.Library.LibraryManager>().GetAsset(assetID);
            //the stored id may have no matching asset in the library
            if (asset == null) {
                _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(347, "No asset was selected", -1);
                return;
            }
            // Any status other than these three leaves the label unchanged.
            switch(asset.status) {
                case DataAsset.StatusType.readyToUse:
                    _nameLabel.text = asset.name;
                    break;
                case DataAsset.StatusType.beingProcessed:
                    _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(348, "Asset processing", -1);
                    break;
                case DataAsset.StatusType.error:
                    _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(349, "Asset corrupted", -1);
                    break;
            }
        } else {
            _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(347, "No asset was selected", -1);
        }
    }

    /// <summary>
    /// Stops the localisation database from calling into this destroyed row.
    /// </summary>
    void OnDestroy() {
        OMap.Get<LocalisationDatabase>().onLanguageChanged -= onLanguageChanged;
    }

    private void CallOnChangeCallback(DataAsset asset, object obj = null) {
        if (_onChangeCallback != null)
            _onChangeCallback(asset);
    }

    public void UpdateValue(string assetID) {
        // While updates are blocked, the stored id, the label and the callbacks are all left
        // alone.
        if (_blockUpdate)
            return;

        DataAsset asset = OMap.Get<ZenneTra.Library.LibraryManager>().GetAsset(assetID);
        // The status check runs before mainData is overwritten, so its same-id test compares the
        // incoming asset with the previously stored id.
        _UpdateAssetStatus(asset);
        _data.mainData = assetID;
        // An id with no library match is still stored; only the label reports that nothing is
        // selected.
        if (string.IsNullOrEmpty(assetID) || asset == null) {
            _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(347, "No asset was selected", -1);
        } else {
            _nameLabel.text = asset.name;
        }

        // A processing asset sets the waiting flag and skips the change callback. Every other case
        // here, including a null asset or error status, goes to the change callback.
        if (asset != null && asset.status == DataAsset.StatusType.beingProcessed) {
            _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(348, "Asset processing", -1);
            _waitingForAssetProcess = true;
            if (_onWaitingForProcessCallback != null)
                _onWaitingForProcessCallback(asset);
        } else {
            // The second argument is not forwarded; the callback receives only the asset.
            CallOnChangeCallback(asset, dataParameter);
        }
    }

    public void UpdateValue(DataAsset asset) {
        if (_blockUpdate)
            return;

        _UpdateAssetStatus(asset);
        // A null asset stores null as the id.
        _data.mainData = asset == null ? null : asset.id;
        if (asset == null) {
            _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(347, "No asset was selected", -1);
        } else {
            _nameLabel.text = asset.name;
        }

        // Checking again if the asset is null as a hotfix. Right now, when deleting an asset that's being used as a material, the material will be marked as beingProcessed. This needs to be fixed when we'll be documenting dependencies between assets.
        if (asset != null && asset.status == DataAsset.StatusType.beingProcessed) {
            _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(348, "Asset processing", -1);
            _waitingForAssetProcess = true;
            if (_onWaitingForProcessCallback != null)
                _onWaitingForProcessCallback(asset);
        } else if (asset == null || asset.status == DataAsset.StatusType.readyToUse) {
            if (_onChangeCallback != null)
                _onChangeCallback(asset);
            if (OnFinalValueChange != null)
                OnFinalValueChange();
        } else {
            _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(349, "Asset corrupted", -1);
            _data.mainData = null;
        }
    }

    private void _UpdateAssetStatus(DataAsset asset) {
        // The flag clears only when the same id returns ready. For example, with "a" stored and
        // waiting, "a" readyToUse clears it, but "b" leaves it set.
        if (asset != null && asset.id == _data.mainData && _waitingForAssetProcess && asset.status == DataAsset.StatusType.readyToUse)
            _waitingForAssetProcess = false;
        // Every value update cancels a pending upload, so a later upload completion is ignored.
        _waitingForAssetUpload = false;
    }

    /// <summary>
    /// Unlike UpdateValue, this clears an unknown id without firing any callback.
    /// </summary>
    public void CheckIfAssetExists() {
        DataAsset asset = OMap.Get<ZenneTra.Library.LibraryManager>().GetAsset(data.mainData);
        //if the asset has been deleted in a diffrent project
        if (asset == null) {
            _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(346, "Missing", -1);
            _data.mainData = string.Empty; //removing the asset id as it is no longer valid
        }
    }

    public void OpenSelectAssetWindow() {
        AssetExplorerWindow assetWindow = PopupManager.instance.CreatePopup<AssetExplorerWindow>(true);
        // The explorer returns its choice through _OnAssetBrowserSelect into
        // UpdateValue(DataAsset).
        assetWindow.Setup(_assetType, _OnAssetBrowserSelect);
    }

    private void _OnAssetBrowserSelect(DataAsset asset) {
        UpdateValue(asset);
    }

    public void OpenUploadWindow() {
        FileBrowserWindow fileBrowser = PopupManager.instance.CreatePopup<FileBrowserWindow>(true);
        fileBrowser.OpenFileBrowser(_OnAssetUploadSelected, _assetType);
    }

    private void _OnAssetUploadSelected(List<FileSystemInfo> file) {
        // Only the first selected file is uploaded, into the library explorer's current folder.
        OMap.Get<FilesWebController>().UploadFIle((FileInfo)(file[0]), OMap.Get<ZenneTra.Library.LibraryManager>().fileExplorer.currentFolder, _OnAssetUploadComplete, _OnAssetUploadFail);
        _nameLabel.text = $"{OMap.Get<LocalisationDatabase>().Get(344, "Uploading", -1)}...";
        _waitingForAssetUpload = true;
    }

    private void _OnAssetDownloadComplete(DataAsset asset) {
        UpdateValue(asset);
    }

    private void _OnAssetUploadComplete(DataAsset asset) {
        // Ignores a completion if a value update happened after the upload started.
        if (!_waitingForAssetUpload)
            return;
        _waitingForAssetUpload = false;
        UpdateValue(asset);
    }

    private void _OnAssetUploadFail(string error) {
        // Resetting to an empty id goes through the normal update path. The label is then
        // overwritten when the error text contains "error 2".
        UpdateValue(string.Empty);
        if (error.Contains("error 2")) {
            _nameLabel.text = OMap.Get<LocalisationDatabase>().Get(345, "File too big", -1);
        }
    }
}
