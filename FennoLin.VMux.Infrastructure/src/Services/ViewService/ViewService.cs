namespace FennoLin.VMux.Infrastructure.Services.ViewService
{
	using System;
	using System.Windows;
	using Microsoft.Practices.Prism.Regions;
	using Microsoft.Practices.ServiceLocation;
	using FennoLin.VMux.Infrastructure.Interfaces;

	/// <summary>
	/// View service class, that has main regions for initializing.
	/// </summary>
	public class ViewService : IViewService
    {
		/// <summary>
		/// The main regio manager.
		/// </summary>
		private readonly IRegionManager regionManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="ViewService"/> class.
		/// </summary>
		/// <param name="regionManager">The region manager.</param>
		public ViewService(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

		/// <summary>
		/// Initializes and activates the view in the given region.
		/// </summary>
		/// <typeparam name="TView">The type of a view model.</typeparam>
		/// <param name="viewName">Name of the view.</param>
		/// <param name="regionName">Name of the region.</param>
		/// <returns>View instance.</returns>
		/// <exception cref="NullReferenceException"></exception>
		public TView InitializeView<TView>(string viewName, string regionName)
		{
			// A null region from the lookup becomes a NullReferenceException with a readable
			// message.
			IRegion region = this.regionManager.Regions[regionName] ?? throw new NullReferenceException("Region name is not registered to region manager");

			// The view is looked up by name first, so repeated calls reuse and reactivate the
			// existing instance instead of adding a duplicate. The cast throws if another type is
			// registered under this name.
			TView viewInstance = (TView)region.GetView(viewName);
			if (viewInstance == null)
			{
				viewInstance = ServiceLocator.Current.GetInstance<TView>();
				// The view is added under viewName so that the GetView lookup above finds it on
				// later calls.
				region.Add(viewInstance, viewName);
			}

			region.Activate(viewInstance);

			return viewInstance;
		}

        /// <summary>
        /// Removes the detail or configuration view from main regions
        /// and initializes the basic view.
        /// </summary>
        /// <typeparam name="TView"></typeparam>
        /// <param name="removableViewName"></param>
        /// <param name="activateViewName"></param>
        /// <param name="regionName"></param>
        public void RemoveDetailOrConfigView<TView>(string removableViewName, string activateViewName, string regionName)
        {
            IRegion region = this.regionManager.Regions[regionName] ?? throw new NullReferenceException("Region name is not registered to region manager");

            // A view that is not present is ignored, and no error is raised.
            object removableViewInstance = region.GetView(removableViewName);
            if (removableViewInstance != null)
            {
                region.Remove(removableViewInstance);
            }

            // The container is asked for a new view only when the region holds none under
            // activateViewName.
            object activateViewInstance = region.GetView(activateViewName);
            if (activateViewInstance == null)
            {
                activateViewInstance = ServiceLocator.Current.GetInstance<TView>();
                region.Add(activateViewInstance);
            }

            region.Activate(activateViewInstance);
        }
    }
}
