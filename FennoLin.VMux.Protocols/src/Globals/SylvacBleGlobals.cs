/*
 * Collects the Sylvac BLE service and characteristic UUIDs as byte arrays, Guids or lowercase
 * strings, plus the live-data UUIDs, a default live parameter and a measurement pattern. The
 * string UUIDs are the keys of a private dictionary that maps them to readable labels, and
 * LookupServices reads only that dictionary.
 */
using System;
using System.Collections.Generic;

namespace FennoLin.VMux.Protocols.Globals
{
    public static class SylvacBleGlobals
    {      

        //protocoll parameteres: https://www.sylvac.ch/de/online-manual-new-protocol/bluetooth-manager-bleman

        //default 12/07/2019 17:30:46  0001001000000000 (16bits decimal mark, value=4608, metricv, mm, disable pin presetting, separator enabled)
        public static ushort LiveDefaultParameter = 4608;

        //Main Measurement service UUID: c1b25000-caaf-6d0e-4c33-7dae30052840octs array: 
        public static byte[] SylvacMeasurementService = { 0x40, 0x28, 0x05, 0x30, 0xAE, 0x7D, 0x33, 0x4C, 0x0E, 0x6D, 0xAF, 0xCA, 0x00, 0x50, 0xB2, 0xC1 };
        /// <summary>
        /// Guid form of the service UUID named in the comment above.
        /// </summary>
        public static readonly Guid MainMeasurementServiceUuid = new Guid("c1b25000-caaf-6d0e-4c33-7dae30052840");

        //Sending to unit		
        //Rx (Recive, unit receives data and commands): c1b25010-caaf-6d0e-4c33-7dae30052840
        public static byte[] SylvacRxCharacteristicUuid = { 0x40, 0x28, 0x05, 0x30, 0xAE, 0x7D, 0x33, 0x4C, 0x0E, 0x6D, 0xAF, 0xCA, 0x10, 0x50, 0xB2, 0xC1 };
        /// <summary>
        /// Holds c1b25010, the UUID the comment above gives for the unit's receiving side;
        /// DATA_RECEIVED holds the same value as text.
        /// </summary>
        public static readonly Guid TxCharacteristicUuid = new Guid("c1b25010-caaf-6d0e-4c33-7dae30052840");

        //Tx12 c1b25012-caaf-6d0e-4c33-7dae30052840
        public static byte[] SylvacTx12CharacteristicUuid = { 0x40, 0x28, 0x05, 0x30, 0xAE, 0x7D, 0x33, 0x4C, 0x0E, 0x6D, 0xAF, 0xCA, 0x12, 0x50, 0xB2, 0xC1 };
        /// <summary>
        /// Holds c1b25012, also kept as text in DATA_REQUEST_OR_COMMAND.
        /// </summary>
        public static readonly Guid RxCharacteristicUuid = new Guid("c1b25012-caaf-6d0e-4c33-7dae30052840");

        //Receive from unit		
        //Rx (Reception data and command): c1b25013-caaf-6d0e-4c33-7dae30052840
        public static byte[] SylvacTx13CharacteristicUuid = { 0x40, 0x28, 0x05, 0x30, 0xAE, 0x7D, 0x33, 0x4C, 0x0E, 0x6D, 0xAF, 0xCA, 0x13, 0x50, 0xB2, 0xC1 };
        /// <summary>
        /// Holds c1b25013, also kept as text in ANSWER_TO_REQUEST_OR_COMMAND.
        /// </summary>
        public static readonly Guid Tx13CharacteristicUuid = new Guid("c1b25013-caaf-6d0e-4c33-7dae30052840");

        /// <summary>
        /// These three use the Bluetooth base UUID 0000xxxx-0000-1000-8000-00805f9b34fb, so each is
        /// set by its 16-bit short value in the trailing comment.
        /// </summary>
        public static readonly Guid LiveDataService = new Guid("00005000-0000-1000-8000-00805f9b34fb");//0x5000
        public static readonly Guid LiveDataMeasurementCharacteristic = new Guid("00005020-0000-1000-8000-00805f9b34fb");//0x5020
        public static readonly Guid LiveDataParameterCharacteristic = new Guid("00005021-0000-1000-8000-00805f9b34fb");//0x5021

        //Regular expression to extract measurement float value back
        public static string RegexMeasureKey = @"[\+\-]\d{1,6}[\,\.]\d{1,6}$";
        
        /// <summary>
        /// Lowercase keys of UuidDictionary; SERVICE_A and SERVICE_B are the base-UUID forms of
        /// 0x1800 and 0x1801, the CHARACTERISTIC_ fields those of 0x2A00, 0x2A01 and 0x2A04.
        /// </summary>
        public static string SERVICE_A = "00001800-0000-1000-8000-00805f9b34fb";
        public static string SERVICE_B = "00001801-0000-1000-8000-00805f9b34fb";
        public static string METROLOGY = "c1b25000-caaf-6d0e-4c33-7dae30052840";
        public static string CHARACTERISTIC_M = "00002a00-0000-1000-8000-00805f9b34fb";
        public static string CHARACTERISTIC_N = "00002a01-0000-1000-8000-00805f9b34fb";
        public static string CHARACTERISTIC_O = "00002a04-0000-1000-8000-00805f9b34fb";
        public static string CLIENT_CHARACTERISTIC_CONFIG = "00002902-0000-1000-8000-00805f9b34fb";
        public static string DATA_RECEIVED = "c1b25010-caaf-6d0e-4c33-7dae30052840";
        public static string NOT_USED = "c1b25011-caaf-6d0e-4c33-7dae30052840";
        public static string DATA_REQUEST_OR_COMMAND = "c1b25012-caaf-6d0e-4c33-7dae30052840";
        public static string ANSWER_TO_REQUEST_OR_COMMAND = "c1b25013-caaf-6d0e-4c33-7dae30052840";

        /// <summary>
        /// Static initializers run in textual order, so this must stay below the string fields it
        /// uses as keys; above them those fields would still be null, Add would throw and the whole
        /// type would fail to initialize.
        /// </summary>
        static readonly Dictionary<string, string> UuidDictionary = new Dictionary<string, string>()
        {
            {SERVICE_A, "Service_A" },
            {SERVICE_B, "SERVICE_B" },
            {METROLOGY, "METROLOGY" },
            {CHARACTERISTIC_M, "CHARACTERISTIC_M" },
            {CHARACTERISTIC_N, "CHARACTERISTIC_N" },
            {CHARACTERISTIC_O, "CHARACTERISTIC_O" },
            {CLIENT_CHARACTERISTIC_CONFIG, "Client_Characteristic_Config" },
            {DATA_RECEIVED, "DATA_RECEIVED" },
            {NOT_USED, "NOT_USED" },
            {DATA_REQUEST_OR_COMMAND, "DATA_REQUEST_OR_COMMAND" },
            {ANSWER_TO_REQUEST_OR_COMMAND, "ANSWER_TO_REQUEST_OR_COMMAND" },
        };

        /// <summary>
        /// Returns the label for an exact, case-sensitive key match, e.g.
        /// "c1b25000-caaf-6d0e-4c33-7dae30052840" gives "METROLOGY"; the same UUID in uppercase or
        /// braces gives "Unknown", and a null uuid makes ContainsKey throw.
        /// </summary>
        public static string LookupServices(string uuid, string defaultName)
        {
            if (!UuidDictionary.ContainsKey(uuid))
                return "Unknown";

            return UuidDictionary[uuid];
        }
    }
}
