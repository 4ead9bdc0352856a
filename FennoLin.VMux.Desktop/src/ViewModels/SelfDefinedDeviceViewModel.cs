/*
 * Lets the user set up a self-defined device by choosing a channel count and a starting virtual
 * channel number, each from 1 to 99. Submitting replaces the device's channel list with that many
 * newly built channels and then invokes CloseWindowAction. The hosting view must set
 * CloseWindowAction for submit or cancel to close anything. The device name is read from and
 * written through to the device itself, and the view model keeps only a cached copy.
 */
using FennoLin.Common.HelperClasses;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Models.Channels;
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows;
using FennoLin.VMux.Core;
using FennoLin.Common.Logger;
using FennoLin.VMux.Desktop.Properties;

namespace FennoLin.VMux.Desktop.ViewModels
{
    /// <summary>
    /// View model to define the channels of a user-defined device
    /// </summary>
    public class SelfDefinedDeviceViewModel : CommonNotification
    {
        readonly IDevice _deviceBase;
        #region SelectedChannelNumber var and property
        private int _selectedNumber;

        public int SelectedChannelNumber
        {
            get { return _selectedNumber; }
            set
            {
                if (_selectedNumber == value)
                {
                    return;
                }

                _selectedNumber = value;
                OnPropertyChanged(nameof(SelectedChannelNumber));
            }
        }
        #endregion
        #region SelectedVirtualChannelNumber var and property
        private int _selectedVirtualChannelNumber;

        public int SelectedVirtualChannelNumber
        {
            get { return _selectedVirtualChannelNumber; }
            set
            {
                if (_selectedVirtualChannelNumber == value)
                {
                    return;
                }

                _selectedVirtualChannelNumber = value;
                OnPropertyChanged(nameof(SelectedVirtualChannelNumber));
            }
        }
        #endregion
        #region DeviceName var and property
        private string _deviceName;

        public string DeviceName
        {
            // Every read refreshes the cached field from the device, so the setter's equality test
            // compares against the last value read. With no device the name is empty, which also
            // keeps submit disabled.
            get { return _deviceName = _deviceBase != null ? _deviceBase.DeviceName : string.Empty; }
            set
            {
                if (_deviceName == value)
                {
                    return;
                }

                _deviceName = value;
                OnPropertyChanged(nameof(DeviceName));

                if (_deviceBase == null)
                {
                    return;
                }
                // Writes through only after notifying. With no device, the new name stays in the
                // field only until the next read replaces it with an empty string.
                _deviceBase.DeviceName = value;
            }
        }
        #endregion
        #region Commands
        private System.Windows.Input.ICommand _cancelCommand;
        public System.Windows.Input.ICommand CancelCommand
        {
            get { return _cancelCommand; }
            private set { _cancelCommand = value; }
        }

        private System.Windows.Input.ICommand _submitCommand;
        public System.Windows.Input.ICommand SubmitCommand
        {
            get { return _submitCommand; }
            private set { _submitCommand = value; }
        }

        #endregion
        #region CloseWindowAction var and property
        private Action _closeWindowAction;
        /// <summary>
        /// Set by the view to close its window. Both commands check it for null before calling it.
        /// </summary>
        public Action CloseWindowAction
        {
            get { return _closeWindowAction; }
            set { _closeWindowAction = value; }
        }
        #endregion
        #region ChannelNumbers var and pro
        private ObservableCollection<int> _channelNumbers;

        public ObservableCollection<int> ChannelNumbers
        {
            get { return _channelNumbers; }
            private set { _channelNumbers = value; }
        }

        #endregion
        public SelfDefinedDeviceViewModel(IDevice device)
        {
            _deviceBase = device;
            ChannelNumbers = new ObservableCollection<int>();

            SubmitCommand = new ActionCommand(OnSubmited, OnCheckConditionSubmited);
            CancelCommand = new ActionCommand(OnCancel, CanCancel);

            FillChannelNumbers();
        }

        private void FillChannelNumbers()
        {
            // Adds 1 to 99, so 99 entries, matching the below-100 bound in
            // OnCheckConditionSubmited.
            for (int i = 1; i < 100; i++)
            {
                ChannelNumbers.Add(i);
            }
        }

        private void OnCancel(object e)
        {
            if (CloseWindowAction != null)
            {
                CloseWindowAction();
            }
        }

        private bool CanCancel(object o)
        {
            return true;
        }

        private void OnSubmited(object e)
        {
            // Returns without closing the window when there is no device or no channel list, so
            // the dialog stays open.
            if (_deviceBase == null)
            {
                return;
            }

            if (_deviceBase.Channels == null)
            {
                return;
            }

            // Clearing first means the device ends up with exactly the selected channels, never
            // mixed with older ones.
            _deviceBase.Channels.Clear();

            // Example: a count of 3 and a start of 10 give channel numbers 1, 2, 3 and virtual
            // numbers 10, 11, 12. They also get telegram strings "01", "02", "03" and names made
            // of the localized channel word plus 1, 2, 3.
            for (int i = 0; i < SelectedChannelNumber; i++)
            {
                ValvanexChannel channel = new ValvanexChannel();
                channel.CanEnableDisable = true;
                channel.ChannelNumber = i + 1;
                channel.VirtualChannelNumber = i + SelectedVirtualChannelNumber;
                // D2 pads to two digits, so 7 becomes "07". The count never exceeds 99, so the
                // string stays two characters.
                channel.TelegramString = (i + 1).ToString("D2");
                channel.DeviceName = $"{Properties.Resources.Channel} {i + 1}";
                _deviceBase.Channels.Add(channel);
            }

            if (CloseWindowAction != null)
            {
                CloseWindowAction();
            }
        }

        private bool OnCheckConditionSubmited(object o)
        {
            // Both selections start at 0, so submit stays disabled until each is set within 1 to
            // 99 and the name is non-empty.
            return SelectedChannelNumber > 0 && SelectedChannelNumber < 100 && SelectedVirtualChannelNumber < 100 && SelectedVirtualChannelNumber > 0 &&
                   !string.IsNullOrEmpty(DeviceName);
        }

        public override void Dispose()
        {
        }
    }
}
