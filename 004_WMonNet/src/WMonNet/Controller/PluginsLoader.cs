/*
 * Loads plugin DLLs from a file or folder and turns each one into a Plugin holding instances of
 * the plugin interfaces it implements. During loading, LoadFromSameFolder handles
 * AppDomain.AssemblyResolve, so dependencies and satellite resource assemblies are found next to
 * the assembly that asked for them. Load<T> scans an assembly's types and creates one instance per
 * concrete implementation. A failure inside one assembly skips that assembly instead of ending the
 * whole load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace WMonNet.Controller
{
    class PluginsLoader
    {
        private static Assembly LoadFromSameFolder(object sender, ResolveEventArgs args)
        {
            // An assembly already loaded under exactly the requested full name is returned instead
            // of loading a second copy from disk.
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName == args.Name).FirstOrDefault();
            if (assembly != null)
            {
                return assembly;
            }
            else
            {
                String[] assemblyParts = args.Name.Split(',');
                String assemblyName = assemblyParts[0];
                CultureInfo assemblyCulture = null;

                foreach (String n in assemblyParts)
                {
                    // "Culture=neutral" is no culture: CultureInfo would throw on it.
                    if (n.IndexOf("Culture") >= 0 && n.IndexOf("neutral") < 0)
                    {
                        String assemblyCultureString = n.Substring(n.IndexOf('=') + 1);
                        assemblyCulture = CultureInfo.GetCultureInfo(assemblyCultureString);
                        if (assemblyCultureString.IndexOf('-') >= 0)
                        {
                            String newName = args.Name.Replace(assemblyCultureString, assemblyCultureString.Substring(0, assemblyCultureString.IndexOf('-')));
                            assembly = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName == newName).FirstOrDefault();
                            if (assembly != null)
                            {
                                return assembly;
                            }
                        }
                    }
                }

                // With no requesting assembly there is no folder to probe, so only a name that is
                // itself an existing file path is loaded.
                if (args.RequestingAssembly == null)
                {
                    if (File.Exists(args.Name))
                        return Assembly.LoadFile(args.Name);

                    return null;
                }

                // Probes the requesting assembly's folder, or its two-letter language subfolder
                // for culture-specific requests such as plugins/it/Res.resources. The .dll name is
                // tried before .exe, and null is returned when neither exists.
                String assemblyPath = null;
                if (assemblyCulture == null)
                {
                    assemblyPath = Path.Combine(Path.GetDirectoryName(args.RequestingAssembly.Location), new AssemblyName(args.Name).Name);
                }
                else
                {
                    assemblyPath = Path.Combine(Path.GetDirectoryName(args.RequestingAssembly.Location), assemblyCulture.TwoLetterISOLanguageName, new AssemblyName(args.Name).Name);
                }

                String fileName = assemblyPath + ".dll";
                if (!File.Exists(fileName))
                {
                    fileName = assemblyPath + ".exe";
                    if (!File.Exists(fileName))
                        return null;
                }

                return Assembly.LoadFile(fileName);
            }
        }

        /// <summary>
        /// Loads all the assemblies in the specified folder.
        /// </summary>
        /// <param name="path">The name of the folder to be searched for the dynamic link libraries.</param>
        internal static ICollection<Plugin> Load(string path)
        {
            string[] files = null;
            // A single file counts only with a .dll extension in any letter case, and a folder is
            // searched for *.dll in its top level only; any other path returns null.
            if (File.Exists(path))
            {
                if (Path.GetExtension(path).ToLower() != ".dll")
                    return null;

                files = new string[] { path };
            }
            else if (Directory.Exists(path))
            {
                files = Directory.GetFiles(path, "*.dll");
            }

            if (files == null)
                return null;

            var result = new List<Plugin>();

            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Attached only for the duration of loading and removed below with an equal delegate,
            // so later resolutions are not affected.
            currentDomain.AssemblyResolve += new ResolveEventHandler(LoadFromSameFolder);

            foreach (string file in files)
            {
                try
                {
                    // A native or non-.NET library throws here and is skipped.
                    Assembly a = Assembly.Load(AssemblyName.GetAssemblyName(file));
                    if (a != null)
                    {
                        Plugin plugin = new Plugin();
                        plugin.Assembly = a;

                        try
                        {
                            // If Load<IPluginContent> returned null after a failure, OrderBy
                            // throws; the empty catch below swallows it and the assembly is not
                            // added.
                            plugin.Contents = Load<IPluginContent>(a).OrderBy(i => i.Order).ToList();
                            if (plugin.Contents != null)
                            {
                                foreach (var v in plugin.Contents)
                                {
                                    // Closing a plugin page then hides it instead of disposing it,
                                    // so the same instance can be shown again.
                                    v.Page.HideOnClose = true;
                                }
                            }

                            plugin.Events = Load<IPluginEvent>(a).FirstOrDefault();
                            plugin.Variables = Load<IPluginVariables>(a).FirstOrDefault();
                            plugin.FileFormatter = Load<IPluginFileFormatter>(a).FirstOrDefault();

                            // After ToList, Contents is not null, so an assembly with no content
                            // pages is still added.
                            if (plugin.Contents != null)
                            {
                                result.Add(plugin);
                            }
                        }
                        catch { }
                    }
                }
                catch (FileLoadException)
                { }
                catch (BadImageFormatException)
                { }

            }

            currentDomain.AssemblyResolve -= new ResolveEventHandler(LoadFromSameFolder);

            return result;
        }

        private static ICollection<T> Load<T>(Assembly assembly)
        {
            var type = typeof(T);
            try
            {
                Type[] types = assembly.GetTypes();
                ICollection<T> objects = new List<T>();
                foreach (Type pluginType in types)
                {
                    // Only concrete classes are created; interfaces and abstract types are
                    // skipped, and the implemented interface is matched by its full name.
                    if (!pluginType.IsInterface && !pluginType.IsAbstract && pluginType.GetInterface(type.FullName) != null)
                    {
                        T o = Instance<T>(pluginType);
                        if (o != null)
                        {
                            objects.Add(o);
                        }
                    }
                }

                return objects;
            }
            catch                
            {

            }

            // Reached when GetTypes or any constructor throws; the whole assembly then yields
            // null, not a partial list.
            return null;
        }

        private static T Instance<T>(Type pluginType)
        {
            // Needs a public parameterless constructor; without one Activator throws and Load<T>
            // returns null.
            return (T)Activator.CreateInstance(pluginType);
        }
    }
}
