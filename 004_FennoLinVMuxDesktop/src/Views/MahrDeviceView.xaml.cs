using System.Windows.Controls;
using FennoLin.VMux.Infrastructure.Interfaces;

namespace FennoLin.VMux.Desktop.Views
{
    public partial class MahrDeviceView : UserControl, IMahrDeviceView
    {
        public MahrDeviceView()
        {
            InitializeComponent();
        }
    }
}
