/*
 * Shows one library folder at a time as a grid of buttons and tracks which buttons are selected.
 * BuildLibraryFolder is the hub: it wipes the grid, records the folder and search text, and
 * creates a back button, the folder and file buttons that pass the search, and placeholders for
 * uploads aimed at that folder. It then orders them and rebuilds the breadcrumbs. Uploads live in
 * two dictionaries keyed by upload id that are filled and emptied together, so Initialize must run
 * before any upload or build. Selection is kept on the buttons themselves and addressed by child
 * index in the grid.
 */
using Creator.Localisation;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Library
{
	public class Explorer : MonoBehaviour
	{
		// Header 
		[Header("Component objects")]
		public GridLayoutGroup grid;
		public Scrollbar scrollBar;
		public Breadcrumbs Breadcrumbs;

		// General
		[Header("General")]
		public ExplorerButton explorerButtonPrefab;
		public LibraryFolder uploadFolder;
		/// <summary>
		/// Maps each shown asset to its button; recreated by every build, so it only covers the
		/// folder on screen and is null until the first build.
		/// </summary>
		public Dictionary<DataAsset, ExplorerButton> explorerButtonsOnStage;
		/// <summary>
		/// Uploads in progress keyed by id; each key also has an entry in
		/// parentIdOfFilesBeingDownloaded naming the folder it goes to.
		/// </summary>
		public Dictionary<string, DataAsset> filesBeingUploaded;
		public Dictionary<string, string> parentIdOfFilesBeingDownloaded;

		// Icons
		[Header("Icons")]
		public Sprite backTex;
		public Sprite folderTex;
		public Sprite fileTex;
		public Sprite soundTex;
		public Sprite modelTex;
		public Sprite videoTex;
		public Sprite textTex;

		public Sprite fileErrorIcon;
		public Sprite beingProcessedIcon;

		// Privates
		private LibraryFolder _currentFolder;
		/// <summary>
		/// Folder last passed to BuildLibraryFolder.
		/// </summary>
		public LibraryFolder currentFolder
		{
			get { return _currentFolder; }
		}
		/// <summary>
		/// Search text of the last build, reused when the view is rebuilt after an upload, a back
		/// step or a breadcrumb click.
		/// </summary>
		private string _searchString;

		public void Initialize()
		{
			parentIdOfFilesBeingDownloaded = new Dictionary<string, string>();
			filesBeingUploaded = new Dictionary<string, DataAsset>();
		}

		public void Unload()
		{
			ClearExplorer();
			filesBeingUploaded.Clear();
		}

		/// <summary>
		/// Creates a placeholder asset marked as being processed, adds it to the parent folder,
		/// records it under id in both upload dictionaries and rebuilds the parent with the current
		/// search, so the view switches to the parent. Dictionary.Add throws if the same id is
		/// already uploading.
		/// </summary>
		public DataAsset AddNewUploadingFile(LibraryFolder parent, string name, string id)
		{
			AssetType assetType = AssetType.Uploading;
			DataAsset.StatusType status = DataAsset.StatusType.beingProcessed;

			DataAsset newAsset = new DataAsset(name, id, assetType, status, string.Empty, null, null);
			parent.AddAsset(newAsset);

			filesBeingUploaded.Add(id, newAsset);
			parentIdOfFilesBeingDownloaded.Add(id, parent.id);

			BuildLibraryFolder(parent, _searchString);

			return newAsset;
		}

		/// <summary>
		/// Drops the upload from both dictionaries only; the asset stays in its folder's asset list
		/// and the grid is not rebuilt.
		/// </summary>
		public void RemoveUploadingFile(string id)
		{
			filesBeingUploaded.Remove(id);
			parentIdOfFilesBeingDownloaded.Remove(id);
		}

		/// <summary>
		/// Looks first through the current folder's assets, then through every button on stage,
		/// which also covers uploads; returns null when no button shows that id.
		/// </summary>
		public ExplorerButton GetExplorerButtonByItemID(string id)
		{
			for (int i = 0; i < _currentFolder.assets.Count; i++)
			{
				if (id == _currentFolder.assets[i].id)
				{
					ExplorerButton button;
					if (explorerButtonsOnStage.TryGetValue(_currentFolder.assets[i], out button))
					{
						return button;
					}
				}
			}

			foreach (var entry in explorerButtonsOnStage)
			{
				if (id == entry.Key.id)
				{
					return entry.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// The index counts the back button, when present, as child 0.
		/// </summary>
		public ExplorerButton GetExplorerButtonByChildID(int id)
		{
			return grid.transform.GetChild(id).GetComponent<ExplorerButton>();
		}

		/// <summary>
		/// Linear scan of the grid children; returns -1 when the button is not in the grid.
		/// </summary>
		public int GetItemChildID(ExplorerButton target)
		{
			Transform child = grid.transform;
			for (int i = 0; i < child.childCount; i++)
			{
				ExplorerButton button = child.GetChild(i).GetComponent<ExplorerButton>();
				if (button == target)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Walks from the current folder up to, but not including, the root; with root, Art, Trees
		/// open the result is "Art/Trees/", and it is empty at the root.
		/// </summary>
		public string GetPath()
		{
			string path = string.Empty;
			if (_currentFolder == null)
			{
				return path;
			}

			LibraryFolder folder = _currentFolder;
			while (folder.parentFolder != null)
			{
				path = path.Insert(0, folder.name + "/");
				folder = folder.parentFolder;
			}
			return path;
		}

		// Auto deselect scroll bar if needed
		IEnumerator DisplayOrHideScrollbar()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			scrollBar.transform.GetChild(0).gameObject.SetActive(scrollBar.size < 1);
		}

		/// <summary>
		/// Children are gathered first because destroying while iterating would shift the indices.
		/// DestroyImmediate removes them at once, so the buttons the next build adds start at child
		/// 0 and index lookups stay correct.
		/// </summary>
		public void ClearExplorer()
		{
			List<GameObject> buttons = new List<GameObject>();

			for (int i = 0; i < grid.transform.childCount; i++)
			{
				buttons.Add(grid.transform.GetChild(i).gameObject);
			}

			for (int i = 0; i < buttons.Count; i++)
			{
				DestroyImmediate(buttons[i]);
			}
		}

		public void BuildWithSearch(string searchString)
		{
			scrollBar.value = 1;
			BuildLibraryFolder(_currentFolder, searchString);
		}

		/// <summary>
		/// Depth-first search of the descendants only: rootFolder itself is never matched, and null
		/// comes back when no descendant has that id.
		/// </summary>
		public LibraryFolder FindFolder(string folderID, LibraryFolder rootFolder)
		{
			for (int i = 0; i < rootFolder.folders.Count; i++)
			{
				if (rootFolder.folders[i].id == folderID)
				{
					return rootFolder.folders[i];
				}

				LibraryFolder temp = FindFolder(folderID, rootFolder.folders[i]);
				if (temp != null)
				{
					return temp;
				}
			}

			return null;
		}

		/// <summary>
		/// Unknown ids, including the root's own id, fall back to showing the root.
		/// </summary>
		public void BuildLibraryFolder(string folderID, LibraryFolder rootFolder, string searchString = "")
		{
			LibraryFolder folderToBuild = FindFolder(folderID, rootFolder);

			// If folderToBuild is null, folder was not found, fallback to root folder
			if (folderToBuild == null)
			{
				BuildLibraryFolder(rootFolder, searchString);
			}
			else
			{
				BuildLibraryFolder(folderToBuild, searchString);
			}
		}

		public void BuildLibraryFolder(LibraryFolder folderToBuild, string searchString = "")
		{
			// Cleans explorer
			ClearExplorer();

			// Sets new Library Folder
			_currentFolder = folderToBuild;
			_searchString = searchString;
			explorerButtonsOnStage = new Dictionary<DataAsset, ExplorerButton>();

			// Adds back button if it exists
			if (_currentFolder.parentFolder != null)
			{
				// The back button takes child 0, which the sibling ordering below leaves in place.
				ExplorerButton folder = Instantiate(explorerButtonPrefab);

				folder.transform.SetParent(grid.transform, false);
				folder.SetAsBackButton(this);
			}

			// Folders
			List<ExplorerButton> folders = new List<ExplorerButton>();
			for (int i = 0; i < _currentFolder.folders.Count; i++)
			{
				if (!_DoesItemFitSearchCriteria(_currentFolder.folders[i].name, AssetType.Folder, searchString)) continue;

				ExplorerButton explorerButton = Instantiate(explorerButtonPrefab);

				explorerButton.transform.SetParent(grid.transform, false);
				explorerButton.SetAsFolderButton(this, _currentFolder.folders[i]);

				folders.Add(explorerButton);
			}

			// Files
			List<ExplorerButton> files = new List<ExplorerButton>();
			for (int i = 0; i < _currentFolder.assets.Count; i++)
			{
				if (!_DoesItemFitSearchCriteria(_currentFolder.assets[i].name, _currentFolder.assets[i].assetType, searchString)) continue;

				ExplorerButton explorerButton = Instantiate(explorerButtonPrefab);
				explorerButton.transform.SetParent(grid.transform, false);
				explorerButton.SetAsFileButton(this, _currentFolder.assets[i]);

				explorerButtonsOnStage.Add(_currentFolder.assets[i], explorerButton);
				files.Add(explorerButton);
			}

			// Upload placeholders already listed among the folder's assets are skipped by key, and
			// only uploads whose recorded parent id equals this folder's id are added.
			foreach (var entry in filesBeingUploaded)
			{
				if (explorerButtonsOnStage.ContainsKey(entry.Value)) continue;
				if (parentIdOfFilesBeingDownloaded[entry.Key] != _currentFolder.id) continue;

				ExplorerButton explorerButton = Instantiate(explorerButtonPrefab);
				explorerButton.transform.SetParent(grid.transform, false);
				explorerButton.SetAsFileButton(this, filesBeingUploaded[entry.Key]);

				explorerButtonsOnStage.Add(filesBeingUploaded[entry.Key], explorerButton);
				files.Add(explorerButton);
			}

			// Reordes the buttons so that they are groups by name
			folders = folders.OrderBy(x => x.nameText.text).ToList();
			files = files.OrderBy(x => x.nameText.text).ToList();

			// Files are placed first and folders after them at the same indices, which pushes the
			// files down: with a back button, files A, B set to 1, 2 and folder F then set to 1
			// give back, F, A, B.
			int firstIndex = _currentFolder.parentFolder != null ? 1 : 0;
			for (int i = 0; i < files.Count; i++)
			{
				files[i].transform.SetSiblingIndex(i + firstIndex);
			}
			for (int i = 0; i < folders.Count; i++)
			{
				folders[i].transform.SetSiblingIndex(i + firstIndex);
			}

			// Deselect scroll bar if needed
			MainManager.instance.StartCoroutine(DisplayOrHideScrollbar());

			// Breadcrumbs Tracking
			Breadcrumbs.ClearAll();
			LibraryFolder currentFolder = _currentFolder;
			while (currentFolder != null)
			{
				// Crumbs are added from the open folder up to the root. Each callback rebuilds its
				// folder with the search text held in _searchString at click time, not at build
				// time.
				Breadcrumbs.AddCrumb(currentFolder.name, delegate (object folder)
				{
					BuildLibraryFolder((LibraryFolder)folder, _searchString);
				}, currentFolder, true);

				currentFolder = currentFolder.parentFolder;
			}
		}

		/// <summary>
		/// An empty search matches everything. Otherwise an item matches when its name contains the
		/// search case-insensitively, or when a space-separated word of the search is its type
		/// keyword; "trees model" matches every Model, and sounds answer to "sound" or "audio".
		/// Text assets have no keyword.
		/// </summary>
		private bool _DoesItemFitSearchCriteria(string itemName, AssetType assType, string searchString)
		{
			if (searchString == string.Empty) return true;
			if (itemName.ToLower().Contains(searchString.ToLower())) return true;
			if (assType == AssetType.Folder && _DoesSearchStringContainsSeperateWord(searchString, "folder")) return true;
			if (assType == AssetType.Image && _DoesSearchStringContainsSeperateWord(searchString, "image")) return true;
			if (assType == AssetType.Video && _DoesSearchStringContainsSeperateWord(searchString, "video")) return true;
			if (assType == AssetType.Model && _DoesSearchStringContainsSeperateWord(searchString, "model")) return true;
			if (assType == AssetType.Sound && _DoesSearchStringContainsSeperateWord(searchString, "sound")) return true;
			if (assType == AssetType.Sound && _DoesSearchStringContainsSeperateWord(searchString, "audio")) return true;

			return false;
		}

		/// <summary>
		/// Whole-word, case-insensitive match on single spaces; "my  model" still yields "model"
		/// along with an empty piece.
		/// </summary>
		private bool _DoesSearchStringContainsSeperateWord(string searchString, string word)
		{
			foreach (string str in searchString.Split(' '))
			{
				if (str.ToLower() == word.ToLower()) return true;
			}

			return false;
		}

		public void GoBackOneFolder()
		{
			BuildLibraryFolder(_currentFolder.parentFolder, _searchString);
		}

		public void Deselect()
		{
			LibraryManager.instance.DeselectExplorer();
			DeselectAll();
		}

		public void DeselectAll()
		{
			foreach (Transform button in grid.transform)
			{
				button.GetComponent<ExplorerButton>().DispalyAsDeselected();
			}
		}

		/// <summary>
		/// Selects children whose index lies within start..end inclusive and deselects the rest;
		/// the back button at child 0 counts.
		/// </summary>
		public void DisplayButtonsSelected(int selectionStartId, int selectionEndId)
		{
			for (int i = 0; i < grid.transform.childCount; i++)
			{
				if (i < selectionStartId || i > selectionEndId)
				{
					grid.transform.GetChild(i).GetComponent<ExplorerButton>().DispalyAsDeselected();
				}
				else
				{
					grid.transform.GetChild(i).GetComponent<ExplorerButton>().DispalyAsSelected();
				}
			}
		}

		/// <summary>
		/// Indices outside the grid are ignored.
		/// </summary>
		public void ToggleSelected(int targetId)
		{
			if (targetId < 0 || targetId >= grid.transform.childCount)
			{
				return;
			}

			ExplorerButton button = grid.transform.GetChild(targetId).GetComponent<ExplorerButton>();
			if (button.IsSelected)
			{
				button.DispalyAsDeselected();
			}
			else
			{
				button.DispalyAsSelected();
			}
		}

		/// <summary>
		/// Returned in grid order; can include folder and back buttons if they were selected.
		/// </summary>
		public IEnumerable<ExplorerButton> GetSelectedAssets()
		{
			List<ExplorerButton> selectedButtons = new List<ExplorerButton>();

			Transform child = grid.transform;
			for (int i = 0; i < child.childCount; i++)
			{
				ExplorerButton button = child.GetChild(i).transform.GetComponent<ExplorerButton>();

				if (button.IsSelected)
				{
					selectedButtons.Add(button);
				}
			}
			return selectedButtons;
		}
	}
}
