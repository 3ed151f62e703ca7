using System;
using System.Collections.Generic;

namespace GalvoVo
{
    // The node library file (NodeLibrary.nib) as the Creator writes it (ZenneTra.Logic.NodeLibraryData).
    [Serializable]
    public class NodeLibraryData
    {
        public string libraryName;
        /// <summary>
        /// This is kept as text from the file, unlike the float NodeLibrary.version that picks the
        /// folder.
        /// </summary>
        public string version;
        public List<NodeInfo> nodes = new List<NodeInfo>();
    }
}
