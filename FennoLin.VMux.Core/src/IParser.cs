/*
 * Declares parsing of device and channel messages into strings, tagged with the parser's
 * ParserTypes value.
 */
using FennoLin.VMux.Core.Enums;
using System;

namespace FennoLin.VMux.Core.Interfaces
{
    public interface IParser : IDisposable
    {

        string Parse(IDevice device, string message);

        string ParseChannel(IChannel channel, string message);

        ParserTypes ParseName { get; }
    }
}    
