/*
 * Decodes a workflow content block into a 16-bit id, a four-character ASCII name and a password
 * flag, read at fixed offsets from the base class's data array. The constructor marks the block
 * whole at 33 bytes or more; the id and flag getters check that mark before reading, the name
 * getter does not.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class WorkflowContentEventArgs : GarantMainEventArgs
    {
        public int Id
        {
            get
            {
                // On a little-endian host, bytes 0x01 0x00 give id 1.
                if (!IsWholeMessage) return HctBleGlobals.DefaultIntValue;

                // Read unsigned, so the id ranges from 0 to 65535.
                return BitConverter.ToUInt16(DataArray, 0);
            }
        }

        public string WorkflowName
        {
            // Reads bytes 2-5 whether or not IsWholeMessage is set. An array under 6 bytes yields
            // an empty name, and bytes above 0x7F become '?'.
            get { return DataArray.Length < 6 ? string.Empty : Encoding.ASCII.GetString(DataArray, 2, 4); }
        }

        public bool IsPasswordProtected
        {
            // The && short-circuits, so byte 32 is read only on a whole block. Only bit 0 is
            // tested.
            get { return IsWholeMessage && (DataArray[32] & 0x01) == 1; }
        }

        public WorkflowContentEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(
            dataArray, address, flag)
        {
            // Index 32 is the highest read, so 33 bytes suffice.
            IsWholeMessage = dataArray.Length >= 33;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine($@"Workflow id : {Id}");
            sb.AppendLine(@"Workflow name : " + WorkflowName);
            sb.AppendLine($@"is password protected : {IsPasswordProtected}");
            sb.AppendLine(@"Screw case array not implemented yet!");
            return sb.ToString();
        }
    }
}
