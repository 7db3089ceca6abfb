/*
 * Formats log lines on the calling thread and appends them to one file from a background task.
 * Write drops levels below minLevel, builds the line, queues a writer action under queueLock and
 * starts the current task if it has never run. LogMessages opens the file, drains the queue in one
 * batch, then replaces itself with a fresh task that starts only if lines arrived meanwhile.
 * WaitForFinish blocks while a batch is scheduled or running.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;


namespace Solsanex.MMS.Logging {

  /// <summary>
  /// Implementation of a file based ILog.
  /// </summary>
  public class FileLogger : ILog {

    private readonly object appenderLock = new object();
    private readonly object queueLock = new object();
    private readonly Queue<Action<StreamWriter>> appenderQueue = new Queue<Action<StreamWriter>>();
    private readonly string filePath;
    private readonly LogLevel minLevel;
    private readonly string loggerName;
    private Task appenderTask;


    public FileLogger (string filePath, LogLevel minLevel, string loggerName = "") {
      this.filePath = filePath;
      this.minLevel = minLevel;
      this.loggerName = loggerName;
      // The task is created unstarted, so the first accepted Write starts it.
      appenderTask = new Task(LogMessages);
    }

    /// <summary>
    /// Determines whether is logging enabled for specified level.
    /// </summary>
    /// <param name="level"></param>
    /// <returns>
    ///   <c>true</c> if this is logging enabled for the specified level; otherwise, <c>false</c>.
    /// </returns>
    public bool IsEnabled(LogLevel level) {

      return level >= minLevel;
    }

    /// <summary>
    /// Writes the specified message to log.
    /// </summary>
    /// <param name="level">The level.</param>
    /// <param name="message">The message.</param>
    /// <param name="ex">The exception.</param>
    /// <param name="args">The arguments.</param>
    public void Write(LogLevel level, string message, Exception ex, params object[] args) {

      if (level < minLevel)
        return;

      var sb = new StringBuilder();

      sb.AppendFormat("{0:yyyy.MM.dd HH:mm:ss:fff}", DateTime.Now);
      sb.AppendFormat(" {0}", GetLevelText(level));
      // The thread id is written as four hex digits, so thread 26 appears as 001A.
      sb.AppendFormat(" {0:X4}", Environment.CurrentManagedThreadId);
      if (!string.IsNullOrEmpty(loggerName))
        sb.AppendFormat(" [{0}]", loggerName);
      sb.Append(" ");
      // The message is a composite format string filled from args.
      sb.AppendFormat(message, args);

      if (ex != null) {
        sb.AppendLine();

        sb.Append("Exception: ");
        sb.Append(ex.ToString());
      }

      lock (queueLock)
        appenderQueue.Enqueue(writer => writer.WriteLine(sb.ToString()));

      lock (appenderLock) {
        // Only a task still in the Created state is started. While a batch is running, new lines
        // wait in the queue and its loop writes them.
        if (appenderTask.Status == TaskStatus.Created)
          appenderTask.Start();
      }
    }

    private string GetLevelText(LogLevel level) {

      switch (level) {
        case LogLevel.Verbose:
          return "VERB";
        case LogLevel.Debug:
          return "DEBG";
        case LogLevel.Info:
          return "INFO";
        case LogLevel.Warning:
          return "WARN";
        case LogLevel.Error:
          return "ERRO";
        case LogLevel.Fatal:
          return "FATL";
        default:
          return "";
      }
    }

    private void LogMessages() {

      StreamWriter sw;

      try {
        sw = CreateWriter(filePath);

        using (sw) {
          int cnt;

          do {
            lock (queueLock) {
              // Each line is written while queueLock is held, so a concurrent Write waits at its
              // enqueue until that line is written.
              appenderQueue.Dequeue()(sw);

              cnt = appenderQueue.Count;
            }
          } while (cnt > 0);

          sw.Flush();
        }
      } catch (Exception ex) {
        Console.Error.WriteLine("Error writing log {0}: {1}", filePath, ex);

        // Pending lines are discarded, so the finally block starts no new batch unless lines
        // arrive later.
        lock (queueLock)
          appenderQueue.Clear();
      } finally {
        lock (appenderLock) {
          // A Task cannot be started twice, so a new one is created here. Lines queued after the
          // loop found the queue empty saw a task that was not in the Created state, so this block
          // starts a batch for them.
          appenderTask = new Task(LogMessages);

          lock (queueLock) {
            if (appenderQueue.Count > 0)
              appenderTask.Start();
          }
        }
      }
    }

    private static StreamWriter CreateWriter(string path, int timeOut = 10) {

      StreamWriter sw = null;

      try {
        sw = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read, 4096), Encoding.UTF8, 4096);
      } catch (Exception) {
        // The delay doubles from 10 ms. The opens at 10 through 2560 wait about 5.1 s in total,
        // and a failed open at 5120 rethrows.
        if (timeOut < 5000) {
          Task.Delay(timeOut).Wait();

          sw = CreateWriter(path, timeOut * 2);
        } else
          throw;
      }

      return sw;
    }

    public void WaitForFinish() {

      // Waits while a batch is scheduled or running, and then for the batch it restarts for lines
      // queued after its loop ended.
      Task task;

      // appenderTask is read once per check so both status tests apply to the same instance.
      while ((task = appenderTask).Status == TaskStatus.WaitingToRun || task.Status == TaskStatus.Running)
        task.Wait();
    }
  }
}
