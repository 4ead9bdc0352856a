using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FennoLin.VMux.Infrastructure.Interfaces;

namespace FennoLin.VMux.Desktop.Views
{
    /// <summary>
    /// Interaction logic for ValvanexDeviceView.xaml
    /// </summary>
    public partial class ValvanexDeviceView : UserControl, IValvanexDeviceView
    {
        public ValvanexDeviceView()
        {
            InitializeComponent();
        }

        private void ListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // for deselecting by user if click on the blank area of the list box
            var t = VisualTreeHelper.HitTest(this, e.GetPosition(this)).GetType();
            if (t == typeof(ListViewItem))
            {
                return;
            }

            ValvanexListView.UnselectAll();
        }
    }
}
