/*
 * Code-behind for a WPF user control that serves as IBleWinView: it keeps a WindowState value in a
 * field without applying it, rejects Show and Activate with NotSupportedException, and forwards
 * the IView data context to its own DataContext. A left click whose hit-tested element is not
 * exactly a ListViewItem clears the selection of BtListView.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Desktop.Properties;

namespace FennoLin.VMux.Desktop.Views
{
    /// <summary>
    /// Interaction logic for BleWinView.xaml
    /// </summary>
    public partial class BleWinView : UserControl, IBleWinView
    {
        WindowState _windowState;

        public BleWinView()
        {
            InitializeComponent();
        }

        public WindowState WindowState
        {
            get => _windowState;
            set => _windowState = value;
        }

        public void Show()
        {
            throw new NotSupportedException();
        }

        public bool Activate()
        {
            throw new NotSupportedException();
        }

        public event EventHandler Closed;

        private void ListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // for deselecting by user if click on the blank area of the list box
            var t = VisualTreeHelper.HitTest(this, e.GetPosition(this)).GetType();
            // The comparison is on the exact runtime type of the element hit at the click point,
            // so any other element found there, including one inside an item, leads to
            // UnselectAll.
            if (t == typeof(ListViewItem))
            {
                return;
            }

            BtListView.UnselectAll();
         }

        #region IView

        object IView.DataContext { get => this.DataContext; set => this.DataContext = value; }

        #endregion
    }
}
