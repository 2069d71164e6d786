// Stand-in for the Unity engine: UnityEngine.PlayerPrefs, kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Saved settings: int, float or string values by key, read lazily from persistentDataPath/PlayerPrefs.txt
    /// and written back by Save (and when the application quits).
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> sValues;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            // Each line holds a type tag (i for int, f for float, anything else
                            // read as a string), then the escaped key and the escaped value, split
                            // by tabs, the same format Save writes; Unity keeps its prefs in a
                            // platform store rather than in a text file like this.
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3) continue;
                            string key = Uri.UnescapeDataString(parts[1]);
                            string value = Uri.UnescapeDataString(parts[2]);
                            if (parts[0] == "i") sValues[key] = int.Parse(value, CultureInfo.InvariantCulture);
                            else if (parts[0] == "f") sValues[key] = float.Parse(value, CultureInfo.InvariantCulture);
                            else sValues[key] = value;
                        }
                    }
                }
                return sValues;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : 0f;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void SetFloat(string key, float value) { Values[key] = value; }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        /// <summary>Writes every value to the file.</summary>
        public static void Save()
        {
            if (sValues == null) return;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in sValues)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                // Floats are written with the round-trip format, so reading the file back gives
                // the same float value.
                string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        /// <summary>Drops the values read so far, so the next use reads the (possibly new) file (Engine.Reset).</summary>
        internal static void Forget() { sValues = null; }
    }
}
