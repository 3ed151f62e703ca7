using System;
using System.Collections.Generic;

namespace GalvoVo
{
    // A node socket as the Creator saves it (ZenneTra.Logic.SocketData), with string guids.
    [Serializable]
    public class SocketData
    {
        public string guid;
        public string attributeName;
        public string data;
        /// <summary>
        /// Both link lists start empty rather than null, so an unlinked socket still has lists.
        /// </summary>
        public List<string> outGuids = new List<string>();
        public List<string> inGuids = new List<string>();
    }
}
