/*
 * Contract for a per-publisher logger that carries a level, publishes messages, switches on and
 * off, takes listeners and closes.
 */
namespace FennoLin.Common.Logger
{
    using System.Diagnostics;

    public interface IThreadSafeLogger
    {
        LogLevel LogLevel { get; set; }

        void LogMessage(MessageEventType eventType, params object[] messageData);

        void DisableLogger();

        void EnableLogger();

        void AddTraceListener(TraceListener traceListener);

        void Close();
    }
}
