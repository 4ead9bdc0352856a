/*
 * Writes each traced message as one delimited text line into a timestamped log file. The
 * constructor opens the file; TraceData unpacks the positional data array, and LogMessage builds
 * the line and writes it under a lock that Close also takes. After Close the writer is null and
 * later messages are dropped.
 */
namespace FennoLin.Common.Logger
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;

    public class MessageLogWriter : TextWriterTraceListener, ILogWriter
    {
        private static readonly string Delimiter = " || ";

        private readonly string _fileName;

        private readonly object _lockObject = new object();

        public MessageLogWriter(string logFilePath, string appName)
        {
            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentException("Argument appName could not be null or empty");
            }

            // The name is appName, an underscore, the local start time down to milliseconds and
            // .log, so each run normally gets its own file.
            this._fileName = appName + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH_mm_ss_fff", CultureInfo.InvariantCulture) +
                             ".log";
            this.LogFilePath = Path.Combine(logFilePath, this._fileName);

            // Append mode creates the file if it is absent, and AutoFlush pushes every line to
            // disk as soon as it is written.
            Writer = new StreamWriter(new FileStream(LogFilePath, FileMode.Append, FileAccess.Write))
            {
                AutoFlush = true
            };
        }

        public string LogFilePath { get; private set; }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id,
            params object[] data)
        {
            // Items 0 to 4 must be strings and item 5 an int, or the casts throw; items 6 and 7
            // are optional and become a single space when absent, so a six-item array yields blank
            // method and item columns.
            string methodName = data.Length > 6 ? data[6].ToString() : " ";
            string itemName = data.Length > 7 ? data[7].ToString() : " ";

            this.LogMessage(eventType, eventCache, (string)data[0], (string)data[1], (string)data[2], (string)data[3],
                (string)data[4], (int)data[5], methodName, itemName);
        }

        private void LogMessage(TraceEventType traceEventType, TraceEventCache eventCache, string publisher, string message, string errorMessage,
            string source, string className, int threadId, string methodName, string itemName)
        {
            StringBuilder sbMessage = new StringBuilder(256);

            // Only the four mapped event types get a tag; any other type leaves the line starting
            // with the timestamp.
            switch (traceEventType)
            {
                case TraceEventType.Error:
                    AppendItem(sbMessage, "(E)");
                    break;
                case TraceEventType.Warning:
                    AppendItem(sbMessage, "(W)");
                    break;
                case TraceEventType.Information:
                    AppendItem(sbMessage, "(I)");
                    break;
                case TraceEventType.Verbose:
                    AppendItem(sbMessage, "(V)");
                    break;
            }

            // TraceEventCache gives UTC; it is converted to local time.
            string localTimestamp = eventCache.DateTime.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);

            AppendItem(sbMessage, localTimestamp);
            AppendItem(sbMessage, threadId.ToString());
            AppendItem(sbMessage, publisher);
            AppendItem(sbMessage, source);
            AppendItem(sbMessage, className);
            AppendItem(sbMessage, methodName);
            AppendItem(sbMessage, itemName);
            AppendItem(sbMessage, message);
            AppendItem(sbMessage, errorMessage);

            // The lock serialises writes from every logger sharing this writer and keeps a
            // concurrent Close from nulling Writer mid-write.
            lock (_lockObject)
            {
                if (Writer == null)
                {
                    return;
                }

                try
                {
                    Writer.WriteLine(sbMessage.ToString());
                }
                catch (Exception exception)
                {
                    // Write failures are reported through the logger for this type instead of
                    // propagating to the caller.
                    MessageLogger<MessageLogWriter>.LogError(exception, "Error occurred while writing into the stream");
                }
            }
        }

        private static void AppendItem(StringBuilder sb, string message)
        {
            // The delimiter goes only between items, so appending "a" then "b" gives "a || b" with
            // no leading separator.
            if (sb.Length != 0)
            {
                sb.Append(Delimiter);
            }

            sb.Append(message);
        }

        public override void Close()
        {
            lock (this._lockObject)
            {
                // The null check makes a second Close a no-op, for example when a TraceSource
                // closes this listener after the manager already did.
                if (Writer != null)
                {
                    Writer.Close();
                    Writer = null;
                    LogFilePath = string.Empty;
                }

                base.Close();
            }
        }
    }
}
