/*
 * Wraps one shared log4net logger in static methods that prefix each message with an application
 * ID in square brackets, formatting only when that level is enabled.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Sage.PEP.Logging
{
    [ComVisible(false)]
    public class PEPLogger
    {
        /// <summary>
        /// The logger is named after this class through reflection, so every caller's output
        /// follows the log4net settings for this one type.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void LogFatal(string appID, string msg)
        {
            // Checking the level first skips building the string when fatal logging is off.
            if (log.IsFatalEnabled)
            {
                // For appID "Billing" and msg "disk full" this logs "[Billing] disk full".
                log.Fatal(string.Format("[{0}] {1}", appID, msg));
            }
        }

        public static void LogError(string appID, string msg)
        {
            if (log.IsErrorEnabled)
            {
                log.Error(string.Format("[{0}] {1}", appID, msg));
            }
        }

        public static void LogWarning(string appID, string msg)
        {
            if (log.IsWarnEnabled)
            {
                log.Warn(string.Format("[{0}] {1}", appID, msg));
            }
        }

        public static void LogInfo(string appID, string msg)
        {
            if (log.IsInfoEnabled)
            {
                log.Info(string.Format("[{0}] {1}", appID, msg));
            }
        }

        /// <summary>
        /// Calls to this method are dropped from any caller compiled without the DEBUG symbol, so
        /// those callers never log debug messages even when the level is enabled.
        /// </summary>
        [Conditional("DEBUG")]
        public static void LogDebug(string appID, string msg)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(string.Format("[{0}] {1}", appID, msg));
            }
        }
    }
}
