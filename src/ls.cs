using System.Collections.Generic;
using System.IO;

namespace ls
{
    /// <summary>Words of the user interface; each has a line "name=text" in the language file.</summary>
    public enum w
    {
        m3dscreenshot, cantSave, whileSleeping, mpage, mname, mdate, mseed, mdriven, mversion, mcount,
        multiply, hz, fullscreenwindow, maximizedwindow, exclusivefullscreen, windowed,
        mmeter, unitfeet, unitcmcentimeter
    }

    /// <summary>Language lookup: reads Languages/&lt;language&gt;.txt next to the program.</summary>
    public static class l
    {
        /// <summary>Dropdowns relabelled on a language change.</summary>
        public static List<dropdownsetting> dropdowns = new List<dropdownsetting>();
        public static string language = "English";
        static Dictionary<string, string> words;

        /// <summary>The word in the current language; the member name when the file lacks it.</summary>
        public static string g(w _word)
        {
            if (words == null)
            {
                Load(language, false);
            }

            string t;
            return words.TryGetValue(_word.ToString(), out t) ? t : _word.ToString();
        }

        /// <summary>Reads a language file and relabels the registered dropdowns (not on the first lookup).</summary>
        public static void Load(string _language, bool _relabel = true)
        {
            language = _language;
            words = new Dictionary<string, string>();
            string file = pathscript.languagePath() + _language + ".txt";
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int i = line.IndexOf('=');
                    if (i > 0)
                    {
                        words[line.Substring(0, i).Trim()] = line.Substring(i + 1).Replace("\\n", "\n");
                    }
                }
            }

            if (_relabel)
            {
                foreach (var d in dropdowns.ToArray())
                {
                    if (d != null)
                    {
                        d.Upd();
                    }
                }
            }
        }
    }
}
