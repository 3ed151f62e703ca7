/*
 * Reports network reachability. It writes "Wifi" true when Application.internetReachability is a
 * local area network and "mobile" true when it is a carrier data network, then continues along
 * mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class CheckInternetAvailability : BasicAction
    {
        #region inputs
        #endregion

        #region outputs
         private const string WIFI = "Wifi";
        private const string MOBILE = "mobile";
        #endregion

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
            
            bool wifi = false;
            bool mobile = false;

			// The reachability states are exclusive, so at most one output is true. Both stay
			// false when the device is not reachable.
			if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
				wifi = true;

			if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
				mobile = true;

			parameters.SetSocketData(WIFI, wifi.ToString());
			parameters.SetSocketData(MOBILE, mobile.ToString());
			
			DoNext(mainEvent);
        }
    }
}
