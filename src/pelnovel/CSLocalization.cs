using System.Collections.Generic;
using System.IO;

namespace pelnovel
{
    /// <summary>Texts translated from a file of "text=translation" lines beside the plug-in assembly.</summary>
    public class CSLocalization
    {
        private readonly Dictionary<string, string> translations = new Dictionary<string, string>();

        public CSLocalization(string file)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(CSLocalization).Assembly.Location), file);
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                {
                    translations[line.Substring(0, i)] = line.Substring(i + 1);
                }
            }
        }

        public string GetText(string text)
        {
            return text != null && translations.TryGetValue(text, out string translation) ? translation : text;
        }
    }
}
