/*
 * One grid cell of the explorer, set up once by Explorer as a back, folder or file button through
 * the matching SetAs method. Each setup records the explorer, whose icon sprites it reads, and the
 * click handler routes to LibraryManager by that type. Only file buttons keep their status icon;
 * the other two destroy it. Selection is a flag mirrored by the highlight image, which Explorer
 * reads through IsSelected.
 */
using Creator.Localisation;

using UnityEngine;
using UnityEngine.UI;

using ZenneTra.GUI;

namespace ZenneTra.Library
{
	public class ExplorerButton : MonoBehaviour
	{
		enum ButtonType
		{
			backButton,
			folderButton,
			fileButton
		}

		/// <summary>
		/// Set only for file buttons.
		/// </summary>
		internal DataAsset _asset;
		private ExplorerButton.ButtonType _buttonType;
		/// <summary>
		/// Set only for folder buttons.
		/// </summary>
		internal LibraryFolder _folderData;

		public Text nameText;
		public Image TypeImage;
		public Image statusIcon;
		public ProgressBar progressBar;
		public Image selectedImage;

		public DataAsset asset
		{
			get { return _asset; }
		}

		private Explorer _parentExplorer;
		private bool _isSelected = false;
		public bool IsSelected
		{
			get { return _isSelected; }
		}

		public void SetAsBackButton(Explorer explorer)
		{
			_parentExplorer = explorer;
			_buttonType = ButtonType.backButton;

			// Shows the name of the folder one level up, so the explorer's current folder must
			// already be set and have a parent.
			nameText.text = _parentExplorer.currentFolder.parentFolder.name;
			_SetIcon(_parentExplorer.backTex);
			Destroy(statusIcon.gameObject);
		}

		public void SetAsFolderButton(Explorer explorer, LibraryFolder folder)
		{
			_parentExplorer = explorer;
			_folderData = folder;
			_buttonType = ButtonType.folderButton;

			nameText.text = folder.name;
			_SetIcon(_parentExplorer.folderTex);
			Destroy(statusIcon.gameObject);

			TooltipOnMouseOver tooltip = gameObject.AddComponent<TooltipOnMouseOver>();
			tooltip.localisationEnabled = false;
			tooltip.text = folder.name;
		}

		public void SetAsFileButton(Explorer explorer, DataAsset asset)
		{
			_parentExplorer = explorer;
			_buttonType = ButtonType.fileButton;
			_asset = asset;

			// Takes the name before the last dot and an extension of at most four characters from
			// the dot: "tree.fbx" gives "tree" and ".fbx", "clip.mpeg" gives ".mpe", "a.b.png"
			// gives "a.b" and ".png", and a name without a dot is shown whole.
			string assetNameToDisplay = asset.name.Substring(0, asset.name.LastIndexOf(".") == -1 ? asset.name.Length : asset.name.LastIndexOf("."));
			string assetexentionToDisplay = asset.name.LastIndexOf(".") == -1 ? string.Empty : asset.name.Substring(asset.name.LastIndexOf("."), Mathf.Min(4, asset.name.Length - asset.name.LastIndexOf(".")));

			// Rich text tints the extension; the tooltip below gets the same text without markup.
			nameText.text = assetNameToDisplay + "<color='#bbbbbb'>" + assetexentionToDisplay + "</color>";

			switch (asset.assetType)
			{
				case AssetType.Model:
					_SetIcon(_parentExplorer.modelTex);
					break;
				case AssetType.Sound:
					_SetIcon(_parentExplorer.soundTex);
					break;
				case AssetType.Video:
					_SetIcon(_parentExplorer.videoTex);
					break;
				case AssetType.Text:
					_SetIcon(_parentExplorer.textTex);
					break;
				// Image assets and uploads fall through to the generic file icon.
				default:
					_SetIcon(_parentExplorer.fileTex);
					break;
			}

			_SetStatusIcon(asset.status);

			TooltipOnMouseOver tooltip = gameObject.AddComponent<TooltipOnMouseOver>();
			tooltip.text = assetNameToDisplay + assetexentionToDisplay;
			tooltip.localisationEnabled = false;
		}

		/// <summary>
		/// Only exactly 1 counts as finished: the bar hides and the status icon returns; any other
		/// value shows the bar. The bar is updated in both cases.
		/// </summary>
		public void SetProgress(float progress)
		{
			if (progress == 1)
			{
				progressBar.gameObject.SetActive(false);
				statusIcon.gameObject.SetActive(true);
			}
			else
			{
				progressBar.gameObject.SetActive(true);
				statusIcon.gameObject.SetActive(false);
			}

			progressBar.UpdateProgress(progress);
		}

		/// <summary>
		/// Writes the status into the shared asset, so a later rebuild of the folder shows it too.
		/// </summary>
		public void SetStatus(DataAsset.StatusType status)
		{
			_asset.status = status;
			_SetStatusIcon(status);
			statusIcon.gameObject.SetActive(true);
		}

		/// <summary>
		/// Error and processing swap the sprite, readyToUse hides the icon, and other values leave
		/// it unchanged.
		/// </summary>
		private void _SetStatusIcon(DataAsset.StatusType status)
		{
			switch (status)
			{
				case DataAsset.StatusType.error:
					statusIcon.sprite = _parentExplorer.fileErrorIcon;
					break;
				case DataAsset.StatusType.beingProcessed:
					statusIcon.sprite = _parentExplorer.beingProcessedIcon;
					break;
				case DataAsset.StatusType.readyToUse:
					statusIcon.gameObject.SetActive(false);
					break;
			}
		}

		/// <summary>
		/// Sizes the image to the sprite's pixel rectangle in its texture.
		/// </summary>
		private void _SetIcon(Sprite icon)
		{
			TypeImage.sprite = icon;
			TypeImage.rectTransform.sizeDelta = new Vector2(icon.textureRect.width, icon.textureRect.height);
		}

		public void OnClickCallback()
		{
			if (_buttonType == ButtonType.backButton) LibraryManager.instance.GoBackOneFolderInExplorer();
			if (_buttonType == ButtonType.folderButton) LibraryManager.instance.SelectFolder(this, _folderData);
			if (_buttonType == ButtonType.fileButton) LibraryManager.instance.SelectFile(this, _asset);
		}

		public void DispalyAsSelected()
		{
			selectedImage.gameObject.SetActive(true);
			_isSelected = true;
		}

		public void DispalyAsDeselected()
		{
			selectedImage.gameObject.SetActive(false);
			_isSelected = false;
		}
	}
}
