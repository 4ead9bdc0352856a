/*
 * Base class for the decoded message event arguments. It keeps the raw payload, source address and
 * message flag for subclasses, which set IsWholeMessage in their constructors once they confirm
 * the payload covers their reads.
 */
using System;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class GarantMainEventArgs : EventArgs
    {
        protected readonly byte[] DataArray;
        protected readonly GarantProtocolAddresses Address;
        protected readonly MessageFlag Flag;
        /// <summary>
        /// Defaults to false, so subclasses that never set it report every message as incomplete.
        /// </summary>
        private bool _isWholeMessage;

        public bool IsWholeMessage {
            get => _isWholeMessage;
            protected set => _isWholeMessage = value;
        }

        public GarantMainEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag)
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
