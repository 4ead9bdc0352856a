/*
 * Wraps a TraceSource so that messages, switch changes, listener additions and closing all run
 * under one per-instance lock. The source switch starts at SourceLevels.All unless a level is
 * given, and DisableLogger and EnableLogger flip it between Off and All.
 */
namespace FennoLin.Common.Logger
{
    using System.Diagnostics;

    public class ThreadSafeLogger : IThreadSafeLogger
    {
        private readonly object _lockObject = new object();

        private readonly TraceSource _tracePublisherSource;

        public ThreadSafeLogger(string publisherSource)
            : this(publisherSource, SourceLevels.All)
        {
        }

        public ThreadSafeLogger(string publisherSource, SourceLevels sourceLevel)
        {
            this._tracePublisherSource = new TraceSource(publisherSource)
            {
                Switch = new SourceSwitch("Source Switch") { Level = sourceLevel }
            };
        }

        /// <summary>
        /// Stored only; MessageLogger reads it to filter, while this class filters solely through
        /// its switch.
        /// </summary>
        public LogLevel LogLevel { get; set; }

        public void LogMessage(MessageEventType eventType, params object[] messageData)
        {
            lock (this._lockObject)
            {
                // The cast relies on MessageEventType sharing TraceEventType's values, and the
                // event id is always 0.
                this._tracePublisherSource.TraceData((TraceEventType)eventType, 0, messageData);
            }
        }

        public void DisableLogger()
        {
            lock (this._lockObject)
            {
                this._tracePublisherSource.Switch.Level = SourceLevels.Off;
            }
        }

        public void EnableLogger()
        {
            lock (this._lockObject)
            {
                this._tracePublisherSource.Switch.Level = SourceLevels.All;
            }
        }

        public void AddTraceListener(TraceListener traceListener)
        {
            lock (this._lockObject)
            {
                this._tracePublisherSource.Listeners.Add(traceListener);
            }
        }

        public void Close()
        {
            lock (this._lockObject)
            {
                this._tracePublisherSource.Close();
            }
        }
    }
}
