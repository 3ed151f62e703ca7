/*
 * Popup for exporting the current project: it collects the headset, an optional splash-screen
 * image and the sync flag. It then asks for a destination folder and hands everything to
 * ProjectExporter. Both file choices go through a FileBrowserWindow popup with a callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

public class ExportProjectWindow : PopupBase
{

	const string SPLASHSCREEN_PLAYER_PREFS = "splashScreenPathPlayerPrefs";

	[SerializeField]
	private Toggle _viveToggle;
	[SerializeField]
	private Toggle _oculusToggle;
	[SerializeField]
	private Toggle _syncToggle;

	private FileInfo _splashScreenFile;

	public void SetTargetHeadset(ProjectExporter.HeadsetType headsetType)
	{
		// HTCVive turns on the Vive toggle; any other headset turns on the Oculus toggle.
		if (headsetType == ProjectExporter.HeadsetType.HTCVive)
			_viveToggle.isOn = true;
		else
			_oculusToggle.isOn = true;
	}

	public void BrowseForSplashScreen()
	{
		FileBrowserWindow _fileBrowserWindow = OMap.Get<PopupManager>().CreatePopup<FileBrowserWindow>();

		Action<List<FileSystemInfo>> fileSelectedCallback = (fileSystemInfo) =>
			{
				// A null or empty selection keeps the previously chosen file; only the first entry
				// is used.
				if (fileSystemInfo != null && fileSystemInfo.Count > 0)
					_splashScreenFile = (FileInfo)fileSystemInfo[0];
			};

		List<AssetType> assetTypes = new List<AssetType>();
		assetTypes.Add(AssetType.Image);

		_fileBrowserWindow.OpenFileBrowser(fileSelectedCallback, assetTypes, false);
	}

	public void OnExportClick()
	{
		FileBrowserWindow _fileBrowserWindow = OMap.Get<PopupManager>().CreatePopup<FileBrowserWindow>();

		Action<List<FileSystemInfo>> folderSelectedCallback = (folderSystemInfo) =>
			{
				String exportPath = folderSystemInfo[0].FullName;
				// Without a chosen splash screen an empty path is passed.
				String splashScreenPath = _splashScreenFile == null ? string.Empty : _splashScreenFile.FullName;
				// The headset is Oculus Rift whenever the Vive toggle is off.
				OMap.Get<ProjectExporter>().Export(_viveToggle.isOn ? ProjectExporter.HeadsetType.HTCVive : ProjectExporter.HeadsetType.OculusRift, exportPath, splashScreenPath, _syncToggle.isOn);
			};

		List<AssetType> assetTypes = new List<AssetType>();
		assetTypes.Add(AssetType.Folder);

		_fileBrowserWindow.OpenFileBrowser(folderSelectedCallback, assetTypes, false, "Export project to");
	}
}
