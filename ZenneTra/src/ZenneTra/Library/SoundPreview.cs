/*
 * Plays a sound asset in the library preview: SetFile asks DataManager for the clip, and
 * OnSoundDownloaded sets it on the audio source and plays it.
 */
using UnityEngine;

namespace ZenneTra.Library
{
    public class SoundPreview : PreviewBase
    {
        public SoundPreview() : base()
        {
        }

        public override void SetFile(DataAsset file)
        {
            base.SetFile(file);
            AudioClip clip = (AudioClip)DataManager.instance.GetAsset(file.id, gameObject, OnSoundDownloaded, UpdateProgressBar, file.id);
            // A non-null result means the clip is already available, so the handler is called
            // directly.
            if (clip != null)
            {
                OnSoundDownloaded(clip, file.id);
            }
        }

        public void OnSoundDownloaded(object asset, object param)
        {
            // param is the file id given to GetAsset; a result for a file no longer previewed is
            // dropped.
            if (Preview.instance.currentAsset.id != (string)param)
            {
                return;
            }
            audioSource.clip = (AudioClip)asset;
            audioSource.Play();
        }

        public override void OnModuleExit()
        {
            Stop();
        }

        public void Play()
        {
            audioSource.Play();
        }

        public void Stop()
        {
            audioSource.Stop();
        }
    }
}
