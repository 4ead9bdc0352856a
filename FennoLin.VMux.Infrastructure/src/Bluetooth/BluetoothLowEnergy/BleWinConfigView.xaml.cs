/*
 * Code-behind whose constructor only builds the XAML-defined content; BleWinViewModel.LoadView
 * later sets its DataContext and activates it.
 */
using System.Windows;
using System.Windows.Controls;
using FennoLin.VMux.Infrastructure.Models.Channels.ViewModels;

namespace FennoLin.VMux.Infrastructure.Bluetooth.BluetoothLowEnergy
{
	/// <summary>
	/// Interaction logic for BleWinConfigView.xaml
	/// </summary>
	public partial class BleWinConfigView
	{
		public BleWinConfigView()
		{
			InitializeComponent();
		}
	}
}
