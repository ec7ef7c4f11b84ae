/*
 * Looks up texts for the current UI culture, loading each culture's files once into a cache and
 * falling back to the caller's text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PartsDesignControl.Localization
{
    /// <summary>
    /// The control's texts in the user's language. Translations are read from
    /// "PdcMessages.{culture}.txt" beside the assembly (lines "key=text"); a key without
    /// translation gives the English text the caller passes.
    /// </summary>
    public static class PdcLanguageManager
    {
        /// <summary>
        /// Maps a culture name to its key-to-text map, and is guarded by the lock in GetMessages.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> sMessages = new Dictionary<string, Dictionary<string, string>>();

        public static string GetMessagesString(string key, string defaultText)
        {
            Dictionary<string, string> messages = GetMessages(CultureInfo.CurrentUICulture);
            return messages.TryGetValue(key, out string text) ? text : defaultText;
        }

        private static Dictionary<string, string> GetMessages(CultureInfo culture)
        {
            lock (sMessages)
            {
                if (sMessages.TryGetValue(culture.Name, out Dictionary<string, string> messages))
                    return messages;
                messages = new Dictionary<string, string>();
                string dir = Path.GetDirectoryName(typeof(PdcLanguageManager).Assembly.Location) ?? ".";
                // The language file is read first and then the full culture file, so for a culture
                // such as de-CH its entries override those of de.
                foreach (string name in new[] { culture.TwoLetterISOLanguageName, culture.Name })
                {
                    string file = Path.Combine(dir, "PdcMessages." + name + ".txt");
                    if (!File.Exists(file))
                        continue;
                    foreach (string line in File.ReadAllLines(file))
                    {
                        // Lines are split at the first '=', so texts may hold '='. Lines without
                        // '=', or starting with it, are skipped, and a literal \n becomes a
                        // newline.
                        int eq = line.IndexOf('=');
                        if (eq > 0)
                            messages[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
                    }
                }
                // The map is cached even when empty, so a culture without files is not searched
                // again.
                sMessages[culture.Name] = messages;
                return messages;
            }
        }
    }
}
