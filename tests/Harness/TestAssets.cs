using System;
using System.IO;
using System.Text;

namespace Tests
{
    // The smallest asset files the loaders read: what the player and the Creator take from each.
    static class TestAssets
    {
        // A PNG signature and IHDR size: all the image loader reads.
        public static byte[] Png(int width, int height)
        {
            var b = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
            // Each size is written as its two low bytes, big-endian, so it must be under 65536.
            // For example, a width of 64 gives b[18] = 0 and b[19] = 64.
            b[18] = (byte)(width >> 8); b[19] = (byte)width; b[22] = (byte)(height >> 8); b[23] = (byte)height;
            return b;
        }

        // An .ogv whose Vorbis stream lasts the given seconds at 8 kHz: an identification-header page, then a page with the end granule.
        public static byte[] Ogv(float seconds)
        {
            var s = new MemoryStream();
            var w = new BinaryWriter(s);
            var id = new byte[30];
            id[0] = 1; Encoding.ASCII.GetBytes("vorbis").CopyTo(id, 1); id[11] = 1; BitConverter.GetBytes(8000).CopyTo(id, 12);
            // The end granule counts samples at 8000 per second, so 2.5 seconds gives 20000.
            foreach (var (granule, body) in new[] { (0L, id), ((long)(seconds * 8000), new byte[1]) })
            {
                w.Write(Encoding.ASCII.GetBytes("OggS")); w.Write((short)0); w.Write(granule); w.Write(7); w.Write(0L);
                w.Write((byte)1); w.Write((byte)body.Length); w.Write(body);
            }
            return s.ToArray();
        }

        // An 8 kHz mono 16-bit WAV of the given seconds.
        public static byte[] Wav(int seconds = 1)
        {
            int samples = 8000 * seconds;
            var s = new MemoryStream();
            var w = new BinaryWriter(s);
            // The RIFF size is 36 plus the data size. For 1 second that is 8000 samples, 16000
            // data bytes and a RIFF size of 16036.
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // The byte rate is 8000 samples times 2 bytes, which is 16000, and each frame is 2
            // bytes.
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples * 2); w.Write(new byte[samples * 2]);
            return s.ToArray();
        }
    }
}
