/*
 * Process-wide singleton that owns the shared log writer, the common LogLevel and the list of
 * every per-type logger. MessageLogger<T> asks it for a logger, which gets the current level and
 * the writer if one exists; EnableMessageLogs later creates the writer once, attaches it to all
 * earlier loggers and switches them on. On process exit it closes the writer and then every
 * logger. A shared inner lock guards the list and the writer.
 */
namespace FennoLin.Common.Logger
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    public class MessageManager
    {
        private static readonly object StaticLockObject = new object();

        private static MessageManager _instance;
        private readonly object _innerLockObject = new object();

        public string LogFolder { get; set; }

        public ILogWriter LogWriter { get; private set; }

        public List<IThreadSafeLogger> Loggers { get; private set; }

        public LogLevel LogLevel { get; private set; }

        public static MessageManager Instance
        {
            get
            {
                // Double-checked locking builds a single instance even when threads race on first
                // access.
                if (_instance == null)
                {
                    lock (StaticLockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new MessageManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private MessageManager()
        {
            Loggers = new List<IThreadSafeLogger>();
            // Hooking ProcessExit here ties cleanup to the instance without any explicit shutdown
            // call.
            AppDomain.CurrentDomain.ProcessExit += this.CurrentDomainOnProcessExit;
        }

        private void CurrentDomainOnProcessExit(object sender, EventArgs e)
        {
            try
            {
                lock (this._innerLockObject)
                {
                    // The writer closes first; each TraceSource.Close then closes its listeners
                    // again, which MessageLogWriter tolerates because its Writer is already null.
                    LogWriter?.Close();

                    // Each entry is cast to the concrete ThreadSafeLogger; an entry of another
                    // IThreadSafeLogger type would throw here.
                    foreach (ThreadSafeLogger logger in Loggers.Cast<ThreadSafeLogger>())
                    {
                        logger.Close();
                    }

                    Loggers.Clear();
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Error occurred while clean up message manager. Details : " + exception.Message);
                throw;
            }
        }

        internal IThreadSafeLogger CreateMessagePublisherSource(string publisherName)
        {
            try
            {
                lock (this._innerLockObject)
                {
                    // The new logger inherits the manager's current level, so loggers created
                    // after EnableMessageLogs match the rest.
                    IThreadSafeLogger monitoringPublisher = new ThreadSafeLogger(publisherName) { LogLevel = LogLevel };

                    if (LogWriter != null)
                    {
                        TraceListener traceListener = LogWriter as TraceListener;
                        monitoringPublisher.AddTraceListener(traceListener);
                    }

                    Loggers.Add(monitoringPublisher);

                    return monitoringPublisher;
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Error occurred while creating new ThreadSafeLogger. Details: " + exception.Message + " ");
                throw;
            }
        }

        public void EnableMessageLogs(string logPath, string appName, LogLevel loglevel)
        {
            // The level is stored before the writer is built, so it stays set even if creation
            // throws, for example on an empty appName.
            LogLevel = loglevel;

            // Only the first call opens a file; later calls change the level but ignore logPath
            // and appName.
            if (LogWriter == null)
            {
                CreateMessageLogWriter(logPath, appName);
            }

            lock (this._innerLockObject)
            {
                try
                {
                    foreach (IThreadSafeLogger messageLogger in Loggers)
                    {
                        messageLogger.LogLevel = loglevel;
                        messageLogger.EnableLogger();
                    }

                    // On first use this creates and registers MessageLogger<MessageManager>'s own
                    // logger, which re-enters the inner lock on the same thread.
                    MessageLogger<MessageManager>.Log("Logging enabled ...");
                }
                catch (Exception exception)
                {
                    MessageLogger<MessageManager>.LogError(exception, "Error occurred while enabling MessageLogger");
                    throw;
                }
            }
        }

        private void CreateMessageLogWriter(string logPath, string appName)
        {
            // The file is opened before the lock is taken, so file errors surface before any
            // logger is touched.
            ILogWriter logWriter = new MessageLogWriter(logPath, appName);

            lock (this._innerLockObject)
            {
                try
                {
                    LogWriter?.Close();

                    TraceListener traceListener = logWriter as TraceListener;

                    foreach (IThreadSafeLogger messageLogger in Loggers)
                    {
                        messageLogger.AddTraceListener(traceListener);
                    }

                    LogWriter = logWriter;
                }
                catch (Exception exception)
                {
                    MessageLogger<MessageManager>.LogError(exception, "Could not register MessageLogWriter as TraceListener ");
                    throw;
                }
            }
        }
    }
}
