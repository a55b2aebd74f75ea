// Stand-in for the Tekla Structures API (the host CAD program is not available here): the catalogs, read from catalog.txt beside this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Tekla.Structures.Catalogs
{
    public class CatalogHandler
    {
        public MaterialItemEnumerator GetMaterialItems()
        {
            return new MaterialItemEnumerator(Read("MATERIAL").Select(n => new MaterialItem { MaterialName = n }));
        }

        public ProfileItemEnumerator GetProfileItems()
        {
            IEnumerable<ProfileItem> library = Read("PROFILE").Select(n => new LibraryProfileItem { ProfileName = n });
            IEnumerable<ProfileItem> parametric = Read("PARAMETRIC").Select(n => new ParametricProfileItem { ProfilePrefix = n });
            return new ProfileItemEnumerator(library.Concat(parametric));
        }

        // The names on the catalog file's lines of the given kind ("<kind> <name>"; '#' starts a comment line).
        private static IEnumerable<string> Read(string kind)
        {
            // CodeBase, not Location: a shadow-copied assembly still finds the file beside the original.
            string folder = Path.GetDirectoryName(new Uri(typeof(CatalogHandler).Assembly.CodeBase).LocalPath);
            foreach (string line in File.ReadAllLines(Path.Combine(folder, "catalog.txt")))
            {
                string[] parts = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && parts[0] == kind)
                {
                    yield return parts[1].Trim();
                }
            }
        }
    }

    public class MaterialItem
    {
        public string MaterialName { get; internal set; }
    }

    public class MaterialItemEnumerator : Tekla.Structures.Model.ListEnumerator<MaterialItem>
    {
        internal MaterialItemEnumerator(IEnumerable<MaterialItem> items) : base(items.ToList())
        {
        }
    }

    // The catalog file holds plate profiles only.
    public abstract class ProfileItem
    {
        public enum ProfileItemTypeEnum
        {
            PROFILE_PL
        }

        public ProfileItemTypeEnum ProfileItemType { get; internal set; } = ProfileItemTypeEnum.PROFILE_PL;
    }

    public class LibraryProfileItem : ProfileItem
    {
        public string ProfileName { get; internal set; }
    }

    public class ParametricProfileItem : ProfileItem
    {
        public string ProfilePrefix { get; internal set; }
    }

    public class ProfileItemEnumerator : Tekla.Structures.Model.ListEnumerator<ProfileItem>
    {
        internal ProfileItemEnumerator(IEnumerable<ProfileItem> items) : base(items.ToList())
        {
        }
    }
}
