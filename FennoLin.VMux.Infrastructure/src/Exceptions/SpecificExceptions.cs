/*
 * Declares internal exception types that each derive directly from Exception and add only a
 * constructor passing one message string to the base class. They hold no extra fields, so a
 * catcher can tell failures apart only by the exception type or by reading Message.
 */
using System;

namespace FennoLin.VMux.Infrastructure.Exceptions
{
    /// <summary>
    /// With no access modifier, this type and every one below it is internal, so only code in this
    /// assembly can name it in a throw or catch clause.
    /// </summary>
    class BleWinWriteValueAsyncException : Exception
    {
        /// <summary>
        /// Only a message is taken, with no overload for an inner exception, so any underlying
        /// cause must be described in the text.
        /// </summary>
        public BleWinWriteValueAsyncException(string exc) : base(exc) { }
    }

    class BleWinUnSubscribeIndicationException : Exception
    {
        public BleWinUnSubscribeIndicationException(string exc) : base(exc) { }
    }

    class BleWinSubscribeIndicationException : Exception
    {
        public BleWinSubscribeIndicationException(string exc) : base(exc) { }
    }

    class BleWinUnSubscribeCharacteristicException : Exception
    {
        public BleWinUnSubscribeCharacteristicException(string exc) : base(exc) { }
    }

    class BleWinSubscribeNotificationException : Exception
    {
        public BleWinSubscribeNotificationException(string exc) : base(exc) { }
    }

    class BleWinCharacteristicPropertyException : Exception
    {
        public BleWinCharacteristicPropertyException(string exc) : base(exc) { }
    }

    class BleWinCharacteristicException : Exception
    {
        public BleWinCharacteristicException(string exc) : base(exc) { }
    }

    class BleWinServiceSubscribeException : Exception
    {
        /// <summary>
        /// The parameter name differs from its neighbours, but the string still becomes Message.
        /// </summary>
        public BleWinServiceSubscribeException(string ex) : base(ex) { }
    }

    class BleConnectDirectException : Exception
    {
        public BleConnectDirectException(string s) : base(s) { }
    }

    class BleReadByGroupTypeException : Exception
    {
        public BleReadByGroupTypeException(string s) : base(s) { }
    }

    /// <summary>
    /// Raised when a characteristic offers no notifications.
    /// </summary>
    class BleWinCharacteristicNotSupportingNotificationException : Exception
    {
        public BleWinCharacteristicNotSupportingNotificationException(string exc) : base(exc) { }
    }

    /// <summary>
    /// Raised when a measurement request could not be written.
    /// </summary>
    class BleWinRequestMeasurementFailedException : Exception
    {
        public BleWinRequestMeasurementFailedException(string exc) : base(exc) { }
    }

    /// <summary>
    /// Carries only a message.
    /// </summary>
    class FennoLinException : Exception
    {
        public FennoLinException(string exc) : base(exc) { }
    }
}
