/*
 * Holds setup shared by the tests: the printer names and mail folder passed on through environment
 * variables, new temp folders, and a message pump for waits on events. Test parallelization is
 * turned off for the assembly because the tests share process-wide environment and logger state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The settings that the engine stand-in reads: its installed printers and its mail folder.
    /// </summary>
    static class StandIn
    {
        public const string Printer = "PDF Printer";
        public const string OtherPrinter = "Second Printer";
        /// <summary>
        /// Static field initializers run before the static constructor body, so MailFolder already
        /// exists when its variable is set.
        /// </summary>
        public static readonly string MailFolder = NewFolder();

        static StandIn()
        {
            Environment.SetEnvironmentVariable("CDINTF_PRINTERS", Printer + ";" + OtherPrinter);
            Environment.SetEnvironmentVariable("CDINTF_MAIL_DIR", MailFolder);
        }

        /// <summary>
        /// Calling Load forces the static constructor to run, which sets the environment variables;
        /// the method does nothing else.
        /// </summary>
        public static void Load() { }

        public static string NewFolder()
        {
            // The GUID in N format gives each call a unique name, so no two callers share a
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "cdintf-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Pumps window messages until the condition holds, five seconds at most.</summary>
        public static bool Pump(Func<bool> done, int milliseconds = 5000)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // The condition is checked once more after the loop, so a final true still counts, and
            // false means time ran out.
            return done();
        }
    }
}
