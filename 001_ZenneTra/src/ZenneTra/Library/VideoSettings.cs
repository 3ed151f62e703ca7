using UnityEngine.UI;
using OMapComponents;
using ZenneTra.Core;
using ZenneTra.Library;
using ZenneTra.Security;
using Paroxe.PdfRenderer;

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
