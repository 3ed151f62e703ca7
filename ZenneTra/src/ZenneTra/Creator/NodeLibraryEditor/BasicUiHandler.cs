/*
 * Base for node library editor UI components whose default action refreshes the node library
 * through NodeLibraryUtilities.
 */
using UnityEngine;

namespace ZenneTra.Creator.NodeLibraryEditor {
    public abstract class BasicUiHandler : MonoBehaviour {
        public virtual void DoAction() {
            NodeLibraryUtilities.Refresh();
        }
    }
}
