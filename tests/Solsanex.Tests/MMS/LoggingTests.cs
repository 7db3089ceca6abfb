using System;
using System.IO;
using System.Threading;
using Solsanex.MMS.Logging;
using Xunit;

namespace Solsanex.Tests.MMS
{
    public class LoggingTests
    {
        [Fact]
        public void FileLoggerWritesAtItsLevelAndDropsBelow()
        {
            string path = Path.GetTempFileName();
            try
            {
                // At Info level, Debug lines are dropped and Info lines are written.
                ILog log = new FileLogFactory(path, LogLevel.Info).GetLogger("J10");
                log.Debug("dropped {0}", 1);
                log.Info("kept {0}", 2);

                string text = "";
                // Lines reach the file later, so this polls up to 100 times, 50 ms apart, about 5
                // seconds in all.
                for (int i = 0; i < 100 && !text.Contains("kept 2"); i++)
                {
                    Thread.Sleep(50);
                    // FileShare.ReadWrite lets the file be read while the logger still holds it
                    // open for writing.
                    using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        text = reader.ReadToEnd();
                }

                Assert.Contains("INFO", text);
                Assert.Contains("[J10] kept 2", text);
                Assert.DoesNotContain("dropped", text);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void WaitForFinishWaitsForALineStillScheduled()
        {
            string path = Path.GetTempFileName();
            try
            {
                var log = new FileLogger(path, LogLevel.Info);
                for (int i = 0; i < 5; i++)
                {
                    log.Info("line {0}", i);
                    // WaitForFinish must return only once the line just logged is in the file, on
                    // every pass.
                    log.WaitForFinish();
                    Assert.Contains("line " + i, File.ReadAllText(path));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
