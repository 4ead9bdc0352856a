namespace FennoLin.Common.Exceptions
{
    using System;

    /// <summary>
    /// Raised when a second instance of the program starts.
    /// </summary>
    public class ApplicationDoubleRunException : Exception
    {
        public ApplicationDoubleRunException(string message) : base(message)
        {
        }
    }
}
