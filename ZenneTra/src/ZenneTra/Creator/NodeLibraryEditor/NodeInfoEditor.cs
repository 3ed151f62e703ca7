/*
 * Edits one node of the active library through a panel of inputs, dropdowns and sub-lists.
 * SelectEntry or PrepareNode loads a node into currentNode and fills every control from it while
 * _supressed is set, so UI change callbacks fired by that filling do not write back. Each Update
 * or Select handler then copies one control's value into currentNode and passes the node to
 * NodeLibraryUtilities.UpdateNode. Sockets and selectors are listed here but edited by
 * SocketEditor and SelectorEditor, which read currentNode back from this editor through OMap.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Logic;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    public class NodeInfoEditor : IEditor
    {
        [Header("Nodes")]
        public InputField newNodeNameInput;

        [Header("Inputs")]
        public InputField displayNameInput;
        public InputField classNameInput;
        public InputField toolTipInput;
        public Toggle warningInput;
        
        [Header("Lables")]
        public Text classNameLabel;
        public Text categoryLabel;
        public Text typeLabel;
        public Text projectTypeLabel;

        [Header("Dropdowns")]
        public Dropdown categoryDropdown;
        public Dropdown nodeTypeDropdown;

        [Header("Sockets")]
        public SocketEditor socketEditor;
        public ListEntry socketEntryPrefab;
        public Transform socketListContentRoot;
        public InputField newSocketNameInput;
        
        [Header("Selectors")]
        public SelectorEditor selectorEditor;
        public ListEntry selectorEntryPrefab;
        public Transform selectorListContentRoot;
        public InputField newSelectorNameInput;

        [Header("Project Types")]
        public ProjectTypeEntry projectListEntryPrefab;
        public Transform projectTypesContentRoot;
        public InputField projectTypeInput;

        /// <summary>
        /// Set only by PrepareNode; every handler below assumes a node has been prepared.
        /// </summary>
        internal NodeInfo currentNode { get; private set; }
        /// <summary>
        /// True only while PrepareNode fills the controls; handlers that see it return without
        /// changing the node.
        /// </summary>
        bool _supressed;
        ListEntry _activeEntry;

        /// <summary>
        /// Removes the mark from the previously selected entry. The new one is marked at the end of
        /// PrepareNode through NodeListContainer. The entry's data must be a NodeInfo.
        /// </summary>
        public override void SelectEntry(ListEntry entry)
        {
            if(_activeEntry != null)
            {
                _activeEntry.ToggleSelectedMark(false);
            }
            _activeEntry = entry;
            PrepareNode((NodeInfo)_activeEntry.data);
        }

        protected override void Start()
        {
            
        }

        public void PrepareNode(NodeInfo node)
        {
            currentNode = node;
            _supressed = true;

            Debug.Log("in: " + node.connectionIn + " out: " + node.connectionOut);

            displayNameInput.text = !string.IsNullOrEmpty(node.displayName) ? node.displayName : string.Empty;
            classNameInput.text = !string.IsNullOrEmpty(node.nodeName) ? node.nodeName : string.Empty;
            toolTipInput.text = !string.IsNullOrEmpty(node.nodeToolTip) ? node.nodeToolTip : string.Empty;
            warningInput.isOn = node.showWarning;


            categoryDropdown.ClearOptions();
            categoryDropdown.AddOptions(NodeLibraryUtilities.nodeLibraryActive.categories.GetValuesSorted());
            // Rebuilt from the sorted library categories and selected by matching text; FindIndex
            // gives -1 when the node's category is not among them.
            categoryDropdown.value = categoryDropdown.options.FindIndex(o => o.text.Equals(node.category));

            nodeTypeDropdown.ClearOptions();
            nodeTypeDropdown.AddOptions(NodeLibraryUtilities.nodeLibraryActive.nodeTypes.GetValues());
            // Assumes the node type names are listed in the same order as the NodeType values, so
            // the enum's integer is the option index.
            nodeTypeDropdown.value = (int)node.nodeType;

            projectTypesContentRoot.DestroyChildren();
            foreach (var type in NodeLibraryUtilities.nodeLibraryActive.projectTypes.GetValues())
            {
                var entry = Instantiate<ProjectTypeEntry>(projectListEntryPrefab);
                entry.transform.SetParent(projectTypesContentRoot, false);
                // The filter is a string of lowercase first letters, so a type is ticked when its
                // first letter appears in it. For example, type "Game" is ticked when the filter
                // contains 'g'.
                entry.Setup(type, currentNode.ProjectTypeFilter.Contains(type[0].ToString().ToLower()));
            }

            UpdateLabels();

            // The socket and selector lists are rebuilt from scratch and their editors closed, so
            // no selection from the previous node stays open.
            socketEditor.Close();
            socketListContentRoot.DestroyChildren();
            foreach (var socket in node.attributes)
            {
                var entry = Instantiate<ListEntry>(socketEntryPrefab);
                entry.transform.SetParent(socketListContentRoot, false);
                entry.Setup(socketEditor.SelectEntry, socket, socket.name);
            }

            selectorEditor.Close();
            selectorListContentRoot.DestroyChildren();
            foreach (var selector in node.connectionOutSelectors)
            {
                var entry = Instantiate<ListEntry>(selectorEntryPrefab);
                entry.transform.SetParent(selectorListContentRoot, false);
                entry.Setup(selectorEditor.SelectEntry, selector, selector.name);
            }
            // Cleared before highlighting so that later edits by the user are written back.
            _supressed = false;

            OMap.Get<NodeListContainer>().HighlightEntry(currentNode);
        }

        public void UpdateDisplayName()
        {
            if (_supressed)
            {
                return;
            }

            currentNode.displayName = displayNameInput.text;
            NodeLibraryUtilities.UpdateNode(currentNode);
        }

        public void UpdateClassName()
        {
            // Compares the trimmed name against the whole library. A match on the node's own
            // current name is allowed; any other match shows an alert and leaves the node
            // unchanged.
            if (NodeLibraryUtilities.GetNodeByName(classNameInput.text.Trim()) != null && classNameInput.text.Trim() != currentNode.nodeName)
            {
                OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("A node with that name already exists. Try another name.");
                return;
            }

            if (_supressed)
            {
                return;
            }
            
            currentNode.nodeName = classNameInput.text.Trim();
            NodeLibraryUtilities.UpdateNode(currentNode);
        }

        public void UpdateTooltip()
        {
            if (_supressed)
            {
                return;
            }

            currentNode.nodeToolTip = toolTipInput.text;
            NodeLibraryUtilities.UpdateNode(currentNode);
        }

        public void UpdateWarning()
        {
            if (_supressed)
            {
                return;
            }

            currentNode.showWarning = warningInput.isOn;
            NodeLibraryUtilities.UpdateNode(currentNode);
        }

        public void SelectCategory()
        {
            if (_supressed)
            {
                return;
            }

            // Stores the dropdown's caption text, then calls Refresh so the node can appear under
            // its new category.
            currentNode.category = categoryDropdown.captionText.text;
            NodeLibraryUtilities.UpdateNode(currentNode);
            NodeLibraryUtilities.Refresh();
        }

        public void SelectNodeType()
        {
            if (_supressed)
            {
                return;
            }

            currentNode.nodeType = (NodeType)nodeTypeDropdown.value;

            // Connections follow the type: Action has both an input and an output, Event has only
            // an output, and every other type has neither.
            switch (currentNode.nodeType)
            {
                case NodeType.Action:
                    currentNode.connectionIn = true;
                    currentNode.connectionOut = true;
                    break;
                case NodeType.Event:
                    currentNode.connectionIn = false;
                    currentNode.connectionOut = true;
                    break;
                default:
                    currentNode.connectionIn = false;
                    currentNode.connectionOut = false;
                    break;
            }

            NodeLibraryUtilities.UpdateNode(currentNode);
        }

        public void DeleteNode()
        {
            var popup = OMap.Get<PopupManager>().CreatePopup<ConfirmPopup>(true);
            // Deletion happens only when the confirm popup calls ReallyDeleteNode; the second
            // argument is passed as null.
            popup.Setup(ReallyDeleteNode, null);
        }

        void ReallyDeleteNode()
        {
            // Removes currentNode from the library, though it stays set in this editor.
            NodeLibraryUtilities.nodeLibraryActive.nodes.Remove(currentNode);
            NodeLibraryUtilities.Refresh();
        }

        void UpdateLabels()
        {
            
        }

        public void CreateSocket()
        {
            // Names are checked and stored trimmed, so "  a " becomes "a"; the duplicate check is
            // an exact, case-sensitive match against this node's sockets.
            if (string.IsNullOrEmpty(newSocketNameInput.text.Trim()))
            {
                OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("Socket can't have an empty name.");
                return;
            }
            foreach (var socket in currentNode.attributes)
            {
                if (socket.name.Equals(newSocketNameInput.text.Trim()))
                {
                    OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("A socket with the name " + socket.name + " already exists. Try another name.");
                    return;
                }
            }
            var info = new AttributeInfo();
            info.name = newSocketNameInput.text.Trim();
            currentNode.attributes.Add(info);
            var entry = Instantiate<ListEntry>(socketEntryPrefab);
            entry.transform.SetParent(socketListContentRoot, false);
            entry.Setup(socketEditor.SelectEntry, info, info.name);
            // Selecting the new entry opens the socket editor on it straight away.
            socketEditor.SelectEntry(entry);

            newSocketNameInput.text = string.Empty;
        }

        /// <summary>
        /// Follows the same steps as CreateSocket for the node's output selectors, opening
        /// SelectorEditor on the new one.
        /// </summary>
        public void CreateSelector()
        {
            if (string.IsNullOrEmpty(newSelectorNameInput.text.Trim()))
            {
                OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("Selector can't have an empty name.");
                return;
            }
            foreach (var selector in currentNode.connectionOutSelectors)
            {
                if (selector.name.Equals(newSelectorNameInput.text.Trim()))
                {
                    OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("A selector with the name " + selector.name + " already exists. Try another name.");
                    return;
                }
            }
            var info = new SelectorInfo();
            info.name = newSelectorNameInput.text.Trim();
            currentNode.connectionOutSelectors.Add(info);
            var entry = Instantiate<ListEntry>(selectorEntryPrefab);
            entry.transform.SetParent(selectorListContentRoot, false);
            entry.Setup(selectorEditor.SelectEntry, info, info.name);
            selectorEditor.SelectEntry(entry);

            newSelectorNameInput.text = string.Empty;
        }

        public void CreateNode()
        {
            if (string.IsNullOrEmpty(newNodeNameInput.text.Trim()))
            {
                OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("Node cannot have an empty name");
                return;
            }
            if (NodeLibraryUtilities.GetNodeByName(newNodeNameInput.text.Trim()) != null)
            {
                OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("A node with the name " + newNodeNameInput.text + " already exists. Try another name.");
                return;
            }

            var node = new NodeInfo();
            node.nodeName = newNodeNameInput.text.Trim();
            // New nodes start in category "_" with the next free id from the library.
            node.category = "_";
            node.uniqueId = NodeLibraryUtilities.GetNextAvailableId();
            NodeLibraryUtilities.nodeLibraryActive.nodes.Add(node);
            // The node is added and Refresh is called before NodeListContainer is asked for the
            // node's entry, which is then selected and prepared.
            NodeLibraryUtilities.Refresh();
            SelectEntry(OMap.Get<NodeListContainer>().GetEntry(node));

            newNodeNameInput.text = string.Empty;
        }

        public void ToggleProjectType(bool shouldAdd, string type)
        {
            if (_supressed)
            {
                return;
            }

            if(shouldAdd)
            {
                // Adds the type's lowercase first letter. Unticking deletes every occurrence of
                // that letter; for example, filter "gw" with type "Game" unticked becomes "w".
                currentNode.ProjectTypeFilter += type.ToLower()[0];
            }
            else
            {
                currentNode.ProjectTypeFilter = currentNode.ProjectTypeFilter.Replace(type.ToLower()[0].ToString(), string.Empty);
            }

            NodeLibraryUtilities.UpdateNode(currentNode);
        }

        public void CreateProjectType()
        {
            if(string.IsNullOrEmpty(projectTypeInput.text))
            {
                OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("Project type cannot be empty");
                return;
            }
            foreach(var type in NodeLibraryUtilities.nodeLibraryActive.projectTypes.GetValues())
            {
                // Rejects a type whose first character equals an existing one's, because the
                // filter identifies types only by their first letter.
                if(type[0] == projectTypeInput.text[0])
                {
                    OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("Cannot have 2 project types that begin with the same letter " + type[0]);
                    return;
                }
            }
            NodeLibraryUtilities.nodeLibraryActive.projectTypes.AddValue(projectTypeInput.text);
            NodeLibraryUtilities.UpdateNode(currentNode);
        }
    }
}
