// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.HctDcDg
{
    /// <summary>
    /// Uses the Hct block layout for device data, but the fields from 0x2200 differ: NominalValue
    /// is at 0x2209, where Hct has ValueSetPoint at 0x220B.
    /// </summary>
    public enum HctProtocolDcDgAddresses
    {
        // ReSharper disable InconsistentNaming
        // Device Identification (di)
        DeviceClass = 0x0000,
        DeviceSubType = 0x0002,
        ProtocolType = 0x0003,
        ProtocolVersion = 0x0004,

        //Device version(dhw)
        DeviceHardwareVersion = 0x0100,
        DeviceSoftwareVersion = 0x0103,
        DeviceBleVersion = 0x0106,

        //Device state(des)
        DeviceBatteryLevel = 0x0200,
        DeviceBatteryState = 0x0201,
        DeviceFactoryCalibrationState = 0x0202,
        DeviceMeasureCounter = 0x0204,
        DeviceTemporaryError = 0x0208, //1000_0000

        //Connection settings(cs)
        ExternalConfigActive = 0x0300,
        ToolConfigActive = 0x0301,

        // Actuators and signalization settings (acs)
        TimerAutoPowerOff = 0x0400,
        TimeDimmingInSeconds = 0x0402,
        Decimals = 0x0404,

        // Device settings (ds)
        DeviceReset = 0x0500,
        SystemLanguage = 0x0501,
        ActiveButtons = 0x0502,

        // Calibration and check (cc)
        CalibrationStatus = 0x0600,
        CalibrationMeasurementActionsMax = 0x0601, // purpose currently unknown, historical reasons?
        CalibrationMeasurementActionsSinceLast = 0x0603, // purpose currently unknown, historical reasons?
        /// <summary>
        /// Dates are split into one-byte day, month and year fields here, not a single four-byte
        /// date.
        /// </summary>
        CalibrationsLastDay = 0x0605,
        CalibrationLastMonth = 0x0606,
        CalibrationLastYear = 0x0607,
        CalibrationNextDay = 0x0609,
        CalibrationNextMonth = 0x060A,
        CalibrationNextYear = 0x060B,

        // Measure device storage settings (dss)
        TraceabilityMode = 0x0700,
        SessionId = 0x0701,

        // Conncetion type (ct)
        ConnectionType = 0x0800,
        HidKeyBoardLayout = 0x0801,
        HidContentControl = 0x0802,
        HidNumberSeparator = 0x0803,
        HidValueSeparator = 0x0804,
        HidDataSetSeparator = 0x0805,


        // Standard settings (ss)
        StandardMeasureUnit = 0x2000,
        EnabledActuators = 0x2001,
        SequenceCounterBehavior = 0x2002,

        DeviceMeasurementStartCondition = 0x2100,
        OperatingMode = 0x2101,
        MeasurementJobId = 0x2102,
        ActivePositionInWorkflow = 0x2104,
        SequenceCounter = 0x2105,

        MeasurementCaseConfigurationCaseId = 0x2200,
        MeasurementMode = 0x2202,
        /// <summary>
        /// PresentValue takes four bytes (0x2203-0x2207); unit and direction take one byte each.
        /// </summary>
        PresentValue = 0x2203,
        MeasurementUnit = 0x2207,
        Direction = 0x2208,
        NominalValue = 0x2209,
        MinimalTolerance = 0x220D,
        MaximalTolerance = 0x2211,

        MeasurementResultState = 0x2400,
        MeasurementFactoryCalibrationState = 0x2401,
        MeasurementResultCount = 0x2402,
        MeasurementResultSequenceCount = 0x2406,
        MeasurementResultDistance = 0x2408,

        // Device Measurement Group (dmg)
        DeviceMeasurementGroupState = 0x2500,
        DeviceMeasurementInGroupNumber = 0x2501,

        /// <summary>
        /// Entries from here on exceed 0xFFFF. The int backing holds them, but narrowing to ushort
        /// drops the high bits.
        /// </summary>
        BleAvailableModes = 0x0F000100, // F for highest priority in BleControl
        MeasurementValueAsLiveChar = 0x0F000101,
        AvailableMeasurementValues = 0x0F000200, // _Configurations
        AvailableMeasurementOpModes = 0x0F000400, // do not use?
        AvailableMeasurementMode = 0x0F000401, // do not use?
        MeasurementValueRangeMax = 0x0F000800, // do not use?

        /// <summary>
        /// Digit separators need C# 7.0 or later.
        /// </summary>
        LiveValue = 0x0FFF_F000,

        //Signalization and Control Service (scs)
        DeviceSigHidValue = 0x0FFF_FD00,
        DeviceSigBasValue = 0x0FFF_FE00,
        DeviceSigDisValue = 0x0FFF_FF00
        // ReSharper restore InconsistentNaming
    }
}
