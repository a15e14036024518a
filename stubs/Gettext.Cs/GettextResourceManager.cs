// Stand-in for Gettext.Cs: a ResourceManager that reads translations from gettext .po files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;

namespace Gettext.Cs
{
    /// <summary>
    /// Looks strings up in path/fileFormat, where fileFormat names the file with the
    /// {{culture}} and {{resource}} placeholders (e.g. "{{culture}}/{{resource}}.po").
    /// </summary>
    public class GettextResourceManager : ResourceManager
    {
        readonly string name;
        readonly string path;
        readonly string fileFormat;
        readonly Dictionary<string, ResourceSet> sets = new Dictionary<string, ResourceSet>();

        public GettextResourceManager(string name, string path, string fileFormat)
        {
            this.name = name;
            this.path = path;
            this.fileFormat = fileFormat;
        }

        public override string GetString(string name)
        {
            return GetString(name, null);
        }

        /// <summary>
        /// Translation of msgid name for the culture, falling back to its parent cultures; null if none.
        /// </summary>
        public override string GetString(string name, CultureInfo culture)
        {
            return GetObject(name, culture) as string;
        }

        public override object GetObject(string name, CultureInfo culture)
        {
            var set = InternalGetResourceSet(culture ?? CultureInfo.CurrentUICulture, true, true);
            return set == null ? null : set.GetObject(name);
        }

        public override ResourceSet GetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
        {
            return InternalGetResourceSet(culture, createIfNotExists, tryParents);
        }

        /// <summary>
        /// The set read from the culture's .po file; with tryParents a culture without a file
        /// gives its parent's (its missing strings are not looked up in the parent).
        /// </summary>
        protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
        {
            for (var c = culture; c != null; c = c.Parent)
            {
                ResourceSet set;
                lock (sets)
                {
                    if (!sets.TryGetValue(c.Name, out set))
                    {
                        string file = Path.Combine(path, fileFormat.Replace("{{culture}}", c.Name).Replace("{{resource}}", name));
                        set = c.Name.Length > 0 && File.Exists(file) ? new PoResourceSet(file) : null;
                        sets[c.Name] = set;
                    }
                }
                if (set != null || !tryParents || c.Name.Length == 0)
                    return set;
            }
            return null;
        }

        class PoResourceSet : ResourceSet
        {
            public PoResourceSet(string file)
            {
                foreach (var e in PoFile.Read(file))
                    Table[e.Key] = e.Value;
            }
        }
    }

    /// <summary>
    /// Reader of the msgid/msgstr pairs of a .po file (UTF-8). The header (empty msgid), and
    /// untranslated (empty msgstr) and fuzzy entries, are left out; for plural entries msgstr[0] is kept.
    /// </summary>
    public static class PoFile
    {
        public static Dictionary<string, string> Read(string file)
        {
            var result = new Dictionary<string, string>();
            var entry = new Dictionary<string, StringBuilder>();
            StringBuilder current = null;
            bool fuzzy = false;
            foreach (var raw in File.ReadAllLines(file, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("#,") && line.Contains("fuzzy"))
                    fuzzy = true;
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("\""))
                {
                    // Continuation of the last keyword's string.
                    if (current != null)
                        current.Append(Unquote(line));
                    continue;
                }
                int sp = line.IndexOf(' ');
                string keyword = sp < 0 ? line : line.Substring(0, sp);
                // msgctxt or msgid after a complete msgid starts the next entry.
                if ((keyword == "msgctxt" || keyword == "msgid") && entry.ContainsKey("msgid"))
                {
                    Add(result, entry);
                    entry.Clear();
                }
                if (fuzzy && (keyword == "msgctxt" || keyword == "msgid"))
                {
                    entry["fuzzy"] = new StringBuilder();
                    fuzzy = false;
                }
                current = new StringBuilder(sp < 0 ? "" : Unquote(line.Substring(sp + 1).Trim()));
                entry[keyword] = current;
            }
            Add(result, entry);
            return result;
        }

        static void Add(Dictionary<string, string> result, Dictionary<string, StringBuilder> entry)
        {
            StringBuilder msgid, msgstr;
            if (entry.ContainsKey("fuzzy") || !entry.TryGetValue("msgid", out msgid) || !(entry.TryGetValue("msgstr", out msgstr) || entry.TryGetValue("msgstr[0]", out msgstr)))
                return;
            if (msgid.Length > 0 && msgstr.Length > 0)
                result[msgid.ToString()] = msgstr.ToString();
        }

        static string Unquote(string s)
        {
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
                s = s.Substring(1, s.Length - 2);
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    switch (c)
                    {
                        case 'n': c = '\n'; break;
                        case 't': c = '\t'; break;
                        case 'r': c = '\r'; break;
                        case 'a': c = '\a'; break;
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'v': c = '\v'; break;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
