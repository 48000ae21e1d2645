// Stand-in for installutil.exe, the Windows host that runs an installer class, so that it runs here:
// mono InstallUtil.exe [/u] [/name=value ...] ASSEMBLY
// Each /name=value goes into the installer's Context.Parameters; each [RunInstaller(true)] installer in
// the assembly then gets Install and Commit, or with /u Uninstall.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

class InstallUtil
{
    static void Main(string[] args)
    {
        InstallContext context = new InstallContext();
        bool uninstall = false;
        for (int i = 0; i < args.Length - 1; i++)
        {
            int eq = args[i].IndexOf('=');
            if (args[i] == "/u")
                uninstall = true;
            else
                context.Parameters[args[i].Substring(1, eq - 1)] = args[i].Substring(eq + 1);
        }
        foreach (Type type in Assembly.LoadFrom(args[args.Length - 1]).GetTypes())
        {
            RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
            if (!typeof(Installer).IsAssignableFrom(type) || run == null || !run.RunInstaller)
                continue;
            Installer installer = (Installer)Activator.CreateInstance(type);
            installer.Context = context;
            if (uninstall)
            {
                installer.Uninstall(null);
            }
            else
            {
                Hashtable state = new Hashtable();
                installer.Install(state);
                installer.Commit(state);
            }
        }
    }
}
