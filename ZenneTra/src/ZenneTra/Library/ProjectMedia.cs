using System;
using System.Collections.Generic;

namespace ZenneTra.Library
{
    // A project's asset library as the server lists it: its folders and its files.
    [Serializable]
    public class ProjectMedia
    {
        /// <summary>
        /// Both lists start empty, so code reading a new ProjectMedia never meets a null list.
        /// </summary>
        public List<ProjectDir> Dirs = new List<ProjectDir>();
        public List<ProjectFile> Files = new List<ProjectFile>();
    }

    [Serializable]
    public class ProjectDir
    {
        public string DirId;
        public string DirName;
        public string ParentId;
    }

    // A file of the asset library; FileType and FileStatus are the server's names for its asset type and state.
    [Serializable]
    public class ProjectFile
    {
        public string FileId;
        public string FileName;
        public string FileType;
        public string FileStatus;
        public string ParentId;
    }
}
