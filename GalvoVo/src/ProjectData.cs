/*
 * Holds a project's asset items in a list that is searched linearly. The indexer matches by item
 * ID alone and GetItemByIdAndType also matches by type; each returns the first match, or null,
 * including when items is null.
 */
using System;
using System.Collections.Generic;

namespace GalvoVo
{
    // The asset list of a project, with each item's local storage link (AssetManager.ProjectData converts to and from it).
    [Serializable]
    public class ProjectData
    {
        public float progress;
        public bool isDownloading;
        public List<ProjectItem> items = new List<ProjectItem>();
        public string id = String.Empty;

        public ProjectItem this[string itemID]
        {
            get
            {
                if (items != null)
                {
                    for (var i = 0; i < items.Count; i++)
                    {
                        if (items[i].itemID == itemID)
                            return items[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// AddItem does not check for duplicates; a repeated ID is shadowed by the earlier item in
        /// both lookups.
        /// </summary>
        public void AddItem(ProjectItem item)
        {
            if (items == null)
                items = new List<ProjectItem>();

            items.Add(item);
        }

        public ProjectItem GetItemByIdAndType(string id, string itemType)
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // Requiring both fields lets the same ID exist under different item types.
                    if (items[i].itemID == id && items[i].itemType == itemType)
                    {
                        return items[i];
                    }
                }
            }
            return null;
        }
    }
}
