// Stand-in for cs_net_lib, the maker's helper library, which no registry serves: only what the
// program calls.
using System.Collections.Generic;
using System.IO;

namespace cs_net_lib
{
    /// <summary>
    /// The texts of one language, read from a file of KEY=text lines.
    /// </summary>
    public class CSLocalization
    {
        private Dictionary<string, string> texts = new Dictionary<string, string>();  //!< text by key

        /// <summary>
        /// read the language file
        /// </summary>
        /// <param name="fileName">path of the language file</param>
        public CSLocalization(string fileName)
        {
            foreach (string line in File.ReadAllLines(fileName))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                    texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }

        /// <summary>
        /// get the text of a key
        /// </summary>
        /// <param name="key">key of the text</param>
        /// <returns>the text, or the key itself when the file has no such key</returns>
        public string GetText(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
