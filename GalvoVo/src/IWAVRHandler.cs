/*
 * Declares entering, leaving and recentering VR mode on a given GameObject.
 */
using UnityEngine;

namespace GalvoVo
{
    public interface IWAVRHandler
    {
	    void EnableVRMode(GameObject obj);
		void DisableVRMode(GameObject obj);
		void RecenterVR(GameObject obj);
    }
}
