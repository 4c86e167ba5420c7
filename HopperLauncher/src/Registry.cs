/*
 * Launches Hopper using the command template in the default value of
 * HKEY_CLASSES_ROOT\hopper\cmd_x. It substitutes the argument for %1, splits the executable from
 * its arguments and starts the process. Returns false, after logging, if the value is missing or
 * anything throws.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;

namespace HopperLauncher
{
    static class Registry
    {
        // argument: optional argument (URL or filename). Pass string.Empty or null to supply no argument.
        public static bool RunHopper( string argument = null )
        {
            try
            {
                // A missing key gives null through the ?. operator, which the blank check below
                // turns into false.
                var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"hopper\cmd_x");
                var cmd = key?.GetValue(null) as string;
                if (string.IsNullOrWhiteSpace(cmd))
                {
                    Launcher.Instance.LogMessage(@"Registry value not found: HKEY_CLASSES_ROOT\hopper\cmd_x");
                    return false;
                }

                cmd = cmd.Trim();

                // Provided parameter: if null or empty, use empty string; otherwise quote if contains spaces
                string param = string.IsNullOrEmpty(argument)
                    ? string.Empty
                    : (argument.Contains(' ') ? $"\"{argument}\"" : argument);

                // Replace placeholder if present
                cmd = cmd.Replace("%1", param);

                // Parse executable part from command line (supports quoted exe path)
                string filePath;
                string args;
                // Example: template "\"C:\Apps\h.exe\" %1" with argument "a b" becomes
                // "\"C:\Apps\h.exe\" \"a b\"". That gives filePath C:\Apps\h.exe and args "\"a
                // b\"".
                if (cmd.StartsWith("\""))
                {
                    int closingQuote = cmd.IndexOf('"', 1);
                    if (closingQuote > 0)
                    {
                        filePath = cmd.Substring(1, closingQuote - 1);
                        args = cmd.Substring(closingQuote + 1).Trim();
                    }
                    else
                    {
                        // malformed, split first token
                        filePath = cmd.Trim('"');
                        args = string.Empty;
                    }
                }
                else
                {
                    // An unquoted path is cut at its first space, so only paths without spaces
                    // work unquoted.
                    int firstSpace = cmd.IndexOf(' ');
                    if (firstSpace > 0)
                    {
                        filePath = cmd.Substring(0, firstSpace);
                        args = cmd.Substring(firstSpace + 1).Trim();
                    }
                    else
                    {
                        filePath = cmd;
                        args = string.Empty;
                    }
                }

                // With shell execute off, FileName must name an executable that is started
                // directly.
                var psi = new ProcessStartInfo
                {
                    FileName = filePath,
                    Arguments = args,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                Launcher.Instance.LogMessage($"Executing command from registry: {filePath} {args}");
                // Returns true once the process starts; it does not wait for it to exit.
                Process.Start(psi);
                return true;
            }
            catch (Exception ex)
            {
                Launcher.Instance.LogMessage($"Failed to read/execute registry command: {ex.Message}");
                return false;
            }
        }
    }
}
