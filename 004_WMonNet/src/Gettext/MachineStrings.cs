using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using Gettext.Cs;
using System.Configuration;

namespace Gettext
{
    /// <summary>
    /// Per-board translation lookup over two gettext catalogues, "config" then "machine".
    /// </summary>
    public class MachineStrings
    {
        static object resourceManLock = new object();
        static System.Collections.Concurrent.ConcurrentDictionary<string, IEnumerable<ResourceManager>> resourceMan = null;
        static CultureInfo resourceCulture = null;
        /// <summary>
        /// Path pattern read once from appSettings, defaulting to culture folder then resource .po
        /// file.
        /// </summary>
        static string fileFormat = GetSetting("ResourcesFileFormat", "{{culture}}/{{resource}}.po");

        static string GetSetting(string setting, string defaultValue)
        {
            var section = (System.Collections.Specialized.NameValueCollection)ConfigurationManager.GetSection("appSettings");
            if (section == null)
                return defaultValue;

            return section[setting] ?? defaultValue;
        }

        public static string FileFormat
        {
            set { fileFormat = value; }
            get { return fileFormat; }
        }

        public static IEnumerable<ResourceManager> ResourceManager(WMonNet.TBoard machine)
        {
            if (machine == null)
                return null;

            // Double checked creation; the dictionary is safe to read while another thread adds.
            if (resourceMan == null)
            {
                lock (resourceManLock)
                {
                    if (resourceMan == null)
                    {
                        resourceMan = new System.Collections.Concurrent.ConcurrentDictionary<string, IEnumerable<ResourceManager>>();
                    }
                }
            }

            // One list per board name, so two boards with the same name share the first one's
            // path.
            if (!resourceMan.ContainsKey(machine.name))
            {
                lock (resourceManLock)
                {
                    if (!resourceMan.ContainsKey(machine.name))
                    {
                        var l = new List<ResourceManager>();
                        // Order matters: T returns the first non empty match, so "config" wins
                        // over "machine".
                        l.Add(new GettextResourceManager("config", machine.boardPath + "/po", fileFormat));
                        l.Add(new GettextResourceManager("machine", machine.boardPath + "/po", fileFormat));

                        resourceMan[machine.name] = l;
                    }
                }
            }

            return resourceMan[machine.name];
        }

        public static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// translate the string using the current session culture.
        /// </summary>
        /// <param name="machine">the machine used to find translations</param>
        /// <param name="t">the untranslated string</param>
        /// <returns>the translated string</returns>
        public static string T(WMonNet.TBoard machine, string t)
        {
            return T(machine, null, t);
        }

        /// <summary>
        /// translate the string using the associated language
        /// </summary>
        /// <param name="machine">the machine used to find translations</param>
        /// <param name="info">[optional] specific locale object culture info</param>
        /// <param name="t">the untranslated string</param>
        /// <returns>the translated string</returns>
        public static string T(WMonNet.TBoard machine, CultureInfo info, string t)
        {
            // Empty text or no board returns the input untouched.
            if (string.IsNullOrEmpty(t) || machine == null)
                return t;

            foreach (var res in ResourceManager(machine))
            {
                if (res != null)
                {
                    // A null culture falls back to the session culture, which may also be null.
                    var ret = res.GetString(t, info ?? resourceCulture);
                    if (!string.IsNullOrEmpty(ret))
                        return ret;
                }
            }

            return t;
        }

        /// <summary>
        /// translate and format the string using the current session culture.
        /// </summary>
        /// <param name="machine">the machines used to find translations</param>
        /// <param name="t">the untranslated string</param>
        /// <param name="parameters">string parameters</param>
        /// <returns>the translated string</returns>
        public static string T(WMonNet.TBoard machine, string t, params object[] parameters)
        {
            return T(machine, null, t, parameters);
        }

        /// <summary>
        /// translate and format the string using the associated language
        /// </summary>
        /// <param name="machine">the machines used to find translations</param>
        /// <param name="info">[optional] specific locale object culture info</param>
        /// <param name="t">the untranslated string</param>
        /// <param name="parameters">string parameters</param>
        /// <returns>the translated string</returns>
        public static string T(WMonNet.TBoard machine, CultureInfo info, string t, params object[] parameters)
        {
            if (string.IsNullOrEmpty(t) || machine == null)
                return t;

            // Formats the translation, so a translated string with different placeholders can
            // throw FormatException.
            return string.Format(T(machine, info, t), parameters);
        }

        /// <summary>
        /// pass the string to the parser, but do not perform the translation.
        /// It is used to perform string extraction only for strings that are
        /// not otherwise in code, such as in resource files.
        /// </summary>
        /// <param name="t">the untranslated string</param>
        /// <returns>the string passed in</returns>
        public static string M(string t)
        {
            return t;
        }

        /// <summary>
        /// returns a collection of all available languages
        /// </summary>
        /// <param name="machine">the machine used to find translations</param>
        /// <returns>collection of all available languages</returns>
        public static IEnumerable<CultureInfo> AvailableLanguages(WMonNet.TBoard machine)
        {
            // Yields each culture once if any of the board's catalogues has a resource set for it;
            // a null board throws.
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
            foreach (var c in cultures)
            {
                foreach (var res in ResourceManager(machine))
                {
                    if (res.GetResourceSet(c, false, false) != null)
                    {
                        yield return c;
                        break;
                    }
                }
            }
        }

    }
}
