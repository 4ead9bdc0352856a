using System;

namespace FennoLin.VMux.Protocols.Globals
{
    public static class MitutoyoBleGlobals
    {
        //MuTIP / CustomerId: https://www.bluetooth.com/specifications/assigned-numbers/
        public const ushort CompanyId = 0x082A;        

        //Main Measurement service UUID: 7eafd361-f150-4785-b307-47d34ed52c3c
        public static readonly Guid MitutoyoMainServiceUuid = new Guid("7eafd361-f150-4785-b307-47d34ed52c3c");

        //Measure request characteristic UUID: 7eafd361-f155-4785-b307-47d34ed52c3c
        public static readonly Guid MitutoyoTxCharacteristicUuid = new Guid("7eafd361-f151-4785-b307-47d34ed52c3c");
        /// <summary>
        /// All of these UUIDs share one base and differ only in the f15x group.
        /// </summary>
        public static readonly Guid MitutoyoRxCharacteristicUuid = new Guid("7eafd361-f155-4785-b307-47d34ed52c3c");
        //Mode characteristic UUID:  7eafd361-f154-4785-b307-47d34ed52c3c
        public static readonly Guid MitutoyoModeCharacteristicUuid = new Guid("7eafd361-f154-4785-b307-47d34ed52c3c");

        //Trap-Data  characteristic UUID:  7eafd361-f153-4785-b307-47d34ed52c3c
        public static readonly Guid MitutoyoTrapDataCharacteristicUuid = new Guid("7eafd361-f153-4785-b307-47d34ed52c3c");
        //Data-cancellation  characteristic UUID: 7eafd361-f152-4785-b307-47d34ed52c3c
        public static readonly Guid MitutoyoDataCancellationCharacteristicUuid = new Guid("7eafd361-f152-4785-b307-47d34ed52c3c");
    }
}
