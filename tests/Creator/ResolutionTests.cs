/*
 * Starts the editor, shrinks the window below its minimum and checks that it is raised again. It
 * then toggles the high-resolution scaler with a key chord. Finally it turns Bloom on through the
 * camera widget's property, publishes, resets the engine and plays the project. Bloom on the
 * player's VR camera is checked before and after the player starts running.
 */
using System.IO;
using System.Linq;
using GalvoVo;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using Xunit;

namespace Tests
{
    // The editor keeps its window at 920 x 680 or larger and toggles the high-resolution canvas scaler with Ctrl+Alt+Shift+F;
    // the camera widget's post-process effects reach the player's camera through PostProcessEffectsHandler.
    [Collection("server")]
    public class ResolutionTests
    {
        readonly ServerFixture server;
        public ResolutionTests(ServerFixture server) { this.server = server; }

        static void Press(params KeyCode[] keys)
        {
            // All keys are held for one step and released on the next, so the chord is seen as
            // pressed together.
            foreach (KeyCode key in keys) Input.SetKey(key, true);
            Engine.Step();
            foreach (KeyCode key in keys) Input.SetKey(key, false);
            Engine.Step();
        }

        [Fact]
        public void WindowRulesAndPostProcessEffects()
        {
            (int width, int height) screen = (Screen.width, Screen.height);
            MainManager main = CreatorApp.Start(server);
            int changes = 0;
            OMap.Get<ResolutionEnforcer>().OnChanged += () => changes++;
            Screen.SetResolution(800, 600, false);
            Engine.RunFrames(2);
            // 800 x 600 is under both minimums, so both dimensions are raised.
            Assert.Equal((ResolutionEnforcer.MINIMUM_WIDTH, ResolutionEnforcer.MINIMUM_HEIGHT), (Screen.width, Screen.height));
            Assert.True(changes > 0);
            Screen.SetResolution(screen.width, screen.height, false);

            var scaler = OMap.Get<CanvasScaler>();
            bool hiRes = scaler.enabled;
            Press(KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.LeftShift, KeyCode.F);
            // The chord flips the scaler and stores the new state in HI_RES_ENABLED: 1 when it is
            // now on, 0 when off.
            Assert.Equal((!hiRes, hiRes ? 0 : 1), (scaler.enabled, PlayerPrefs.GetInt("HI_RES_ENABLED")));

            // Bloom switched on in the VR camera widget's properties, published, and played: the player start's PostProcessEffectsHandler
            // switches it on its VR rig's camera.
            CreatorApp.LogIn();
            ProjectManager projects = CreatorApp.CreateProject("Glowing");
            var camera = StageManager.instance.stageWidgets.OfType<Widget3DCamera>().Single();
            ((WidgetProperty_Toggle)camera.GetPropertyInCategory("postprocess", "Bloom Active")).UpdateValue(true);
            // The property change takes effect at once on the scene editor's own camera.
            Assert.True(main.sceneEditorModule.mainCamera.GetComponent<Bloom>().enabled);
            projects.PublishCurrentProject("", true);
            CreatorApp.Run(() => projects.projectPublishStatus == ProjectManager.ProjectPublishedStatus.Published, "the project was not published");
            string id = projects.projectID;

            Engine.Reset();
            StaticState.Reset();
            PlayerStart.Create(id, server.Url, Directory.CreateTempSubdirectory("player-").FullName, LogLevel.Nothing);
            var bloom = Object.FindObjectOfType<CameraMasterRift>().GetComponent<Bloom>();
            // Bloom is off right after the player is created and comes on only once the project
            // runs.
            Assert.False(bloom.enabled);
            Assert.True(Engine.RunUntil(() => PlatformManager.activityStatus == EngineActivityStatus.Running, 30f), "the project did not play");
            Assert.True(bloom.enabled);
            // Intensity is compared to three decimal places.
            Assert.Equal(0.53f, bloom.settings.intensity, 3);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
