/*
 * Returns the BLE view registered under a given name in a Prism region, creating it on first
 * request. An existing view is taken from the region. For the four known names, a new instance is
 * resolved from the service locator and added to the region under that same name, so later calls
 * find it there. Any other name throws.
 */
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Properties;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using System;

namespace FennoLin.VMux.Infrastructure.Models.Channels.ViewModels
{
    public class BleViewFactory
    {
        public static IView GetView(IRegion region, string viewName)
        {
            // A view already added under this name is returned as is, so repeated calls reuse one
            // instance per region.
            IView view = (IView)region.GetView(viewName);
            if (view != null)
                return view;
            switch (viewName)
            {
                case "BleBlueGigaView":
                    view = ServiceLocator.Current.GetInstance<IBleBlueGigaView>();
                    region.Add(view, "BleBlueGigaView");
                    break;
                case "BleBlueGigaConfigView":
                    view = ServiceLocator.Current.GetInstance<IBleBlueGigaConfigView>();
                    region.Add(view, "BleBlueGigaConfigView");
                    break;
                case "BleWinConfigView":
                    view = ServiceLocator.Current.GetInstance<IBleWinConfigView>();
                    region.Add(view, "BleWinConfigView");
                    break;
                case "BleWinView":
                    view = ServiceLocator.Current.GetInstance<IBleWinView>();
                    region.Add(view, "BleWinView");
                    break;
                default:
                    // Unknown names fail here even when the region is empty, with a message built
                    // from localized resource strings around the requested name.
                    throw new NotSupportedException(Resources.ViewName + " " + viewName + " " + Resources.IsNotSupported);
            }

            return view;
        }
    }
}
