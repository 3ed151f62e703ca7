using System;
using System.Collections.Generic;

namespace ZenneTra.Serialization
{
    // The server's record of a project; ProjectData holds the editor's FullProjectData as JSON or a link to it.
    [Serializable]
    public class Project
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public string ProjectData { get; set; }
        public bool Published { get; set; }
        public bool Locked { get; set; }
        public bool IsPasswordProtected { get; set; }
        public bool DisplayPublishButton { get; set; }
        public string ProjectPassword { get; set; }
        public string DeveloperToken { get; set; }
    }

    // A saved copy of a project on the server; ProjectFile holds its FullProjectData as JSON.
    [Serializable]
    public class ProjectBackup
    {
        public string Id { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreatorVersion { get; set; }
        public string ProjectFile { get; set; }
    }

    // A project as the project explorer lists it.
    [Serializable]
    public class BasicProjectData
    {
        public string id;
        public string name;
        public string description;
        public string category;
        public string keywords;
        public string token;
        public int views;
        public ProjectType projectType;
        public List<string> screenShots;

        public void Initialize(BasicProjectData other)
        {
            id = other.id;
            name = other.name;
            description = other.description;
            category = other.category;
            keywords = other.keywords;
            token = other.token;
            views = other.views;
            projectType = other.projectType;
            screenShots = other.screenShots;
        }
    }

    [Serializable]
    public class BasicProjectDataList
    {
        public List<BasicProjectData> items;
    }

    // Orders projects by name.
    public class BasicProjectDataSorter : IComparer<BasicProjectData>
    {
        public int Compare(BasicProjectData x, BasicProjectData y)
        {
            return string.Compare(x.name, y.name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
