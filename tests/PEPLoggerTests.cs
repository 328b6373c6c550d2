/*
 * Tests PEPLogger by redirecting its log4net logger into memory. Capture clears the logger's
 * appenders, adds a fresh MemoryAppender, sets the threshold level and marks the repository
 * configured. Each test then logs and checks the captured levels and messages. Capture changes a
 * shared static logger, so these tests depend on the assembly-wide attribute in StandIn that turns
 * off parallel runs.
 */
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Sage.PEP.Logging;
using Xunit;

namespace Tests
{
    public class PEPLoggerTests
    {
        private static MemoryAppender Capture(Level level)
        {
            var repository = (Hierarchy)LogManager.GetRepository(typeof(PEPLogger).Assembly);
            var logger = (Logger)repository.GetLogger("Sage.PEP.Logging.PEPLogger");
            var memory = new MemoryAppender();
            memory.ActivateOptions();
            // Removing old appenders keeps events from an earlier test out of this test's buffer.
            logger.RemoveAllAppenders();
            logger.AddAppender(memory);
            logger.Level = level;
            repository.Configured = true;
            return memory;
        }

        [Fact]
        public void EachMethodLogsAppIdAndMessageAtItsLevel()
        {
            var memory = Capture(Level.All);
            PEPLogger.LogFatal("App", "f");
            PEPLogger.LogError("App", "e");
            PEPLogger.LogWarning("App", "w");
            PEPLogger.LogInfo("App", "i");
            PEPLogger.LogDebug("App", "d");

            var events = memory.GetEvents();
            Assert.Equal(new[] { Level.Fatal, Level.Error, Level.Warn, Level.Info, Level.Debug }, events.Select(e => e.Level));
            // Each message is rendered as the app id in brackets, a space, then the text.
            Assert.Equal(new[] { "[App] f", "[App] e", "[App] w", "[App] i", "[App] d" }, events.Select(e => e.RenderedMessage));
            Assert.All(events, e => Assert.Equal("Sage.PEP.Logging.PEPLogger", e.LoggerName));
        }

        [Fact]
        public void LevelsBelowTheConfiguredOneLogNothing()
        {
            var memory = Capture(Level.Error);
            PEPLogger.LogWarning("App", "w");
            PEPLogger.LogInfo("App", "i");
            PEPLogger.LogDebug("App", "d");
            PEPLogger.LogError("App", "e");

            // With the threshold at Error, the warning, info and debug calls are dropped, so only
            // the error event remains.
            Assert.Equal(new[] { "[App] e" }, memory.GetEvents().Select(e => e.RenderedMessage));
        }
    }
}
