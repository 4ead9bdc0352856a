using System.Windows.Controls;
using FennoLin.VMux.Infrastructure.Interfaces;

namespace FennoLin.VMux.Desktop.Views
{
    /// <summary>
    /// Interaction logic for TesaTwinView.xaml
    /// </summary>
    public partial class TesaTwinView : UserControl, ITesaTwinDeviceView
    {
        public TesaTwinView()
        {
            InitializeComponent();
        }
    }
}
