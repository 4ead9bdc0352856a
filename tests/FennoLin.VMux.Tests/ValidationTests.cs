namespace FennoLin.VMux.Tests
{
    using System;
    using System.IO;
    using FennoLin.VMux.Infrastructure.Validation;
    using Xunit;

    /// <summary>
    /// The licence and the trial.
    /// </summary>
    public class ValidationTests
    {
        [Theory]
        [InlineData(10, 20, true)]
        [InlineData(31, 0, false)]
        public void WithoutTheDongleATrialCountsFromTheFolderCreation(int daysAgo, int trialDays, bool saveIsActive)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vmux" + Guid.NewGuid())).FullName;
            Directory.SetCreationTime(folder, DateTime.Now.Date.AddDays(-daysAgo));
            var current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                var validation = new ValidationHelper();

                Assert.False(validation.LicenseFileAvailable);
                Assert.True(validation.TrialDaysVisible);
                Assert.Equal(trialDays, validation.TrialDays);
                Assert.Equal(saveIsActive, validation.SaveIsActive);
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
        }
    }
}
