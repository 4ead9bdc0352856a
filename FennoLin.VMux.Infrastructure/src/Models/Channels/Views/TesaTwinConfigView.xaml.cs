/*
 * Keeps the message list scrolled to its newest entry: once loaded, the view listens to the view
 * model's Messages collection and, after each change, scrolls to the last item when more than five
 * are shown.
 */
using System.Windows;
using System.Windows.Controls;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels.ViewModels;

namespace FennoLin.VMux.Infrastructure.Models.Channels.Views
{
    /// <summary>
    /// Interaction logic for TesaTwinConfigView.xaml
    /// </summary>
    public partial class TesaTwinConfigView : ITesaTwinConfigView
    {
        public TesaTwinConfigView()
        {
            InitializeComponent();
            // DataContext is read only when Loaded fires, so a view model assigned after that is
            // never hooked.
            Loaded += TesaTwinConfigView_Loaded;

        }

        private void TesaTwinConfigView_Loaded(object sender, RoutedEventArgs e)
        {
            if(DataContext is TesaTwinConfigViewModel vm)
            {
                vm.Messages.CollectionChanged += Messages_CollectionChanged;
            }
        }

        private void Messages_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The count comes from the ListView's own Items. Up to five entries nothing scrolls;
            // the sixth message is the first to trigger scrolling.
            if (MessageListView.Items.Count > 5)
            {
                // Invoke runs the scroll synchronously on the UI thread, so changes raised from
                // another thread can still touch the control.
                Application.Current.Dispatcher.Invoke((System.Action)MessageListView_ScrollIntoView);
            }
        }

        private void MessageListView_ScrollIntoView()
        {
            MessageListView.ScrollIntoView(MessageListView.Items[MessageListView.Items.Count - 1]);
        }
    }
}
