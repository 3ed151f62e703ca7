using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenneTra.Creator;

namespace Tests
{
    // Started with no region chosen, the Creator offers the regions of its settings; the chosen one's server gives the metadata,
    // its language is the editor's and the log-in window opens.
    [Collection("server")]
    public class StartUpTests
    {
        readonly ServerFixture server;
        public StartUpTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void ChoosingARegionOpensTheLogInOfItsServer()
        {
            // With no region given, the region window opens instead of the log-in window.
            MainManager main = CreatorApp.Start(server, null);
            Engine.RunFrames(2);

            Button[] regions = CreatorApp.Open<RegionSelectionWindow>().GetComponentsInChildren<Button>();
            Assert.Equal(new[] { "US", "Europe", "Asia Pacific" }, regions.Select(b => b.GetComponentInChildren<Text>().text));
            Assert.False(CreatorApp.Shown(LoginWindow.instance));
            // Index 2 is Asia Pacific, in the order asserted above.
            regions[2].onClick.Invoke();
            CreatorApp.Run(() => CreatorApp.Shown(LoginWindow.instance), "the log-in window did not open");

            // The region is kept in PlayerPrefs by its index, and the language becomes 1.
            Assert.Equal(("Asia Pacific", server.Url, 2, 1), (main.regionText.text, main.communicationManager.domainName, PlayerPrefs.GetInt("region"),
                OMap.Get<Creator.Localisation.LocalisationDatabase>().language));
            Assert.Equal(CommunicationManager.ServerType.production, main.communicationManager.serverType);
            Assert.Equal("0.001", main.versionText.text);
            // The region window is gone once a region is chosen.
            Assert.Null(CreatorApp.Open<RegionSelectionWindow>());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
