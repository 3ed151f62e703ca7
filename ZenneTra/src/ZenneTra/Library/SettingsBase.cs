/*
 * Shared base of the settings panels: keeps the shown file or folder and its name field, and
 * handles renaming. SetFile and SetFolder display the name without its last-dot suffix. The Change
 * methods apply a rename locally through LibraryManager and redraw the explorer, and the EndEdit
 * methods send the current name to the server. Subclasses override SerializeFileSettings, which
 * returns an empty string here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Library
{
	public abstract class SettingsBase : MonoBehaviour
	{
		public InputField nameInputField;

		protected LibraryFolder _folder;
		protected DataAsset _file;

		public virtual void SetFile(DataAsset file)
		{
			_file = file;

			string assetNameToDisplay = file.name.Substring(0, file.name.LastIndexOf(".") == -1 ? file.name.Length : file.name.LastIndexOf("."));
			nameInputField.text = assetNameToDisplay;
		}

		public virtual void SetFolder(LibraryFolder file)
		{
			_folder = file;

			string assetNameToDisplay = file.name.Substring(0, file.name.LastIndexOf(".") == -1 ? file.name.Length : file.name.LastIndexOf("."));
			nameInputField.text = assetNameToDisplay;
		}

		public virtual string SerializeFileSettings()
		{
			return string.Empty;
		}

		public void ChangeFileName()
		{
			// Blank or all-space input is ignored.
			if (nameInputField.text.Replace(" ", string.Empty) == string.Empty) return;

			// The original extension, such as ".png", is appended to the typed name and stripped
			// again from the name LibraryManager returns; input "beach" for "photo.png" requests
			// "beach.png".
			string exCut = _file.name.LastIndexOf(".") == -1 ? string.Empty : _file.name.Substring(_file.name.LastIndexOf("."));

			string val = LibraryManager.instance.ChangeFileName(_file, nameInputField.text + exCut);
			nameInputField.text = exCut == string.Empty ? val : val.Replace(exCut, string.Empty);

			LibraryManager.instance.fileExplorer.BuildLibraryFolder(LibraryManager.instance.fileExplorer.currentFolder, MainManager.instance.topSearchBar.myText.text);
		}

		public void EndEditFileName()
		{
			OMap.Get<FilesWebController>().RenameFile(_file.id, _file.name, null);
		}

		public void ChangeFolderName()
		{
			if (nameInputField.text.Replace(" ", string.Empty) == string.Empty) return;

			string val = LibraryManager.instance.ChangeFolderName(_folder, nameInputField.text);
			nameInputField.text = val;

			// Redraws the parent folder, where the renamed folder appears.
			LibraryManager.instance.fileExplorer.BuildLibraryFolder(_folder.parentFolder, MainManager.instance.topSearchBar.myText.text);
		}

		public void EndEditFolderName()
		{
			OMap.Get<DirectoryWebController>().RenameDirectory(_folder.id, _folder.name, delegate (WWW requestData)
			{
				if (string.IsNullOrEmpty(requestData.error))
				{
					Debug.Log("Folder renamed");
				}
				else
				{
					Debug.Log("Error renaming folder : " + requestData.error);
				}
			});
		}
	}
}
