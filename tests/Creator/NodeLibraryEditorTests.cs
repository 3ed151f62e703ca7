using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenneTra.Creator.NodeLibraryEditor;
using ZenneTra.Logic;

namespace Tests
{
    // T1: the node library editor loads the shipped library, edits a node and a socket, refuses to save a broken node, and saves.
    public class NodeLibraryEditorTests
    {
        static T Part<T>(string name, Component parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static InputField Field(Component parent)
        {
            var field = Part<InputField>("Field", parent);
            field.textComponent = Part<Text>("Text", field);
            return field;
        }

        static Dropdown List(Component parent)
        {
            var list = Part<Dropdown>("Dropdown", parent);
            list.captionText = Part<Text>("Caption", list);
            return list;
        }

        static T Entry<T>(Transform prefabs) where T : ListEntry
        {
            var entry = Part<T>(typeof(T).Name);
            entry.transform.SetParent(prefabs, false);
            entry.label = Part<Text>("Label", entry);
            entry.selectedMark = new GameObject("Selected");
            entry.selectedMark.transform.SetParent(entry.transform, false);
            return entry;
        }

        static string LibraryFile { get { return FileUtility.nodeFilePath + FileUtility.nodeLibraryFile + FileUtility.nodeLibraryFileExtention; } }

        // The tool's scene on a copy of the shipped library; NodeLibraryLoader starts it.
        static NodeLibraryLoader Tool()
        {
            LocalisationDatabaseTests.Create();
            Directory.CreateDirectory(FileUtility.nodeFilePath);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Libraries", "0.001", "NodeLibrary.nib"), LibraryFile);
            // The tool reads its file from the streaming assets, which are the test's own folder here.
            NodeLibraryUtilities.filePath = LibraryFile;

            var prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);

            var popups = Part<PopupManager>("Popups");
            popups.PopupParent = Part<RectTransform>("Parent", popups);
            popups.background = Part<Image>("Background", popups);
            var alert = Part<PopupAlert>("Alert");
            alert.transform.SetParent(prefabs, false);
            alert.message = Part<Text>("Message", alert);
            var confirm = Part<ConfirmPopup>("Confirm");
            confirm.transform.SetParent(prefabs, false);
            popups.PopupPrefabs = new List<PopupBase> { alert, confirm };

            var nodeEntry = Entry<NodeEntry>(prefabs);
            nodeEntry.warning = Part<Image>("Warning", nodeEntry);
            var category = Part<CategoryAccordion>("Category");
            category.transform.SetParent(prefabs, false);
            category.titleText = Part<Text>("Title", category);
            category.contentRoot = Part<RectTransform>("Content", category);
            category.nodeEntryPrefab = nodeEntry;
            var nodeList = Part<NodeListContainer>("NodeList");
            nodeList.contentRoot = Part<RectTransform>("Content", nodeList);
            nodeList.categoryPrefab = category;

            var editor = Part<NodeInfoEditor>("NodeEditor");
            (editor.newNodeNameInput, editor.displayNameInput, editor.classNameInput, editor.toolTipInput) = (Field(editor), Field(editor), Field(editor), Field(editor));
            (editor.newSocketNameInput, editor.newSelectorNameInput, editor.projectTypeInput) = (Field(editor), Field(editor), Field(editor));
            editor.warningInput = Part<Toggle>("Warning", editor);
            (editor.categoryDropdown, editor.nodeTypeDropdown) = (List(editor), List(editor));
            (editor.socketListContentRoot, editor.selectorListContentRoot, editor.projectTypesContentRoot) = (Part<RectTransform>("Sockets", editor), Part<RectTransform>("Selectors", editor), Part<RectTransform>("ProjectTypes", editor));
            (editor.socketEntryPrefab, editor.selectorEntryPrefab) = (Entry<ListEntry>(prefabs), Entry<ListEntry>(prefabs));
            var projectType = Part<ProjectTypeEntry>("ProjectType");
            projectType.transform.SetParent(prefabs, false);
            projectType.label = Part<Text>("Label", projectType);
            projectType.toggle = Part<Toggle>("Toggle", projectType);
            editor.projectListEntryPrefab = projectType;

            var sockets = Part<SocketEditor>("SocketEditor");
            (sockets.displayNameInput, sockets.tooltipInput, sockets.attributeName, sockets.defaultValueInput) = (Field(sockets), Field(sockets), Field(sockets), Field(sockets));
            (sockets.socketTypeDdl, sockets.dataTypeDdl, sockets.dependantSocketDdl, sockets.dependantValueDdl) = (List(sockets), List(sockets), List(sockets), List(sockets));
            editor.socketEditor = sockets;
            var selectors = Part<SelectorEditor>("SelectorEditor");
            (selectors.selectorName, selectors.tooltipInput) = (Field(selectors), Field(selectors));
            selectors.delayToggle = Part<Toggle>("Delay", selectors);
            editor.selectorEditor = selectors;

            var loaderObject = new GameObject("Loader");
            loaderObject.SetActive(false);
            var loader = loaderObject.AddComponent<NodeLibraryLoader>();
            loader.versionInput = Field(loaderObject.transform);
            loader.count = Part<Text>("Count", loaderObject.transform);
            loaderObject.SetActive(true);
            Engine.RunFrames(1);
            return loader;
        }

        static NodeInfo Saved(string nodeName)
        {
            return new NodeLibraryData(File.ReadAllText(LibraryFile)).nodes.Single(n => n.nodeName == nodeName);
        }

        [Fact]
        public void EditedNodeAndSocketAreSavedOnceNoNodeIsBroken()
        {
            var loader = Tool();
            var editor = OMap.Get<NodeInfoEditor>();
            Assert.Equal("Node Count: 294", loader.count.text);
            Assert.Equal("0.001", loader.versionInput.text);

            OMap.Get<NodeListContainer>().GetEntry(NodeLibraryUtilities.GetNodeByName("A > B?")).OnPointerClick(null);
            Assert.Equal("A > B?", editor.classNameInput.text);
            Assert.Equal("Logic", editor.categoryDropdown.captionText.text);
            editor.toolTipInput.text = "Goes on by y when A is greater.";
            editor.UpdateTooltip();

            editor.socketListContentRoot.GetComponentsInChildren<ListEntry>().First(e => e.label.text == "B").OnPointerClick(null);
            Assert.Equal("0", editor.socketEditor.defaultValueInput.text);
            editor.socketEditor.defaultValueInput.text = "7";
            editor.socketEditor.UpdateDefaultValue();

            // A new node left without a name is refused, and nothing is written; once it is deleted the library saves.
            editor.newNodeNameInput.text = "Broken";
            editor.CreateNode();
            editor.classNameInput.text = string.Empty;
            editor.UpdateClassName();
            var menu = new GameObject("Menu").AddComponent<NodeLibraryMainMenu>();
            menu.Save();
            Assert.StartsWith("There are some broken nodes", OMap.Get<PopupManager>().PopupParent.GetComponentInChildren<PopupAlert>().message.text);
            Assert.NotEqual("Goes on by y when A is greater.", Saved("A > B?").nodeToolTip);

            editor.DeleteNode();
            OMap.Get<PopupManager>().PopupParent.GetComponentInChildren<ConfirmPopup>().OnOkClick();
            menu.Save();
            NodeInfo saved = Saved("A > B?");
            Assert.Equal("Goes on by y when A is greater.", saved.nodeToolTip);
            Assert.Equal("7", saved.attributes.Single(a => a.name == "B").defaultValue);
            Assert.Equal(294, new NodeLibraryData(File.ReadAllText(LibraryFile)).nodes.Count);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
