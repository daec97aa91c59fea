using System;
using System.IO;

namespace SpeicherwerkInstaller
{
    internal sealed class Context
    {
        internal bool Test;
        internal string TestRoot;
        internal string InstallDir;
        internal string Payload;

        internal static Context Resolve(string[] args)
        {
            Context context = new Context();
            context.TestRoot = Path.GetFullPath(BuildInfo.TestBase);
            // A test run needs the QA folder to exist already, so a switch alone never redirects a
            // normal install.
            context.Test = Array.Exists(args, delegate (string arg) { return arg.StartsWith("--test-"); }) && Directory.Exists(context.TestRoot);
            // Per user account, so no admin rights are needed.
            context.InstallDir = context.Test
                ? Path.Combine(context.TestRoot, "install")
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "Speicherwerk");
            context.Payload = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Speicherwerk.zip");
            return context;
        }
    }
}
