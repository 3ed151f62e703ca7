// Stand-in for Unity's Texture, Texture2D, RenderTexture, MovieTexture and Sprite (headless: sizes and state, no pixels drawn).
namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        // Reads the size from a PNG or JPEG header; false (size unchanged) for anything else.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 4) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16, 4);
                height = BigEndian(data, 20, 4);
                return true;
            }
            if (data[0] != 0xFF || data[1] != 0xD8) return false;
            for (int i = 2; i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) { i++; continue; }
                int marker = data[i + 1];
                if (marker == 0xFF || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i++; continue; }
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = BigEndian(data, i + 5, 2);
                    width = BigEndian(data, i + 7, 2);
                    return true;
                }
                i += 2 + BigEndian(data, i + 2, 2);
            }
            return false;
        }

        static int BigEndian(byte[] d, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | d[at + i];
            return v;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

        /// <summary>
        /// Always reports success and allocates nothing; Release does nothing either.
        /// </summary>
        public bool Create() => true;
        public void Release() { }
    }

    // A movie lasts as long as its sound track; without one it plays until stopped.
    public class MovieTexture : Texture
    {
        bool _playing;
        float _offset, _startedAt;

        public AudioClip audioClip { get; internal set; }
        public bool isReadyToPlay => true;

        float Elapsed => _playing ? _offset + Time.time - _startedAt : _offset;

        public bool isPlaying => _playing && (audioClip == null || Elapsed < audioClip.length);

        public void Play() { if (_playing) return; _startedAt = Time.time; _playing = true; }
        public void Pause() { _offset = Elapsed; _playing = false; }
        public void Stop() { _playing = false; _offset = 0f; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }

        /// <summary>
        /// The pivot is ignored and not kept, unlike Unity, whose sprite stores it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, textureRect = rect };
    }
}
