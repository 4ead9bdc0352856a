using System;
using System.IO.Ports;

namespace FennoLin.VMux.Core.Interfaces
{
    /// <summary>
    /// Represents the configuration for a serial port.
    /// </summary>
    public interface IPortConfig : ICloneable
    {
        /// <summary>
        /// The name of the serial port.
        /// </summary>
        string? PortName { get; set; }
        /// <summary>
        /// The baud rate of the serial port.
        /// </summary>
        int DataBaud { get; set; }
        /// <summary>
        /// The number of data bits in each character.
        /// </summary>
        int DataBits { get; set; }
        /// <summary>
        /// The time-out value for read operations.
        /// </summary>
        int ReadTimeOut { get; set; }
        /// <summary>
        /// The time-out value for write operations.
        /// </summary>
        int WriteTimeOut { get; set; }
        /// <summary>
        /// The new line character of the serial port.
        /// </summary>
        string? NewLineCharString { get; set; }
        /// <summary>
        /// The new line character out of the serial port
        /// </summary>
        string? NewLineCharStringOut { get; set; }
        /// <summary>
        /// Represents the parity settings for a serial port.
        /// </summary>
        Parity Parity { get; set; } 
    }
}
