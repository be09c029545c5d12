using System.IO;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// File helpers; a file's path is Path.Combine(directory, file name).
    /// </summary>
    public static class FileTool
    {
        /// <summary>Reads an image file into a texture; a missing file is logged and gives null.</summary>
        public static Texture2D LoadTextureFile(string dirPath, string fileName)
        {
            string path = Path.Combine(dirPath, fileName);
            if (!File.Exists(path))
            {
                Debug.LogError("FileTool: no file " + path);
                return null;
            }
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            return texture;
        }

        /// <summary>Writes the file, creating its directory and overwriting an older file.</summary>
        public static void WriteBytes(string dirPath, string fileName, byte[] data)
        {
            CreateDirectory(dirPath);
            File.WriteAllBytes(Path.Combine(dirPath, fileName), data);
        }

        /// <summary>Writes the file, creating its directory and overwriting an older file.</summary>
        public static void WriteTxtFile(string dirPath, string fileName, string text)
        {
            CreateDirectory(dirPath);
            File.WriteAllText(Path.Combine(dirPath, fileName), text);
        }

        public static void CreateDirectory(string dirPath)
        {
            Directory.CreateDirectory(dirPath);
        }
    }
}
