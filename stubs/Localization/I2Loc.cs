// Stand-in for the I2 Localization library (I2.Loc): reads the game's own terms file,
// Resources/I2Languages.csv beside the program (a term, then one column per language).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string[]> _terms;
        private static string[] _languages;

        public static string CurrentLanguage { get; set; } = "English";

        internal static string Translate(string term)
        {
            if (_terms == null)
            {
                string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv"));
                _languages = lines[0].Split(',');
                _terms = lines.Skip(1).Select(l => l.Split(',')).ToDictionary(cells => cells[0]);
            }
            int column = Array.IndexOf(_languages, CurrentLanguage);
            return _terms.TryGetValue(term, out string[] cells) && column > 0 ? cells[column] : null;
        }
    }

    public static class ScriptLocalization
    {
        /// <summary>The term's text in the current language; null for a term the file lacks.</summary>
        public static string Get(string term)
        {
            return LocalizationManager.Translate(term);
        }
    }
}
