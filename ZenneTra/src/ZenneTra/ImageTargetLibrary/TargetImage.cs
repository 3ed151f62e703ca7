using System;
using System.Collections.Generic;

namespace ZenneTra.ImageTargetLibrary
{
    // An image target as the server lists it: where its image is stored, its tracking rank and status, and the projects it is assigned to.
    [Serializable]
    public class TargetImage
    {
        public string Id;
        public string ObjectStorageId;
        public List<string> ProjectList = new List<string>();
        /// <summary>
        /// Nullable, so a target without a ranking holds no value rather than zero.
        /// </summary>
        public int? Ranking;
        public string Status;
    }
}
