/*
 * Static entry point that logs errors, information, warnings and verbose text tagged with the type
 * T. Each closed type MessageLogger<T> gets its own static constructor, which registers one
 * ThreadSafeLogger named after T's full name with MessageManager. The public methods filter by
 * that logger's LogLevel and then call LogEvent, which adds caller context and passes a positional
 * array to ThreadSafeLogger.LogMessage and on to MessageLogWriter.
 */
namespace FennoLin.Common.Logger
{
    using System;
    using System.IO;
    using System.Threading;

    public static class MessageLogger<T>
    {
        /// <summary>
        /// Runs once per T on first use, so the logger exists even before logging is enabled; it
        /// gets the manager's writer now if one exists, otherwise when EnableMessageLogs creates
        /// it.
        /// </summary>
        static MessageLogger() => ThreadSafeLogger = MessageManager.Instance.CreateMessagePublisherSource(typeof(T).FullName);

        internal static IThreadSafeLogger ThreadSafeLogger { get; set; }

        public static void LogError(Exception exception, string errorDescription)
        {
            // At level All the full exception text, including the stack trace, goes in the
            // error-details column; otherwise details stay empty and only the exception message is
            // appended, so "Save failed" with "Disk full" gives "Save failed Error: Disk full".
            // The exception is dereferenced, so it must not be null.
            if (ThreadSafeLogger.LogLevel == LogLevel.All)
            {
                LogEvent(MessageEventType.Error, exception.ToString(), errorDescription);
            }
            else
            {
                LogEvent(MessageEventType.Error, "", errorDescription + " Error: " + exception.Message);
            }
        }

        public static void LogError(Exception exception, string method, string errorDescription)
        {
            if (ThreadSafeLogger.LogLevel == LogLevel.All)
            {
                LogEvent(MessageEventType.Error, exception.ToString(), errorDescription, method);
            }
            else
            {
                LogEvent(MessageEventType.Error, "", errorDescription + " Error: " + exception.Message, method);
            }
        }

        public static void LogError(Exception exception, string method, string itemName, string errorDescription)
        {
            if (ThreadSafeLogger.LogLevel == LogLevel.All)
            {
                LogEvent(MessageEventType.Error, exception.ToString(), errorDescription, method, itemName);
            }
            else
            {
                LogEvent(MessageEventType.Error, "", errorDescription + " Error: " + exception.Message, method, itemName);
            }
        }

        public static void Log(string message)
        {
            // Information messages are not filtered by LogLevel here; only the logger's on/off
            // switch can suppress them.
            LogEvent(MessageEventType.Information, "", message);
        }

        public static void Log(string method, string message)
        {
            LogEvent(MessageEventType.Information, "", message, method);
        }

        public static void Log(string method, string itemName, string message)
        {
            LogEvent(MessageEventType.Information, "", message, method, itemName);
        }

        public static void LogWarning(string warningMessage)
        {
            // Warnings pass at every level except ErrorInfo.
            if (ThreadSafeLogger.LogLevel == LogLevel.ErrorInfoWarning ||
                ThreadSafeLogger.LogLevel == LogLevel.ErrorInfoWarningVerbose ||
                ThreadSafeLogger.LogLevel == LogLevel.All)
            {
                LogEvent(MessageEventType.Warning, "", warningMessage);
            }
        }

        public static void LogWarning(string method, string warningMessage)
        {
            if (ThreadSafeLogger.LogLevel == LogLevel.ErrorInfoWarning ||
                ThreadSafeLogger.LogLevel == LogLevel.ErrorInfoWarningVerbose ||
                ThreadSafeLogger.LogLevel == LogLevel.All)
            {
                LogEvent(MessageEventType.Warning, "", warningMessage, method);
            }
        }

        public static void LogWarning(string method, string itemName, string warningMessage)
        {
            if (ThreadSafeLogger.LogLevel == LogLevel.ErrorInfoWarning ||
                ThreadSafeLogger.LogLevel == LogLevel.ErrorInfoWarningVerbose ||
                ThreadSafeLogger.LogLevel == LogLevel.All)
            {
                LogEvent(MessageEventType.Warning, "", warningMessage, method, itemName);
            }
        }

        public static void LogVerbose(string verboseMessage)
        {
            // Verbose text passes only at ErrorInfoWarningVerbose and All.
            if (ThreadSafeLogger.LogLevel == LogLevel.ErrorInfoWarningVerbose ||
                ThreadSafeLogger.LogLevel == LogLevel.All)
            {
                LogEvent(MessageEventType.Verbose, "", verboseMessage);
            }
        }

        public static void LogVerbose(string method, string verboseMessage)
        {
            if (ThreadSafeLogger.LogLevel == LogLevel.ErrorInfoWarningVerbose ||
                ThreadSafeLogger.LogLevel == LogLevel.All)
            {
                LogEvent(MessageEventType.Verbose, "", verboseMessage, method);
            }
        }

        public static void LogVerbose(string method, string itemName, string verboseMessage)
        {
            if (ThreadSafeLogger.LogLevel == LogLevel.ErrorInfoWarningVerbose ||
                ThreadSafeLogger.LogLevel == LogLevel.All)
            {
                LogEvent(MessageEventType.Verbose, "", verboseMessage, method, itemName);
            }
        }

        private static void LogEvent(MessageEventType eventType, string errorDetails, string message)
        {
            Thread currentThread = Thread.CurrentThread;
            // The context columns are the file name of T's assembly, T's short name, the process
            // name and the managed thread id.
            string source = Path.GetFileName(typeof(T).Assembly.Location);
            string className = typeof(T).Name;
            CurrentProcessInfo processInfoInstance = CurrentProcessInfo.Instance;

            // The argument order fixes the array layout that MessageLogWriter.TraceData reads:
            // source, message, details, process name, class and thread id, six items here.
            ThreadSafeLogger.LogMessage(eventType, source, message, errorDetails, processInfoInstance.Name, className, currentThread.ManagedThreadId);
        }

        private static void LogEvent(MessageEventType eventType, string errorDetails, string message, string method)
        {
            Thread currentThread = Thread.CurrentThread;
            string source = Path.GetFileName(typeof(T).Assembly.Location);
            string className = typeof(T).Name;
            CurrentProcessInfo processInfoInstance = CurrentProcessInfo.Instance;

            // Adds the method as item 6, giving seven items.
            ThreadSafeLogger.LogMessage(eventType, source, message, errorDetails, processInfoInstance.Name, className,
                currentThread.ManagedThreadId, method);
        }

        private static void LogEvent(MessageEventType eventType, string errorDetails, string message, string method, string itemName)
        {
            Thread currentThread = Thread.CurrentThread;
            string source = Path.GetFileName(typeof(T).Assembly.Location);
            string className = typeof(T).Name;
            CurrentProcessInfo processInfoInstance = CurrentProcessInfo.Instance;

            // Adds the method and item name as items 6 and 7, giving eight items.
            ThreadSafeLogger.LogMessage(eventType, source, message, errorDetails, processInfoInstance.Name, className,
                currentThread.ManagedThreadId, method, itemName);
        }
    }
}
