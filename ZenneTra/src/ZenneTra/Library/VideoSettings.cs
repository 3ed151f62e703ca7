/*
 * Settings panel for video files; SetFile only passes the file to SettingsBase and adds nothing of
 * its own.
 */
using UnityEngine.UI;
using ZenneTra.Library;

namespace ZenneTra.Library
{
    public class VideoSettings : SettingsBase
    {
        public VideoSettings()
            : base()
        {
        }

        public override void SetFile(DataAsset file)
        {
            base.SetFile(file);
        }
    }
}
