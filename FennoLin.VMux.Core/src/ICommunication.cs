using FennoLin.VMux.Core.Enums;
using System;

namespace FennoLin.VMux.Core.Interfaces
{
    /// <summary>
    ///  Represents a communication interface for sending and receiving data through a serial port.
    /// </summary>
    public interface ICommunication : IDisposable
    {
        /// <summary>
        /// OutputPortType of the serial port.
        /// </summary>
        OutputPortType OutputPortType { get; }
        /// <summary>
        ///  The name of the serial port.
        /// </summary>
        string PortName { get; set; }
        /// <summary>
        ///  The number of data bits in each character.
        /// </summary>
        int DataBits { get; set; }
        /// <summary>
        ///  The baud rate of the serial port.
        /// </summary>
        int DataBaud { get; set; }
        /// <summary>
        ///  TCP port number
        /// </summary>
        int TcpPort { get; set; }
        /// <summary>
        ///  Gets a value indicating whether the port is open.
        /// </summary>
        bool IsPortOpen { get; set; }
        /// <summary>
        ///  Gets or sets the time-out value for write operations.
        /// </summary>
        int WriteTimeout { get; set; }
        /// <summary>
        ///  Gets or sets the time-out value for read operations.
        /// </summary>
        int ReadTimeOut { get; set; }
        /// <summary>
        ///  Gets or sets the new line character of the serial port.
        /// </summary>
        string NewLineChar { get; set; }
        /// <summary>
        ///  Gets or sets the new line character used for outgoing serial port communication.
        /// </summary>
        string NewLineCharOut { get; set; }
        /// <summary>
        ///  Event that is raised when the port open status changes.
        /// </summary>
        event EventHandler<bool>? PortOpenChangedHandler;
        /// <summary>
        ///  Event that is raised when data is received on the serial port. Object represents the devicestring used for parsing the incoming data.
        /// </summary>
        event EventHandler<object>? ComportDataReceived;
        /// <summary>
        ///  Event that is raised when data is received and the device is VirtualMultiplexer.
        /// </summary>
        event EventHandler<string> VirtualMuxExecutorReceivedEventHandler;
        /// <summary>
        ///  Event that is raised when the ring indicator pin is changed. 
        /// </summary>
        event EventHandler<string> RingIndicatorPinChangedHandler;
        /// <summary>
        ///  Event that is raised when the error state is changed.
        /// </summary>
        event EventHandler<string> ErrorStateChangedHandler;
        /// <summary>
        ///  Opens the serial port.
        /// </summary>
        void Connect();
        /// <summary>
        ///  Closes the serial port.
        /// </summary>
        void Disconnect();
        /// <summary>
        ///  Sends a message through the serial port.
        /// </summary>
        /// <param name="message">The message to send.</param>
        void SendMessage(string message);
        /// <summary>
        ///  Sends a message through the serial port.
        /// </summary>
        /// <param name="messageOwner">The object that raised the event </param>
        /// <param name="baseId">The addresse this communication line </param>
        /// <param name="message">The message to send. If message not specified will be overwritten by the devices property base command.</param>
        void SendMessage(object messageOwner, string baseId, string? message = null);
        /// <summary>
        ///  Just sends a message through the port without cause an event.
        /// </summary>
        /// <param name="message"></param>
        void SendMessageToPort(string message);
        /// <summary>
        ///  Initializes the port for communication.
        /// </summary>
        void InitializePort();
    }
}
