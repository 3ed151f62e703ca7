using System;
using System.Collections.Generic;

namespace GalvoVo
{
    // The logic flow of one scene, as the Creator saves it (ZenneTra.Logic.FlowData).
    [Serializable]
    public class FlowData
    {
        /// <summary>
        /// LoadFlow loads nodes in list order, so order decides which variable node defines a
        /// variable.
        /// </summary>
        public List<NodeData> nodeList = new List<NodeData>();
    }
}
