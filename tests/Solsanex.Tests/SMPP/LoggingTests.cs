using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Solsanex.SMPP.Logging;
using Xunit;

namespace Solsanex.Tests.SMPP
{
    /// <summary>
    /// LogManager holds one global factory, so tests that set it share a collection and do not run
    /// in parallel.
    /// </summary>
    [Collection("LogManager")]
    public class LoggingTests
    {
        [Fact]
        public void FileLoggerWritesAtItsLevelAndDropsBelow()
        {
            string path = Path.GetTempFileName();
            try
            {
                ILog log = new FileLogFactory(path, LogLevel.Info).GetLogger("smpp");
                log.Debug("dropped {0}", 1);
                log.Info("kept {0}", 2);

                var watch = Stopwatch.StartNew();
                string text = "";
                // The line may reach the file after Info returns, so the file is polled for up to
                // five seconds.
                while (!text.Contains("kept 2") && watch.ElapsedMilliseconds < 5000)
                {
                    Thread.Sleep(20);
                    // The logger may still have the file open for writing, so the read must allow
                    // ReadWrite sharing.
                    using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        text = reader.ReadToEnd();
                }
                Assert.Contains("INFO", text);
                Assert.Contains("[smpp] kept 2", text);
                Assert.DoesNotContain("dropped", text);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LogManagerHandsOutTheFactorysLoggersAndNeverNull()
        {
            Assert.NotNull(LogManager.GetLogger("none"));
            try
            {
                LogManager.SetLoggerFactory(new ConsoleLogFactory(LogLevel.Warning));
                ILog log = LogManager.GetLogger("console");
                Assert.False(log.IsEnabled(LogLevel.Info));
                Assert.True(log.IsEnabled(LogLevel.Error));
            }
            finally
            {
                LogManager.SetLoggerFactory(null);
            }
            // A null factory restores the default, whose loggers enable nothing, not even Fatal.
            Assert.False(LogManager.GetLogger("none").IsEnabled(LogLevel.Fatal));
        }
    }
}
