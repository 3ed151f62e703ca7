/*
 * Loads a video asset for a widget and drives its playback by handing itself to
 * PlatformManager.videoHandler, then polls isVideoReady and status to follow it. OnStart or
 * SetVideo start LoadVideo, which creates the material and waits for readiness. Beside it runs
 * DoWaitForVideoMaterials, which puts that material on the renderer. Play and Stop raise
 * VideoStarted and VideoEnded conditions directly, and OnUpdate raises VideoEnded when a playing
 * video reaches Stopped by itself; _wasPlaying, shared by these three, keeps each end reported
 * once.
 */
using UnityEngine;
using System.Collections;
using GalvoVo.Conditions;

namespace GalvoVo
{
    // Video widget base: loads and plays its video through PlatformManager.videoHandler and raises VideoStarted/VideoEnded.
    public class VideoObject : SoundObject
    {
        /// <summary>
        /// Chooses the transparent movie material and shader over the basic video material; it is
        /// only read when the material is first created.
        /// </summary>
        public bool isTransparent = false;
        public bool isStereoscopic = false;
        public bool isVideoReady = false;
        public VideoStatus status = VideoStatus.Stopped;
        public Material material;

        /// <summary>
        /// Creates the video material, asks the video handler to load the asset and waits until it is ready to play.
        /// </summary>
        public IEnumerator LoadVideo(string assetId)
        {
            // An empty asset id skips the project-data check and goes on to load.
            if (assetId != string.Empty && PlatformManager.projectData[assetId] == null)
            {
                SystemDialogUtility.SetDialogBox("Warning", "The video for object " + gameObject.name + " is not found in the project data. Make sure the project is published.");
                // Set before every early exit so anything waiting on isDoneLoading is released
                // even when nothing loads.
                isDoneLoading = true;
                yield break;
            }

            assetID = assetId;
            isStartedLoading = true;
            isVideoReady = false;

            // An existing material is kept across loads, so changing isTransparent after the first
            // load does not change the material.
            if (material == null)
            {
                if (isTransparent)
                {
                    material = new Material(ResourcesUtilities.transparentMovieMaterial);
                    material.shader = ResourcesUtilities.transparentMovieShader;
                }
                else
                {
                    material = new Material(ResourcesUtilities.basicVideoMaterial);
                }
            }

            if (PlatformManager.videoHandler == null)
            {
                Console.LogWarning("Video handling interface is not implemented, cannot load " + assetId, this);
                isDoneLoading = true;
                yield break;
            }

            Console.Log("Loading video " + assetId, this, LogLevel.Scene);
            PlatformManager.videoHandler.VideoInit(this);

            // Nothing in this method sets isVideoReady, so the loop ends when it turns true
            // elsewhere or when the summed frame times reach AssetLoader.timeout; for instance, a
            // 10 second timeout at 50 frames a second allows about 500 frames.
            float t = 0f;
            while (!isVideoReady && t < AssetLoader.timeout)
            {
                yield return 0;
                t += Time.deltaTime;
            }

            isDoneLoading = true;
            if (!isVideoReady)
            {
                Console.LogError("Video Loading timed out for " + assetId, this);
                yield break;
            }

            if (autoPlay)
            {
                // Playback waits until PlatformManager.monitorConditions is on, so the
                // VideoStarted conditions that Play raises are not fired before conditions are
                // watched.
                while (!PlatformManager.monitorConditions)
                    yield return 0;

                Play();
            }
        }

        protected virtual IEnumerator DoWaitForVideoMaterials()
        {
            while (material == null)
                yield return 0;

            GetComponent<Renderer>().material = material;
        }

        public override void OnStart()
        {
            if (assetID != string.Empty)
            {
                StartCoroutine(LoadVideo(assetID));
                StartCoroutine(DoWaitForVideoMaterials());
            }
            else
                isDoneLoading = true;
        }

        /// <summary>
        /// Raises VideoEnded once the handler reports that a playing video has stopped by itself.
        /// </summary>
        public override void OnUpdate()
        {
            // Stop clears _wasPlaying itself, so a stop requested through Stop is not reported a
            // second time here.
            if (_wasPlaying && status == VideoStatus.Stopped)
            {
                _wasPlaying = false;
                LogicUtilities.RunConditionsOfType<VideoEnded>(this, gameObject.name, false);
            }
        }

        public override void Play()
        {
            if (PlatformManager.videoHandler != null && isVideoReady)
            {
                // Read before PlayVideo so VideoStarted learns whether this is a resume from
                // pause.
                bool fromPause = status == VideoStatus.Paused;
                PlatformManager.videoHandler.PlayVideo(this);
                _wasPlaying = true;
                LogicUtilities.RunConditionsOfType<VideoStarted>(this, gameObject.name, fromPause);
            }
        }

        public override void Pause()
        {
            if (PlatformManager.videoHandler != null && isVideoReady && status == VideoStatus.Playing)
            {
                PlatformManager.videoHandler.PauseVideo(this);
            }
        }

        public override void Stop()
        {
            if (PlatformManager.videoHandler != null && isVideoReady && status != VideoStatus.Stopped)
            {
                PlatformManager.videoHandler.StopVideo(this);
                _wasPlaying = false;
                LogicUtilities.RunConditionsOfType<VideoEnded>(this, gameObject.name, false);
            }
        }

        /// <summary>
        /// Stops the current video and loads the one with the given asset ID.
        /// </summary>
        public void SetVideo(string assetId)
        {
            Stop();
            bool firstLoad = material == null;
            StartCoroutine(LoadVideo(assetId));
            // The waiting coroutine only starts when no material existed; otherwise the renderer
            // already holds the kept material.
            if (firstLoad)
                StartCoroutine(DoWaitForVideoMaterials());
        }

        //always returns the asset id, no other form of this
        public string GetVideo()
        {
            return assetID;
        }
    }
}
