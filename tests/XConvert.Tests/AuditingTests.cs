/*
 * Tests Auditing against the stub CFR database, a temp file that each test instance creates and
 * Dispose deletes. LogConversion installs a fresh CFRUtility as the shared static, audits one
 * conversion record and returns the file's lines. The other tests cover the history header, the
 * stored Xcalibur data path and the helpers.
 */
using System;
using System.IO;
using ThermoFisher.Foundation.Auditing.CFRDBResources;
using ThermoFisher.Foundation.FConvert;
using XConvert.Classes;
using Xunit;

namespace XConvert.Tests
{
    public class AuditingTests : IDisposable
    {
        private readonly string database = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(database);
        }

        private string[] LogConversion(string databasePath, string error)
        {
            FileConvertSessionData.ObjCfrUtility = new CFRUtility(databasePath);
            FConvertRecord record = new FConvertRecord
            {
                RecordDestinationPath = "out",
                RecordDestinationName = "sample.txt",
                RecordError = error,
                RecordStatus = 1,
            };

            Auditing.LogToCFRDatabase(new FileConvertSessionData(), new FConvertRecord[] { record });
            // Reads the fixture's file whatever databasePath was. GetTempFileName created it
            // empty, so a run with an empty path reads back no lines.
            return File.ReadAllLines(database);
        }

        /// <summary>
        /// The rows show where the audited name comes from. With no error it is the destination,
        /// sample.txt, while an error that names a path gives that path's file, sample.raw.
        /// </summary>
        [Theory]
        [InlineData(null, "sample.txt")]
        [InlineData("Conversion failed: /data/sample.raw", "sample.raw")]
        public void ConvertedFileIsAuditedWithItsUserAndApplication(string error, string fileName)
        {
            string[] lines = LogConversion(database, error);

            // Expected in order: event, file tracking, then history, each told apart by its first
            // tab-separated field.
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("Event", lines[0]);
            Assert.Contains("File Converter created File", lines[0]);
            Assert.Contains(fileName, lines[0]);
            Assert.StartsWith("FileTracking", lines[1]);
            Assert.Contains(Environment.UserName, lines[1]);
            Assert.Contains("XConvert", lines[1]);
            Assert.Contains(fileName, lines[1]);
            Assert.StartsWith("History", lines[2]);
            Assert.Contains(fileName, lines[2]);
        }

        [Fact]
        public void NothingIsAuditedForAnErrorWithoutFileOrAnUnconfiguredDatabase()
        {
            // An error with no file name in it audits nothing. An empty path leaves the stub
            // CFRUtility unconfigured, so its commits write nothing.
            Assert.Empty(LogConversion(database, "Conversion failed"));
            Assert.Empty(LogConversion(string.Empty, null));
        }

        [Fact]
        public void AuditingCommonInfoFillsTheHistoryRecord()
        {
            DBHistoryRecord history = new DBHistoryRecord();
            Auditing.GetAuditingCommonInfo(new FileConvertSessionData(), ref history);

            Assert.Equal(Environment.UserName, history.UserName);
            Assert.Equal(Environment.MachineName, history.ComputerName);
            Assert.Equal("XConvert", history.ApplicationName);
            Assert.Equal("CXConvertDlg", history.UserData1);
        }

        [Fact]
        public void XcaliburDataPathIsTheProgramDataFolderAndIsStored()
        {
            string path = string.Empty;

            Assert.True(Auditing.GetXcaliburDataPath(ref path));
            // Expected value: the base directory with its trailing separator trimmed, plus a
            // literal backslash and Data. The same string must be stored as DataFolders under the
            // Xcalibur settings key.
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + "\\Data", path);
            Assert.Equal(path, ThermoFisher.Foundation.Configuration.PlatformRegistry.GetCurrentUserRegistryKey(
                ThermoFisher.Foundation.Configuration.AuditingCurrentUserRegistryKey.XcaliburUserSettings,
                Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree).GetValue("DataFolders"));
        }

        [Fact]
        public void ConversionRecordHelpers()
        {
            FConvertRecord[] records = new FConvertRecord[] { new FConvertRecord() };
            // Growing copies the element references into a longer array. Asking for a length not
            // above the current one gives back the same array instance.
            FConvertRecord[] grown = Auditing.GrowArrayObject(records, 3);
            Assert.Equal(3, grown.Length);
            Assert.Same(records[0], grown[0]);
            Assert.Same(records, Auditing.GrowArrayObject(records, 1));

            Assert.Equal("raw", Auditing.GetFileExtension("sample.raw"));

            string folder = Path.GetTempPath();
            Assert.True(Auditing.GetSourceDir(folder));
            // A fresh GUID-named folder does not exist, so the destination check fails. The local
            // temp folder counts as not remote for either format.
            Assert.False(Auditing.GetDestinationDirectory(Path.Combine(folder, Guid.NewGuid().ToString("N"))));
            Assert.False(Auditing.IsSourceRemote(folder, "CONVERT_FORMAT_RAW_XCALIBUR"));
            Assert.False(Auditing.IsDestinationRemote(folder, "CONVERT_FORMAT_TEXT_XY"));
        }
    }
}
