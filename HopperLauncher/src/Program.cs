/*
 * Entry point that runs the Launcher form on an STA thread. It also holds the pipe name and
 * command strings, which both ends of the pipe must use identically.
 */
using System;
using System.Windows.Forms;

namespace HopperLauncher
{
    static class Program
    {
        /// <summary>
        /// ProcessCommand matches commands after upper-casing, so these must stay upper-case.
        /// </summary>
        public const string PIPE_NAME = "HOPPER_LAUNCHER_PIPE";
        public const string CMD_RUN_WITH_ARGS = "CMD_RUN_WITH_ARGS";
        public const string CMD_REGISTER_HOPPER = "CMD_REGISTER_HOPPER";
        public const string CMD_OPEN_VRML = "CMD_OPEN_VRML";

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Launcher());
        }
    }
}
