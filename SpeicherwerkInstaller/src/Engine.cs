using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Script.Serialization;

namespace SpeicherwerkInstaller
{
    internal static class Engine
    {
        private const string ManifestName = "Speicherwerk.manifest.json";

        internal static void Install(Context context, Action<int, string> progress)
        {
            Dictionary<string, string> manifest = new Dictionary<string, string>();
            using (ZipArchive archive = ZipFile.OpenRead(context.Payload))
            {
                // Folder entries carry no name and are made along with their files.
                List<ZipArchiveEntry> files = archive.Entries.Where(delegate (ZipArchiveEntry entry) { return entry.Name.Length > 0; }).ToList();
                for (int index = 0; index < files.Count; index++)
                {
                    string target = Path.Combine(context.InstallDir, files[index].FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    files[index].ExtractToFile(target, true);
                    manifest[files[index].FullName] = Hash(target);
                    progress((index + 1) * 100 / files.Count, files[index].Name);
                }
            }
            File.WriteAllText(Path.Combine(context.InstallDir, ManifestName), new JavaScriptSerializer().Serialize(manifest));
        }

        internal static void Uninstall(Context context)
        {
            string manifestPath = Path.Combine(context.InstallDir, ManifestName);
            Dictionary<string, string> manifest = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(File.ReadAllText(manifestPath));
            foreach (KeyValuePair<string, string> file in manifest)
            {
                // A file whose hash differs was changed by the user and stays.
                string path = Path.Combine(context.InstallDir, file.Key);
                if (File.Exists(path) && Hash(path) == file.Value)
                    File.Delete(path);
            }
            File.Delete(manifestPath);
            foreach (string name in manifest.Keys)
            {
                // Climbs from the file's folder up to the install folder and stops at the first that
                // still holds anything.
                string folder = Path.GetDirectoryName(Path.Combine(context.InstallDir, name));
                while (folder.Length >= context.InstallDir.Length && Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any())
                {
                    Directory.Delete(folder);
                    folder = Path.GetDirectoryName(folder);
                }
            }
        }

        internal static void Plain(string path)
        {
            // Checks the target and every existing folder above it, because a link at any level
            // would lead the write out of the QA folder.
            for (string current = path; !string.IsNullOrEmpty(current); current = Path.GetDirectoryName(current))
            {
                if ((File.Exists(current) || Directory.Exists(current)) && (File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0)
                    throw new IOException("Renderziel liegt hinter einer Verknuepfung: " + current);
            }
        }

        private static string Hash(string path)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(path))
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
        }
    }
}
