// Stands in for Anti-Cheat Toolkit: obscured types hold the plain value, prefs live in a text file.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        int value;

        ObscuredInt(int value) { this.value = value; }
        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt o) => o.value;
        public static ObscuredInt operator ++(ObscuredInt o) => o.value + 1;
        public static ObscuredInt operator --(ObscuredInt o) => o.value - 1;
        public int CompareTo(ObscuredInt other) => value.CompareTo(other.value);
        public override string ToString() => value.ToString();
    }

    public struct ObscuredBool
    {
        bool value;

        ObscuredBool(bool value) { this.value = value; }
        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool o) => o.value;
        public override string ToString() => value.ToString();
    }

    /// <summary>
    /// Keeps "key TAB value" lines in the file at path, written on every change.
    /// </summary>
    public static class ObscuredPrefs
    {
        /// <summary>
        /// While path is null, Save writes nothing and values live only in memory, unlike
        /// ObscuredPrefs, which keeps them in PlayerPrefs.
        /// </summary>
        public static string path;
        static string loadedPath;
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values()
        {
            // Read again whenever the host points at another file.
            if (values == null || loadedPath != path)
            {
                loadedPath = path;
                values = new Dictionary<string, string>();
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
            }
            return values;
        }

        static string Get(string key) => Values().TryGetValue(key, out string v) ? v : null;
        static void Set(string key, string value) { Values()[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Get(key), out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static bool GetBool(string key, bool defaultValue = false) => Get(key) is string v ? v == "1" : defaultValue;
        public static void SetBool(string key, bool value) => Set(key, value ? "1" : "0");
        public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;
        public static void SetString(string key, string value) => Set(key, value);

        public static void Save()
        {
            if (path != null) File.WriteAllLines(path, Values().Select(p => p.Key + "\t" + p.Value));
        }

        public static void DeleteAll()
        {
            Values().Clear();
            Save();
        }
    }
}
