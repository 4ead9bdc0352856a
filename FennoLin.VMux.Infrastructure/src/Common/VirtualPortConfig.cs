/*
 * Mutable holder for serial port settings (name, baud rate, data bits, parity, read and write
 * timeouts and two line terminator strings) exposed through IPortConfig. The properties are plain
 * field accessors with no validation, so zero, negative or null values are stored as given. Clone
 * gives a separate instance with all eight settings, so one config can be edited without changing
 * another.
 */
using System;
using System.IO.Ports;
using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Infrastructure.Common
{
    /// <summary>
    /// Common helper class for port settings
    /// </summary>
    public class VirtualPortConfig : IPortConfig, ICloneable
    {
        /// <summary>
        /// A new instance starts with null strings, zero numbers and Parity.None, the enum's zero
        /// value.
        /// </summary>
        private string portname;
        private int databaud;
        private int databits;
        private int readTimeOut;
        private int writeTimeOut;
        private string newLineCharString;
        private string newLineCharStringOut;
        private Parity parity;

        public string PortName
        {
            get { return portname; }
            set { portname = value; }
        }

        public int DataBaud
        {
            get { return databaud; }
            set { databaud = value; }
        }

        public int DataBits
        {
            get { return databits; }
            set { databits = value; }
        }

        public int ReadTimeOut
        {
            get { return readTimeOut; }
            set { readTimeOut = value; }
        }

        public int  WriteTimeOut
        {
            get { return writeTimeOut; }
            set { writeTimeOut = value; }
        }

        public string NewLineCharString
        {
            get { return newLineCharString; }
            set { newLineCharString = value; }
        }

        public string NewLineCharStringOut
        {
            get { return newLineCharStringOut; }
            set { newLineCharStringOut = value; }
        }

        public Parity Parity
        {
            get { return parity; }
            set { parity = value; }
        }

        /// <summary>
        /// Parity is copied into the clone, so a copy of an Even or
        /// Odd config keeps the same parity.
        /// </summary>
        public object Clone()
        {
            // Returns object as ICloneable requires, so callers cast to VirtualPortConfig. The
            // strings are shared, but being immutable they cannot change through either instance.
            return new VirtualPortConfig
            {
                PortName = this.PortName, 
                DataBits = this.DataBits,
                DataBaud = this.DataBaud, 
                Parity = this.Parity,
                ReadTimeOut = this.ReadTimeOut, 
                WriteTimeOut = this.WriteTimeOut, 
                NewLineCharStringOut = this.NewLineCharStringOut,
                NewLineCharString = this.NewLineCharString
            };
        }
    }
}
