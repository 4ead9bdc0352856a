/*
 * Base for the Hct event args. It keeps the payload array reference as given, plus the protocol
 * address and message flag. Subclass properties decode that array again on each access and cache
 * nothing. If the array is shorter than a property expects, that property throws when read.
 * ToString prints the address, the flag and the payload as hex.
 */
using System;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class HctMainEventArgs : EventArgs
    {
        protected readonly byte[] DataArray;
        protected readonly HctProtocolAddresses Address;
        protected readonly MessageFlag Flag;

        public HctMainEventArgs(byte[] dataArray, HctProtocolAddresses address, MessageFlag flag)
        {
            DataArray = dataArray;
            Address = address;
            Flag = flag;
        }

        public override string ToString()
        {
            return Address + " : Message flag : " + Flag + " data : " + DataArray.ByteArrayToHexString();
        }
    }
}
