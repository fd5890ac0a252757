using System;
using System.Collections.Generic;
using System.IO;

namespace TextLocalization {
    /// <summary>
    /// The UI texts, read from Language.txt (one "key=text" a line).
    /// </summary>
    public static class Language {
        private static Dictionary<string, string> table;

        /// <summary>
        /// A key that is not in the table reads as itself.
        /// </summary>
        public static string text(string key) {
            if(table==null) {
                table = new Dictionary<string, string>();
                foreach(var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Language.txt"))) {
                    var at = line.IndexOf('=');
                    if(at>0)
                        table[line.Substring(0, at)] = line.Substring(at+1);
                }
            }
            string s;
            return table.TryGetValue(key, out s) ? s : key;
        }
    }
}
