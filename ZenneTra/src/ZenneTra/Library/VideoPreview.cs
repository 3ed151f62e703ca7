/*
 * Plays a video asset in the library preview. SetFile shows the movie at once when DataManager
 * returns it, or shows the loading texture until OnVideoDownloaded arrives for the asset still
 * being previewed. Entering and leaving the module start and stop the movie together with its
 * sound.
 */
using UnityEngine;

namespace ZenneTra.Library
{
    public class VideoPreview : PreviewBase
    {
        private MovieTexture _movie;

        public VideoPreview() : base()
        {
        }

        public override void SetFile(DataAsset file)
        {
            base.SetFile(file);
            var video = (DataManager.VideoData)DataManager.instance.GetAsset(file.id, gameObject, OnVideoDownloaded, UpdateProgressBar, file.id);
            if (video != null)
            {
                _ShowVideo(video);
            }
            else
            {
                // The loading texture stays until the download handler replaces it.
                _SetDisplayTexture(Preview.instance.loadingTex);
            }
        }

        public void OnVideoDownloaded(object asset, object param)
        {
            if (Preview.instance.currentAsset.id != (string)param)
            {
                return;
            }
            _ShowVideo((DataManager.VideoData)asset);
        }

        public override void OnModuleEnter()
        {
            Play();
        }

        public override void OnModuleExit()
        {
            Stop();
        }

        public void Play()
        {
            // Before the video arrives there is no movie, and both Play and Stop do nothing.
            if (_movie == null)
            {
                return;
            }
            _movie.Play();
            audioSource.Play();
        }

        public void Stop()
        {
            if (_movie == null)
            {
                return;
            }
            _movie.Stop();
            audioSource.Stop();
        }

        private void _ShowVideo(DataManager.VideoData video)
        {
            _movie = video.movie;
            _SetDisplayTexture(_movie);
            // The movie's sound goes through audioSource, so Play and Stop drive picture and sound
            // together.
            audioSource.clip = _movie.audioClip;
            Play();
        }
    }
}
