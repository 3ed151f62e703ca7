/*
 * Plain serializable record of one asset; every text field starts empty rather than null.
 */
using System;

namespace GalvoVo
{
    // One asset of a project (AssetManager.ProjectItem converts to and from it).
    [Serializable]
    public class ProjectItem
    {
        public string itemType = String.Empty;
        public string itemID = String.Empty;
        public string checksum = String.Empty;
        public string version = String.Empty;
        public string link = String.Empty;
        public string additionalData = String.Empty;
        public int length = 0;
        public bool isCached = false;
        public string projectId = String.Empty;
        public float downloadProgress = 0;
        public bool savedToDisk = false;
        /// <summary>
        /// Local file path of the downloaded asset; CameraObject checks it with File.Exists and
        /// reads the cursor image from it.
        /// </summary>
        public string storageLink = String.Empty;
    }
}
