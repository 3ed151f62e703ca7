/*
 * Drives the node library editor through small UI helpers and checks the library file it saves.
 * Start resets the engine and static state, builds the editor on a folder and runs one frame.
 * Click, Type, Choose and Select each fire a control's own event and then run one frame, so the
 * editor reacts before the next step. The test edits one node with its socket and selector and
 * adds a project type. A save with a nameless node must leave the file untouched, while a later
 * save must load again in a fresh editor and in the player's NodeLibrary.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenneTra.Creator.NodeLibraryEditor;
using ZenneTra.Logic;

namespace Tests
{
    // The node library editor, from its start, loads the shipped library, edits a node, refuses to save a broken node, and saves;
    // the saved library loads again in the tool and in the player.
    public class NodeLibraryEditorTests
    {
        static NodeLibraryLoader Start(string folder)
        {
            // Both resets come before Create, so the second start later in the test begins without
            // objects or static values from the first run.
            Engine.Reset();
            StaticState.Reset();
            NodeLibraryLoader loader = NodeLibraryEditorStart.Create(folder);
            // The frame after Create lets the loader's start-up run before the caller reads its
            // count and version fields.
            Engine.RunFrames(1);
            return loader;
        }

        static void Click(Component owner, string button)
        {
            // The button is found by its child name under owner, and invoking onClick calls its
            // listeners directly, with no pointer event.
            owner.transform.Find(button).GetComponent<Button>().onClick.Invoke();
            Engine.RunFrames(1);
        }

        static void Type(InputField field, string text)
        {
            field.text = text;
            // Setting text alone does not raise onEndEdit, so it is raised by hand with the new
            // text, as the field does when editing ends.
            field.onEndEdit.Invoke(field.text);
            Engine.RunFrames(1);
        }

        static void Choose(Dropdown dropdown, string option)
        {
            // The option is found by its shown text, and setting value raises the dropdown's
            // onValueChanged when the index differs from the current one.
            dropdown.value = dropdown.options.FindIndex(o => o.text == option);
            Engine.RunFrames(1);
        }

        static void Select(Transform list, string label)
        {
            // First throws when no entry carries the label, so a missing item fails the test at
            // this step.
            list.GetComponentsInChildren<ListEntry>().First(e => e.label.text == label).OnPointerClick(null);
            Engine.RunFrames(1);
        }

        [Fact]
        public void EditedNodeIsSavedOnceNoNodeIsBrokenAndLoadsAgain()
        {
            // Each run saves into a fresh temporary folder, so libraries from separate runs are
            // not mixed.
            string folder = Directory.CreateTempSubdirectory("nib-").FullName;
            NodeLibraryLoader loader = Start(folder);
            string file = NodeLibraryUtilities.filePath;
            var editor = OMap.Get<NodeInfoEditor>();
            var menu = OMap.Get<NodeLibraryMainMenu>();
            // 294 nodes and version 0.001 describe the library before any edit; the same count
            // after reloading shows that the added node is gone and no other node was lost.
            Assert.Equal("Node Count: 294", loader.count.text);
            Assert.Equal("0.001", loader.versionInput.text);

            Select(OMap.Get<NodeListContainer>().contentRoot, "A > B?");
            Assert.Equal("Logic", editor.categoryDropdown.captionText.text);
            Type(editor.classNameInput, "A greater than B?");
            Type(editor.toolTipInput, "Goes on by yes when A is greater.");
            Choose(editor.categoryDropdown, "Math");

            SocketEditor socket = editor.socketEditor;
            Select(editor.socketListContentRoot, "B");
            Assert.Equal("0", socket.defaultValueInput.text);
            Type(socket.attributeName, "Limit");
            // The chosen data type is stored as the attribute's parameter, while its type reads
            // back as Attribute_Options in the reload check.
            Choose(socket.dataTypeDdl, "WorldSpace");
            Choose(socket.socketTypeDdl, "Variable");
            Type(socket.defaultValueInput, "Local");

            SelectorEditor selector = editor.selectorEditor;
            Select(editor.selectorListContentRoot, "y");
            Type(selector.selectorName, "yes");
            // Setting isOn raises the toggle's onValueChanged, and the frame after it lets the
            // editor apply the delay.
            selector.delayToggle.isOn = true;
            Engine.RunFrames(1);

            // An enumerable: a project type added to the library's list, and the node marked for it.
            editor.projectTypeInput.text = "Mixed";
            Click(editor, "Create Project Type");
            // The new project type's entry is found by its label; ticking it marks the edited
            // node, and Mixed is appended after AR and VR in the library's list.
            editor.projectTypesContentRoot.GetComponentsInChildren<ProjectTypeEntry>().First(e => e.label.text == "Mixed").toggle.isOn = true;
            Engine.RunFrames(1);

            // A new node left without a name is refused, and nothing is written; once it is deleted the library saves.
            editor.newNodeNameInput.text = "Broken";
            Click(editor, "Create Node");
            // Clearing the new node's class name is what makes it broken.
            Type(editor.classNameInput, "");
            Click(menu, "Save");
            Assert.StartsWith("There are some broken nodes", CreatorApp.Open<PopupAlert>().message.text);
            // The file still holds the old name A > B?, so none of the edits were written by the
            // refused save.
            Assert.Contains(new NodeLibraryData(File.ReadAllText(file)).nodes, n => n.nodeName == "A > B?");
            Click(editor, "Delete Node");
            // Delete Node only asks; OK on the confirmation popup carries out the deletion.
            CreatorApp.Open<ConfirmPopup>().OnOkClick();
            Click(menu, "Save");
            // The second save, with the broken node gone, must raise no exception.
            Assert.Empty(Engine.Exceptions);

            loader = Start(folder);
            Assert.Equal("Node Count: 294", loader.count.text);
            NodeInfo node = NodeLibraryUtilities.GetNodeByName("A greater than B?");
            Assert.Equal(("Goes on by yes when A is greater.", "Math", "avm"), (node.nodeToolTip, node.category, node.ProjectTypeFilter));
            AttributeInfo limit = node.attributes.Single(a => a.name == "Limit");
            Assert.Equal((SocketType.Attribute_Options, "WorldSpace", SocketDirection.Variable, "Local"), (limit.type, limit.parameter, limit.direction, limit.defaultValue));
            Assert.True(node.connectionOutSelectors.Single(s => s.name == "yes").delay);
            Assert.Equal(new[] { "AR", "VR", "Mixed" }, NodeLibraryUtilities.nodeLibraryActive.projectTypes.GetValues());

            // The player's NodeLibrary sits on an object that also carries a PlatformManager and a
            // PluginsListener; LoadFiles starts loading and Run waits for isNodeLibraryLoaded.
            var library = new GameObject("GalvoVo", typeof(GalvoVo.PlatformManager), typeof(PluginsListener)).AddComponent<GalvoVo.NodeLibrary>();
            library.LoadFiles();
            CreatorApp.Run(library.isNodeLibraryLoaded, "the player did not load the saved library");
            // In the player the renamed selector yes comes before n.
            Assert.Equal(new[] { "yes", "n" }, library.GetNodeInfo("A greater than B?").connectionOutSelectors.Select(s => s.name));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
