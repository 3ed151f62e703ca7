using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenneTra.Serialization;

namespace Tests
{
    // Runs the Creator from its start (CreatorStart.Create, as the start example runs it) against the server stand-in, and drives it
    // the way the editor's buttons, toggles and input fields would.
    static class CreatorApp
    {
        // A fresh Creator with its own data folder; with a region already chosen it waits for the log-in window.
        public static MainManager Start(ServerFixture server, int? region = 0)
        {
            // Engine state is reset before the statics, and a quit request from an earlier run is
            // cleared so that it does not end this one.
            Engine.Reset();
            StaticState.Reset();
            Application.quitRequested = false;
            // Each run gets a new temp data folder, so nothing saved by an earlier Creator is
            // seen.
            MainManager main = CreatorStart.Create(server.Url, Directory.CreateTempSubdirectory("creator-").FullName, region);
            // With a null region nothing is awaited, and the caller has to go on from the region
            // choice.
            if (region.HasValue) Run(() => Shown(LoginWindow.instance), "the log-in window did not open");
            return main;
        }

        public static void Run(Func<bool> done, string failure)
        {
            // The failure message lists every exception the engine caught, one per line.
            Assert.True(Engine.RunUntil(done, 30f), failure + string.Concat(Engine.Exceptions.Select(e => "\n" + e)));
        }

        public static bool Shown(Component window)
        {
            return window != null && window.gameObject.activeInHierarchy;
        }

        // The popup of this kind that is open (the last one made).
        public static T Open<T>() where T : PopupBase
        {
            // This returns null when no popup of the kind is open.
            return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault();
        }

        // The open alert's message, or null.
        public static string Alert()
        {
            AlertWindow alert = Open<AlertWindow>();
            return alert == null ? null : alert.content.text;
        }

        public static void CloseAlert()
        {
            // This throws if no alert is open.
            Open<AlertWindow>().OnCallback();
        }

        public static void LogIn(string user = ServerFixture.User, string password = ServerFixture.Password)
        {
            LoginWindow login = LoginWindow.instance;
            bool listed = false;
            // The handler is added before the click, so a list that arrives at once is not missed.
            OMap.Get<ProjectExplorer>().onProjectsInserted += () => listed = true;
            login.username.text = user;
            login.password.text = password;
            login.loginButton.onClick.Invoke();
            Run(() => listed, "the project list did not come");
        }

        public static BasicProjectDataHolder[] Listed()
        {
            return OMap.Get<ProjectExplorer>().container.GetComponentsInChildren<BasicProjectDataHolder>(true);
        }

        // Creates a project in the create-project window and waits until the editor has opened it.
        public static ProjectManager CreateProject(string name, bool ar = false, int templateId = 0)
        {
            var explorer = OMap.Get<ProjectExplorer>();
            explorer.OpenCreateProjectWindow();
            var window = explorer.createProjectWindow;
            ((Toggle)CreatorStart.Get(window, "augmentedRealityToggle")).isOn = ar;
            // The template grid can fill in after the window opens, so this waits until the wanted
            // template is there before picking it.
            Run(() => ((RectTransform)CreatorStart.Get(window, "_grid")).GetComponentsInChildren<CreateProjectItem>().Any(i => i.templateID == templateId), "the template is not offered");
            var item = ((RectTransform)CreatorStart.Get(window, "_grid")).GetComponentsInChildren<CreateProjectItem>().First(i => i.templateID == templateId);
            item.GetComponent<Toggle>().isOn = true;
            item.OnClick();
            ((InputField)CreatorStart.Get(window, "_nameInputField")).text = name;
            return WaitForLoad(window.OnCreateProjectButtonClicked);
        }

        // Opens a listed project as its Open button does.
        public static ProjectManager OpenProject(string name)
        {
            // First throws when no listed project has this name.
            BasicProjectDataHolder holder = Listed().First(p => p.nameText.text == name);
            return WaitForLoad(() => OMap.Get<ProjectExplorer>().OpenProject(holder.data));
        }

        static ProjectManager WaitForLoad(Action open)
        {
            // WaitForLoad adds the handler before the open call and removes it after, so a later
            // load does not set this flag. Both the load event and the hidden loading popup are
            // required.
            var projects = OMap.Get<ProjectManager>();
            bool loaded = false;
            Action onLoaded = () => loaded = true;
            projects.onProjectLoaded += onLoaded;
            open();
            Run(() => loaded && !Shown(LoadingPopup.instance), "the project did not open");
            projects.onProjectLoaded -= onLoaded;
            return projects;
        }

        public static void Save()
        {
            var projects = OMap.Get<ProjectManager>();
            OMap.Get<ZenneTra.MainMenus>().saveButton.onClick.Invoke();
            // The wait ends once isSaving is false.
            Run(() => !projects.isSaving, "the save did not finish");
        }

        // The project as the server keeps it.
        public static string ServerFile(ServerFixture server, string projectId, string file)
        {
            string path = Path.Combine(server.DataFolder, "projects", projectId, file);
            // Null means the server has no such file, so tests can assert that something was not
            // written.
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        // In the file browser that the upload button opened: agrees to the upload terms the first time, types the folder in the
        // address bar, clicks the file and confirms.
        public static void PickFile(string folder, string file)
        {
            // The terms window appears only on the first upload, so it is answered only if it is
            // open.
            Open<BinaryChooseWindow>()?.InvokeCallback1();
            var browser = Open<FileBrowserWindow>();
            browser.addressBar.text = folder;
            browser.OnAddressBarChange();
            // One frame lets the browser list the typed folder before its file buttons are
            // searched. Single needs exactly one file with this name.
            Engine.RunFrames(1);
            browser.fileExplorerContent.GetComponentsInChildren<FileBrowserButton>().Single(f => f.FileNameLabel.text == file).OnClick();
            browser.Confirm();
        }

        // Moves the mouse, then presses or lets go of its left button, a frame each.
        public static void Mouse(Vector3 position, bool? pressed = null)
        {
            // The move and the button change each get their own frame, so the press happens at the
            // new position.
            Input.SetMousePosition(position);
            Engine.RunFrames(1);
            if (!pressed.HasValue) return;
            Input.SetMouseButton(0, pressed.Value);
            Engine.RunFrames(1);
        }

        // Presses the widget's tool left of the stage, drags it onto the stage and lets it go at (x, y); the new widget is then selected.
        public static T AddWidget<T>(float x, float y) where T : WidgetBase
        {
            GUI_Toolset toolset = StageManager.instance.widgetToolset;
            // The new widget is found as the one missing from this earlier list, so exactly one
            // widget must be added.
            WidgetBase[] before = StageManager.instance.stageWidgets;
            Mouse(new Vector3(100, 400));
            // The button is already held when the tool is clicked, so the drag starts with it down
            // and ends when it is let go at (x, y).
            Input.SetMouseButton(0, true);
            toolset.toolButtons[Array.FindIndex(toolset.toolWidgets, w => w is T)].GetComponent<Button>().onClick.Invoke();
            Engine.RunFrames(1);
            Mouse(new Vector3(x, y), false);
            var widget = (T)StageManager.instance.stageWidgets.Single(w => !before.Contains(w));
            Select(widget);
            return widget;
        }

        // Selects the widget through its entry in the scene's widget list.
        public static void Select(WidgetBase widget)
        {
            // Entries are matched by their shown name, so widget names in the scene must be
            // unique.
            OMap.Get<GUI_SceneView>().scrollRect.content.GetComponentsInChildren<Toggle>().Single(e => e.GetComponentInChildren<Text>().text == widget.widgetName).isOn = true;
            Assert.Equal(widget, StageManager.instance.selectedWidget);
        }

        // The selected widget's property as the property panel shows it.
        public static T Property<T>(string category, string property) where T : WidgetProperty_Base
        {
            // Single needs exactly one property of type T with this name among the categories of
            // that name.
            return StageManager.instance.propertiesGuiManager.propertiesListParent.GetComponentsInChildren<PropertiesCategoryItem>()
                .Where(c => c.categorySerializationName == category).Select(c => c.GetProperty(property)).OfType<T>().Single();
        }

        // Picks a library asset for the selected widget's asset property in the asset window that the property opens.
        public static void ChooseAsset(string category, string property, string assetName)
        {
            Property<WidgetProperty_Asset>(category, property).OpenSelectAssetWindow();
            var window = Open<AssetExplorerWindow>();
            // The asset is matched by its button's label.
            window.container.GetComponentsInChildren<Button>().Single(b => b.GetComponentInChildren<Text>().text == assetName).onClick.Invoke();
            window.OnConfirm();
        }
    }
}
