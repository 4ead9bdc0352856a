namespace FennoLin.Common.Exceptions
{
    using System;

    public class ApplicationDoubleRunException : Exception
    {
        public ApplicationDoubleRunException(string message) : base(message)
        {
        }
    }
}
