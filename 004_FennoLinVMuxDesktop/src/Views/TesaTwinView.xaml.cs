using System.Windows.Controls;
using FennoLin.VMux.Infrastructure.Interfaces;

namespace FennoLin.VMux.Desktop.Views
{
    public partial class TesaTwinView : UserControl, ITesaTwinDeviceView
    {
        public TesaTwinView()
        {
            InitializeComponent();
        }
    }
}
