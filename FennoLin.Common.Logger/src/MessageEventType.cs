/*
 * Message kinds whose values equal the matching TraceEventType values, so a direct cast works.
 */
namespace FennoLin.Common.Logger
{
    public enum MessageEventType
    {
        Error = 2,

        Warning = 4,

        Information = 8,

        Verbose = 16
    }
}
