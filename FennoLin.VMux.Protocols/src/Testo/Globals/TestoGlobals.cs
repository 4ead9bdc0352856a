/*
 * Holds shared constants for the probe protocol: a set of probe model names, fixed request byte
 * sequences and three Guids. All are filled in the static constructor, which the runtime runs once
 * before any static member is first used.
 */
using System;
using System.Collections.Generic;

namespace FennoLin.VMux.Protocols.Testo.Globals
{
	public class TestoGlobals
	{
		public TestoGlobals()
		{
		}

		static TestoGlobals()
		{
			// Every key maps to true; lookups use the default string comparer, so a name matches
			// only with exact case.
			SmartProbes = new Dictionary<string, bool>
			{
				{ "t405i", true },
				{ "t410i", true },
				{ "t605i", true },
				{ "t805i", true }
			};
			TestoMainFirstConnectionRequest = new byte[] { 86, 0, 3, 0, 0, 0, 12, 105, 2, 62, 129 };
			TestoMainSecondConnectionRequest = new byte[] { 32, 1, 0, 0, 0, 0, 58, 187 };
			Testo605ActivationRequest = new byte[] { 17, 3, 0, 0, 0, 0, 71, 90 };
			Testo805ActivationRequest = new byte[] { 17, 4, 0, 0, 0, 0, 242, 154 };
			// Each request split into a First and a Second array has a First part exactly 20 bytes
			// long.
			TestoMainFirmwareRequestFirst = new byte[] { 4, 2, 21, 0, 0, 0, 124, 83, 15, 0, 0, 0, 70, 105, 114, 109, 119, 97, 114, 101 };
			TestMainFirmwareRequestSecond = new byte[] { 86, 101, 114, 115, 105, 111, 110, 48, 79 };
			Test805MaterialEmissionRequestFirst = new byte[] { 4, 3, 22, 0, 0, 0, 65, 215, 16, 0, 0, 0, 77, 97, 116, 101, 114, 105, 97, 108 };
			Test805MaterialEmissionRequestSecond = new byte[] { 69, 109, 105, 115, 115, 105, 111, 110, 158, 247 };
			// The three Guids differ only in the last digit of their first group.
			TestoMainServiceUuid = new Guid("0000fff0-0000-1000-8000-00805f9b34fb");
			TestoRxCharacteristicUuid = new Guid("0000fff1-0000-1000-8000-00805f9b34fb");
			TestoTxCharacteristicUuid = new Guid("0000fff2-0000-1000-8000-00805f9b34fb");
		}

		public static Dictionary<string, bool> SmartProbes;

		public static byte[] TestoMainFirstConnectionRequest;

		public static byte[] TestoMainSecondConnectionRequest;

		public static byte[] Testo605ActivationRequest;

		public static byte[] Testo805ActivationRequest;

		public static byte[] TestoMainFirmwareRequestFirst;

		public static byte[] TestMainFirmwareRequestSecond;

		public static byte[] Test805MaterialEmissionRequestFirst;

		public static byte[] Test805MaterialEmissionRequestSecond;

		public static readonly Guid TestoMainServiceUuid;

		public static readonly Guid TestoRxCharacteristicUuid;

		public static readonly Guid TestoTxCharacteristicUuid;
	}
}
