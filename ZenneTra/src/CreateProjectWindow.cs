/*
 * Lets the user pick a project template and a name, then creates the project through the web and
 * opens it. Start requests the template list. On success it starts a thumbnail download for every
 * template and builds the grid with ShowTemplatesOfType. That method shows an "Empty project" item
 * plus the templates of the type chosen by the AR toggle, and restores the previous selection by
 * template id. Each finished thumbnail download rebuilds the grid again, so an item's placeholder
 * is replaced once its image is stored. Creating sends the name, type and template id;
 * _CreateWithJson then resolves the project data, opens the project and, once it has loaded,
 * overwrites its guid with the id the server returned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Creator.Localisation;
using UnityEngine.UI;
using ZenneTra.Serialization;

public class CreateProjectWindow : PopupBase
{

	[SerializeField]
	private CreateProjectItem _itemPrefab;
	[SerializeField]
	private RectTransform _grid;
	[SerializeField]
	private Toggle augmentedRealityToggle;
	[SerializeField]
	private Texture2D _loadingThumbnailPlaceholder;
	/// <summary>
	/// Shape of one entry in the list that _OnGetProjectTemplatesComplete deserializes; projectType
	/// is nullable, and an entry whose projectType is null matches neither project type in
	/// ShowTemplatesOfType.
	/// </summary>
	public class TemplatesAndType
	{
		public int ProjectToTemplateId { get; set; }
		public string TemplateName { get; set; }
		public string TemplateDescription { get; set; }
		public int Category { get; set; }
		public int? projectType { get; set; }
		public string TemplateProjectId { get; set; }
		public string Tumbnail { get; set; }
	}
	[SerializeField]
	private InputField _nameInputField;

	/// <summary>
	/// Read from the toggle on every access, so a rebuild after the toggle changes lists the other
	/// type's templates.
	/// </summary>
	public ProjectType projectType
	{
		get
		{
			return augmentedRealityToggle.isOn ? ProjectType.AugmentedReality : ProjectType.VirtualReality;
		}
	}

	CreateProjectItem _selectedTemplateItem;
	public CreateProjectItem selectedTemplateItem
	{
		get
		{
			return _selectedTemplateItem;
		}
		// Clearing the selection turns the previous item's toggle off; a non-null value turns the
		// new item's toggle on, and its ToggleGroup turns the others off.
		set
		{
			if (value == null && _selectedTemplateItem != null)
			{
				_selectedTemplateItem.GetComponent<Toggle>().isOn = false;
			}
			_selectedTemplateItem = value;
			if (value != null)
			{
				// value is a Unity object, so here it converts to true as long as the item has not
				// been destroyed.
				_selectedTemplateItem.GetComponent<Toggle>().isOn = value;
			}
		}
	}

	/// <summary>
	/// Server id of the project just created, kept for FixProjectIdFromCreation.
	/// </summary>
	string _id;

	void Start()
	{
		OMap.Get<TemplateWebController>().GetAllTemplates(_OnGetProjectTemplatesComplete);
	}

	List<TemplatesAndType> _templates = new List<TemplatesAndType>();
	/// <summary>
	/// Thumbnails by template id; an item is built with the loading placeholder until its template
	/// id is present here.
	/// </summary>
	Dictionary<int, Texture2D> _thumbnailsDictionary = new Dictionary<int, Texture2D>();

	void _OnGetProjectTemplatesComplete(WWW requestData)
	{
		// On a request error nothing is deserialized and the grid is not rebuilt.
		if (string.IsNullOrEmpty(requestData.error))
		{
			_templates = ZenneTraSerializer.Deserialize<List<TemplatesAndType>>(requestData.text);

			//download all thumbnails for templates
			foreach (TemplatesAndType template in _templates)
			{
				// Each download ends by rebuilding the grid, so with N templates the grid is
				// rebuilt N more times after the first build.
				OMap.Get<MainManager>().StartCoroutine(DownloadThumbnail(template.ProjectToTemplateId, template.Tumbnail));
			}
			ShowTemplatesOfType();
		}
	}

	public void OnProjectTypeDisplayChange()
	{
		ShowTemplatesOfType();
	}

	void _ClearUI()
	{
		// Walks backward because DestroyImmediate removes each child at once, shrinking childCount
		// and shifting later indices.
		for (int i = _grid.childCount - 1; i >= 0; i--)
		{
			GameObject.DestroyImmediate(_grid.GetChild(i).gameObject);
		}
	}

	void ShowTemplatesOfType()
	{
		//Save selected item
		int selectedID = selectedTemplateItem != null ? selectedTemplateItem.templateID : 0;
		// The id is read before _ClearUI destroys the items; 0 stands for the empty project, so
		// with nothing selected the default item is selected again.
		_ClearUI();
		//Create default
		CreateProjectItem defaultItem = _CreateProjectItem(projectType, "Empty project", 0);

		foreach (TemplatesAndType template in _templates)
		{
			// The nullable projectType is compared with the enum's int value; a null type never
			// matches.
			if (template.projectType == (int)projectType)
			{
				CreateProjectItem item = _CreateProjectItem(projectType, template.TemplateName, template.ProjectToTemplateId);
				// Example: with template 7 selected and the type unchanged, the rebuilt item with
				// id 7 becomes the selection again.
				if (selectedID == item.templateID)
				{
					selectedTemplateItem = item;
				}
			}
			//if the current selection is default set it again here
			if (selectedID == 0)
			{
				// This check sits inside the loop, so it runs once per template, whatever that
				// template's type.
				selectedTemplateItem = defaultItem;
			}
		}
	}

	CreateProjectItem _CreateProjectItem(ProjectType type, string title, int templateID)
	{
		CreateProjectItem item = Instantiate(_itemPrefab) as CreateProjectItem;
		// SetParent with worldPositionStays false keeps the prefab's local layout inside the grid.
		item.transform.SetParent(_grid, false);
		item.Initialize(this, type, templateID, title,
			!_thumbnailsDictionary.ContainsKey(templateID) ? _loadingThumbnailPlaceholder : _thumbnailsDictionary[templateID]);
		// Registering with the grid's ToggleGroup makes the items mutually exclusive, which the
		// selectedTemplateItem setter relies on.
		item.transform.parent.GetComponent<ToggleGroup>().RegisterToggle(item.GetComponent<Toggle>());
		item.GetComponent<Toggle>().group = item.transform.parent.GetComponent<ToggleGroup>();
		return item;
	}

	public void OnCreateProjectButtonClicked()
	{
		if (selectedTemplateItem == null)
		{
			OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(150, "Error"), OMap.Get<LocalisationDatabase>().Get(178, "Please select a project template(Step 2)"), OMap.Get<LocalisationDatabase>().Get(63, "Ok"), null, null, TextAnchor.UpperCenter);
			return;
		}
		// A null or empty name and any one-character name are rejected; "ab" passes.
		if (string.IsNullOrEmpty(_nameInputField.text) || _nameInputField.text.Length < 2)
		{
			OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(150, "Error"), OMap.Get<LocalisationDatabase>().Get(179, "Please enter a project name that is 2 or more characters long"), OMap.Get<LocalisationDatabase>().Get(63, "Ok"), null, null, TextAnchor.UpperCenter);
			return;
		}
		LoadingPopup.instance.Label.text = OMap.Get<LocalisationDatabase>().Get(239, "Creating project...");
		PopupManager.instance.ShowPopup(LoadingPopup.instance);
		//tell exploration window not to hide after successfully creating project
		ViewingYourEntitiWindow.forceHide = true;

		// The callback only starts a coroutine on this window, because the result may need a
		// further download before the project can be opened.
		OMap.Get<ProjectWebController>().CreateProjectWithJsonFile(_nameInputField.text, projectType, selectedTemplateItem.templateID, (requestData, projectName, projectTypeArg, templateID) =>
		{
			StartCoroutine(_CreateWithJson(requestData, projectName, projectTypeArg, templateID));
		});
	}

	private IEnumerator _CreateWithJson(WWW requestData, string projectName, ProjectType projectTypeArg, int templateID)
	{
		Debug.Log("Creating project: " + projectName);
		OMap.Get<PopupManager>().Hide(LoadingPopup.instance);
		if (string.IsNullOrEmpty(requestData.error))
		{
			ZenneTra.Serialization.FullProjectData fullProjectData = null;
			Project project = ZenneTraSerializer.Deserialize<Project>(requestData.text);
			Debug.LogWarning("Project ID from web: " + project.Id);
			Debug.Log("initial project json = " + requestData.text);
			Uri jsonUri;
			// ProjectData may hold an absolute http or https URL pointing at the JSON; any other
			// value is treated as the JSON itself.
			if (Uri.TryCreate(project.ProjectData, UriKind.Absolute, out jsonUri)
			&& (jsonUri.Scheme == Uri.UriSchemeHttp || jsonUri.Scheme == Uri.UriSchemeHttps))
			{
				Debug.Log("Json url = " + project.ProjectData);
				WWW jsonDownloader = new WWW(project.ProjectData);
				yield return jsonDownloader;
				if (string.IsNullOrEmpty(jsonDownloader.error))
				{
					Debug.Log("Json = " + jsonDownloader.text);
					project.ProjectData = jsonDownloader.text;
				}
				else
				{
					Debug.Log("json = " + jsonDownloader.text);
					Debug.Log("Error in json download: " + jsonDownloader.error);
					// A failed download aborts only a template project; the empty project (id 0)
					// goes on, since its data is built locally below.
					if (templateID != 0)
					{
						OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(150, "Error"), OMap.Get<LocalisationDatabase>().Get(180, "Error creating project : \n") + jsonDownloader.error, OMap.Get<LocalisationDatabase>().Get(63, "Ok"), null, null, TextAnchor.UpperCenter);
						ViewingYourEntitiWindow.forceHide = false;
						OMap.Get<PopupManager>().Hide(this);
						yield break;
					}
				}

			}

			if (templateID != 0)
			{
				fullProjectData = ZenneTraSerializer.Deserialize<ZenneTra.Serialization.FullProjectData>(project.ProjectData);
			}
			else
			{
				fullProjectData = OMap.Get<ProjectManager>().CreateFullProjectData(project.Id, projectTypeArg);
			}
			Debug.LogWarning("Project id from JSON: " + fullProjectData.guid);
			BasicProjectData projectData = new BasicProjectData() { id = project.Id, name = projectName };
			_id = project.Id;
			// Subscribed before OpenProject so the handler is in place when the load event fires.
			OMap.Get<ProjectManager>().onProjectLoaded += FixProjectIdFromCreation;
			OMap.Get<ProjectExplorer>().OpenProject(projectData, true);
			_nameInputField.text = string.Empty;
		}
		else
		{
			OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(150, "Error"), OMap.Get<LocalisationDatabase>().Get(180, "Error creating project : \n") + requestData.error, OMap.Get<LocalisationDatabase>().Get(63, "Ok"), null, null, TextAnchor.UpperCenter);
		}
		//Regardless of success or fail, we now show exploration window
		ViewingYourEntitiWindow.forceHide = false;
		OMap.Get<PopupManager>().Hide(this);
	}

	/// <summary>
	/// A failed download leaves that template on its placeholder, but the grid is still rebuilt.
	/// </summary>
	IEnumerator DownloadThumbnail(int id, string url)
	{
		WWW downloader = new WWW(url);
		yield return downloader;
		if (string.IsNullOrEmpty(downloader.error))
		{
			_thumbnailsDictionary.Add(id, downloader.texture);
		}
		ShowTemplatesOfType();
	}

	void FixProjectIdFromCreation()
	{
		// Unsubscribes first so the guid is overwritten only on the first project load after
		// creation; new Guid throws a FormatException if _id is not in a GUID format.
		OMap.Get<ProjectManager>().onProjectLoaded -= FixProjectIdFromCreation;
		OMap.Get<ProjectManager>().fullProjectData.guid = new System.Guid(_id);
	}

}
