namespace FennoLin.VMux.Infrastructure.Validation
{
    using System;
    using System.Linq;
    using FennoLin.Common.Logger;
    using FTD2XX_NET;

    /// <summary>
    /// VPort validation class
    /// </summary>
    public class VPortValidator
    {
        public struct FTDIDevice
        {
            public string FTDISerialNumber;
            public string FTDIId;
            public string FTDILocId;
            public string FTDIftHandle;
            public string FTDIType;
            public string FTDIDescription;
            public string FTDIFlags;
        }

        private static FTDI myFtdiDevice;

        /// <summary>
        /// Checks license file method.
        /// </summary>
        /// <returns>Returns true if license file exists.</returns>
        public static bool CheckLicenseFile()
        {
            // Despite the name, no file is read; the result comes only from the attached device
            // list.
            return ValidatePort();
        }
		 
        /// <summary>
        /// Port validation method
        /// </summary>
        /// <returns>Returns true if port is validated.</returns>
        private static bool ValidatePort()
        {
            // A new driver wrapper replaces the static instance on every call.
            myFtdiDevice = new FTDI();
            // There is room for 255 entries; unused slots stay null and are filtered out below.
            FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[255];

            FTDI.FT_STATUS stateFT = myFtdiDevice.GetDeviceList(ftdiDeviceList);

            // The check passes only when the list call succeeds and some device description
            // contains the expected text.
            bool isLicencePortAvailable = stateFT == FTDI.FT_STATUS.FT_OK && ftdiDeviceList.Where(ftDeviceInfoNode => ftDeviceInfoNode != null).Any(ftDeviceInfoNode => ftDeviceInfoNode.Description.Contains("Valvanex V-Port 081"));

            MessageLogger<FTDIDevice>.LogVerbose(nameof(ValidatePort), $"available ports: {ftdiDeviceList.Length}. Is VMux-dongle plugged in: {isLicencePortAvailable}");

            return isLicencePortAvailable;
        }
    }
}
