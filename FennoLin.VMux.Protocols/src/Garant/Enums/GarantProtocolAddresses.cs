/*
 * Names the register addresses of the Garant protocol. Each comment-headed group starts on its own
 * multiple of 0x100 (0x0B00 for measurement data, 0x0C00 for setpoint data, 0x1200 for workflows),
 * and every member stays below the next such multiple, so the bits above the low byte pick the
 * block and the low byte a position in it. Member prefixes repeat the block's abbreviation.
 */
namespace FennoLin.VMux.Protocols.Garant.Enums
{
    public enum GarantProtocolAddresses
    {
        // ReSharper disable InconsistentNaming
        // Device Identification (di)
        DiToolTypeNumber = 0x00,
        DiDeviceTypeNumber = 0x04,
        DiProtocolType = 0x06,
        DiProtocolVersion = 0x07,
        DiLifetimeCounter = 0x09,
        DiOverloadCounter = 0x0D,

        // Device version(dhw)          
        DvHardwareVersion = 0x100,
        DvSoftwareVersion = 0x103,

        // Device ID(hct)
        DeIdUsbVid = 0x200,
        DeIdUsbPid = 0x202,
        DeIdBleVid = 0x204,
        DeIdBleMac = 0x206,
        DeIdSerialNumber = 0x20C,
        DeIdSpare = 0x211,

        // Acuators and signalization (as)
        AsActuators = 0x300,
        AsDisplayBrightness = 0x301,
        AsTimeDimming = 0x302,
        AsTimeAutoOff = 0x304,
        AsDisplayLanguage = 0x306,
        AsDateFormat = 0x307,
        AsHourFormat = 0x308,
        AsTreshold = 0x309,
        AsStandardMeasurementUnit = 0x30A,

        // Connection settings (cs)
        CsBtRegime = 0x400,
        CsUsbRegime = 0x401,
        CsBtDataTransferOnOff = 0x402,
        CsSpare = 0x403,
        CsKeyboardLanguageDelimiters = 0x404,

        // Administrator and device settings (ad)
        AdSetDate = 0x500,
        AdSetTime = 0x504,
        AdConfigActiveOnApp = 0x507,
        AdConfigActiveOnDevice = 0x508,
        AdAdminPassword = 0x509,
        AdWorkflowPassword = 0x50B,
        AdScrewCasePassword = 0x50D,
        AdEffectiveLength = 0x50F,
        AdReset = 0x511,
        AdSpare = 0x512,
        AdEvaluationTimeFactor = 0x513,

        // Battery charger settings (bc)
        BcWarningLevel = 0x600,
        BcFlashSaveLevel = 0x601,
        BcPowerOffLevel = 0x602,

        // Device storage settings (dss)
        DssSaveHistoryData = 0x700,
        DssAutoManualMeasurementSave = 0x701,

        // Device state (des)
        DeStBatteryState = 0x800,
        DeStBatteryLevel = 0x801,
        DeStActualState = 0x802,
        DeStUpdateInProgress = 0x803,
        DeStFactoryCalibrationState = 0x804,

        // Measurement data block (mdb)
        MdbActualTorque = 0xB00,
        MdbPeakTorque = 0xB04,
        MdbActualTighteningAngle = 0xB08,
        MdbPeakAngle = 0xB0C,
        MdbState = 0xB10,

        // Setpoint data block (sdb)
        SdbOperatingMode = 0xC00,
        SdbMeasurementMode = 0xC01,
        SdbWorkflowId = 0xC02,
        SdbScrewCaseId = 0xC04,
        SdbSuperVisionUpper = 0xC07,
        SdbSuperVisionLower = 0xC0B,
        SdbValueSetPoint = 0xC0F,
        SdbToleranceUpper = 0xC13,
        SdbToleranceLower = 0xC17,
        SdbSnugValue = 0xC1B,
        SdbMeasurementUnit = 0xC1F,
        SdbDirectionOfRotation = 0xC20,

        // Screw case content (scc)
        SccId = 0xD00,
        SccMeasurementMode = 0xD02,
        SccSuperVisionUpper = 0xD03,
        SccSuperVisionLower = 0xD07,
        SccValueSetPoint = 0xD0B,
        SccToleranceUpper = 0xD0F,
        SccToleranceLower = 0xD13,
        SccSnugTorque = 0xD17,
        SccMeasurementUnit = 0xD1B,
        SccDirectionOfRotation = 0xD1C,
        SccIsPasswordProtected = 0xD1D,
        SccName = 0xD1E,

        // Workflow content (wf)
        WfId = 0x1200,
        WfName = 0x1202,
        WfScrewCaseIdArray = 0x120C,
        WfIsPasswordProtected = 0x1220,

        // Operation counter (oc)
        OcId = 0x1300,
        OcDate = 0x1302,
        OcTime = 0x1306,
        OcPeakTorque = 0x1309,
        OcDirectionOfRotation = 0x130D,

        // Calibration and check (cc)
        CcStatus = 0x1400,
        CcScrewActionUntilCalibration = 0x1401,
        CcScrewActionSinceCalibration = 0x1403,
        CcDateLastCalibration = 0x1405,
        CcDateNextCalibration = 0x1409
        // ReSharper restore InconsistentNaming
    }
}
