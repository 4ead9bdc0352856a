// Stands in for GongSolutions.Wpf.DragDrop (the drop-target interface, the drop information it is handed, and the
// attached properties that make an ItemsControl a drag source and a drop target calling its drop handler).
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Handles a drag over and a drop on a list.
    /// </summary>
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    /// <summary>
    /// What a drop handler is told: the dragged item, the target list and the insert index.
    /// </summary>
    public interface IDropInfo
    {
        object Data { get; }

        IEnumerable TargetCollection { get; }

        int InsertIndex { get; }

        DragDropEffects Effects { get; set; }

        Type DropTargetAdorner { get; set; }
    }

    /// <summary>
    /// The adorners a handler can choose.
    /// </summary>
    public static class DropTargetAdorners
    {
        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    /// <summary>
    /// Marks the insert position; drawn by nothing here.
    /// </summary>
    public class DropTargetInsertionAdorner
    {
    }

    /// <summary>
    /// A pressed item is dragged once the mouse has moved past the system drag distance; on a drop target the
    /// handler is asked with the dragged item, the target list and the insert index under the mouse, and drops
    /// only when its DragOver allowed an effect.
    /// </summary>
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        private const string Format = "GongSolutions.Wpf.DragDrop";
        private static object _pressedItem;
        private static Point _pressedAt;

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);
        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var list = (ItemsControl)d;
            list.PreviewMouseLeftButtonDown -= OnPressed;
            list.PreviewMouseMove -= OnMouseMove;
            if ((bool)e.NewValue)
            {
                list.PreviewMouseLeftButtonDown += OnPressed;
                list.PreviewMouseMove += OnMouseMove;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var list = (ItemsControl)d;
            list.AllowDrop = (bool)e.NewValue;
            list.DragOver -= OnDragOver;
            list.Drop -= OnDrop;
            if ((bool)e.NewValue)
            {
                list.DragOver += OnDragOver;
                list.Drop += OnDrop;
            }
        }

        private static void OnPressed(object sender, MouseButtonEventArgs e)
        {
            var list = (ItemsControl)sender;
            var container = ContainerUnder(list, e.OriginalSource);
            _pressedItem = container == null ? null : list.ItemContainerGenerator.ItemFromContainer(container);
            _pressedAt = e.GetPosition(list);
        }

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            var list = (ItemsControl)sender;
            var moved = e.GetPosition(list) - _pressedAt;
            if (_pressedItem == null || e.LeftButton != MouseButtonState.Pressed
                || (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance))
            {
                return;
            }

            var item = _pressedItem;
            _pressedItem = null;
            System.Windows.DragDrop.DoDragDrop(list, new DataObject(Format, item), DragDropEffects.Move);
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var dropInfo = AskHandler(sender, e);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var dropInfo = AskHandler(sender, e);
            if (dropInfo.Effects != DragDropEffects.None)
            {
                GetDropHandler((UIElement)sender).Drop(dropInfo);
            }

            e.Handled = true;
        }

        // Calls the handler's DragOver with the drop information; without a handler or our data no effect is allowed.
        private static DropInfo AskHandler(object sender, DragEventArgs e)
        {
            var list = (ItemsControl)sender;
            var container = ContainerUnder(list, e.OriginalSource);
            var index = container == null ? list.Items.Count : list.ItemContainerGenerator.IndexFromContainer(container);
            // The lower half of an item inserts after it.
            if (container is FrameworkElement element && e.GetPosition(element).Y > element.ActualHeight / 2)
            {
                index++;
            }

            var dropInfo = new DropInfo { Data = e.Data.GetData(Format), TargetCollection = list.ItemsSource, InsertIndex = index };
            var handler = GetDropHandler(list);
            if (handler != null && dropInfo.Data != null)
            {
                handler.DragOver(dropInfo);
            }

            return dropInfo;
        }

        private static DependencyObject ContainerUnder(ItemsControl list, object source) =>
            source is DependencyObject element ? list.ContainerFromElement(element) : null;

        /// <summary>
        /// The drop information handed to a handler.
        /// </summary>
        private class DropInfo : IDropInfo
        {
            public object Data { get; set; }
            public IEnumerable TargetCollection { get; set; }
            public int InsertIndex { get; set; }
            public DragDropEffects Effects { get; set; }
            public Type DropTargetAdorner { get; set; }
        }
    }
}
