using System.Windows.Controls;
using FennoLin.VMux.Infrastructure.Interfaces;

namespace FennoLin.VMux.Desktop.Views
{
    /// <summary>
    /// Interaction logic for FischerDeviceView.xaml
    /// </summary>
    public partial class FischerDeviceView : UserControl, IFischerDeviceView
    {
        public FischerDeviceView()
        {
            InitializeComponent();
        }
    }
}
