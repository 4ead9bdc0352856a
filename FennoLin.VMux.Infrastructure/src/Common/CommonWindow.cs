/*
 * Base window with protected handlers for derived windows to attach. Escape and the bound command
 * minimize the window. The title handlers minimize it, toggle maximize or close it. A size grip
 * resizes it by hand within its limits.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace FennoLin.VMux.Infrastructure.Common
{
    /// <summary>
    /// Base class for windows
    /// </summary>
    public class CommonWindow : Window
    {
        /// <summary>
        /// Minimizes on ESC key press
        /// </summary>
        protected void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The bound command is always executable, so its Executed handler always runs.
        /// </summary>
        protected void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        protected void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        #region Resize

        protected void OnSizeGripThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            // Marks the drag start as handled so it doesn't route further up the tree.
            e.Handled = true;
        }

        protected void OnSizeGripThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The new size is the current size plus the drag change; for example, Width 400 with
            // HorizontalChange 25 gives 425.
            var nWidth = double.IsPositiveInfinity(e.HorizontalChange) ? this.Width - e.HorizontalChange : this.Width + e.HorizontalChange;
            var nHeight = double.IsPositiveInfinity(e.VerticalChange) ? this.Height - e.VerticalChange : this.Height + e.VerticalChange;

            // Both bounds are strict and no clamping happens. A value equal to MinWidth or
            // MaxWidth is dropped and the size stays unchanged, so with MinWidth 300, a result of
            // 300 is ignored.
            if (nWidth > this.MinWidth && nWidth < this.MaxWidth)
                this.Width = nWidth;
            if (nHeight > this.MinHeight && nHeight < this.MaxHeight)
                this.Height = nHeight;
        }

        #endregion


        #region Title Settings

        protected void OnMinimize(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        protected void OnMinMax(object sender, RoutedEventArgs e)
        {
            // Anything other than Normal, including Minimized, goes to Normal. Only Normal goes to
            // Maximized.
            this.WindowState = this.WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
        }

        /// <summary>
        /// Virtual so derived windows can change what the close button does.
        /// </summary>
        protected virtual void OnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
