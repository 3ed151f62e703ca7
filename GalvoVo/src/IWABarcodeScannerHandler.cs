/*
 * Defines the start and stop calls for a barcode scanning backend.
 */
namespace GalvoVo
{
    public interface IWABarcodeScannerHandler
    {
		void StartScanning();
		void StopScanning();
    }
}
