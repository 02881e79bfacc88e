/*
 * Each test instance gets a fresh temp folder holding sample.raw, with the text scan 1, and an
 * empty out folder. Run starts the built assembly under mono in a given working directory, with
 * HOME set to that folder, and returns its standard output. The tests check that output and which
 * files appear.
 */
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

        private string Run(string workingDirectory, string arguments, string program = null)
        {
            // program defaults to the referenced XConvert assembly. The path is quoted so that
            // folders with spaces in their names survive.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + (program ?? typeof(CommandLineParser).Assembly.Location) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = workingDirectory,
            };
            start.EnvironmentVariables["HOME"] = folder;
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before waiting, so a full output pipe cannot block the
                // child while the test waits for it to exit.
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
            // The stub converter copies bytes, so the text file holds the source's content
            // unchanged.
            Assert.Equal("scan 1", File.ReadAllText(Path.Combine(folder, "out", "sample.txt")));
        }

        [Fact]
        public void ConversionIsAuditedWhenTheCfrDatabaseIsConfigured()
        {
            string program = Path.Combine(folder, "program");
            Directory.CreateDirectory(program);
            // The build output is copied to a private folder, so editing the config here leaves
            // the shared copy alone for other tests.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(typeof(CommandLineParser).Assembly.Location)))
            {
                File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
            }

            string config = Path.Combine(program, "XConvert.exe.config");
            string database = Path.Combine(folder, "cfr.db");
            // Relies on the shipped config holding an empty value="" attribute; every such
            // attribute is replaced with the database path.
            File.WriteAllText(config, File.ReadAllText(config).Replace("value=\"\"", "value=\"" + database + "\""));

            // sample.raw and out are relative and resolve against the working directory, folder.
            Run(folder, "/sl /dt sample.raw /o out", Path.Combine(program, "XConvert.exe"));

            Assert.Contains("File Converter created File", File.ReadAllText(database));
        }

        [Theory]
        [InlineData("/sl /dx sample.raw", "/dx is not supported")]
        [InlineData("/sx /dt sample.raw", "/sx is not supported")]
        [InlineData("/sl sample.raw", "source/destionation switch is not set")]
        [InlineData("/sl /dl sample.raw", "source format and destination format are same")]
        public void RefusesWrongSwitches(string arguments, string message)
        {
            Assert.Contains(message, Run(folder, arguments + " /o out"));
            Assert.Empty(Directory.GetFiles(Path.Combine(folder, "out")));
        }

        [Fact]
        public void ConvertsNothingWhenNeitherSideIsRaw()
        {
            // Per the test name, neither switch picks raw: nothing is printed and nothing is
            // written.
            Assert.Equal(string.Empty, Run(folder, "/sa /dt sample.raw /o out").Trim());
            Assert.Empty(Directory.GetFiles(Path.Combine(folder, "out")));
        }

        [Fact]
        public void BareFileNameUsesTheStoredFolder()
        {
            // With no /o, the text file lands beside the source. The second run starts from out
            // with the same bare name and still writes into folder, so the folder from the first
            // run is kept and reused.
            Run(folder, "/sl /dt sample.raw");
            Assert.True(File.Exists(Path.Combine(folder, "sample.txt")));

            File.Delete(Path.Combine(folder, "sample.txt"));
            Assert.Contains("Conversion Successfully completed", Run(Path.Combine(folder, "out"), "/sl /dt sample.raw"));
            Assert.True(File.Exists(Path.Combine(folder, "sample.txt")));
        }
    }
}
