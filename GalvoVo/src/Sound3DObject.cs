using UnityEngine;
using GalvoVo.Conditions;

namespace GalvoVo{
    public class Sound3DObject : SoundObject {

        public override void Activate(bool state)
        {
            // Does nothing until loading has finished and an asset is set.
            if (isDoneLoading && assetID != string.Empty)
            {
                if (state)
                {
                    if(_wasPlaying)
                    	Play();
                }
                else{
                	// Record the state before Pause(), because a paused source no longer reports
                	// isPlaying. Reactivation then resumes only a clip that was actually playing.
                	if(IsPlaying())
                		_wasPlaying = true;
                	else
                		_wasPlaying = false;
                	Pause();
                }
            }
        }

        /// <summary>
        /// Sets the minimum distance distance from which the sound will start to fade. (Default 1) 
        /// More info in Unity Audio API
        /// </summary>
        /// <param name="dist">Minimum distance of the sound</param>
        public void SetMinDistance(float dist)
        {
            if (sound != null)
            {
                sound.minDistance = dist;
            }
        }

        /// <summary>
        /// Sets the maximum distance distance from which the sound will fully fade out.
        /// More info in Unity Audio API
        /// </summary>
        /// <param name="dist">Maximum distance of the sound</param>
        public void SetMaxDistance(float dist)
        {
            if (sound != null)
            {
                sound.maxDistance = dist;
            }
        }
    }
}
