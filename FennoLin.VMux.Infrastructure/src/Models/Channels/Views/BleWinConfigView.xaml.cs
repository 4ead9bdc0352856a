using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FennoLin.VMux.Infrastructure.Interfaces;
using Microsoft.Practices.ServiceLocation;

namespace FennoLin.VMux.Infrastructure.Models.Channels.Views
{
    /// <summary>
    /// Interaction logic for BleWinConfigView.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class BleWinConfigView : IBleWinConfigView
    {
        public BleWinConfigView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Window-like members required by IBleWinConfigView. Show does nothing and Activate always
        /// returns false.
        /// </summary>
        public WindowState WindowState { get; set; }

        public void Show()
        {
        }

        public bool Activate()
        {
            return false;
        }

        public event EventHandler Closed;

        /// <summary>
        /// A click on the channel list clears its whole selection unless the hit lands inside a
        /// ListViewItem. Only the channel list is affected, not the message list.
        /// </summary>
        private void ListViewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HitTestResult result = VisualTreeHelper.HitTest(this, e.GetPosition(this));

            if (ItemsControl.ContainerFromElement(BleChannelListView, result.VisualHit) is ListViewItem)
            {
                return;
            }

            BleChannelListView.UnselectAll();
        }
    }
}
