/*
 * Runs the Creator against the test server through its help features, waiting with CreatorApp.Run
 * wherever the reaction comes on a later frame. The overview tutorial is started twice: first
 * before any project exists, where creating one carries it into the scene editor, and then over
 * the project explorer, where it waits on the listed project's Open button. Stopping the tutorial
 * frees the logic tab, which the node search and tool tip checks then use.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    // The welcome window's overview tutorial, the "viewing your project" window and its How Do I tutorial, a tool tip, the search bar.
    [Collection("server")]
    public class TutorialTests
    {
        readonly ServerFixture server;
        public TutorialTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// True when any Tooltip in the scene shows exactly this text, so the tutorial texts passed
        /// in must keep their line break.
        /// </summary>
        static bool TooltipShows(string text)
        {
            return Object.FindObjectsOfType<Tooltip>().Any(t => t.text.text == text);
        }

        [Fact]
        public void OverviewTutorialHowDoIToolTipAndSearch()
        {
            // Written before the Creator starts; the title of this one entry is what the token
            // tutorial's panel is later expected to show.
            File.WriteAllText(Path.Combine(server.DataFolder, "howdoi.json"), "[{\"id\":55,\"title\":\"Your developer token\",\"text\":\"Open your project in the viewer with it.\",\"url\":\"\"}]");
            MainManager main = CreatorApp.Start(server);
            CreatorApp.LogIn();
            // The list starts empty, so the one project listed later is the one created here.
            Assert.Empty(CreatorApp.Listed());
            var welcome = OMap.Get<WelcomeWindow>();
            welcome.OpenPopup();
            welcome.StartOverviewTutorial();
            CreatorApp.CreateProject("Tour");
            CreatorApp.Run(() => TooltipShows("This is the scene editor. Here you can create and manipulate objects that would \nappear in the scene"), "the tutorial did not go on after the new project");
            TutorialManager.instance.StopTutorial();
            Engine.RunFrames(10);
            CreatorApp.Save();
            CreatorApp.Open<ViewingYourEntitiWindow>().ShowTokenTutorial();
            var help = OMap.Get<HowDoIUI>();
            Assert.True(help.tutorialPanel.gameObject.activeSelf && help.howDoIButton.activeSelf);
            Assert.Equal("Your developer token", help.titleText.text);

            // The welcome window starts the overview tutorial over the project explorer.
            welcome.OpenPopup();
            welcome.StartOverviewTutorial();
            Assert.True(TutorialManager.instance.isTutorialRunning);
            CreatorApp.Run(() => CreatorApp.Listed().Length == 1 && CreatorApp.Listed()[0].transform.Find("OpenButton").GetComponent<TutorialButton>() != null,
                "the tutorial did not wait on the project's Open button");
            var project = CreatorApp.Listed()[0];
            // The tutorial button gets its click first, so the tutorial sees the step it waits on;
            // the project itself is opened through its own handler.
            project.transform.Find("OpenButton").GetComponent<TutorialButton>().OnPointerClick(new PointerEventData(EventSystem.current));
            project.OnOpenProjectButtonClicked();
            CreatorApp.Run(() => TooltipShows("This is the scene editor. Here you can create and manipulate objects that would \nappear in the scene"), "the tutorial did not go on in the scene editor");
            // While the tutorial runs the logic tab cannot be used; it is checked again once the
            // tutorial stops.
            Assert.False(main.logicTab.interactable);
            TutorialManager.instance.StopWaitingForNextStage();
            CreatorApp.Run(() => TooltipShows("This is the scene stage. It contains all your objects that will appear in the viewer."), "the tutorial's next step did not come");
            TutorialManager.instance.StopTutorial();
            Assert.True(main.logicTab.interactable && !TutorialManager.instance.isTutorialRunning);

            // The search bar narrows the logic editor's node list; a node's tool tip shows when the pointer rests on it.
            main.logicTab.isOn = true;
            var nodes = LogicModule.inst.nodeSearch.ResultListRoot;
            // Counted before typing, so the search's narrowing shows as fewer nodes.
            int all = nodes.GetComponentsInChildren<LogicDraggable>().Length;
            main.topSearchBar.myText.text = "Add";
            CreatorApp.Run(() => nodes.GetComponentsInChildren<LogicDraggable>().Length < all, "the search did not narrow the node list");
            var found = nodes.GetComponentsInChildren<LogicDraggable>();
            Assert.NotEmpty(found);
            // Each result must hold "add", in any case, in its node name, display name or
            // category.
            Assert.All(found, n => Assert.Contains("add", (n.nodeName + " " + n.displayName + " " + n.categoryName).ToLower()));
            // Only a node with tool tip text can show a tool tip to look for.
            var node = found.First(n => n.GetComponent<TooltipOnMouseOver>().text != "");
            node.GetComponent<TooltipOnMouseOver>().OnPointerEnter(new PointerEventData(EventSystem.current));
            Engine.RunFrames(90);
            Assert.True(TooltipShows(node.GetComponent<TooltipOnMouseOver>().text));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
