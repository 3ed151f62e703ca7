/*
 * Builds one collapsible group of node list entries for a single category, the category being
 * whatever text the title label holds. Create fills the group from the library, Open and Close
 * show or hide every entry, and each pointer press switches between the two. UpdateEntry and
 * HighlightEntry find an entry by the node's uniqueId, so a rename or a selection made in the node
 * editor can be shown here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using ZenneTra.Logic;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    public class CategoryAccordion : BasicUiHandler, IPointerDownHandler
    {
        public Text titleText;
        public Transform contentRoot;
        public NodeEntry nodeEntryPrefab;
        public NodeInfoEditor nodeEditor;

        /// <summary>
        /// Entries made by Create, in the order the library returns them; the lookups below stop at
        /// the first uniqueId match.
        /// </summary>
        List<NodeEntry> _entries = new List<NodeEntry>();
        /// <summary>
        /// Starts true, so the first pointer press closes the group.
        /// </summary>
        bool _visible = true;

        public string title
        {
            get
            {
                return titleText.text;
            }
            set
            {
                titleText.text = value;
            }
        }

        /// <summary>
        /// The title must be set before this runs, because it is the category name passed to the
        /// library lookup. Each node gets an entry whose select callback is the node editor's
        /// SelectEntry. Calling this twice adds a second set of entries.
        /// </summary>
        public void Create()
        {
            if (nodeEditor == null)
            {
                nodeEditor = OMap.Get<NodeInfoEditor>();
            }
            var list = NodeLibraryUtilities.GetNodesByCategoryName(title);
            foreach (var node in list)
            {
                var entry = Instantiate<NodeEntry>(nodeEntryPrefab);
                entry.transform.SetParent(contentRoot, false);
                entry.Setup(nodeEditor.SelectEntry, node, node.nodeName);
                _entries.Add(entry);
            }
        }

        public void Open()
        {
            foreach(var entry in _entries)
            {
                entry.ToggleVisibility(true);
            }
        }

        public void Close()
        {
            foreach (var entry in _entries)
            {
                entry.ToggleVisibility(false);
            }
        }

        /// <summary>
        /// Keeps the accordion active while at least one entry is showing, and also when it holds
        /// no entries. It is hidden only when it has entries and all of them are inactive.
        /// </summary>
        public void ToggleVisibility()
        {
            bool toggle = false;
            foreach (var entry in _entries)
            {
                if (entry.gameObject.activeSelf)
                {
                    toggle = true;
                    break;
                }
            }

            gameObject.SetActive(toggle || _entries.Count == 0);
        }

        public void UpdateEntry(ZenneTra.Logic.NodeInfo node)
        {
            foreach (var local in _entries)
            {
                if (((ZenneTra.Logic.NodeInfo)local.data).uniqueId.Equals(node.uniqueId))
                {
                    // Reuses the entry's callback and payload and only relabels it with the node's
                    // current nodeName.
                    local.Setup(local.selectCallback, local.data, node.nodeName);
                    return;
                }
            }
        }

        public void HighlightEntry(ZenneTra.Logic.NodeInfo node)
        {
            foreach(var local in _entries)
            {
                if(((ZenneTra.Logic.NodeInfo)local.data).uniqueId.Equals(node.uniqueId))
                {
                    // Only marks the match; unmarking the previous selection is done by the node
                    // editor's SelectEntry.
                    local.ToggleSelectedMark(true);
                    return;
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _visible = !_visible;
            if (_visible)
            {
                Open();
            }
            else
            {
                Close();
            }
        }
    }
}
