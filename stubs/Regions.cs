// Stands in for Prism 5's Microsoft.Practices.Prism.Regions (region manager; single-active regions holding views).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Holds the named regions.
    /// </summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    /// <summary>
    /// The regions by name.
    /// </summary>
    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    /// <summary>
    /// A region holding views, one of them active.
    /// </summary>
    public interface IRegion
    {
        IEnumerable<object> ActiveViews { get; }

        void Add(object view);

        void Add(object view, string viewName);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);

        object GetView(string viewName);
    }

    /// <summary>
    /// Holds the regions; its RegionName attached property shows a region in a ContentControl.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public IRegionCollection Regions { get; } = new RegionCollection();

        public static void SetRegionName(DependencyObject target, string regionName) => target.SetValue(RegionNameProperty, regionName);

        public static string GetRegionName(DependencyObject target) => (string)target.GetValue(RegionNameProperty);

        // A ContentControl that names a region shows that region's active view.
        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (target is ContentControl control && ServiceLocator.Current.GetInstance<IRegionManager>().Regions[(string)e.NewValue] is Region region)
            {
                region.ActiveViewChanged += () => control.Content = region.ActiveViews.FirstOrDefault();
            }
        }

        /// <summary>
        /// A region comes into being when first asked for, by the shell's RegionName or by a view model.
        /// </summary>
        private class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

            public IRegion this[string regionName]
            {
                get
                {
                    lock (_regions)
                    {
                        if (!_regions.TryGetValue(regionName, out IRegion region))
                        {
                            region = new Region();
                            _regions.Add(regionName, region);
                        }
                        return region;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A region with one active view.
    /// </summary>
    public class Region : IRegion
    {
        private readonly List<object> _views = new List<object>();
        private readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        private object _activeView;

        internal event Action ActiveViewChanged;

        public IEnumerable<object> ActiveViews => _activeView == null ? new object[0] : new[] { _activeView };

        public void Add(object view)
        {
            Add(view, null);
        }

        public void Add(object view, string viewName)
        {
            if (_views.Contains(view) || (viewName != null && _names.ContainsKey(viewName)))
            {
                throw new InvalidOperationException("The region already contains this view or view name.");
            }
            _views.Add(view);
            if (viewName != null)
            {
                _names.Add(viewName, view);
            }
        }

        public void Remove(object view)
        {
            Deactivate(view);
            _views.Remove(view);
            foreach (var name in new List<string>(_names.Keys))
            {
                if (_names[name] == view)
                {
                    _names.Remove(name);
                }
            }
        }

        public void Activate(object view)
        {
            CheckContains(view);
            _activeView = view;
            ActiveViewChanged?.Invoke();
        }

        public void Deactivate(object view)
        {
            CheckContains(view);
            if (_activeView == view)
            {
                _activeView = null;
                ActiveViewChanged?.Invoke();
            }
        }

        public object GetView(string viewName)
        {
            return _names.TryGetValue(viewName, out object view) ? view : null;
        }

        private void CheckContains(object view)
        {
            if (!_views.Contains(view))
            {
                throw new ArgumentException("The region does not contain the specified view.", nameof(view));
            }
        }
    }
}
