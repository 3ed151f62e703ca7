/*
 * Plain serializable record of a project's listing details with no behaviour; type and creator
 * version are kept as text, counts and rank as numbers.
 */
using System;

namespace GalvoVo
{
    // The project record the player opens (see SearchItem.ToProjectInfo).
    [Serializable]
    public class ProjectInfo
    {
        public string projectId;
        public string projectName;
        public string projectDescription;
        public string trackableId;
        public string projectType;
        public string creatorVersion;
        public string companyName;
        public string categoryName;
        public bool published;
        public bool like;
        public long viewCount;
        public double rank;
        public int likeCount;
    }
}
