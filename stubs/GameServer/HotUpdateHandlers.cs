// Stand-in for the game's server: the hot-update manifest and files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// The hot-update manifest and files, from Assets/ResourcesHot. A file's name is its path
    /// under that folder with '/'; the client keeps the same layout under its HotUpdatePath.
    /// </summary>
    public static class HotUpdateHandlers
    {
        public static string Root
        {
            get { return Path.Combine(Server.RepoRoot, "Assets", "ResourcesHot"); }
        }

        public static void Register(Server server)
        {
            // dir, bundle -> manifest: the encoded JSON of ResourceHotUpdateInfo listing every
            // file under dir and under bundle (a file or a folder), each with its MD5.
            server.Add("hot_manifest", request =>
            {
                List<string> names = new List<string>();
                AddFiles(request.Get("dir"), names);
                AddFiles(request.Get("bundle"), names);
                List<Dictionary<string, string>> items = new List<Dictionary<string, string>>();
                foreach (string name in names)
                    items.Add(new Dictionary<string, string> { { "Name", name }, { "MD5", Md5(FilePath(name)) } });
                Dictionary<string, object> manifest = new Dictionary<string, object>
                {
                    { "WildcardPath", request.Get("dir") },
                    { "VersionCode", server.State.HotVersion },
                    { "ItemInfo", items },
                };
                return Reply.Ok(new { manifest = server.Codec.Encrypt(JsonSerializer.Serialize(manifest, Server.Json)) });
            }, false);
        }

        /// <summary>The full path of a hot-update file, or null when it is missing or outside the folder.</summary>
        public static string FilePath(string name)
        {
            string path = Path.GetFullPath(Path.Combine(Root, name));
            return path.StartsWith(Root + Path.DirectorySeparatorChar) && File.Exists(path) ? path : null;
        }

        private static void AddFiles(string name, List<string> names)
        {
            if (name == "")
                return;
            string path = Path.GetFullPath(Path.Combine(Root, name));
            if (!path.StartsWith(Root + Path.DirectorySeparatorChar))
                return;
            List<string> files = new List<string>();
            if (File.Exists(path))
                files.Add(path);
            else if (Directory.Exists(path))
                files.AddRange(Directory.GetFiles(path, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
                if (!names.Contains(relative))
                    names.Add(relative);
            }
        }

        private static string Md5(string path)
        {
            return Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(path)));
        }
    }
}
