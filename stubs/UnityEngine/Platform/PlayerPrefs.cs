// Stand-in for the Unity engine's PlayerPrefs: values kept in memory and saved to a file in EngineHost.DataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, object> s_Values;

        /// <summary>Forgets the values in memory: the file is read again on next use.</summary>
        internal static void Reset() { s_Values = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) s_Values = Load();
                return s_Values;
            }
        }

        static string FilePath { get { return Path.Combine(EngineHost.DataPath, FileName); } }

        /// <summary>Reads the file: one value a line, "i" or "s", then the key and the value, tab-separated and escaped.</summary>
        static Dictionary<string, object> Load()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return values;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), value = Unescape(parts[2]);
                int i;
                if (parts[0] == "i" && int.TryParse(value, out i)) values[key] = i;
                else if (parts[0] == "s") values[key] = value;
            }
            return values;
        }

        /// <summary>
        /// Values reach the file only through this call, unlike Unity, which also writes them out
        /// by itself when the application quits.
        /// </summary>
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> p in Values)
                sb.Append(p.Value is int ? "i" : "s").Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(p.Value.ToString())).Append('\n');
            Directory.CreateDirectory(EngineHost.DataPath);
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { Values.Remove(key); }
    }
}
