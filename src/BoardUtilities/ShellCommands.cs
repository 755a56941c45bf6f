/*
 * Runs a command line in the given folder with no window, through cmd.exe when the path separator
 * is a backslash and /bin/sh otherwise; the sync form waits for the process to exit.
 */
using System.Diagnostics;
using System.IO;

namespace BoardUtilities
{
    /// <summary>
    /// Runs a command line through the platform's shell, in a given working folder.
    /// </summary>
    public static class ShellCommands
    {
        public static Process ExecuteCommandAsync(string command, string path)
        {
            bool windows = Path.DirectorySeparatorChar == '\\';
            // For sh the command goes in double quotes with its own quotes escaped, so -c gets it
            // as one argument.
            var info = new ProcessStartInfo(windows ? "cmd.exe" : "/bin/sh", windows ? "/c " + command : "-c \"" + command.Replace("\"", "\\\"") + "\"")
            {
                WorkingDirectory = path,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            return Process.Start(info);
        }

        public static void ExecuteCommandSync(string command, string path)
        {
            using (Process process = ExecuteCommandAsync(command, path))
            {
                process.WaitForExit();
            }
        }
    }
}
