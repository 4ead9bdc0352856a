namespace FennoLin.VMux.Protocols.Hct
{
    /// <summary>
    /// Two-byte addresses: the high byte picks the block and the low byte the offset. The gap to
    /// the next entry is the width, e.g. ValueSetPoint 0x220B to UpperTolerance 0x220F is four
    /// bytes.
    /// </summary>
    public enum HctProtocolAddresses
    {
        // ReSharper disable InconsistentNaming
        // Device Identification (di)
        DeviceClass = 0x0000,
        DeviceSubType = 0x0002,
        BleProtocolType = 0x0003, // no error handling for messages without BleProtocolVersion!!!
        BleProtocolVersion = 0x0004,

        //Device version(dhw)          
        DeviceHwVersion = 0x0100,
        DeviceSwVersion = 0x0103,

        //Device state(des)
        DeviceStateBatteryLevel = 0x0200,
        BatteryState = 0x0201,
        FactoryCalibrationState = 0x0202,
        MeasureLifetimeCounter = 0x0204,

        //Connection settings(cs)
        ExternalConfigActive = 0x0300,
        ToolConfigActive = 0x0301,

        // Actuators and signalization settings (acs)
        TimerAutoPowerOff = 0x0400,
        TimeDimmingInSeconds = 0x0402,
        DisplayBrightness = 0x0404,

        // Device settings (ds)  
        DeviceReset = 0x0500,
        SystemLanguage = 0x0501,
        AdminPassword = 0x0502,
        MeasureCasePassword = 0x0504,
        WorkflowPassword = 0x0506,
        SetDate = 0x0508, // purpose currently unknown, historical reasons?
        SetTime = 0x050C, // purpose currently unknown, historical reasons?

        // Calibration and check (cc)  
        CalibrationState = 0x0600,
        MeasureActionUntilRecalibration = 0x0601, // purpose currently unknown, historical reasons?
        MeasurementsSinceReCalibration = 0x0603, // purpose currently unknown, historical reasons?
        DateLastCalibration = 0x0605,
        DateNextCalibration = 0x0609,

        // Measure device storage settings (dss)
        TraceabilityMode = 0x0700,
        SessionId = 0x0701,

        // Standard settings (ss)  
        StandardMeasureUnit = 0x2000,

        EnabledActuators = 0x2001,
        SequenceCounterBehavior = 0x2002, // purpose currently unknown, historical reasons?
        ActuatorSignalizationThreshold = 0x2003, // purpose currently unknown, historical reasons?
        EvaluationTimeFactor = 0x2004,
        EffectiveLength = 0x2005,

        // Set point data block (sdb)
        DeviceMeasurementControl = 0x2100,
        OperatingMode = 0x2101,
        MeasurementJobId = 0x2102,
        ActivePositionInWorkflow = 0x2104,
        SequenceCounter = 0x2105,

        // Measure case Configuration(mcc)
        MeasurementCaseConfiguration = 0x2200,
        /// <summary>
        /// The case id at 0x2200 takes two bytes, so MeasurementMode sits at offset 2 and the
        /// four-byte values start at offset 3.
        /// </summary>
        MeasurementMode = 0x2202,
        SuperVisionUpperValue = 0x2203,
        SuperVisionLowerValue = 0x2207,
        ValueSetPoint = 0x220B,
        UpperTolerance = 0x220F,
        LowerTolerance = 0x2213,
        SnugTorqueValue = 0x2217,
        MeasurementUnit = 0x221B,
        DirectionOfRotation = 0x221C,
        PasswordProtection = 0x221D,
        MeasurementCaseName = 0x221E,

        // Workflow Configuration(wfc)
        WorkflowId = 0x2300,
        /// <summary>
        /// WorkflowName is ten bytes (0x2302-0x230C), and the case id array after it is twenty
        /// (0x230C-0x2320).
        /// </summary>
        WorkflowName = 0x2302,
        MeasurementCaseIdArray = 0x230C, //priralorKeyScrewCaseIdArray

        //Password protected flags (pf)
        PasswordProtectedFlag = 0x2320,

        // Measurement Result Data (mrd)
        MeasurementResultDataState = 0x2400,
        MeasurementResultDataFactoryCalibrationState = 0x2401,
        MeasurementResultDataCount = 0x2402,
        MeasurementResultDataSequenceCount = 0x2406,
        MeasurementResultDataActualTorqueInSelectedUnit = 0x2408,
        MeasurementResultDataPeakTorqueInSelectedUnit = 0x240C,
        MeasurementResultDataActualTighteningAngle = 0x2410,
        MeasurementResultDataPeakAngle = 0x2414,

        //Error and warning data (ewd)
        ErrorWarningId = 0x3000,
        ErrorCode = 0x3002,
        ErrorResponsibleValue = 0x3004,
        ErrorDate = 0x3008,
        /// <summary>
        /// Dates take four bytes and times three, e.g. ErrorTime runs from 0x300C to
        /// ErrorDirectionOfRotation at 0x300F.
        /// </summary>
        ErrorTime = 0x300C,
        ErrorDirectionOfRotation = 0x300F,

        // History data (hd)
        HistoryEntryId = 0x3100,
        HistoryFactoryCalibrationState = 0x3104,
        HistoryMeasurementSequenceNumber = 0x3105,
        HistoryDate = 0x3107,
        HistoryTime = 0x310B,
        HistoryPeakTorqueValue = 0x310E,
        HistoryPeakAngleValue = 0x3112,
        HistoryStateOfMeasurementAction = 0x3116,
        HistoryOperatingMode = 0x3117,
        HistoryMeasurementMode = 0x3118,
        /// <summary>
        /// History repeats the case configuration order (supervision, set point, tolerances, snug
        /// torque), each value four bytes, followed by a one-byte unit and direction.
        /// </summary>
        HistorySupervisionUpperValue = 0x3119,
        HistorySupervisionLowerValue = 0x311D,
        HistorySetPointValue = 0x3121,
        HistoryToleranceUpperValue = 0x3125,
        HistoryToleranceLowerValue = 0x3129,
        HistorySnugTorqueValue = 0x312D,
        HistoryMeasurementUnit = 0x3131,
        HistoryDirectionOfRotation = 0x3132,
        /// <summary>
        /// History names are ten bytes each: 0x3133 to 0x313D and 0x313D to 0x3147.
        /// </summary>
        HistoryMeasurementCaseName = 0x3133,
        HistoryWorkflowName = 0x313D,
        HistoryActivePositionInWorkflow = 0x3147,

        //Record access (ra)
        RecordAccessActionType = 0x4000,
        RecordAccessTypeOfList = 0x4001,
        RecordAccessTypeOfRestriction = 0x4002,
        RecordAccessTypeOfFilter = 0x4003,
        /// <summary>
        /// Filter parameters are two bytes each.
        /// </summary>
        RecordAccessFilterParam1 = 0x4004,
        RecordAccessFilterParam2 = 0x4006,

        // File Transfer(ft)
        FileTransferBlockSize = 0x5000,
        /// <summary>
        /// Block size takes two bytes, but the last and actual block numbers take one byte each, so
        /// block numbers range from 0 to 255.
        /// </summary>
        FileTransferNumberOfLastBlock = 0x5002,
        FileTransferNumberOfActualBlock = 0x5003,
        FileTransferPayload = 0x5004
        // ReSharper restore InconsistentNaming
    }
}
