using System;
using System.Collections.Generic;

namespace GalvoVo
{
    // A whole project as the Creator saves it: its scenes and the logic flow of each scene.
    [Serializable]
    public class FullProjectData
    {
        public string guid;
        public List<SceneData> scenes = new List<SceneData>();
        /// <summary>
        /// The lists start empty, so a new instance needs no null checks.
        /// </summary>
        public List<FlowData> flows = new List<FlowData>();
    }
}
