/*
 * Base event args for HctDcDg messages: holds the raw payload with its address and flag and
 * renders them as text; derived classes decode the payload and set IsWholeMessage.
 */
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Protocols.Hct.Enums;
using System;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    public class HctMainDcDgEventArgs : EventArgs
    {
        /// <summary>
        /// Stays false unless a derived constructor sets it after checking the payload length.
        /// </summary>
        public bool IsWholeMessage { get; protected set; }

        protected readonly byte[] DataArray;
        protected readonly HctProtocolDcDgAddresses Address;
        protected readonly MessageFlag Flag;

        public HctMainDcDgEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
        {
            DataArray = dataArray;
            Address = address;
            Flag = flag;
        }

        public override string ToString()
        {
            return $"IsWholeMessage: {IsWholeMessage}, Address: {Address.ToString()}, Message flag: {Flag.ToString()}, data: {DataArray.ByteArrayToHexString()}";
        }
    }
}
