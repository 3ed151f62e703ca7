using System.IO;
using UnityEngine;
using Xunit;
using ZenneTra.Creator;

namespace Tests
{
    // The editor's regions come from the region file the host writes; choosing one keeps it and switches to its language.
    public class EditorSettingsTests
    {
        [Fact]
        public void ChosenRegionPointsAtTheServerOfTheRegionFile()
        {
            var database = LocalisationDatabaseTests.Create();
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "RegionDefinitions.json"),
                "[{\"name\":\"Local\",\"localisedNameId\":-1,\"associatedLanguageId\":0,\"serverDomain\":\"http://127.0.0.1:5080\",\"websiteDomain\":\"http://127.0.0.1:5080\",\"regionCode\":\"global\"}," +
                "{\"name\":\"Local Asia\",\"localisedNameId\":-1,\"associatedLanguageId\":1,\"serverDomain\":\"http://127.0.0.1:5081\",\"websiteDomain\":\"http://127.0.0.1:5081\",\"regionCode\":\"china\"}]");
            var settings = new GameObject("EditorSettings").AddComponent<EditorSettings>();
            settings.regionList = ScriptableObject.CreateInstance<RegionDefinitions>();

            settings.LoadEditorSettings(settings.GetEditorSettings());
            RegionDefinitions.RegionDefinition selected = null;
            settings.onRegionSelected += region => selected = region;
            settings.RegionSelected(1);

            Assert.Equal("http://127.0.0.1:5081", selected.serverDomain);
            Assert.Equal(1, PlayerPrefs.GetInt("region"));
            Assert.Equal(1, database.language);

            settings.SaveEditorSettings();
            settings.regionList = ScriptableObject.CreateInstance<RegionDefinitions>();
            settings.LoadEditorSettings(settings.GetEditorSettings());
            Assert.Equal("Local Asia", settings.regionList[1].name);
            Assert.Equal(2, settings.regionList._regions.Count);
        }
    }
}
