/*
 * A list entry for one node that shows a warning icon when the node asks for it. Its label can be
 * set bold to mark edits, and it returns to normal when the library reports a save.
 */
using UnityEngine;
using ZenneTra.Logic;
using UnityEngine.UI;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    public class NodeEntry : ListEntry
    {
        public Image warning;

        public void Awake()
        {
            // Subscribes to the static save event; OnDestroy removes the handler so destroyed
            // entries are not called.
            NodeLibraryUtilities.OnLibrarySaved += SavedHandler;
        }

        public void OnDestroy()
        {
            NodeLibraryUtilities.OnLibrarySaved -= SavedHandler;
        }

        public void SavedHandler()
        {
            label.fontStyle = FontStyle.Normal;
        }

        public override void Setup(System.Action<ListEntry> callback, object payload, string fallbackLabel)
        {
            base.Setup(callback, payload, fallbackLabel);
            // The payload must be a NodeInfo; the icon follows its showWarning flag.
            warning.gameObject.SetActive(((NodeInfo)data).showWarning);
        }

        public void CheckForErrors()
        {

        }

        public void MarkUpdated(bool isUpdated)
        {
            label.fontStyle = isUpdated ? FontStyle.Bold : FontStyle.Normal;
        }

        public void ToggleVisibility(bool show)
        {
            gameObject.SetActive(show);
        }
    }
}
