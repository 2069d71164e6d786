// Stand-in for the Unity engine: UnityEngine.Resources, TextAsset and AudioClip.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from the "Resources" folder beside the running assembly: path without extension;
    /// text files become TextAssets, images Texture2Ds, sounds AudioClips. Null when missing.
    /// </summary>
    public static class Resources
    {
        static readonly string[] sTextExt = { ".txt", ".xml", ".bytes", ".json" };
        static readonly string[] sImageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] sSoundExt = { ".wav", ".ogg", ".mp3" };
        static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                Object o = LoadFirst(basePath, sTextExt);
                if (o != null) return o;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
            {
                Object o = LoadFirst(basePath, sImageExt);
                if (o != null) return o;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(AudioClip)))
            {
                Object o = LoadFirst(basePath, sSoundExt);
                if (o != null) return o;
            }
            return null;
        }

        /// <summary>Nothing to free in the stand-in; the asset stays usable, as a reloaded Unity asset would.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        static Object LoadFirst(string basePath, string[] extensions)
        {
            foreach (string ext in extensions)
            {
                string file = basePath + ext;
                Object cached;
                if (sLoaded.TryGetValue(file, out cached) && cached != null) return cached;
                if (!File.Exists(file)) continue;
                Object asset = LoadFile(file, ext);
                asset.name = Path.GetFileNameWithoutExtension(file);
                sLoaded[file] = asset;
                return asset;
            }
            return null;
        }

        static Object LoadFile(string file, string ext)
        {
            byte[] bytes = File.ReadAllBytes(file);
            if (Array.IndexOf(sTextExt, ext) >= 0) return new TextAsset(bytes);
            if (Array.IndexOf(sImageExt, ext) >= 0) return Texture2D.FromImageBytes(bytes);
            return new AudioClip(ext == ".wav" ? AudioClip.WavLength(bytes) : 0f);
        }
    }

    /// <summary>
    /// A text file from Resources.
    /// </summary>
    public class TextAsset : Object
    {
        readonly byte[] mBytes;

        internal TextAsset(byte[] bytes) { mBytes = bytes; }

        /// <summary>The file read as UTF-8 (a byte order mark is skipped).</summary>
        public string text
        {
            get
            {
                using (StreamReader r = new StreamReader(new MemoryStream(mBytes), System.Text.Encoding.UTF8, true))
                    return r.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// A sound from Resources: only its name and length (playback is a placeholder).
    /// </summary>
    public sealed class AudioClip : Object
    {
        readonly float mLength;

        internal AudioClip(float length) { mLength = length; }

        public float length { get { return mLength; } }

        /// <summary>Seconds of sound in a RIFF/WAVE file: data size over bytes per second (0 if unreadable).</summary>
        internal static float WavLength(byte[] b)
        {
            if (b.Length < 12 || b[0] != 'R' || b[1] != 'I' || b[2] != 'F' || b[3] != 'F') return 0f;
            int byteRate = 0, dataSize = 0;
            for (int pos = 12; pos + 8 <= b.Length; )
            {
                string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt " && pos + 16 <= b.Length) byteRate = BitConverter.ToInt32(b, pos + 16);
                if (id == "data") { dataSize = size; break; }
                if (size < 0) break;
                pos += 8 + size + (size & 1);
            }
            return byteRate > 0 ? (float)dataSize / byteRate : 0f;
        }
    }
}
