/*
 * Holds one compile-time constant naming a fixed base directory path.
 */
namespace SpeicherwerkInstaller
{
    internal static class BuildInfo
    {
        internal const string TestBase = "C:\\Users\\user\\Documents\\ChatGPT\\admin\\speicherwerk\\.preview\\installer-qa";
    }
}
