/*
 * Keeps a plain-text log file in the application's isolated user storage. The static constructor
 * deletes any existing file, so the log starts empty the first time the type is used in a run.
 * Write only queues a LogState on the thread pool; InternalWrite then appends a formatted line
 * under a shared lock, and Read returns the whole file. Storage errors in these paths are
 * swallowed, so logging does not throw to the caller.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Threading;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Helpers
{
    /// <summary>
    /// Contains debugging methods.
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Bundles message and level into the single state object that WaitCallback accepts.
        /// </summary>
        class LogState
        {
            public LogState(string message, LogLevel level)
            {
                this.message = message;
                this.level = level;
            }

            string message;
            public string Message { get { return this.message; } }

            LogLevel level;
            public LogLevel Level { get { return this.level; } }
        }


        /// <summary>
        /// Runs once before the first Write or Read and deletes the previous log; if storage is
        /// unavailable, the failure is ignored and the old content stays.
        /// </summary>
        static LogHelper()
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists(logFileName))
                    {
                        store.DeleteFile(logFileName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region LogHelper.Write

        /// <summary>
        /// Appends a given message to the log.
        /// </summary>
        /// <param name="message">The message to append to the log.</param>
        /// <param name="level">Log level. Helps filtering important entries</param>
        /// <param name="ex">Exception that caused the message to be logged.</param>
        public static void Write(string message, LogLevel level, Exception ex)
        {
            // FormatMessage appends the exception on a new tab-indented line.
            Write(FormatMessage(message, ex), level);
        }

        /// <summary>
        /// Appends a given message to the log.
        /// </summary>
        /// <param name="message">The message to append to the log.</param>
        /// <param name="level">Log level. Helps filtering important entries</param>
        public static void Write(string message, LogLevel level)
        {
            // Returns at once, and the line is written later on a pool thread. Entries queued from
            // different threads may therefore land out of order, and a failing write is never
            // reported.
            ThreadPool.QueueUserWorkItem(new WaitCallback(InternalWrite), new LogState(message, level));
        }

        #endregion

        #region LogHelper.Read

        /// <summary>
        /// Reads current log contents.
        /// </summary>
        public static string Read()
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // OpenOrCreate means that reading before anything was written creates an empty
                    // file and yields an empty string.
                    using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(logFileName, FileMode.OpenOrCreate, store))
                    {
                        using (StreamReader rd = new StreamReader(fs))
                        {
                            string line = string.Empty;
                            while ((line = rd.ReadLine()) != null)
                            {
                                sb.AppendLine(line);
                            }
                            rd.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // On any error, the text read so far (possibly empty) is returned.
            return sb.ToString();
        }

        #endregion

        private static string FormatMessage(string message, Exception ex)
        {
            // A null exception formats as empty text, leaving just the message, a line break and a
            // tab.
            return string.Format("{0}\r\n\t{1}", message, ex);
        }

        /// <summary>
        /// Entry layout is the timestamp, the first letter of the level name, then the message; for
        /// example, LogLevel.Error gives "[E]".
        /// </summary>
        private const string logEntryFormat = "{0} [{1}] - {2}";

        private const string logFileName = "ABGPE.log";

        private static void InternalWrite(object state)
        {
            LogState logState = state as LogState;

            // Any state that is not a LogState is ignored.
            if (logState != null)
            {
                InternalWrite(logState.Message, logState.Level);
            }
        }

        private static object syncRoot = new object();

        private static void InternalWrite(string message, LogLevel level)
        {
            try
            {
                // The lock serializes appends from concurrent pool threads so that lines do not
                // interleave in the file.
                lock (syncRoot)
                {
                    using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // Append creates the file if it is missing; FileShare.ReadWrite lets Read
                        // open it while a write is in progress.
                        using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(logFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, store))
                        {
                            string logEntry = string.Format(logEntryFormat, DateTime.Now, level.ToString()[0], message);
                            using (StreamWriter wr = new StreamWriter(fs))
                            {
                                wr.WriteLine(logEntry);
                                wr.Flush();
                                wr.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
