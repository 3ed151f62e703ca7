/*
 * LoadFiles clears any earlier library; a coroutine then reads the library file for the given
 * version, deserializes it through the JSON handler and indexes its nodes by name.
 * isNodeLibraryLoaded turns true only after that succeeds, and GetNodeInfo returns null until
 * then. The single instance is reached through OMap, keyed by the NodeLibrary type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GalvoVo
{
    // Loads the node library of a creator version from StreamingAssets/Libraries/<version>/NodeLibrary.nib and finds node infos by name.
    public class NodeLibrary : MonoBehaviour
    {
        public float version = 0.001f;

        private Dictionary<string, NodeInfo> _nodeInfos = new Dictionary<string, NodeInfo>();
        private bool _loaded;

        public static NodeLibrary instance
        {
            get { return OMap.Get<NodeLibrary>(); }
            set { OMap.Set(typeof(NodeLibrary), value); }
        }

        public void LoadFiles()
        {
            LoadFiles(version);
        }

        public void LoadFiles(float libraryVersion)
        {
            // ClearFiles runs first and stops any load still in progress, so an older version
            // cannot fill the table after a newer one was requested.
            ClearFiles();
            StartCoroutine(DoLoadFiles(libraryVersion));
        }

        private IEnumerator DoLoadFiles(float libraryVersion)
        {
            // Invariant formatting writes 0.001 as "0.001", never with a comma, so the folder name
            // does not depend on the locale.
            string path = Expressions.MakeLocalLinkFile(Application.streamingAssetsPath + "/Libraries/" + libraryVersion.ToString(CultureInfo.InvariantCulture) + "/NodeLibrary.nib");
            WWW www = new WWW(path);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Console.LogError("Failed loading node library " + path + ": " + www.error, this);
                yield break;
            }

            NodeLibraryData data = PlatformManager.JsonHandler.DeserializeNodeLibraryData(www.text);
            if (data == null)
            {
                yield break;
            }

            for (int i = 0; i < data.nodes.Count; i++)
            {
                // Assigning by key means a repeated node name keeps the last entry in the file.
                _nodeInfos[data.nodes[i].nodeName] = data.nodes[i];
            }

            _loaded = true;
            Console.Log("Loaded node library " + data.libraryName + ", version: " + data.version + ", node count: " + data.nodes.Count, this, LogLevel.Engine);
        }

        public void ClearFiles()
        {
            StopAllCoroutines();
            _nodeInfos.Clear();
            _loaded = false;
        }

        public bool isNodeLibraryLoaded()
        {
            return _loaded;
        }

        public NodeInfo GetNodeInfo(string nodeName)
        {
            NodeInfo info;
            if (_nodeInfos.TryGetValue(nodeName, out info))
            {
                return info;
            }

            return null;
        }
    }
}
