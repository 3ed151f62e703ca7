/*
 * Settings panel for the folder or file picked in the explorer. Each SetFolder or SetFile call
 * clears the previous panel and instantiates a prefab matching the item under ContentParent; files
 * still processing or in error get a message instead. SaveFileSettings then serializes the panel,
 * marks the file's explorer button as processing, sends the data to the server and refreshes the
 * library when the request returns.
 */
using Creator.Localisation;
using Newtonsoft.Json;


using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Library
{
	public class FileSettings : MonoBehaviour
	{
		public static FileSettings instance;

		public ModelSettings modelSettingPrefab;
		public ImageSettings imageSettingsPrefab;
		public VideoSettings videoSettingsPrefab;
		public SoundSettings soundSettingsPrefab;
		public FolderSetting folderSettingPrefab;

		public SettingsBase settingsObject;

		private DataAsset _currentAsset;
		public Text errorText;

		public RectTransform ContentParent;

		/// <summary>
		/// Publishes this object as the static instance; nothing else in this class sets it.
		/// </summary>
		public void Initialize()
		{
			instance = this;
		}

		public void Clear()
		{
			if (settingsObject != null)
			{
				Destroy(settingsObject.gameObject);
				settingsObject = null;
			}
			errorText.gameObject.SetActive(false);
			// Also forgets the asset, so a file shown only as a message leaves _currentAsset null.
			_currentAsset = null;
		}

		public void SetFolder(LibraryFolder folder)
		{
			Clear();

			settingsObject = Instantiate(folderSettingPrefab);
			settingsObject.transform.SetParent(ContentParent, false);
			settingsObject.SetFolder(folder);
		}

		public void SetFile(DataAsset asset)
		{
			Clear();

			if (asset.status == DataAsset.StatusType.beingProcessed)
			{
				errorText.gameObject.SetActive(true);
				errorText.text = OMap.Get<LocalisationDatabase>().Get(342, "Asset is being processed. Please wait", -1) + "...";
				return;
			}

			if (asset.status == DataAsset.StatusType.error)
			{
				errorText.gameObject.SetActive(true);
				errorText.text = OMap.Get<LocalisationDatabase>().Get(343, "An error has occurred with your file. Please delete it and upload again.", -1);
				return;
			}

			// Text and any other type get no panel, but the asset is still recorded.
			switch (asset.assetType)
			{
				case AssetType.Model:
					settingsObject = Instantiate(modelSettingPrefab);
					// The model panel stays hidden until Show is called.
					settingsObject.gameObject.SetActive(false);
					break;
				case AssetType.Image:
					settingsObject = Instantiate(imageSettingsPrefab);
					break;
				case AssetType.Video:
					settingsObject = Instantiate(videoSettingsPrefab);
					break;
				case AssetType.Sound:
					settingsObject = Instantiate(soundSettingsPrefab);
					break;
			}

			if (settingsObject != null)
			{
				settingsObject.transform.SetParent(ContentParent, false);
				settingsObject.SetFile(asset);
			}

			_currentAsset = asset;
		}

		public void Show()
		{
			if (settingsObject != null)
			{
				settingsObject.gameObject.SetActive(true);
			}
		}

		public void SaveFileSettings()
		{
			// Needs a panel, and the file's button must be on stage in the explorer.
			string newData = settingsObject.SerializeFileSettings();
			LibraryManager.instance.fileExplorer.GetExplorerButtonByItemID(_currentAsset.id).SetStatus(DataAsset.StatusType.beingProcessed);
			OMap.Get<FilesWebController>().SaveFileSettings(_currentAsset.id, newData, OnSaveDone);
			LibraryManager.instance.fileExplorer.Deselect();
		}

		/// <summary>
		/// Refreshes whatever the request result.
		/// </summary>
		public void OnSaveDone(WWW requestData)
		{
			MainManager.instance.libraryModule.RefreshLibrary();
		}

		public void OnModuleExit()
		{
		}
	}
}
