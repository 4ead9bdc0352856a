/*
 * Contract for a log sink that exposes its file path, accepts trace data and closes.
 */
namespace FennoLin.Common.Logger
{
    using System.Diagnostics;

    public interface ILogWriter
    {
        string LogFilePath { get; }

        void TraceData(TraceEventCache eventCache, string publisherSource, TraceEventType eventType, int id, params object[] messageData);

        void Close();
    }
}
