using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace XConvert.Tests
{
    /// <summary>
    /// Runs XConvert.exe as a user does, each run with its own folder and its own registry.
    /// </summary>
    public class CommandLineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "xconvert" + Guid.NewGuid().ToString("N"));

        public CommandLineTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "out"));
            File.WriteAllText(Path.Combine(folder, "sample.raw"), "scan 1");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Run(string workingDirectory, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(CommandLineParser).Assembly.Location + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = workingDirectory,
            };
            start.EnvironmentVariables["HOME"] = folder;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void ConvertsRawToTextIntoTheOutputFolder()
        {
            string output = Run(folder, "/sl /dt " + Path.Combine(folder, "sample.raw") + " /o " + Path.Combine(folder, "out"));

            Assert.Contains("Conversion Successfully completed for source type sample.raw to destination type sample.txt", output);
            Assert.Equal("scan 1", File.ReadAllText(Path.Combine(folder, "out", "sample.txt")));
        }
    }
}
