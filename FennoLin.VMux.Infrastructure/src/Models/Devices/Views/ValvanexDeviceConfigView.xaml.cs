/*
 * A Valvanex config control whose DataContext can be read and written through IView, so
 * ValvanexDeviceConfigViewModel can set itself as the DataContext after the view service creates
 * it. Its window-style members only keep state: WindowState is stored, Show does nothing, Activate
 * returns false, and Closed handlers are kept in a private delegate.
 */
using FennoLin.VMux.Infrastructure.Interfaces;

using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoLin.VMux.Infrastructure.Models.Devices.Views
{
    /// <summary>
    /// Interaction logic for ValvanexDeviceConfigView.xaml
    /// </summary>
    public partial class ValvanexDeviceConfigView : UserControl, IValvanexConfigView
    {
        #region IView - Implementation
         /// <summary>
         /// Explicit IView member that passes straight through to the control's own DataContext.
         /// </summary>
         object IView.DataContext
        {
            get => this.DataContext;

            set => this.DataContext = value;
        }
        #endregion

        #region IWindow Member

        private WindowState _windowState;

        /// <summary>
        /// Gets or sets the window state of the device Valvanex view
        /// </summary>
        public WindowState WindowState
        {
            get => this._windowState;

            set => this._windowState = value;
        }

        private EventHandler? _closed;
        /// <summary>
        ///  Event Closed
        /// </summary>
        public event EventHandler? Closed
        {
            add => this._closed += value;
            remove => this._closed -= value;
        }

        public void Show()
        {
        }

        /// <summary>
        /// Always reports that the view was not activated.
        /// </summary>
        public bool Activate()
        {
            return false;
        }
        #endregion

        public ValvanexDeviceConfigView()
        {
            this.InitializeComponent();
        }
    }
}
