// Stand-in for the device's barcode scanner behind GalvoVo.IWABarcodeScannerHandler (headless: no camera; the host "shows" it a code).
using GalvoVo;
using GalvoVo.Conditions;

namespace Devices
{
    public class BarcodeScanner : IWABarcodeScannerHandler
    {
        public bool scanning { get; private set; }

        public void StartScanning() { scanning = true; }
        public void StopScanning() { scanning = false; }

        #region Host
        // A code in front of the camera: read only while scanning, as a scanner does.
        public void Scan(string code)
        {
            if (scanning) LogicUtilities.RunConditionsOfType<BarcodeScanned>(code);
        }
        #endregion
    }
}
