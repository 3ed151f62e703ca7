using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZenneTra.Creator.NodeLibraryEditor;

// The node library editor's start. Unity and the tool's scene are not here, so this does the host's part: it builds the objects that
// the tool's scene holds (NodeLibraryLoader, the main menu, the node, socket and selector editors, the node list, the popups and their
// prefabs), joins their buttons, input fields, toggles and dropdowns to what the scene's events call, and wakes it: the loader loads the .nib.
// usage: NodeLibraryEditor
public static class NodeLibraryEditorStart
{
    public static NodeLibraryLoader Create(string dataFolder)
    {
        Engine.DataFolder = dataFolder;
        // The library under the streaming assets of this data folder (the tool keeps the path in a static), the shipped one until the tool has saved its own.
        NodeLibraryUtilities.filePath = FileUtility.nodeFilePath + FileUtility.nodeLibraryFile + FileUtility.nodeLibraryFileExtention;
        StartFiles.CopyFolder(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), Application.streamingAssetsPath, false);

        var scene = new Scene();
        var loader = scene.Get<NodeLibraryLoader>();
        var menu = scene.Get<NodeLibraryMainMenu>();
        var editor = scene.Get<NodeInfoEditor>();
        var list = scene.Get<NodeListContainer>();
        var popups = scene.Get<PopupManager>();
        popups.PopupPrefabs = new List<PopupBase> { scene.Prefab<PopupAlert>(), scene.Prefab<ConfirmPopup>() };
        scene.Wire();
        // The entries' selection marks are hidden until an entry is chosen.
        foreach (ListEntry entry in scene.prefabs.GetComponentsInChildren<ListEntry>(true)) entry.selectedMark.SetActive(false);

        // The scene's event wiring: the buttons, and the fields, toggles and dropdowns that commit an edit.
        Edited(loader.versionInput, loader.UpdateVersion);
        Button(menu, "Save", menu.Save);
        Button(menu, "Discard", menu.Discad);
        Edited(editor.displayNameInput, editor.UpdateDisplayName);
        Edited(editor.classNameInput, editor.UpdateClassName);
        Edited(editor.toolTipInput, editor.UpdateTooltip);
        editor.warningInput.onValueChanged.AddListener(isOn => editor.UpdateWarning());
        editor.categoryDropdown.onValueChanged.AddListener(index => editor.SelectCategory());
        editor.nodeTypeDropdown.onValueChanged.AddListener(index => editor.SelectNodeType());
        Button(editor, "Create Node", editor.CreateNode);
        Button(editor, "Delete Node", editor.DeleteNode);
        Button(editor, "Create Socket", editor.CreateSocket);
        Button(editor, "Create Selector", editor.CreateSelector);
        Button(editor, "Create Project Type", editor.CreateProjectType);
        SocketEditor socket = editor.socketEditor;
        Edited(socket.displayNameInput, socket.UpdateDisplayName);
        Edited(socket.tooltipInput, socket.UpdateTooltip);
        Edited(socket.attributeName, socket.UpdateSocketName);
        Edited(socket.defaultValueInput, socket.UpdateDefaultValue);
        socket.socketTypeDdl.onValueChanged.AddListener(index => socket.UpdateSocketType());
        socket.dataTypeDdl.onValueChanged.AddListener(index => socket.UpdateDataType());
        socket.dependantSocketDdl.onValueChanged.AddListener(index => socket.SetDependantSocket());
        socket.dependantValueDdl.onValueChanged.AddListener(index => socket.SetDependantValue());
        Button(socket, "Delete Socket", socket.DeleteSocket);
        Button(socket, "Clear Dependency", socket.ClearDependency);
        SelectorEditor selector = editor.selectorEditor;
        Edited(selector.selectorName, selector.UpdateSelectorName);
        Edited(selector.tooltipInput, selector.UpdateTooltip);
        selector.delayToggle.onValueChanged.AddListener(isOn => selector.UpdateDelay());
        Button(selector, "Delete Selector", selector.DeleteSelector);
        var search = (InputField)scene.Part(typeof(InputField), "Search", list.transform);
        search.onValueChanged.AddListener(list.FilterByString);

        // Wakes the scene, the loader last, as the tool's scene is laid out.
        loader.transform.SetAsLastSibling();
        scene.root.SetActive(true);
        return loader;
    }

    static void Edited(InputField field, UnityAction edited) { field.onEndEdit.AddListener(text => edited()); }

    static void Button(Component owner, string name, UnityAction click)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(owner.transform, false);
        go.AddComponent<Button>().onClick.AddListener(click);
    }

    // The streaming assets that ship, but for the files already there (the library that the tool saved).
    // The tool's scene as Unity's scene file would hold it: one object for each editor class that a field or OMap names, a child object
    // for each other serialized reference, and a prefab for each field named as one. It stays asleep under inactive roots until woken.
    class Scene
    {
        public readonly GameObject root = Root("Node Library Editor"), prefabs = Root("Prefabs");
        readonly Dictionary<Type, Component> single = new Dictionary<Type, Component>();
        readonly Queue<(Component component, bool inPrefab)> unwired = new Queue<(Component, bool)>();

        static GameObject Root(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        public T Get<T>() where T : Component { return (T)Get(typeof(T)); }

        Component Get(Type type)
        {
            if (!single.TryGetValue(type, out Component c)) single[type] = c = Part(type, type.Name, root.transform);
            return c;
        }

        public T Prefab<T>() where T : Component { return (T)Part(typeof(T), typeof(T).Name, prefabs.transform, true); }

        // A child object for a reference; a dropdown shows its choice in a caption.
        public Component Part(Type type, string name, Transform parent, bool inPrefab = false)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            Component c = go.AddComponent(type);
            if (c is Dropdown dropdown) dropdown.captionText = (Text)Part(typeof(Text), "Label", go.transform);
            if (IsEditorType(type)) unwired.Enqueue((c, inPrefab));
            return c;
        }

        // Gives the serialized references that are still empty an object, until every new object has its own.
        public void Wire()
        {
            while (unwired.Count > 0)
            {
                var (c, inPrefab) = unwired.Dequeue();
                for (Type t = c.GetType(); IsEditorType(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(c) is UnityEngine.Object o && o != null) continue;
                        if (f.FieldType == typeof(GameObject)) f.SetValue(c, Part(typeof(Transform), f.Name, c.transform).gameObject);
                        else if (!typeof(Component).IsAssignableFrom(f.FieldType)) continue;
                        else if (f.Name.EndsWith("Prefab")) f.SetValue(c, Part(f.FieldType, f.Name, prefabs.transform, true));
                        else if (!IsEditorType(f.FieldType)) f.SetValue(c, Part(f.FieldType, f.Name, c.transform, inPrefab));
                        else if (!inPrefab) f.SetValue(c, Get(f.FieldType));
                    }
            }
        }

        static bool IsEditorType(Type type) { return type.Assembly == typeof(NodeLibraryLoader).Assembly; }
    }

    public static int Main(string[] args)
    {
        NodeLibraryLoader loader = Create(Path.Combine(Directory.GetCurrentDirectory(), "NodeLibraryEditorData"));
        Engine.RunFrames(1);
        System.Console.WriteLine("[NodeLibraryEditor] " + NodeLibraryUtilities.filePath + ": version " + loader.versionInput.text + ", " + loader.count.text
            + ", categories: " + NodeLibraryUtilities.nodeLibraryActive.categories.values);
        foreach (Exception e in Engine.Exceptions) System.Console.WriteLine("[NodeLibraryEditor] " + e);
        return Engine.Exceptions.Count == 0 ? 0 : 1;
    }
}
