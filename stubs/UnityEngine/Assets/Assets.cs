// Stand-in for the Unity engine's asset access: TextAsset, Resources (files in the player's Resources folder),
// AssetBundle (a zip archive of files named by asset name; a "<name>.prefab" file is a blank prefab), AssetBundleRequest
// and Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
    }

    public static class Resources
    {
        /// <summary>The Resources folder beside the player's assembly.</summary>
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>The file at Resources/path (any extension) as a TextAsset, when that type is asked for; else null.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            foreach (string file in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(file) == name) return new TextAsset(name, File.ReadAllBytes(file));
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { m_IsDone = true };
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The bundle in a zip archive, or null (logged) when the bytes are not one.</summary>
        internal static AssetBundle FromArchive(byte[] data)
        {
            try
            {
                AssetBundle bundle = new AssetBundle();
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = e.Open()) s.CopyTo(ms);
                        bundle.m_Files[e.FullName] = ms.ToArray();
                    }
                return bundle;
            }
            catch (InvalidDataException)
            {
                Debug.LogError("The AssetBundle can't be loaded because it is not a valid archive.");
                return null;
            }
        }

        string Find(string name)
        {
            if (m_Files.ContainsKey(name)) return name;
            foreach (string key in m_Files.Keys)
                if (string.Equals(Path.GetFileNameWithoutExtension(key), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(key), name, StringComparison.OrdinalIgnoreCase)) return key;
            return null;
        }

        public bool Contains(string name) { return Find(name) != null; }

        /// <summary>The named file as a TextAsset, or a "*.prefab" file as a blank prefab, when the type allows it; else null.</summary>
        public Object LoadAsset(string name, Type type)
        {
            string key = Find(name);
            if (key != null && key.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
                return type.IsAssignableFrom(typeof(GameObject)) ? GameObject.BlankPrefab(Path.GetFileNameWithoutExtension(key)) : null;
            if (key == null || !type.IsAssignableFrom(typeof(TextAsset))) return null;
            return new TextAsset(Path.GetFileNameWithoutExtension(key), m_Files[key]);
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = LoadAsset(name, type), m_IsDone = true };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Files.Clear();
        }
    }

    public static class Caching
    {
        public static bool compressionEnabled { get; set; }
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;

        /// <summary>No cache is kept, so there is always nothing to clean.</summary>
        public static bool CleanCache() { return true; }
    }
}
