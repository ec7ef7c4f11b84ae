/*
 * Looks up the program's texts by book, key and the current UI culture. Each book is loaded from
 * its culture files once and cached, and a key that is missing falls back to the caller's English
 * default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DAP.Localization
{
    /// <summary>
    /// The program's texts in the user's language: application texts (menus, buttons, tooltips) and messages.
    /// Translations are read from "DAPApplication.{culture}.txt" and "DAPMessages.{culture}.txt" beside the
    /// assembly (lines "key=text"); a key without translation gives the English text the caller passes.
    /// </summary>
    public static class LanguageManager
    {
        /// <summary>
        /// Cache keyed by book and culture name, e.g. "DAPMessages.de-DE". It is shared by every
        /// caller, so all reads and writes go through the lock in GetTexts.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> sTexts = new Dictionary<string, Dictionary<string, string>>();

        public static string GetApplicationString(string key, string defaultText) => GetString("DAPApplication", key, defaultText);

        public static string GetMessagesString(string key, string defaultText) => GetString("DAPMessages", key, defaultText);

        private static string GetString(string book, string key, string defaultText)
        {
            // The culture is read on every call, so a change of CurrentUICulture takes effect at
            // the next lookup, which loads and caches that culture's table.
            Dictionary<string, string> texts = GetTexts(book, CultureInfo.CurrentUICulture);
            return texts.TryGetValue(key, out string text) ? text : defaultText;
        }

        private static Dictionary<string, string> GetTexts(string book, CultureInfo culture)
        {
            lock (sTexts)
            {
                if (sTexts.TryGetValue(book + "." + culture.Name, out Dictionary<string, string> texts))
                    return texts;
                texts = new Dictionary<string, string>();
                string dir = Path.GetDirectoryName(typeof(LanguageManager).Assembly.Location) ?? ".";
                // The two-letter file is read first and the full-culture file second, so for de-DE
                // a key in "DAPMessages.de-DE.txt" overrides the same key from
                // "DAPMessages.de.txt".
                foreach (string name in new[] { culture.TwoLetterISOLanguageName, culture.Name })
                {
                    string file = Path.Combine(dir, book + "." + name + ".txt");
                    if (!File.Exists(file))
                        continue;
                    foreach (string line in File.ReadAllLines(file))
                    {
                        // Requiring eq > 0 skips lines without '=' and lines that start with it.
                        // Only the key is trimmed, and a literal backslash-n in the text becomes a
                        // line break; "Title.Error=Fehler" maps "Title.Error" to "Fehler".
                        int eq = line.IndexOf('=');
                        if (eq > 0)
                            texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
                    }
                }
                // The table is cached even when no file was found, so missing files are not probed
                // again for that book and culture.
                sTexts[book + "." + culture.Name] = texts;
                return texts;
            }
        }
    }
}
