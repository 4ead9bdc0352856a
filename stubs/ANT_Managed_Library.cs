// Stands in for Dynastream's ANT_Managed_Library (ANT USB stick) with no stick plugged in: none is detected and opening one throws.
using System;

namespace ANT_Managed_Library
{
    /// <summary>
    /// Receives a channel response.
    /// </summary>
    public delegate void dChannelResponseHandler(ANT_Response response);

    /// <summary>
    /// Receives a raw channel message.
    /// </summary>
    public delegate void dRawChannelResponseHandler(ANT_Device.ANTMessage message, ushort messageSize);

    /// <summary>
    /// Receives a notification of the stick.
    /// </summary>
    public delegate void dDeviceNotificationHandler(ANT_Device.DeviceNotificationCode notification, object notificationInfo);

    /// <summary>
    /// Finds no ANT USB stick.
    /// </summary>
    public static class ANT_Common
    {
        public static void checkUnmanagedLibrary()
        {
        }

        public static uint getNumDetectedUSBDevices()
        {
            return 0;
        }
    }

    /// <summary>
    /// An ANT library error.
    /// </summary>
    public class ANT_Exception : Exception
    {
        public ANT_Exception(string exceptionDetail) : base(exceptionDetail)
        {
        }
    }

    /// <summary>
    /// The ANT channel types and return codes called.
    /// </summary>
    public static class ANT_ReferenceLibrary
    {
        /// <summary>
        /// ANT channel types.
        /// </summary>
        public enum ChannelType : byte
        {
            BASE_Master_Transmit_0x10 = 0x10
        }

        /// <summary>
        /// Extended ANT channel types.
        /// </summary>
        public enum ChannelTypeExtended : byte
        {
        }

        /// <summary>
        /// Results of an acknowledged send.
        /// </summary>
        public enum MessagingReturnCode : byte
        {
            Fail = 0,
            Pass = 1,
            Cancelled = 3
        }
    }

    /// <summary>
    /// A channel's status.
    /// </summary>
    public struct ANT_ChannelStatus
    {
        public ANT_ReferenceLibrary.ChannelType ChannelType;
    }

    /// <summary>
    /// A channel response.
    /// </summary>
    public class ANT_Response
    {
        public byte responseID;
        public byte[] messageContents;
    }

    /// <summary>
    /// An ANT stick's USB information.
    /// </summary>
    public class ANT_DeviceInfo
    {
        public string printProductDescription()
        {
            return string.Empty;
        }

        public string printSerialString()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// An ANT USB stick; none can be opened.
    /// </summary>
    public class ANT_Device : IDisposable
    {
        /// <summary>
        /// Receives a serial error of the stick.
        /// </summary>
        public delegate void dSerialErrorHandler(ANT_Device sender, serialErrorCode error, bool isCritical);

        /// <summary>
        /// Serial errors of an ANT stick.
        /// </summary>
        public enum serialErrorCode
        {
        }

        /// <summary>
        /// Notifications of an ANT stick.
        /// </summary>
        public enum DeviceNotificationCode : byte
        {
        }

        /// <summary>
        /// A raw ANT message.
        /// </summary>
        public struct ANTMessage
        {
        }

        // No ANT stick is plugged in, so no device can be opened.
        public ANT_Device(byte USBDeviceNum, uint baudRate)
        {
            throw new ANT_Exception("No ANT USB stick found at USB device " + USBDeviceNum);
        }

        public event dSerialErrorHandler serialError
        {
            add { }
            remove { }
        }

        public ANT_Channel getChannel(int num)
        {
            return null;
        }

        public bool setNetworkKey(byte netNumber, byte[] networkKey, uint responseWaitTime)
        {
            return false;
        }

        public ANT_DeviceInfo getDeviceUSBInfo()
        {
            return new ANT_DeviceInfo();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Only handed out by an opened ANT_Device, so none exists here; every request fails.
    /// </summary>
    public class ANT_Channel : IDisposable
    {
        public event dChannelResponseHandler channelResponse
        {
            add { }
            remove { }
        }

        public ANT_ChannelStatus requestStatus(uint responseWaitTime)
        {
            throw new ANT_Exception("No ANT USB stick");
        }

        public bool assignChannel(ANT_ReferenceLibrary.ChannelType channelTypeByte, byte networkNumber, uint responseWaitTime)
        {
            return false;
        }

        public bool assignChannelExt(ANT_ReferenceLibrary.ChannelType channelTypeByte, byte networkNumber,
            ANT_ReferenceLibrary.ChannelTypeExtended extAssignByte, uint responseWaitTime)
        {
            return false;
        }

        public bool unassignChannel(uint responseWaitTime)
        {
            return false;
        }

        public bool setChannelID(ushort deviceNumber, bool pairingEnabled, byte deviceTypeID, byte transmissionTypeID, uint responseWaitTime)
        {
            return false;
        }

        public bool setChannelPeriod(ushort messagePeriod, uint responseWaitTime)
        {
            return false;
        }

        public bool setChannelFreq(byte RFFreqOffset, uint responseWaitTime)
        {
            return false;
        }

        public byte getChannelNum()
        {
            return 0;
        }

        public ANT_ReferenceLibrary.MessagingReturnCode sendAcknowledgedData(byte[] data, uint ackWaitTime)
        {
            return ANT_ReferenceLibrary.MessagingReturnCode.Fail;
        }

        public bool openChannel(uint responseWaitTime)
        {
            return false;
        }

        public bool closeChannel(uint responseWaitTime)
        {
            return false;
        }

        public void Dispose()
        {
        }
    }
}
