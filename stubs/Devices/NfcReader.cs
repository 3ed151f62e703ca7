// Stand-in for the device's NFC reader (headless: the host says when a tag is read).
using GalvoVo;
using GalvoVo.Conditions;

namespace Devices
{
    public static class NfcReader
    {
        #region Host
        public static void TagRead() { LogicUtilities.RunConditionsOfType<OnNfcTriggered>(); }
        #endregion
    }
}
