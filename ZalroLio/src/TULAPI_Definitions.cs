/*
 * Defines the enums shared by the communication wrapper and its callers. These cover the event IDs
 * it raises, radio command and answer bytes, slot names, base types and measurement settings.
 */
using System;

namespace ZalroLio
{
    /// <summary>
    /// The raised events take values 0 through 14 in declaration order, from BOX_ADDED through
    /// CAP_DATA. ManageCommunication maps native event IDs to them case by case, not by number.
    /// </summary>
    public enum EVENT_ID : int
    {
        BOX_ADDED,
        BOX_REMOVED,
        SYNC_START,
        SYNC_END,
        SYNC_FAILED,
        IND_INPUT,
        MEASURED_VALUE,
        BATTERY_LOW,
        TIMEOUT,
        ERROR,
        SLOT_ATTACHED,
        SLOT_DETACHED,

        CAP_ADDED,
        CAP_REMOVED,
        CAP_DATA,

        // Named by TesaTwinPort; ManageCommunication raises none of these.
        SEND_LAST_VAL,
        BASE_BT_STATE,
        BASE_USB_STATE,
        BASE_CAPTEUR_START_NEW_PIECE,
        BASE_CAPTEUR_END_PIECE,
        BASE_CAPTEUR_END_SEQUENCE,
        NEW_COMMAND
    }


    public enum RADIO_COMMANDS : byte
    {
        CMD_NONE = 0,
        CMD_REQUEST_VERSION = 0x11,
        CMD_DIAGNOSTIC = 0x12,
        CMD_REQUEST_ID = 0x13,
        CMD_SET_DMSS_ID = 0x20,
        CMD_SET_CHANNEL = 0x21,
        CMD_ATTACH = 0x22,
        CMD_STANDBY = 0x23,
        CMD_DO_MEASUREMENT = 0x24,

        CMD_ASSOCIATE = 0x25,
        CMD_DISASSOCIATE = 0x26,
        CMD_SET_SENSOR_STATE = 0x27,
        CMD_REQUEST_MEASURED_VALUE = 0x28,
        CMD_REQUEST_BATTERY_LEVEL = 0x29,
        CMD_SEND_ECHO = 0x2A,
        CMD_REQUEST_REMOTE_VERSION = 0x2B,
        CMD_SEND_DATA_DS = 0x2C
    }

    public enum RADIO_ANSWERS : byte
    {
        UNKNOWN = 0x00,
        IND_WS_STATUS = 0x41,
        IND_MEASURED_VALUE = 0x42,
        IND_BATTERY_LEVEL = 0x43,
        IND_SENSOR_STATE_CONFIRM = 0x44,
        IND_ECHO = 0x45,
        IND_REMOTE_VERSION = 0x46,
        IND_WS_STATUS_RECEIVED = 0x47,
        IND_DO_MEASUREMENT_VALUE = 0x48,
        IND_VERSION = 0x61,
        IND_DIAGNOSTIC = 0x62,
        IND_ID = 0x63
    }

    public enum LED_STATUS : byte
    {
        OFF = 0x00,
        ON = 0x01,
        BLINK = 0x02,
        NO_CHANGE = 0xFF
    }

    /// <summary>
    /// Values run UNKNOWN 0, PROBE_A to PROBE_D 1 to 4, PROBE_0 to PROBE_7 5 to 12, CAP_0 to CAP_47
    /// 13 to 60 and ALL_SLOTS 61. The communication layer gets these from slot strings through
    /// Conversions.StringToSlot.
    /// </summary>
    public enum SLOTS : int
    {
        UNKNOWN = 0,
        PROBE_A,
        PROBE_B,
        PROBE_C,
        PROBE_D,
        PROBE_0,
        PROBE_1,
        PROBE_2,
        PROBE_3,
        PROBE_4,
        PROBE_5,
        PROBE_6,
        PROBE_7,
        CAP_0,
        CAP_1,
        CAP_2,
        CAP_3,
        CAP_4,
        CAP_5,
        CAP_6,
        CAP_7,
        CAP_8,
        CAP_9,
        CAP_10,
        CAP_11,
        CAP_12,
        CAP_13,
        CAP_14,
        CAP_15,
        CAP_16,
        CAP_17,
        CAP_18,
        CAP_19,
        CAP_20,
        CAP_21,
        CAP_22,
        CAP_23,
        CAP_24,
        CAP_25,
        CAP_26,
        CAP_27,
        CAP_28,
        CAP_29,
        CAP_30,
        CAP_31,
        CAP_32,
        CAP_33,
        CAP_34,
        CAP_35,
        CAP_36,
        CAP_37,
        CAP_38,
        CAP_39,
        CAP_40,
        CAP_41,
        CAP_42,
        CAP_43,
        CAP_44,
        CAP_45,
        CAP_46,
        CAP_47,
        ALL_SLOTS
    }

    public enum MEASURE_MODE : byte
    {
        STATIC,
        DYN_AVG,
        /// <summary>
        /// DYN_MAX is pinned to 3, so 2 is unused and DYN_MIN, DYN_RNG and DC_OUTPUT follow as 4, 5
        /// and 6.
        /// </summary>
        DYN_MAX = 3,
        DYN_MIN,
        DYN_RNG,
        DC_OUTPUT
    }

    /// <summary>
    /// Cast by number to and from TULApi.BaseType when saved configuration is read or written, so
    /// the numeric values here must match that enum.
    /// </summary>
    public enum BASE : int
    {
        UNKNOWN = 0,
        BPX44,
        TWIN_PROBE,
        TWIN_CAP
    }

    public enum ATTACH_OPTIONS : byte
    {
        REJECT_DISASSOCIATED_WS = 0,
        ACCEPT_DISASSOCIATED_WS
    }

    public enum OUTPUT_MODE : byte
    {
        IMAGE_OF_INPUTS = 0,
        DRIVEN_BY_PARAMETERS
    }

    public enum RANGE_VALUES : byte
    {
        _2MM_RANGE = 0,
        _02MM_RANGE,
        PROBE_SUPPLY_OSC,
        PROBE_SUPPLY_LESS_OSC,
        NO_CHANGE = 0xFF
    }

    public enum STANDALONE_MODE : byte
    {
        DISABLED = 0,
        ENABLED
    }

    public enum INT_EXT__MODE : byte
    {
        INT = 0,
        EXT
    }

    public enum BPX44_RANGE_VALUES : int
    {
        RANGE_1X = 0,
        RANGE_10X
    }

    /// <summary>
    /// ManageCommunication switches on exactly these three members. DO_MEASURES_FOREVER is 65535.
    /// </summary>
    public enum MEASURE_SPECIAL_VALUES : UInt32
    {
        STOP_MEASURING = 0,
        DO_MEASURE_ONCE = 1,
        DO_MEASURES_FOREVER = 0xFFFF
    }

    public enum MEASURE_STATE : int
    {
        IDLE_MEASURE = 0,
        STOP_MEASURE,
        MEASURING
    }
}
