using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Creator.Localisation;
using ZenneTra.Creator;
using static ZenneTra.Creator.RegionDefinitions;

/// <summary>
/// The editor tab of the settings window: the server regions (names and server addresses, kept in
/// StreamingAssets/RegionDefinitions.json) and the region chosen (PlayerPrefs "region"), whose language the editor speaks.
/// </summary>
public class EditorSettings : MonoBehaviour
{
	private const string REGION_PREFS_KEY = "region";

	public RegionDefinitions regionList;

	public event Action<RegionDefinition> onRegionSelected;

	private string _settingsPath
	{
		get { return Path.Combine(Application.streamingAssetsPath, "RegionDefinitions.json"); }
	}

	/// <summary>
	/// The index is stored and reused at load time, so it must stay valid for the list read from
	/// RegionDefinitions.json. Reordering that file changes which region a saved index means.
	/// </summary>
	public void RegionSelected(int regionIndex)
	{
		PlayerPrefs.SetInt(REGION_PREFS_KEY, regionIndex);
		OMap.Get<LocalisationDatabase>().language = regionList[regionIndex].associatedLanguageId;

		if (onRegionSelected != null)
		{
			onRegionSelected(regionList[regionIndex]);
		}
	}

	public List<RegionDefinition> GetEditorSettings()
	{
		return JsonConvert.DeserializeObject<List<RegionDefinition>>(File.ReadAllText(_settingsPath));
	}

	public void LoadEditorSettings(List<RegionDefinition> regions)
	{
		regionList._regions = regions;

		// With no stored choice, the current language is left unchanged.
		if (PlayerPrefs.HasKey(REGION_PREFS_KEY))
		{
			OMap.Get<LocalisationDatabase>().language = regionList[PlayerPrefs.GetInt(REGION_PREFS_KEY)].associatedLanguageId;
		}
	}

	public void SaveEditorSettings()
	{
		// This writes to the same file that GetEditorSettings reads.
		File.WriteAllText(_settingsPath, JsonConvert.SerializeObject(regionList._regions, Formatting.Indented));
	}
}
