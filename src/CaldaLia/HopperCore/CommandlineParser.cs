using System;

namespace CaldaLia.HopperCore
{
    /// <summary>
    /// Reads the viewer's command line: the first argument after the program is the vrml to open.
    /// </summary>
    public class CommandlineParser : HopperManagerMonoBehaviour<CommandlineParser>
    {
        /// <summary>
        /// The player's command line, program first, as the player hands it on before the first scene.
        /// </summary>
        public static string[] CommandLineArgs = Environment.GetCommandLineArgs();

        public string VrmlUrl { get; private set; }

        private void Awake()
        {
            VrmlUrl = CommandLineArgs.Length > 1 ? CommandLineArgs[1] : null;
            RegisterManager();
        }
    }
}
