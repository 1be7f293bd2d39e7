using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using TelneMex.Core.Data;
using TelneMex.Core.Data.Containers;
using TelneMex.Models.Presentations;
using JetBrains.Annotations;

namespace TelneMex.Presentations
{
    /// <summary>
    /// The projects on disk: one folder per project id under Configuration.PresentationPath, holding
    /// its records (a PresentationBrief names the project), fvsl.json, AudioLibrary/ and VideoContainer/.
    /// </summary>
    public static class PresentationManager
    {
        private static readonly Dictionary<string, IContainer> Containers = new Dictionary<string, IContainer>();

        [NotNull]
        public static string GetPresentationRootPath([NotNull] string id)
        {
            return Path.Combine(Configuration.PresentationPath, id);
        }

        /// <summary>
        /// One container per project, kept, so every user of a project shares its cache and listeners.
        /// </summary>
        [NotNull]
        public static IContainer GetPresentationContainer([NotNull] string id)
        {
            lock (Containers)
            {
                if (!Containers.TryGetValue(id, out var container))
                {
                    Containers[id] = container = new FileSystemContainer(GetPresentationRootPath(id));
                }
                return container;
            }
        }

        /// <summary>
        /// The ids of the projects (folders holding a brief), oldest first.
        /// </summary>
        [NotNull]
        public static IEnumerable<string> GetPresentationIds()
        {
            if (!Directory.Exists(Configuration.PresentationPath))
            {
                return new string[0];
            }
            return Directory.GetDirectories(Configuration.PresentationPath)
                .Select(Path.GetFileName)
                .Where(id => GetPresentationContainer(id).Contains<PresentationBrief>())
                .OrderBy(id => GetBrief(id).CreationDateTime)
                .ToList();
        }

        [NotNull]
        public static PresentationBrief GetBrief([NotNull] string id)
        {
            return GetPresentationContainer(id).Get<PresentationBrief>();
        }

        public static void SaveBrief([NotNull] string id, [NotNull] PresentationBrief brief)
        {
            GetPresentationContainer(id).Put(brief);
        }

        public static bool IsPresentationExists(string name)
        {
            return GetPresentationIds().Any(id => GetBrief(id).Name == name);
        }

        public static void CreateEmptyPresentation(string name, Action<string> created)
        {
            var id = Guid.NewGuid().ToString();
            SaveBrief(id, new PresentationBrief { Name = name, CreationDateTime = DateTime.Now });
            created(id);
        }

        /// <summary>
        /// Copies the project's folder under a new id with a cloned brief; returns the new id.
        /// </summary>
        [NotNull]
        public static string DuplicatePresentation([NotNull] string id)
        {
            var newId = Guid.NewGuid().ToString();
            CopyFolder(GetPresentationRootPath(id), GetPresentationRootPath(newId));
            SaveBrief(newId, (PresentationBrief) GetBrief(id).Clone());
            return newId;
        }

        public static void DeletePresentation([NotNull] string id)
        {
            lock (Containers)
            {
                Containers.Remove(id);
            }
            var root = GetPresentationRootPath(id);
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Zips the project's folder into a package file.
        /// </summary>
        public static void ExportPresentation([NotNull] string id, [NotNull] string path)
        {
            using (var zip = new ZipFile())
            {
                zip.AddDirectory(GetPresentationRootPath(id));
                zip.Save(path);
            }
        }

        /// <summary>
        /// Unzips a package into a new project folder; returns the new id.
        /// </summary>
        [NotNull]
        public static string ImportPresentation([NotNull] string path)
        {
            var id = Guid.NewGuid().ToString();
            using (var zip = ZipFile.Read(path))
            {
                zip.ExtractAll(GetPresentationRootPath(id));
            }
            return id;
        }

        private static void CopyFolder(string source, string destination)
        {
            Directory.CreateDirectory(destination);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(destination, Path.GetFileName(file)));
            }
            foreach (var folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(destination, Path.GetFileName(folder)));
            }
        }
    }
}
