// Stand-in for installutil, the installer host (not part of the product).
// Usage: InstallHost.exe [/u] <assembly>
// Loads the assembly, creates each [RunInstaller(true)] Installer in it, gives it an
// InstallContext holding assemblypath, then calls Install and Commit, or Uninstall.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace InstallHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool uninstall = args.Length > 1 && (args[0] == "/u" || args[0] == "/uninstall");
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: InstallHost.exe [/u] <assembly>");
                return 2;
            }
            string path = Path.GetFullPath(args[args.Length - 1]);
            Assembly assembly = Assembly.LoadFrom(path);
            foreach (Type type in assembly.GetTypes())
            {
                var attribute = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (attribute == null || !attribute.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
                    continue;
                using (var installer = (Installer)Activator.CreateInstance(type))
                {
                    // Mono's InstallContext lowercases values parsed from a command line, so the
                    // path is set directly, as installutil's context holds it.
                    installer.Context = new InstallContext();
                    installer.Context.Parameters["assemblypath"] = path;
                    Console.WriteLine((uninstall ? "Uninstall " : "Install ") + type.FullName);
                    IDictionary state = new Hashtable();
                    if (uninstall)
                    {
                        installer.Uninstall(state);
                    }
                    else
                    {
                        installer.Install(state);
                        installer.Commit(state);
                    }
                }
            }
            return 0;
        }
    }
}
