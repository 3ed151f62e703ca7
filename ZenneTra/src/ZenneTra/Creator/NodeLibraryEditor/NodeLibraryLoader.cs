/*
 * Runs a load, upgrade, save and second load of the local node library on Awake. After that it
 * updates the version field and node count display whenever the library reports a save.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    public class NodeLibraryLoader : MonoBehaviour
    {
        public InputField versionInput;
        public Text count;

        void Awake()
        {
            // Subscribed before the save below so that save can fill the display.
            NodeLibraryUtilities.OnLibrarySaved += SaveHandler;

            NodeLibraryUtilities.LoadNodeLibraryLocal();
            NodeLibraryUtilities.UpgradeNodeLibrary();
            NodeLibraryUtilities.SaveNodeLibraryLocal(true);
            NodeLibraryUtilities.LoadNodeLibraryLocal();
        }

        void OnDestroy()
        {
            NodeLibraryUtilities.OnLibrarySaved -= SaveHandler;
        }

        public void UpdateVersion()
        {
            // Writes the typed text straight into the active library's version.
            NodeLibraryUtilities.nodeLibraryActive.version = versionInput.text;
        }

        void SaveHandler()
        {
            versionInput.text = NodeLibraryUtilities.nodeLibraryActive.version;
            count.text = "Node Count: " + NodeLibraryUtilities.nodeLibraryActive.nodes.Count;
        }
    }
}
