// Stand-in for the Unity engine: UnityEngine.Texture, UnityEngine.Texture2D and their enums.
namespace UnityEngine
{
    /// <summary>
    /// An image. Keeps its size and sampling settings only.
    /// </summary>
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>
    /// A 2D image. Keeps its size, format and the pixels set on it; loading an image reads its
    /// width and height from the PNG or JPEG header.
    /// </summary>
    public class Texture2D : Texture
    {
        Color32[] mPixels;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public void SetPixels32(Color32[] colors) { mPixels = (Color32[])colors.Clone(); }

        /// <summary>Uploads the pixels to the graphics card in Unity; nothing to do headless.</summary>
        public void Apply() { }

        /// <summary>
        /// Takes the size of a PNG or JPEG image. As in Unity, an image it cannot read leaves an
        /// 8x8 texture and returns false.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            mPixels = null;
            if (ReadImageSize(data, out w, out h))
            {
                width = w;
                height = h;
                return true;
            }
            width = 8;
            height = 8;
            return false;
        }

        /// <summary>A texture sized from PNG or JPEG bytes (for Resources.Load and WWW), or null if they are neither.</summary>
        internal static Texture2D FromImageBytes(byte[] bytes)
        {
            int w, h;
            if (!ReadImageSize(bytes, out w, out h)) return null;
            return new Texture2D(w, h);
        }

        /// <summary>Width and height from a PNG IHDR chunk or a JPEG SOF0/SOF1/SOF2 marker.</summary>
        static bool ReadImageSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b == null) return false;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G'
                && b[12] == 'I' && b[13] == 'H' && b[14] == 'D' && b[15] == 'R')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return true;
            }
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 3 < b.Length)
                {
                    if (b[i] != 0xFF) return false;
                    byte marker = b[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    if (marker == 0xD9 || marker == 0xDA) return false;
                    int length = (b[i + 2] << 8) | b[i + 3];
                    if ((marker == 0xC0 || marker == 0xC1 || marker == 0xC2) && i + 8 < b.Length)
                    {
                        height = (b[i + 5] << 8) | b[i + 6];
                        width = (b[i + 7] << 8) | b[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }
}
