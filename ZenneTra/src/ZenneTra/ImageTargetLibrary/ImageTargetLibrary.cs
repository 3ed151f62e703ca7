/*
 * Popup that lists the user's image targets, split into those assigned to the current project and
 * the rest. It lets the user assign, unassign, delete, upload and preview them. GetImageTargets
 * fetches the list and Populate rebuilds both columns from it; every completed fetch schedules
 * another one 10 seconds later, so the list keeps refreshing while a project is loaded until
 * Unload stops it. Assign, unassign, delete and upload each show a loading popup, call
 * ImagesWebController, and on success fetch the list again. Preview textures are downloaded on
 * demand and cached by target id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.ImageTargetLibrary
{
	public class ImageTargetLibrary : PopupBase
	{
		/// All the image targets. Should contains the union of all the other lists.
		public List<TargetImage> imageTargets = new List<TargetImage>();
		/// All the image targets assigned to the current project.
		public List<TargetImage> assignedImageTargets
		{
			// Built fresh on each read by filtering imageTargets against the loaded project's guid
			// string, so it follows the last fetched list.
			get
			{
				string projectId = OMap.Get<ProjectManager>().fullProjectData.guid.ToString();
				var assignedImageTargets = new List<TargetImage>();
				for (int i = 0; i < imageTargets.Count; ++i)
				{
					if (IsTargetImageAssignedToProject(imageTargets[i], projectId))
					{
						assignedImageTargets.Add(imageTargets[i]);
					}
				}
				return assignedImageTargets;
			}
		}
		/// All the images that will be used for rendering the unity quad.
		/// Key is the id of the image target.
		public Dictionary<string, Texture2D> texturesDictionary = new Dictionary<string, Texture2D>();

		[SerializeField]
		ImageTargetLibraryElement _elementPrefab = null;
		[SerializeField]
		RectTransform _imageLibraryElementsParent = null;
		[SerializeField]
		RectTransform _projectElementsParent = null;

		[SerializeField]
		Button _assignButton = null;
		[SerializeField]
		Button _unassignButton = null;

		/// <summary>
		/// The selected element; OnSetTargetButtonClicked and OnUnsetTargetButtonClicked read its
		/// data, relying on SelectImageTargetElement to enable those buttons only while it is
		/// non-null.
		/// </summary>
		ImageTargetLibraryElement _selectedImageTarget = null;

		/// <summary>
		/// Every element created since the last Clear, used for highlighting and for finding the
		/// element of a target.
		/// </summary>
		private List<ImageTargetLibraryElement> _imageTargetElements = new List<ImageTargetLibraryElement>();

		/// <summary>
		/// The pending delayed refresh, if any; it runs on MainManager, so stopping it there is
		/// what ends the refresh chain.
		/// </summary>
		Coroutine _refreshImageTargetsCoroutine = null;

		//Called when the image target library gets closed.
		public void Unload()
		{
			// Clears the UI and the cached lists, removes the target from the scene quad, and
			// stops the pending refresh so no further fetch is scheduled.
			Clear();
			texturesDictionary.Clear();
			imageTargets.Clear();
			_selectedImageTarget = null;
			OMap.Get<ImageTargetQuad>().ChangeImageTarget(null);

			if (_refreshImageTargetsCoroutine != null)
			{
				OMap.Get<MainManager>().StopCoroutine(_refreshImageTargetsCoroutine);
			}
		}

		void _RefreshImageTargets()
		{
			// Stopping the previous refresh first keeps at most one delayed fetch waiting, even
			// when several requests complete close together.
			if (_refreshImageTargetsCoroutine != null)
			{
				OMap.Get<MainManager>().StopCoroutine(_refreshImageTargetsCoroutine);
			}
			_refreshImageTargetsCoroutine = OMap.Get<MainManager>().StartCoroutine(_RefreshImageTargetsEnumerator());
		}

		IEnumerator _RefreshImageTargetsEnumerator()
		{
			// With no project loaded the coroutine ends without fetching, which also ends the
			// refresh chain.
			if (!OMap.Get<ProjectManager>().isProjectLoaded)
			{
				yield break;
			}

			// Example: a fetch completing at t=0 triggers the next fetch at about t=10 s, and that
			// fetch's completion schedules the one after.
			yield return new WaitForSeconds(10f);
			GetImageTargets(OMap.Get<ProjectManager>().projectID);
		}

		//Get all the image targets from the web.
		public CommunicationManager.Request GetImageTargets(string projectID)
		{
			// Runs on success and on error; either way it schedules the next refresh, so a failed
			// fetch is retried on the next cycle.
			System.Action<WWW, string> onRequestComplete = (requestData, projectId) =>
				{
					if (string.IsNullOrEmpty(requestData.error))
					{
						// The fresh list replaces the previous one completely before the UI is
						// rebuilt from it.
						imageTargets = ZenneTraSerializer.Deserialize<List<TargetImage>>(requestData.data);
						Populate(projectID);
					}
					else
					{
						Debug.Log(requestData.error);
					}
					_RefreshImageTargets();
				};
			string username = OMap.Get<CommunicationManager>().userName;
			return OMap.Get<ImagesWebController>().GetImageTargetList(username, projectID, onRequestComplete);
		}

		//Populate the ui with all the image targets.
		public void Populate(string projectID)
		{
			// The selection is remembered by id because Clear destroys the element objects.
			string currentlyActiveImageTargetID = _selectedImageTarget == null ? string.Empty : _selectedImageTarget.data.Id;
			Clear();
			for (int i = 0; i < imageTargets.Count; ++i)
			{
				// Assigned targets go to the project column, the rest to the library column.
				if (IsTargetImageAssignedToProject(imageTargets[i], projectID))
				{
					CreateItem(_projectElementsParent, imageTargets[i]);
				}
				else
				{
					CreateItem(_imageLibraryElementsParent, imageTargets[i]);
				}
			}

			// An empty id means nothing was selected, so no reselection is attempted.
			if (currentlyActiveImageTargetID != string.Empty)
			{
				//Retain the selected image target after repopulating.
				foreach (ImageTargetLibraryElement element in _imageTargetElements)
				{
					if (element.data.Id == currentlyActiveImageTargetID)
					{
						// Reselecting also restores the highlight and the assign and unassign
						// buttons for the new element.
						SelectImageTargetElement(element);
						break;
					}
				}
			}
		}

		//Given a RectTransform parent creates a ImageTargetLibraryElement and returns it.
		ImageTargetLibraryElement CreateItem(RectTransform parentTransform, TargetImage targetImage)
		{
			ImageTargetLibraryElement item = Instantiate(_elementPrefab) as ImageTargetLibraryElement;
			item.transform.SetParent(parentTransform, false);
			item.Initialize(this, targetImage);
			// Tracked so SelectImageTargetElement can highlight it and Populate can find it again
			// by id.
			_imageTargetElements.Add(item);
			return item;
		}

		//Get the target image that have a certain targetImageID
		public TargetImage GetTargetImageByID(string targetImageID)
		{
			// Linear search by Id; returns null when the list is null or no target matches.
			if (imageTargets != null)
			{
				foreach (TargetImage targetImage in imageTargets)
				{
					if (targetImage.Id == targetImageID)
					{
						return targetImage;
					}
				}
			}
			return null;
		}

		//Check if a TargetImage is assigned to a certain projectId.
		bool IsTargetImageAssignedToProject(TargetImage targetImage, string projectID)
		{
			// Ordinal string comparison; where the project id comes from Guid.ToString() it is
			// lowercase with hyphens, so an entry in another case or format does not match.
			foreach (string pID in targetImage.ProjectList)
			{
				if (pID == projectID)
				{
					return true;
				}
			}
			return false;
		}

		//Clear all the ui elements
		public void Clear()
		{
			// Both loops run backward because DestroyImmediate removes each child at once and
			// shifts later indices.
			for (int i = _imageLibraryElementsParent.childCount - 1; i >= 0; --i)
			{
				DestroyImmediate(_imageLibraryElementsParent.GetChild(i).gameObject);
			}
			for (int i = _projectElementsParent.childCount - 1; i >= 0; --i)
			{
				DestroyImmediate(_projectElementsParent.GetChild(i).gameObject);
			}
			_imageTargetElements.Clear();
		}

		public void OnSetTargetButtonClicked()
		{
			// Needs a selection; the assign button is only made interactable while one exists.
			AssignImageTargetToProject(_selectedImageTarget.data);
		}

		public void OnUnsetTargetButtonClicked()
		{
			UnsetImageTargetFromProject(_selectedImageTarget.data);
		}

		//Assign a TargetImage to the current project.
		public void AssignImageTargetToProject(TargetImage target)
		{
			LoadingPopup.instance.Label.text = OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(240, "Assigning image target...");
			PopupManager.instance.ShowPopup(LoadingPopup.instance);
			// The current project's guid string and the target's Id identify the assignment;
			// _OnSetComplete handles the reply.
			OMap.Get<ImagesWebController>().SetImageTarget(OMap.Get<ProjectManager>().fullProjectData.guid.ToString(),
				target.Id, _OnSetComplete);
		}

		//Unassign a TargetImage from the current project.
		public void UnsetImageTargetFromProject(TargetImage target)
		{
			LoadingPopup.instance.Label.text = OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(241, "Unassigning image target...");
			PopupManager.instance.ShowPopup(LoadingPopup.instance);
			OMap.Get<ImagesWebController>().UnsetImageTarget(OMap.Get<ProjectManager>().fullProjectData.guid.ToString(),
				target.Id, _OnUnsetComplete);
		}

		//Called on the completion of the task assign a target image to the current project.
		private void _OnSetComplete(WWW requestData)
		{
			// The loading popup is hidden first so it is closed on either outcome.
			PopupManager.instance.Hide(LoadingPopup.instance);
			if (string.IsNullOrEmpty(requestData.error))
			{
				// Refetching rebuilds both columns, so the newly assigned target appears in the
				// project column.
				GetImageTargets(OMap.Get<ProjectManager>().fullProjectData.guid.ToString());
			}
			else
			{
				Debug.Log(requestData.error);
				OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(150, "Error"), OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(181, "An error has occured : ") + requestData.error, OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(63, "Ok"), null, null, TextAnchor.UpperCenter);
			}
		}

		//Called on the completion of the task unassign a target image from the current project.
		private void _OnUnsetComplete(WWW requestData)
		{
			PopupManager.instance.Hide(LoadingPopup.instance);
			if (string.IsNullOrEmpty(requestData.error))
			{
				// On success the list is fetched again so the target moves back to the library
				// column.
				GetImageTargets(OMap.Get<ProjectManager>().fullProjectData.guid.ToString());
			}
			else
			{
				Debug.Log(requestData.error);
				OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(150, "Error"), OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(181, "An error has occured : ") + requestData.error, OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(63, "Ok"), null, null, TextAnchor.UpperCenter);
			}
		}

		//Called when an image target ui gets selected.
		public void SelectImageTargetElement(ImageTargetLibraryElement target)
		{
			_selectedImageTarget = target;
			foreach (ImageTargetLibraryElement element in _imageTargetElements)
			{
				// Passing null clears every highlight.
				element.highlighted = element == target;
			}

			if (_selectedImageTarget == null)
			{
				_assignButton.interactable = false;
				_unassignButton.interactable = false;
			}
			else if (IsTargetImageAssignedToProject(target.data, OMap.Get<ProjectManager>().fullProjectData.guid.ToString()))
			{
				// Already assigned: only unassigning is offered.
				_assignButton.interactable = false;
				_unassignButton.interactable = true;
			}
			else
			{
				// Not assigned: only assigning is offered.
				_assignButton.interactable = true;
				_unassignButton.interactable = false;
			}
		}

		//Called deleting an image target.
		public void DeleteImageTarget(ImageTargetLibraryElement target)
		{
			LoadingPopup.instance.Label.text = OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(242, "Deleting image target...");
			PopupManager.instance.ShowPopup(LoadingPopup.instance);
			// Deletion is by target id alone; the refetch afterwards drops its element from both
			// columns.
			OMap.Get<ImagesWebController>().DeleteImageTarget(target.data.Id, _OnImageTargetDeleteComplete);
		}

		//Called on the completion of deleting a target image.
		private void _OnImageTargetDeleteComplete(WWW requestData)
		{
			PopupManager.instance.Hide(LoadingPopup.instance);
			if (string.IsNullOrEmpty(requestData.error))
			{
				Debug.Log(requestData.data);
				GetImageTargets(OMap.Get<ProjectManager>().fullProjectData.guid.ToString());
			}
			else
			{
				Debug.Log(requestData.error);
				OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(150, "Error"), OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(181, "An error has occured : ") + requestData.error, OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(63, "Ok"), null, null, TextAnchor.UpperCenter);
			}
		}

		//Called when the upload image button is clicked.
		public void OnUploadButtonClick()
		{
			List<AssetType> assetTypes = new List<AssetType>();
			assetTypes.Add(AssetType.Image);
			OMap.Get<PopupManager>().CreatePopup<FileBrowserWindow>().OpenFileBrowser(_OnImageUploadSelected, assetTypes, true);
		}

		//Called when a image target file has been selected from the file browser.
		private void _OnImageUploadSelected(List<FileSystemInfo> files)
		{
			//1.5MB is the size constraint for image target png file. Check the image marker wiki:
			// http://library.vuforia.com/content/vuforia-library/en/quick-references/image-target-star-rating-system.html
			const float fileSizeLimit = 1.5f * 1048576f;
			// The limit is 1.5 × 1,048,576 = 1,572,864 bytes; a file of exactly that size is
			// rejected because the test is >=. The whole file is read just to get its length.
			if (File.ReadAllBytes(files[0].FullName).Length >= fileSizeLimit)
			{
				OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(150, "Error"),
					OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(182, "The file exceeds the maximum size of 1.5 megabytes. Please choose a different image"),
					OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(63, "Ok"), null, null, TextAnchor.UpperCenter);
				return;
			}

			LoadingPopup.instance.Label.text = OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(243, "Uploading image target...");
			PopupManager.instance.ShowPopup(LoadingPopup.instance);
			// Only the first selected file is uploaded, under the current user name.
			OMap.Get<ImagesWebController>().UploadImageTarget((FileInfo)files[0], OMap.Get<CommunicationManager>().userName, _OnImageUploadComplete);
		}

		//Called when an image target is being uploaded to the web.
		private void _OnImageUploadComplete(WWW requestData)
		{
			PopupManager.instance.Hide(LoadingPopup.instance);
			if (string.IsNullOrEmpty(requestData.error))
			{
				Debug.Log(requestData.data);
				GetImageTargets(OMap.Get<ProjectManager>().fullProjectData.guid.ToString());
			}
			else
			{
				Debug.Log(requestData.error);
				OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(150, "Error"), OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(183, "An error has occured while uploading image target. Please try again later"), OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(63, "Ok"), null, null, TextAnchor.UpperCenter);
			}
		}

		//Request the texture stored in a target image.
		public void RequestImageTargetTexture(TargetImage targetImage, Action<Texture2D> onTextureAvailable)
		{
			// Runs on MainManager, so the download goes on even if this popup's object is
			// deactivated.
			OMap.Get<MainManager>().StartCoroutine(_RequestImageTargetTextureEnumerator(targetImage, onTextureAvailable));
		}

		IEnumerator _RequestImageTargetTextureEnumerator(TargetImage targetImage, Action<Texture2D> onTextureAvailable)
		{
			ImageTargetLibraryElement element = null;
			foreach (ImageTargetLibraryElement item in _imageTargetElements)
			{
				if (item.data == targetImage)
				{
					element = item;
					break;
				}
			}
			// A cached texture is handed back at once without downloading.
			if (!texturesDictionary.ContainsKey(targetImage.Id))
			{
				WWW downloader = null;
				// Retries the download every 10 seconds and leaves the loop only after a download
				// finishes without error.
				while (true)
				{
					downloader = new WWW(targetImage.ObjectStorageId);
					yield return downloader;
					if (string.IsNullOrEmpty(downloader.error))
					{
						break;
					}
					yield return new WaitForSeconds(10f);
				}
				// The callback fires only when a texture is obtained; the result is cached so
				// later requests for the same Id skip the download.
				if (string.IsNullOrEmpty(downloader.error) && downloader.texture != null)
				{
					texturesDictionary[targetImage.Id] = downloader.texture;
					onTextureAvailable(texturesDictionary[targetImage.Id]);
				}
			}
			else
			{
				onTextureAvailable(texturesDictionary[targetImage.Id]);
			}
		}

		//Preview the selected image target in scene.
		public void PreviewSelectedImageTargetInScene()
		{
			string projectID = OMap.Get<ProjectManager>().fullProjectData.guid.ToString();
			// Preview is allowed only for a selected target that is assigned to the loaded
			// project.
			if (_selectedImageTarget == null || !IsTargetImageAssignedToProject(_selectedImageTarget.data, projectID))
			{
				OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(150, "Error"), OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(184, "Please select an image target that is assigned to this project in order to preview it."), OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(63, "Ok"), null, null, TextAnchor.UpperCenter);
				return;
			}
			OMap.Get<ImageTargetQuad>().ChangeImageTarget(_selectedImageTarget.data);
			// The popup closes once the scene quad has taken the target.
			Close();
		}
	}
}
