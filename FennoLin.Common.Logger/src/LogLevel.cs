/*
 * Verbosity settings; callers compare them by equality, not as ordered ranges.
 */
namespace FennoLin.Common.Logger
{
    public enum LogLevel
    {
        ErrorInfo = 1,

        ErrorInfoWarning = 2,

        ErrorInfoWarningVerbose = 4,

        All = 8
    }
}
