using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Creator.Localisation;
using RGBColor = GalvoVo.RGBColor;
using ZenneTra.Logic;
using ZenneTra.Serialization;

/// <summary>
/// The project's scenes, each with its logic flow: the scene being edited is on the stage and its flow in the logic editor
/// </summary>
public class GUISceneSelector : MonoBehaviour
{
	public static List<string> projectCategories = new List<string> { "Art", "Education", "Entertainment", "Marketing", "Other" };

	/// <summary>
	/// Four semicolon-separated components, the last being alpha, as read by FromStringWithAlpha.
	/// </summary>
	private const string DEFAULT_AMBIENT_COLOR = "0.7;0.7;0.7;1";

	[Tooltip("Shows the name of the scene being edited")]
	public Text currentSceneLabel;

	private List<SceneData> _scenes = new List<SceneData>();
	/// <summary>
	/// Keyed by scene guid. Every scene in _scenes needs an entry here, or ChooseScene and
	/// GetCurrentFlow throw.
	/// </summary>
	private Dictionary<Guid, FlowData> _flows = new Dictionary<Guid, FlowData>();
	private SceneData _currentScene;

	public List<SceneData> getSceneDataList { get { return _scenes; } }
	public Dictionary<Guid, FlowData> getFlowDataMap { get { return _flows; } }

	public void Initialize()
	{
		OMap.Set<GUISceneSelector>(this);
		Clear();
	}

	public void Clear()
	{
		_scenes.Clear();
		_flows.Clear();
		_currentScene = null;
		currentSceneLabel.text = string.Empty;
	}

	public void AddScene(SceneData scene, FlowData flow)
	{
		_scenes.Add(scene);
		// The indexer replaces a flow already stored for this guid, while the scene list would
		// still gain a second entry.
		_flows[scene.guid] = flow;
	}

	/// <summary>
	/// Keeps the stage in the scene being edited, then puts the given scene on the stage and its flow in the logic editor
	/// </summary>
	public void ChooseScene(SceneData scene)
	{
		// Must run before _currentScene changes, or the stage's widgets would be saved into the
		// newly chosen scene.
		UpdateCurrentScene();

		_currentScene = scene;
		currentSceneLabel.text = scene.sceneName;

		RGBColor ambient = new RGBColor();
		ambient.FromStringWithAlpha(scene.ambientColor);
		RenderSettings.ambientLight = ambient.ToUnityColor();

		StageManager.instance.LoadScene(scene.widgetsOnStage, null);
		// The flow loads in a coroutine on MainManager, so it may finish in a later frame.
		MainManager.instance.StartCoroutine(LogicModule.inst.toolbox.LoadFlowFromData(_flows[scene.guid]));
	}

	public void CreateNewScene(string sceneName)
	{
		SceneData scene = new SceneData();
		scene.guid = Guid.NewGuid();
		scene.sceneName = sceneName;
		scene.ambientColor = DEFAULT_AMBIENT_COLOR;
		FlowData flow = new FlowData { fileName = sceneName };

		FullProjectData project = OMap.Get<ProjectManager>().fullProjectData;
		project.scenes.Add(scene);
		project.flows.Add(flow);

		AddScene(scene, flow);
		ChooseScene(scene);
	}

	/// <summary>
	/// Removes a scene and its flow from the project; when it is the one being edited, the first other scene takes its place
	/// </summary>
	public void DeleteScene(SceneData scene)
	{
		// The last remaining scene is never deleted.
		if(_scenes.Count < 2)
		{
			return;
		}

		FlowData flow = _flows[scene.guid];
		_scenes.Remove(scene);
		_flows.Remove(scene.guid);

		MainManager.instance.RemoveScene(scene.guid);
		OMap.Get<ProjectManager>().fullProjectData.flows.Remove(flow);

		if(_currentScene == scene)
		{
			// Cleared first so that ChooseScene does not save the stage into the scene just
			// removed.
			_currentScene = null;
			ChooseScene(_scenes[0]);
		}
	}

	public void UpdateCurrentScene()
	{
		if(_currentScene != null)
		{
			_currentScene.widgetsOnStage = StageManager.instance.SerializeWidgetsOnStage();
		}
	}

	public FlowData GetCurrentFlow()
	{
		return _currentScene == null ? null : _flows[_currentScene.guid];
	}

	public SceneData GetCurrentScene()
	{
		return _currentScene;
	}

	public void OpenSceneList()
	{
		List<KeyValuePair<object, string>> list = new List<KeyValuePair<object, string>>();
		foreach(SceneData scene in _scenes)
		{
			list.Add(new KeyValuePair<object, string>(scene, scene.sceneName));
		}

		PopupManager.instance.ShowSceneSelector((selected) => ChooseScene((SceneData)selected), null, list, _currentScene);
	}

	public void OpenNewSceneDialog()
	{
		LocalisationDatabase database = OMap.Get<LocalisationDatabase>();
		PopupManager.instance.ShowBinaryChooseTextboxDialog(database.Get(-1, "New scene"), database.Get(-1, "Scene name"), database.Get(41, "Create"), database.Get(64, "Cancel"), (param, sceneName) => CreateNewScene(sceneName), null);
	}
}
