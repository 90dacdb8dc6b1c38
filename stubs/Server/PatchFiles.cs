// Stand-in for the game's patch server (part of the server stand-in): serves the master tables in src/MasterData
// the way BriterenPatchManager fetches them, at paths under the patch base URL (<platform dir>/<file>, query ignored):
//   version_hash.txt   the MD5 of version_info.txt (hex), which the client keeps as versionMD5
//   version_info.txt   the patch list: one "<table>.csv:<version>:N" per table, N = fetched from the network;
//                      a table's version is taken from its file's MD5, so a changed file gets a new version
//   <table>.csv        the table's asset bundle: a zip archive holding the one entry "<table>.csv", which the
//                      engine stand-in's AssetBundle opens as the TextAsset "<table>"
//   <bundle>.csv       an art bundle named in Placeholders: the art can't be had, so it is a blank placeholder, an
//                      archive holding only the blank prefab "<bundle>.prefab" (the bundle's main object)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace GameServerStandIn
{
    public static class PatchFiles
    {
        /// <summary>The folder of the tables (one CSV file each). Default: src/MasterData of the repository that
        /// holds the running program.</summary>
        public static string Root = FindRoot();

        /// <summary>The art bundles the game loads and needs an object from, served as blank placeholders.</summary>
        public static readonly List<string> Placeholders = new List<string> {
            "P_EventStageIconAtlas", "P_ItemIconAtlas", "P_PetSkillIcon", "P_PrincessSKillIcon", "P_SupporterIcon" };

        static string FindRoot()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "src", "MasterData");
                if (Directory.Exists(path)) return path;
            }
            return null;
        }

        /// <summary>Answers a request path of the patch server; false when it names no patch file.</summary>
        public static bool TryServe(string path, out byte[] body, out string contentType)
        {
            body = null;
            contentType = "application/octet-stream";
            int query = path.IndexOf('?');
            if (query >= 0) path = path.Substring(0, query);
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (Root == null || !Directory.Exists(Root)) return false;
            if (name == "version_info.txt" || name == "version_hash.txt")
            {
                string list = VersionInfo();
                body = Encoding.UTF8.GetBytes(name == "version_info.txt" ? list : Md5Hex(Encoding.UTF8.GetBytes(list)));
                contentType = "text/plain; charset=utf-8";
                return true;
            }
            string file = Path.Combine(Root, name);
            bool placeholder = Placeholders.Contains(Path.GetFileNameWithoutExtension(name));
            if (!name.EndsWith(".csv") || !(placeholder || File.Exists(file))) return false;
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (Stream entry = zip.CreateEntry(placeholder ? Path.ChangeExtension(name, ".prefab") : name).Open())
                {
                    byte[] data = placeholder ? new byte[0] : File.ReadAllBytes(file);
                    entry.Write(data, 0, data.Length);
                }
                body = stream.ToArray();
            }
            return true;
        }

        /// <summary>The patch list of the tables now in Root.</summary>
        public static string VersionInfo()
        {
            var list = new StringBuilder();
            string[] files = Directory.GetFiles(Root, "*.csv");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                byte[] hash = MD5.HashData(File.ReadAllBytes(file));
                int version = BitConverter.ToInt32(hash, 0) & 0x7fffffff;
                list.Append(Path.GetFileName(file)).Append(':').Append(version).Append(":N\n");
            }
            foreach (string bundle in Placeholders) list.Append(bundle).Append(".csv:1:N\n");
            return list.ToString();
        }

        /// <summary>A cell of a table's row (first column the row id; no quoted commas before it); "" when there is none.</summary>
        public static string Cell(string table, int id, string column)
        {
            string[] lines = File.ReadAllLines(Path.Combine(Root, table + ".csv"));
            int col = Array.IndexOf(lines[0].Split(','), column);
            foreach (string line in lines)
            {
                string[] cells = line.Split(',');
                if (col > 0 && cells[0] == id.ToString() && col < cells.Length) return cells[col];
            }
            return string.Empty;
        }

        /// <summary>A number in a table's row; 0 when there is none.</summary>
        public static int Int(string table, int id, string column)
        {
            int n;
            return int.TryParse(Cell(table, id, column), out n) ? n : 0;
        }

        static string Md5Hex(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }
    }
}
