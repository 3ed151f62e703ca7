/*
 * Holds one project image slot. Initialize empties it and, given a URL, downloads the server's
 * image, which becomes both the shown image and imageStateOnServer. BrowseForImage and DeleteImage
 * then change only image, file and the display, so image and imageStateOnServer differ once the
 * user picks or deletes one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One banner/screenshot slot of the project settings: the image the server holds and the one chosen here.
/// </summary>
public class EditorSettingsBanner : MonoBehaviour
{
	public RawImage display;

	public FileInfo file;
	public Texture2D image;
	public Texture2D imageStateOnServer;

	public bool isEmptyLocal
	{
		get { return image == null; }
	}

	public void Initialize(string url)
	{
		file = null;
		imageStateOnServer = null;
		SetImage(null);

		if (!string.IsNullOrEmpty(url))
		{
			OMap.Get<MainManager>().StartCoroutine(_DownloadImage(url)); // the settings window is hidden while a project opens
		}
	}

	IEnumerator _DownloadImage(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			SetImage(www.texture);
			// imageStateOnServer is the same Texture2D reference as image, so a later SetImage
			// replaces image without touching it.
			imageStateOnServer = image;
		}
		else
		{
			// On failure the slot stays empty and imageStateOnServer stays null.
			Debug.LogError("Could not download the project's screenshot " + url + ": " + www.error);
		}
	}

	public void BrowseForImage()
	{
		FileBrowserWindow _fileBrowserWindow = OMap.Get<PopupManager>().CreatePopup<FileBrowserWindow>();

		Action<List<FileSystemInfo>> fileSelectedCallback = (fileSystemInfo) =>
			{
				// Only the first selected entry is used.
				file = (FileInfo)fileSystemInfo[0];
				// LoadImage replaces the 2x2 size with the decoded image's own size.
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(File.ReadAllBytes(file.FullName));
				SetImage(texture);
			};

		List<AssetType> assetTypes = new List<AssetType>();
		assetTypes.Add(AssetType.Image);

		_fileBrowserWindow.OpenFileBrowser(fileSelectedCallback, assetTypes, false);
	}

	public void SetImage(Texture2D texture)
	{
		image = texture;
		display.texture = texture;
		// The RawImage is hidden when there is no texture, so an empty slot shows nothing.
		display.enabled = texture != null;
	}

	public void DeleteImage()
	{
		file = null;
		SetImage(null);
	}
}
