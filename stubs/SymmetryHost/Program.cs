// Stand-in for the Symmetry security host (not part of the product): it does the host's part for
// the plug-in and no more, one command-line verb a job. It registers the plug-in as regasm does,
// finds it by the host's component category, creates its classes by class id and calls them
// through the host interfaces.
//   register | unregister | types
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SymConfig;

namespace SymmetryHost
{
    public static class Program
    {
        public const string PluginCategory = "{18A359CD-5881-4569-A8FE-2B02FA5D2256}";
        public static readonly Assembly PluginAssembly = typeof(QUARIRIA.ZallaRio.Plugin).Assembly;

        public static int Main(string[] args)
        {
            string verb = args.Length > 0 ? args[0] : "";
            switch (verb)
            {
                case "register":
                    Register(true);
                    Console.WriteLine("registered; plug-ins of the host's category: " + string.Join(" ", FindPlugins()));
                    return 0;
                case "unregister":
                    Register(false);
                    Console.WriteLine("unregistered; plug-ins of the host's category: " + string.Join(" ", FindPlugins()));
                    return 0;
                case "types":
                    foreach (string clsid in FindPlugins())
                    {
                        IPlugin plugin = (IPlugin)Create(clsid);
                        for (int i = 0; i < plugin.PluginObjectCount; i++)
                        {
                            PluginProperties props = new PluginProperties();
                            plugin.PluginObjectProperties(i, props);
                            Console.WriteLine("{0}: {1} class {2} server {3} category {4}", i, props.DisplayText, props.CoClassGUID, props.ServerCoClassGUID, props.CategoryGUID);
                        }
                    }
                    return 0;
                default:
                    Console.Error.WriteLine("usage: SymmetryHost.exe register|unregister|types");
                    return 2;
            }
        }

        /// <summary>
        /// Calls the plug-in's [ComRegisterFunction] or [ComUnregisterFunction] methods, as regasm does.
        /// </summary>
        public static void Register(bool register)
        {
            Type attribute = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
            foreach (Type type in PluginAssembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.IsDefined(attribute, false)))
                {
                    method.Invoke(null, new object[] { type });
                }
            }
        }

        /// <summary>
        /// The class ids registered under the host's plug-in category.
        /// </summary>
        public static string[] FindPlugins()
        {
            using (RegistryKey clsids = Registry.ClassesRoot.OpenSubKey("CLSID"))
            {
                if (clsids == null) return new string[0];
                return clsids.GetSubKeyNames().Where(x => clsids.OpenSubKey(x + @"\Implemented Categories\" + PluginCategory) != null).ToArray();
            }
        }

        /// <summary>
        /// Creates the plug-in class with this class id, as the host's CoCreateInstance does.
        /// </summary>
        public static object Create(string clsid)
        {
            Guid id = new Guid(clsid);
            Type type = PluginAssembly.GetTypes().First(t => t.GUID == id && t.IsDefined(typeof(GuidAttribute), false));
            return Activator.CreateInstance(type);
        }
    }

    /// <summary>
    /// The host's side of an object type's properties, filled by the plug-in.
    /// </summary>
    public class PluginProperties : IPluginProperties
    {
        public string CategoryGUID { get; set; }
        public string CoClassGUID { get; set; }
        public string DisplayText { get; set; }
        public string ServerCoClassGUID { get; set; }
    }
}
