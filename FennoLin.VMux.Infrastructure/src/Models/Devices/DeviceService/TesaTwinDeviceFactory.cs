/*
 * Shows a wizard view in the "DeviceDetailRegion" of the Prism region manager, and takes it out
 * again when its view model raises CancelAction. Build deactivates the currently active view,
 * reuses or adds the wizard view under its interface name, wires the cancel handler and activates
 * the view. The cancel handler unhooks itself, then deactivates and removes whichever view is
 * active.
 */
using System.Linq;
using System.Text.Json;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Devices.ViewModels;
using FennoLin.VMux.Infrastructure.Models.Devices.Views;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;

public class TesaTwinDeviceFactory : ITesaTwinDeviceFactory
{
    private readonly IRegionManager _regionManager;
    private readonly IUnityContainer _container;
    private readonly IVirtualMuxExecutor _virtualMuxExecutor;
    private readonly IAppSettings _appSettings;
    private readonly IPortFactory _portFactory;
    private readonly IEventAggregator _eventAggregator;

    private TesaTwinDeviceFactoryViewModel _viewModel;

    /// <summary>
    /// The constructor registers the view and view model types with the container, so Build can
    /// resolve them. Building this factory must therefore come before any Build call.
    /// </summary>
    public TesaTwinDeviceFactory(IRegionManager regionManager, IUnityContainer container,
        IVirtualMuxExecutor virtualMuxExecutor, IPortFactory portFactory, IEventAggregator eventAggregator)
    {
        _regionManager = regionManager;
        _container = container;
        _virtualMuxExecutor = virtualMuxExecutor;
        _portFactory = portFactory;
        _eventAggregator = eventAggregator;

        //register viewmodel
        container.RegisterType<TesaTwinDeviceFactoryViewModel>();

        container.RegisterType<ITesaTwinDeviceFactoryView, TesaTwinDeviceFactoryView>();
    }

    /// <summary>
    /// Inits the detail region, sends the device wizard to the detailed region and switch to the window.
    /// </summary>
    public void Build()
    {
        //show detailed region
        var region = _regionManager.Regions["DeviceDetailRegion"];

        // Only the first active view is deactivated; any other active views stay active.
        var lastIViews = region.ActiveViews.FirstOrDefault();

        //deactivate active views
        if (lastIViews != null) region.Deactivate(lastIViews);

        //resolve iview detailinfo view to child if null
        if (region.GetView(nameof(ITesaTwinDeviceFactoryView)) is not ITesaTwinDeviceFactoryView view)
        {
            // The view is added under the interface name, so the next Build finds it with GetView
            // and reuses it instead of adding a second one.
            view = _container.Resolve<ITesaTwinDeviceFactoryView>();
            region.Add(view, nameof(ITesaTwinDeviceFactoryView));
        }

        // The cast assumes the view's DataContext is a TesaTwinDeviceFactoryViewModel. Any other
        // type throws InvalidCastException here.
        _viewModel = (TesaTwinDeviceFactoryViewModel) view.DataContext;
        // Removing the handler before adding it leaves exactly one subscription when Build runs
        // again on a reused view model, so cancel is handled once.
        _viewModel.CancelAction -= OnCancelAction;
        _viewModel.CancelAction += OnCancelAction;

        //activate selected (new resolved) childview
        region.Activate(view);
    }

    private void OnCancelAction()
    {
        // The handler unhooks itself, so CancelAction does nothing more until Build wires it
        // again.
        _viewModel.CancelAction -= OnCancelAction;

        var region = _regionManager.Regions["DeviceDetailRegion"];
        var lastIViews = region.ActiveViews.FirstOrDefault();

        if (lastIViews == null) return;
        //deactivate views

        region.Deactivate(lastIViews);
        // Removing the view, not just deactivating it, makes GetView return null next time, so the
        // next Build resolves a fresh view and view model.
        region.Remove(lastIViews);
    }

    public void Recover(JsonElement root)
    {
        MessageLogger<TesaTwinDeviceFactory>.LogWarning("Recovery method not implemented yet.");
    }
}
