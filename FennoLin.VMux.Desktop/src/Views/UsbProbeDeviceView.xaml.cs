using System.Windows.Controls;
using FennoLin.VMux.Infrastructure.Interfaces;

namespace FennoLin.VMux.Desktop.Views
{
    /// <summary>
    /// Interaction logic for UsbProbeDeviceView.xaml
    /// </summary>
    public partial class UsbProbeDeviceView : UserControl, IUsbProbeDeviceView
    {
        public UsbProbeDeviceView()
        {
            InitializeComponent();
        }
    }
}
