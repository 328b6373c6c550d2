/*
 * Sets up log4net in code, with no config file, and then logs one message through each PEPLogger
 * method. A console appender with a level, logger and message pattern is added to the logger named
 * after PEPLogger's full type name, in the repository of PEPLogger's assembly. The level is opened
 * to All so no message is filtered.
 */
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Sage.PEP.Logging;

namespace LoggingExample
{
    /// <summary>
    /// Configures log4net for PEPLogger's logger and logs one line at each level to the console.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            var layout = new PatternLayout("%-5level %logger - %message%newline");
            layout.ActivateOptions();
            var console = new ConsoleAppender { Layout = layout };
            console.ActivateOptions();

            var repository = (Hierarchy)LogManager.GetRepository(typeof(PEPLogger).Assembly);
            var logger = (Logger)repository.GetLogger("Sage.PEP.Logging.PEPLogger");
            logger.AddAppender(console);
            logger.Level = Level.All;
            // Marking the repository configured is the last step, after the appender and level are
            // in place.
            repository.Configured = true;

            PEPLogger.LogFatal("Example", "a fatal message");
            PEPLogger.LogError("Example", "an error message");
            PEPLogger.LogWarning("Example", "a warning message");
            PEPLogger.LogInfo("Example", "an info message");
            PEPLogger.LogDebug("Example", "a debug message");
        }
    }
}
