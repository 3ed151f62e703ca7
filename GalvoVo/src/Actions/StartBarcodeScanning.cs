/*
 * Starts scanning through PlatformManager.barcodeScannerHandler when one is registered, and
 * otherwise only logs at LogLevel.Everything. Control continues along mainEvent in both cases.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class StartBarcodeScanning : BasicAction
    {
        #region inputs
        #endregion

        #region outputs
        #endregion

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            if (PlatformManager.barcodeScannerHandler == null)
            {
                Console.Log("No registerec barcode scanner interface", this, LogLevel.Everything);
            }
            else
            {
                PlatformManager.barcodeScannerHandler.StartScanning();
            }
            DoNext(mainEvent);

        }
    }
}
