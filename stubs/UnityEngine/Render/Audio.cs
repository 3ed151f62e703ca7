// Stand-in for Unity's AudioSource, AudioClip and AudioType (headless: no sound; play time follows Time.time, and a clip ends after its length).
namespace UnityEngine
{
    /// <summary>
    /// Audio with no sound: an AudioSource's play position is Time.time since Play, scaled by
    /// pitch, and a clip counts as ended once that passes its length. Create keeps only name,
    /// sample count and frequency, and ignores channels and stream, which Unity's clip keeps.
    /// </summary>
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public class AudioClip : Object
    {
        int _samples, _frequency;

        public float length => _frequency > 0 ? (float)_samples / _frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;

        bool _playing, _paused;
        float _offset, _startedAt, _pitch = 1f;

        float Elapsed => _playing && !_paused ? _offset + (Time.time - _startedAt) * _pitch : _offset;

        public float pitch
        {
            get => _pitch;
            set { _offset = Elapsed; _startedAt = Time.time; _pitch = value; }
        }

        public float time
        {
            get
            {
                float t = Elapsed;
                return clip != null && t < clip.length ? t : 0f;
            }
            set { _offset = value; _startedAt = Time.time; }
        }

        public bool isPlaying => _playing && !_paused && clip != null && Elapsed < clip.length;

        public void Play() { _playing = true; _paused = false; _offset = 0f; _startedAt = Time.time; }
        public void Pause() { if (!_playing || _paused) return; _offset = Elapsed; _paused = true; }
        public void UnPause() { if (!_paused) return; _paused = false; _startedAt = Time.time; }
        public void Stop() { _playing = _paused = false; _offset = 0f; }
    }
}
