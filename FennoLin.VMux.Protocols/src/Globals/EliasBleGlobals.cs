using System;

namespace FennoLin.VMux.Protocols.Globals
{
    public static class EliasBleGlobals
    {
        //MuTIP / CustomerId: https://www.bluetooth.com/specifications/assigned-numbers/
        public const ushort CompanyId = 0x0294;


        //Main Measurement service UUID: f9987c48-9b0f-410a-9fcc-6805a3703d45
        public static byte[] MainMeasurementService = { 0x45, 0x3D, 0x70, 0xA3, 0x05, 0x68, 0xCC, 0x9F, 0x0A, 0x41, 0x0F, 0x9B, 0x48, 0x7C, 0x98, 0xF9 };
        /// <summary>
        /// The byte array above is the same UUID in reversed byte order, as a 128-bit UUID is sent
        /// on the wire. Keep both in step.
        /// </summary>
        public static readonly Guid EliasMainServiceUuid = new Guid("f9987c48-9b0f-410a-9fcc-6805a3703d45");
        
        
        //Measure request characteristic UUID: 4c58bf95-bfaf-4413-924d-504356a90e6e
        public static byte[] MeasureRequestCharacteristic = { 0x6E, 0x0E, 0xA9, 0x56, 0x43, 0x50, 0x4D, 0x92, 0x13, 0x44, 0xAF, 0xBF, 0x95, 0xBF, 0x58, 0x4C };
        /// <summary>
        /// The byte array and the Guid describe the same characteristic, so if one changes the
        /// other must change too.
        /// </summary>
        public static readonly Guid EliasRxCharacteristicUuid = new Guid("4c58bf95-bfaf-4413-924d-504356a90e6e");
        
        
        //Measurement read characteristic UUID: dd13d762-6634-4a8b-ad19-d5a87b2c3f36
        public static byte[] MeasureReadCharacteristic = { 0x36, 0x3F, 0x2C, 0x7B, 0xA8, 0xD5, 0x19, 0xAD, 0x8B, 0x4A, 0x34, 0x66, 0x62, 0xD7, 0x13, 0xDD };
        public static readonly Guid EliasTxCharacteristicUuid = new Guid("dd13d762-6634-4a8b-ad19-d5a87b2c3f36");
        
        
        //Acknowledge data characteristic UUID: fc2951d8-4d90-4c2d-a3fc-2b26c3c9e92d
        public static byte[] AcknowledgeDataCharacteristic = { 0x2D, 0xE9, 0xC9, 0xC3, 0x26, 0x2B, 0xFC, 0xA3, 0x2D, 0x4C, 0x90, 0x4D, 0xD8, 0x51, 0x29, 0xFC };
        public static readonly Guid AcknowledgeCharacteristicUuid = new Guid("fc2951d8-4d90-4c2d-a3fc-2b26c3c9e92d");
        

        //Other settings and measurement type information
        //Order number
        public static byte[] OrderNumberCharacteristic = { 0x4C, 0xD4, 0x9B, 0x4B, 0xC9, 0xA3, 0x95, 0xA0, 0x9A, 0x45, 0x63, 0xA2, 0x17, 0x04, 0xEB, 0xC5 };
        //Adapter type: fe ff
        public static byte[] AdapterTypeCharacteristic = { 0xfe, 0xff };
        //Distributor
        public static byte[] DistributorCharacteristic = { 0xB6, 0xCD, 0x01, 0x90, 0x91, 0x61, 0x25, 0xBC, 0xA1, 0x40, 0x0F, 0x72, 0x9C, 0xCD, 0x0A, 0x83 };


        //Regular expression to extract measurement float value back
        public static string RegexMeasureKey = @"[\+\-]\d{1,6}[\,\.]\d{1,6}$";
    }
}
