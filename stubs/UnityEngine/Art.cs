// Stand-in for UnityEngine Texture, Texture2D, Sprite, Renderer, SpriteRenderer, ParticleSystem, AudioClip, AudioSource and Canvas (Unity engine): blank placeholders, nothing drawn or played.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // Holds only its size; pixels are not kept.
    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public void SetPixel(int x, int y, Color color) { }

        public void Apply() { }

        // Not a real picture: a JPEG frame header (SOI, SOF0 with the size, EOI) that LoadImage reads back.
        public byte[] EncodeToJPG()
        {
            int w = width, h = height;
            return new byte[]
            {
                0xFF, 0xD8,
                0xFF, 0xC0, 0x00, 0x11, 0x08,
                (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w,
                0x03, 0x01, 0x22, 0x00, 0x02, 0x11, 0x01, 0x03, 0x11, 0x01,
                0xFF, 0xD9,
            };
        }

        // Takes the size from PNG or JPEG data; other data keeps the current size. False for no data.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            int w, h;
            if (ReadPngSize(data, out w, out h) || ReadJpegSize(data, out w, out h))
            {
                width = w;
                height = h;
            }
            return true;
        }

        static bool ReadPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (d.Length < 24) return false;
            for (int i = 0; i < sig.Length; i++) if (d[i] != sig[i]) return false;
            w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
            h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
            return w > 0 && h > 0;
        }

        static bool ReadJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int p = 2;
            while (p + 3 < d.Length)
            {
                if (d[p] != 0xFF) return false;
                byte marker = d[p + 1];
                if (marker == 0xFF) { p++; continue; }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { p += 2; continue; }
                if (marker == 0xD9 || marker == 0xDA) return false;
                int len = (d[p + 2] << 8) | d[p + 3];
                bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (sof)
                {
                    if (p + 8 >= d.Length) return false;
                    h = (d[p + 5] << 8) | d[p + 6];
                    w = (d[p + 7] << 8) | d[p + 8];
                    return w > 0 && h > 0;
                }
                p += 2 + len;
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
    }

    public class Renderer : Component
    {
        string layerName = "Default";

        // Nothing is culled: a renderer counts as visible while its object is active.
        public bool isVisible { get { return gameObject != null && gameObject.activeInHierarchy; } }

        public int sortingLayerID { get; set; }

        // Setting the name also sets sortingLayerID.
        public string sortingLayerName
        {
            get { return layerName; }
            set { layerName = value; sortingLayerID = SortingLayer.NameToID(value); }
        }

        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public SpriteRenderer() { color = Color.white; }

        public Color color { get; set; }
        public bool flipX { get; set; }
        public Sprite sprite { get; set; }
    }

    public class ParticleSystem : Component
    {
        public struct Particle { }

        public void Play() { }
        public void Stop() { }

        // No particles are simulated.
        public int GetParticles(Particle[] particles) { return 0; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        // Nothing is heard.
        public void Play() { }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingLayerID { get; set; }
    }
}
