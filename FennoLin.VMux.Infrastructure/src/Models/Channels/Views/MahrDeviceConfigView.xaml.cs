using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FennoLin.VMux.Infrastructure.Interfaces;

namespace FennoLin.VMux.Infrastructure.Models.Channels.Views
{
    /// <summary>
    /// Interaction logic for MahrDeviceConfigView.xaml
    /// </summary>
    public partial class MahrDeviceConfigView : IMahrDeviceConfigView
    {
        public MahrDeviceConfigView()
        {
            InitializeComponent();
        }

        #region Selection

        /// <summary>
        /// A click on the channel list clears its whole selection unless the hit lands inside a
        /// ListViewItem.
        /// </summary>
        private void ListViewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HitTestResult result = VisualTreeHelper.HitTest(this, e.GetPosition(this));

            if (ItemsControl.ContainerFromElement(MahrChannelListView, result.VisualHit) is ListViewItem)
            {
                return;
            }

            MahrChannelListView.UnselectAll();
        }

        #endregion
    }
}
