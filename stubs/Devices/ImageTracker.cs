// Stand-in for the AR camera's image-target tracker (headless: the host says when a target comes into or leaves view).
using GalvoVo;
using GalvoVo.Conditions;

namespace Devices
{
    public static class ImageTracker
    {
        #region Host
        public static void TargetFound(string targetName) { LogicUtilities.RunConditionsOfType<ImageTargetFound>(targetName); }
        public static void TargetLost(string targetName) { LogicUtilities.RunConditionsOfType<ImageTargetLost>(targetName); }
        #endregion
    }
}
