/*
 * Publishes the last location reading as five text sockets: latitude, longitude, altitude and the
 * horizontal and vertical accuracies. When location services are not in the Running state, every
 * socket is set to "0" and the status is logged, so downstream nodes always receive a value. The
 * chain continues in both cases.
 */
namespace GalvoVo.Actions
{
	using UnityEngine;

	public class GetLocation : BasicAction
	{
		private const string LATITUDE = "Latitude";
		private const string LONGITUDE = "Longitude";
		private const string ALTITUDE = "Altitude";
		private const string HACCURACY = "HAccuracy";
		private const string VACCURACY = "VAccuracy";


		public override void DoAction(BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			if (Input.location.status == LocationServiceStatus.Running) {

				// F4 fixes four decimal places, so a latitude of 12.5 is written as "12.5000".
				parameters.SetSocketData (LATITUDE, Input.location.lastData.latitude.ToString("F4"));
				parameters.SetSocketData (LONGITUDE, Input.location.lastData.longitude.ToString("F4"));
				parameters.SetSocketData (ALTITUDE, Input.location.lastData.altitude.ToString("F4"));
				parameters.SetSocketData (HACCURACY, Input.location.lastData.horizontalAccuracy.ToString("F4"));
				parameters.SetSocketData (VACCURACY, Input.location.lastData.verticalAccuracy.ToString("F4"));

			} else {

				parameters.SetSocketData (LATITUDE, "0");
				parameters.SetSocketData (LONGITUDE, "0");
				parameters.SetSocketData (ALTITUDE, "0");
				parameters.SetSocketData (HACCURACY, "0");
				parameters.SetSocketData (VACCURACY, "0");

				Console.Log ("Location services are not running properly. current status is " + Input.location.status.ToString (), this, LogLevel.Engine);
			}

			DoNext (mainEvent);
		}
	}
}
