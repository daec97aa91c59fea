/*
 * Resolves a Context from the command-line arguments, then either runs a test install or test
 * uninstall with no UI, or asks the user before uninstalling. Both test switches are refused
 * unless the resolved context reports Test. Any failure ends with exit code 1: with a "--test-"
 * argument the exception goes to error.txt under the test root, otherwise to a message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SpeicherwerkInstaller
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            try
            {
                // Both path switches are set before any path is touched, including inside
                // Context.Resolve, so long paths are allowed throughout.
                AppContext.SetSwitch("Switch.System.IO.UseLegacyPathHandling", false);
                AppContext.SetSwitch("Switch.System.IO.BlockLongPaths", false);
                Context context = Context.Resolve(args);
                if (args.Contains("--test-install"))
                {
                    if (!context.Test)
                        throw new IOException("Testinstallation ohne isolierten Testpfad verweigert.");
                    // The progress callback discards its value and text because a test run has no
                    // window to report to.
                    Engine.Install(context, delegate (int value, string text) { });
                    return 0;
                }
                if (args.Contains("--test-uninstall"))
                {
                    if (!context.Test)
                        throw new IOException("Testdeinstallation ohne isolierten Testpfad verweigert.");
                    Engine.Uninstall(context);
                    return 0;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Any answer other than Yes, including closing the dialog, returns 0 with nothing
                // removed.
                if (MessageBox.Show("Speicherwerk fuer dieses Benutzerkonto deinstallieren?\nVeraenderte und eigene Dateien bleiben erhalten." , "Speicherwerk deinstallieren", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return 0;
                Engine.Uninstall(context);
                return 0;
            }
            catch (Exception exception)
            {
                if (Array.Exists(args, delegate (string arg) { return arg.StartsWith("--test-"); }))
                {
                    try
                    {
                        // The context is resolved again because the first one is out of scope
                        // here; if this throws too, the empty catch still leads to exit code 1.
                        Context context = Context.Resolve(args);
                        if (context.Test)
                        {
                            Directory.CreateDirectory(context.TestRoot);
                            File.WriteAllText(Path.Combine(context.TestRoot, "error.txt"), exception.ToString());
                        }
                    }
                    catch { }
                    return 1;
                }
                MessageBox.Show(exception.Message, "Speicherwerk", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
        }
    }
}
