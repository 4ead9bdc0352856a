using System.Windows.Controls;
using FennoLin.VMux.Infrastructure.Interfaces;

namespace FennoLin.VMux.Desktop.Views
{
    /// <summary>
    /// Interaction logic for MahrDeviceView.xaml
    /// </summary>
    public partial class MahrDeviceView : UserControl, IMahrDeviceView
    {
        public MahrDeviceView()
        {
            InitializeComponent();
        }
    }
}
