/*
 * Code-behind for a view that satisfies IBleWinConfigView. Apart from building its XAML content,
 * its members have no effect here: Show does nothing, Activate always returns false, and
 * WindowState is a stored value that moves no window.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using FennoLin.VMux.Core.Models.Channels;
using FennoLin.VMux.Infrastructure.Interfaces;
using Microsoft.Practices.ServiceLocation;

namespace FennoLin.VMux.Infrastructure.Models.Channels.Views
{
    /// <summary>
    /// Interaction logic for BleWinConfigViewOld.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class BleWinConfigViewOld : IBleWinConfigView
    {
        public BleWinConfigViewOld()
        {
            InitializeComponent();
        }

        public WindowState WindowState { get; set; }

        public void Show()
        {
        }

        public bool Activate()
        {
            return false;
        }

        public event EventHandler Closed;
    }
}
