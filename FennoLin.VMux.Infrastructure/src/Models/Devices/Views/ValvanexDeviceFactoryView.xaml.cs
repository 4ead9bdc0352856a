/*
 * Shows the Valvanex factory list with the given view model as its DataContext, and clears the
 * list selection when a left click hits anything other than a ListViewItem.
 */
using FennoLin.VMux.Infrastructure.Models.Devices.ViewModels;

using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FennoLin.VMux.Infrastructure.Models.Devices.Views
{
    /// <summary>
    /// Interaction logic for ValvanexDeviceFactoryView.xaml
    /// </summary>
    public partial class ValvanexDeviceFactoryView : UserControl, IValvanexDeviceFactoryView
    {
        /// <summary>
        /// The interface exposes the DataContext read-only.
        /// </summary>
        object IValvanexDeviceFactoryView.DataContext => this.DataContext;

        public ValvanexDeviceFactoryView(ValvanexDeviceFactoryViewModel vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }

        private void ValvanexListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var hit = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            // The hit must be exactly a ListViewItem, so subclasses also clear the selection.
            if (hit.GetType() == typeof(ListViewItem))
            {
                return;
            }
            ValvanexListView.UnselectAll();
        }
    }
}
