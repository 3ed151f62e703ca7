using System;

namespace GalvoVo
{
    // A named flow-out branch of a library node (ZenneTra.Logic.SelectorInfo), e.g. "y"/"n" or "done".
    [Serializable]
    public class SelectorInfo
    {
        /// <summary>
        /// The branch label as saved, such as "y", "n" or "done".
        /// </summary>
        public string name;
    }
}
