namespace FennoLin.VMux.Tests
{
    using System;
    using System.Collections.ObjectModel;
    using FennoLin.VMux.Core.Interfaces;
    using FennoLin.VMux.Desktop.ViewModels;
    using FennoLin.VMux.Infrastructure.Interfaces;
    using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
    using FennoLin.VMux.Infrastructure.Common;
    using Xunit;

    // The shell's test, kept apart while ShellViewModel waits for ComportMonitorEventType.None.
    public partial class DesktopTests
    {
        [Fact]
        public void ShellUpdatesTheChannelsThroughTheExecutorAndShowsTheTrialDays()
        {
            var executor = Fake<IVirtualMuxExecutor>.Create(("get_Devices", new ObservableCollection<IDevice> { Fake<IDevice>.Create().Object }));
            var validation = Fake<IValidationHelper>.Create(("get_TrialDaysVisible", true), ("get_TrialDays", 12));
            var shell = new ShellViewModel(executor.Object, FakeSettings().Object, Fake<IDialogService>.Create().Object, null, null, null, null,
                Fake<IComportRepository>.Create().Object, validation.Object);

            ((EventHandler<bool>)validation.Last("add_TrialDaysVisibleChangedEvent")[0])(validation.Object, true);
            Assert.True(shell.UpdateChannelsCommand.CanExecute(null));
            shell.UpdateChannelsCommand.Execute(null);

            Assert.Equal(("12", true), (shell.TrialDays, shell.IsBuyButtonVisible));
            Assert.NotNull(executor.Last("UpdateChannels"));
        }
    }
}
