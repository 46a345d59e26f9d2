// Stand-in for the phone suite's SDK, which is not part of this program.
using System.Collections.Generic;
using System.IO;

namespace PriviZo.Windows.Forms
{
    /// <summary>
    /// The suite's resources: the language text, read from a key=value file.
    /// </summary>
    public class ResourceInterface
    {
        public ResourceInterface(string languageFile)
        {
            this.Language = new LanguageResource(languageFile);
        }

        public LanguageResource Language { get; private set; }
    }

    /// <summary>
    /// Texts by key, one key=value a line.
    /// </summary>
    public class LanguageResource
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public LanguageResource(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    this.texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The text of a key; the key itself where the file has none.
        /// </summary>
        public string GetString(string key)
        {
            string text;
            return this.texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
