using UnityEngine;
using System.Collections;
using GalvoVo.Conditions;



namespace GalvoVo{
    public class SoundObject : BasicObject{
        public bool autoPlay = false;

        protected AudioSource sound;
        protected bool isPaused = false;

        //used to calculate end of sound clip
        protected float timer = 0f;
        /// <summary>
        /// Cleared by Stop() and when the clip ends on its own. Sound3DObject sets it on
        /// deactivation to decide whether to resume.
        /// </summary>
        public bool _wasPlaying = false;

        /// <summary>
        /// Loads the asset using its asset ID, and sets it to play begin playing if the object has autoPlay.
        /// </summary>
        /// <param name="assetID">Asset ID used to search for the asset associated with this object.</param>
        /// <param name="url">Optional: URL passed can replace the asset's own link.</param>
        public void Load(string assetID, string url = null)
        {
            // An AudioSource passed to SetSoundSource is kept. With no AudioSource, Play, Pause
            // and the volume, pitch and mute calls do nothing.
            if (sound == null && GetComponent<AudioSource>() != null)
            {
                sound = GetComponent<AudioSource>();
            }
            StartCoroutine(DoLoad(assetID, url));
        }

        protected IEnumerator DoLoad(string assetID, string url)
        {
            // An asset missing from the project data still marks loading done, so coroutines
            // waiting on isDoneLoading don't hang. An empty assetID skips this check.
            if (assetID != string.Empty && PlatformManager.projectData[assetID] == null)
            {
                SystemDialogUtility.SetDialogBox("Warning", "The asset for object " + gameObject.name + " is not found in the project data. Make sure the project is published.");
                isDoneLoading = true;
                yield break;
            }

            // Reuse an asset SceneUtilities already knows, waiting each frame until it is
            // available. If it is not an AudioClip, fall through to a normal load.
            if (SceneUtilities.AssetExists(assetID, this))
            {
                while (SceneUtilities.GetExistingAsset(assetID) == null)
                    yield return 0;

                if (SceneUtilities.GetExistingAsset(assetID) is AudioClip)
                {
                    GetComponent<AudioSource>().clip = SceneUtilities.GetExistingAsset(assetID) as AudioClip;
                    isDoneLoading = true;
                    if (!autoPlay)
                        yield break;

                    // Autoplay waits for monitorConditions, so the AudioStarted that Play raises
                    // isn't fired before conditions are monitored.
                    while (!PlatformManager.monitorConditions)
                        yield return 0;

                    Play();

                    yield break;
                }
            }

            ProjectItem item = PlatformManager.projectData[assetID];
            if (url != null && url != string.Empty)
            {
                item.storageLink = url;
            }
            AssetLoader loader = AssetLoader.LoadAsset(item, AssetType.Sound,this);
            yield return StartCoroutine(loader.DoWaitForAssetToFill());
            GetComponent<AudioSource>().clip = (loader.rawAsset as AudioClip);
            // The clip now lives on the AudioSource, so the loader drops its reference.
            loader.rawAsset = null;

            isDoneLoading = true;
            if (autoPlay)
            {
                while (!PlatformManager.monitorConditions)
                    yield return 0;

                Play();
            }
        }

        /// <summary>
        /// Null until loading has assigned a clip.
        /// </summary>
        public override Object GetAsset(){
            return GetComponent<AudioSource>().clip;
        }

        /// <summary>
        /// Clip will play from the beginning that matches the assetID
        /// </summary>
        public virtual void Play()
        {
            Console.Log(gameObject.name + "playing", this, LogLevel.Scene);
            if (sound != null && sound.clip != null)
            {
                // After Pause() this resumes from the paused position and raises AudioStarted with
                // true. Otherwise the clip restarts from the beginning and the flag is false.
                if (isPaused)
                {
                    sound.UnPause();
                    isPaused = false;
                    LogicUtilities.RunConditionsOfType<AudioStarted>(this, gameObject.name, true);
                }
                else
                {
                    sound.Play();
                    LogicUtilities.RunConditionsOfType<AudioStarted>(this, gameObject.name, false);
                }
            }
        }

        /// <summary>
        /// Clip will pause leave playtime at the point of pausing
        /// </summary>
        public virtual void Pause()
        {
            if (sound != null && sound.clip != null)
            {
                // Only a clip that is playing gets paused. Pausing a stopped clip leaves isPaused
                // false, so the next Play restarts it.
                if (sound.isPlaying)
                {
                    if (!isPaused)
                    {
                        isPaused = true;
                        sound.Pause();
                    }
                }
            }
        }

        /// <summary>
        /// Clip will stop all audio, reset timer and send the AudioEnded event.
        /// </summary>
        public virtual void Stop()
        {
            if (sound != null && sound.clip != null)
            {
                // A paused source reports isPlaying false, so isPaused is checked too. AudioEnded
                // is raised only when something was playing or paused.
                if (sound.isPlaying || isPaused)
                {
                    isPaused = false;
                    sound.Stop();
                    // Zeroing the timer keeps OnUpdate from raising a second AudioEnded for the
                    // same play.
                    timer = 0f;
                    _wasPlaying = false;
                    LogicUtilities.RunConditionsOfType<AudioEnded>(this, gameObject.name, false);
                }
            }
        }

        /// <summary>
        /// Sets the volume of the sound clip
        /// </summary>
        /// <param name="volume">Volume is between 0.0 and 1.0</param>
        public void SetVolume(float volume)
        {
            if (sound != null)
            {
                sound.volume = volume;
            }
        }

        /// <summary>
        /// Gets the volume as a float. Volume is is a value between 0 and 1.
        /// </summary>
        public float GetVolume()
        {
            if (sound != null)
            {
                return sound.volume;
            }
            else
                return 0.0f;
        }

        public void SetPitch(float pitch)
        {
            if (sound != null)
            {
                sound.pitch = pitch;
            }
        }

        /// <summary>
        /// Gets the pitch as a float. Pitch is a value between 0 and 3(most likely).
        /// </summary>
        public float GetPitch()
        {
            if (sound != null)
            {
                return sound.pitch;
            }
            else
                return 0f;
        }

        public void Mute()
        {
            if (sound != null)
            {
                sound.mute = true;
            }
        }

        public void Unmute()
        {
            if (sound != null)
            {
                sound.mute = false;
            }
        }

        public bool IsMuted()
        {
            if (sound != null)
            {
                return sound.mute;
            }
            // With no AudioSource the object counts as muted.
            return true;
        }

        public bool IsPlaying()
        {
            if (sound != null)
            {
                return sound.isPlaying;
            }
            return false;
        }

        public float GetPlaytime()
        {
            if (sound != null && sound.clip != null)
            {
                // While paused this returns 0, not the paused position.
                if (IsPlaying())
                {
                    return sound.time;
                }
            }
            return 0f;
        }

        public void SetPlaytime(float time)
        {
            // The time must be below the clip length. For a 3.0 s clip, 3.0 is refused and only
            // logged.
            if (sound != null && sound.clip != null && time < sound.clip.length)
            {
                sound.time = time;
            }
            else
            {
                Console.Log("Couldn't find clip or play time is greater than the clip's length", this, LogLevel.Scene);
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            //increment timer if audio is still playing...(usually only a change in frames)
            if (sound != null && sound.isPlaying && !isPaused)
            {
                // Counts only playing frames, so time spent paused doesn't move the end point
                // closer.
                timer += Time.deltaTime;
            }

            //sound is not playing, check timer as we're guaranteed to have gone through at least 1 frame
            //i put a buffer because if the sound is short, sometimes the timer wont reach the clips length
            if (sound != null && !isPaused && !sound.isPlaying && sound.clip != null && timer >= (sound.clip.length - .1f))
            {
                // Example: a 2.0 s clip counts as ended once the source has stopped and timer
                // reaches 1.9 s. Paused clips are excluded, and the timer reset below makes this
                // fire once per play.
                _wasPlaying = false;
                LogicUtilities.RunConditionsOfType<AudioEnded>(this, gameObject.name, false);
                timer = 0f;
            }
        }

        public override void OnStart()
        {
            // A clip already on the AudioSource, or no asset ID, means there is nothing to load.
            if (GetComponent<AudioSource>().clip == null && assetID != string.Empty)
            {
                Load(assetID);//loading upon spawn, but options to load/play at anytime is easy 
            }
            else
                isDoneLoading = true;
        }

        /// <summary>
        /// The base sound ignores activation; Sound3DObject overrides this.
        /// </summary>
        public override void Activate(bool state)
        {

        }

        public void SetSoundSource(AudioSource source)
        {
            sound = source;
        }
    }

}
