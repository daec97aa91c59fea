/*
 * Entry point of the installer, which either runs a scripted test action or shows the setup
 * window, returning 0 on success and 1 on failure. Arguments are turned into a Context that every
 * mode uses; the `--test-install`, `--test-uninstall` and `--test-render` modes are refused unless
 * that context reports test mode. Exceptions are written to error.txt under the test root in test
 * runs, or shown in a message box otherwise.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SpeicherwerkInstaller
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            try
            {
                // These switches must be set before any path API runs, so that .NET Framework
                // accepts paths longer than the classic 260-character limit.
                AppContext.SetSwitch("Switch.System.IO.UseLegacyPathHandling", false);
                AppContext.SetSwitch("Switch.System.IO.BlockLongPaths", false);
                var context = Context.Resolve(args);
                if (args.Contains("--test-install"))
                {
                    if (!context.Test) throw new IOException("Testinstallation ohne isolierten Testpfad verweigert.");
                    // The progress callback ignores its value and text, since a headless test run
                    // has nowhere to show them.
                    Engine.Install(context, (value, text) => { });
                    return 0;
                }
                if (args.Contains("--test-uninstall"))
                {
                    if (!context.Test) throw new IOException("Testdeinstallation ohne isolierten Testpfad verweigert.");
                    Engine.Uninstall(context);
                    return 0;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                var form = new SetupForm(context);
                // The render mode expects the output file path as the argument right after the
                // flag.
                var renderIndex = Array.IndexOf(args, "--test-render");
                if (renderIndex >= 0)
                {
                    if (!context.Test || renderIndex + 1 >= args.Length) throw new IOException("Renderpfad braucht einen isolierten Testpfad.");
                    var target = Path.GetFullPath(args[renderIndex + 1]);
                    // Appending the separator means a root of C:\qa accepts C:\qa\shot.png but
                    // rejects C:\qa2\shot.png and C:\qa itself.
                    if (!target.StartsWith(context.TestRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("Renderziel ausserhalb der QA.");
                    Engine.Plain(target);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    form.Show();
                    // Pumping messages once lets the shown form lay out and paint before it is
                    // captured.
                    Application.DoEvents();
                    using (var image = new Bitmap(form.Width, form.Height))
                    {
                        form.DrawToBitmap(image, new Rectangle(Point.Empty, form.Size));
                        image.Save(target);
                    }
                    form.Close();
                    return 0;
                }
                Application.Run(form);
                return 0;
            }
            catch (Exception error)
            {
                // Context is resolved again because the first resolve may be what threw, and any
                // failure while logging is swallowed so exit code 1 is still returned.
                if (args.Any(arg => arg.StartsWith("--test-")))
                {
                    try
                    {
                        var context = Context.Resolve(args);
                        if (context.Test)
                        {
                            Directory.CreateDirectory(context.TestRoot);
                            File.WriteAllText(Path.Combine(context.TestRoot, "error.txt"), error.ToString());
                        }
                    }
                    catch { }
                    return 1;
                }
                MessageBox.Show(error.Message, "Speicherwerk", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
        }
    }

    internal static class BuildInfo
    {
        internal const string TestBase = "C:\\Users\\devuser\\Documents\\ChatGPT\\admin\\speicherwerk\\.preview\\installer-qa";
    }
}
