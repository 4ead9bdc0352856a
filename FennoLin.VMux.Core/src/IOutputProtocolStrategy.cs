using FennoLin.VMux.Core.Enums;
using System;

namespace FennoLin.VMux.Core.Interfaces
{
    /// <summary>
    /// Output side of the virtual multiplexer: turns device and channel readings into the protocol
    /// the downstream test system reads. It mirrors the Parse and ParseChannel shape of IParser,
    /// but its NewLineCharacterOut can differ from the input parser's line ending. MaxChannels caps
    /// how many virtual channels this protocol can expose; VmuxMainEvent carries requests that
    /// arrive from the test system.
    /// </summary>
    public interface IOutputProtocolStrategy
    {
        /// <summary>
        /// Gets the maximum number of channels.
        /// </summary>
        uint MaxChannels { get; }

        /// <summary>
        /// Gets the new line character for VMux communication. Can be different from the parser's new line character. Usually this is "\r\n".
        /// </summary>
        string NewLineCharacterOut { get; }

        /// <summary>
        /// Occurs when a VmuxMain event is triggered.
        /// </summary>
        event EventHandler<EventArgs> VmuxMainEvent;

        /// <summary>
        /// Parses the device and message into an output protocol readable string
        /// </summary>
        /// <param name="device">The device to parse.</param>
        /// <param name="message">The message to parse.</param>
        /// <returns>The parsed message.</returns>
        string Parse(IDevice device, string message);

        /// <summary>
        /// Parses the channel and message into an output protocol readable string
        /// </summary>
        /// <param name="channel">The channel to parse.</param>
        /// <param name="message">The message to parse.</param>
        /// <returns>The parsed message.</returns>
        string ParseChannel(IChannel channel, string message);

        /// <summary>
        /// Invokes the VMux main event with the received string.
        /// </summary>
        /// <param name="receivedString">The received string.</param>
        void OnVMuxDataReceived(string receivedString);
    }
}
