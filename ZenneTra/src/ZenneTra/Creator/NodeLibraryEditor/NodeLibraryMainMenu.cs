/*
 * Saves the active node library only when every node passes IsValid; otherwise it opens the first
 * invalid node in the editor. Discad reloads the library from local storage and refreshes the
 * views.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    public class NodeLibraryMainMenu : MonoBehaviour
    {

        public void OpenOptionsEditor()
        {

        }

        public void Save()
        {
            foreach (var info in NodeLibraryUtilities.nodeLibraryActive.nodes)
            {
                // Stops at the first invalid node, so nothing is saved while any node fails
                // validation.
                if (!info.IsValid())
                {
                    OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("There are some broken nodes, please fix them before saving. Selecting first broken node...");
                    OMap.Get<NodeInfoEditor>().PrepareNode(info);
                    return;
                }
            }

            NodeLibraryUtilities.SaveNodeLibraryLocal(true);
        }

        public void Discad()
        {
            NodeLibraryUtilities.LoadNodeLibraryLocal();
            NodeLibraryUtilities.Refresh();
        }

    }
}
