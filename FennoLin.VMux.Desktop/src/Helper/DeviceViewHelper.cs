using System;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace FennoLin.VMux.Desktop.Helper
{
    /// <summary>
    /// A device type's detail view: the one the region holds under the name the config view models use, else a new one added under it.
    /// </summary>
    public class DeviceViewHelper : IDeviceViewHelper
    {
        private readonly IRegionManager _regionManager;

        public DeviceViewHelper(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public object GetView(ParserTypes deviceType)
        {
            switch (deviceType)
            {
                case ParserTypes.Valvanex:
                    return GetView<IValvanexDeviceView>(EuroMuxGlobals.ValvanexMuxView);
                case ParserTypes.BleWin:
                    return GetView<IBleWinView>(BleGlobals.BleWinView);
                case ParserTypes.Mahr:
                    return GetView<IMahrDeviceView>(MahrGlobals.MahrDeviceView);
                case ParserTypes.Fischer:
                    return GetView<IFischerDeviceView>(FischerGlobals.FischerView);
                case ParserTypes.TesaTwin:
                    return GetView<ITesaTwinDeviceView>("TwinTesaView");
                case ParserTypes.UsbDevice:
                    return GetView<IUsbProbeDeviceView>(PeterHirtGlobals.PeterHirtDeviceView);
                default:
                    throw new NotSupportedException(deviceType.ToString());
            }
        }

        private object GetView<TView>(string viewName)
        {
            var region = _regionManager.Regions["DeviceDetailRegion"];
            var view = region.GetView(viewName);

            if (view == null)
            {
                view = ServiceLocator.Current.GetInstance<TView>();
                region.Add(view, viewName);
            }

            return view;
        }
    }
}
