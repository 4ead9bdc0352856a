namespace FennoLin.VMux.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using FennoLin.Common.Logger;
    using Xunit;

    /// <summary>
    /// The file logger.
    /// </summary>
    public class LoggerTests
    {
        [Fact]
        public void ErrorInfoLevelWritesInformationAndErrorsButNoVerbose()
        {
            string folder = Directory.CreateTempSubdirectory("vmux-log").FullName;
            MessageManager.Instance.EnableMessageLogs(folder, "VMuxTest", LogLevel.ErrorInfo);

            MessageLogger<LoggerTests>.Log("Run", "information line");
            MessageLogger<LoggerTests>.LogError(new InvalidOperationException("broken"), "Run", "error line");
            MessageLogger<LoggerTests>.LogVerbose("Run", "verbose line");

            string file = Directory.GetFiles(folder, "VMuxTest_*.log").Single();
            string[] lines;
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                lines = reader.ReadToEnd().Split('\n');
            }

            Assert.Contains(lines, l => l.StartsWith("(I) || ") && l.Contains("information line"));
            Assert.Contains(lines, l => l.StartsWith("(E) || ") && l.Contains("error line") && l.Contains("broken"));
            Assert.DoesNotContain(lines, l => l.Contains("verbose line"));
        }
    }
}
