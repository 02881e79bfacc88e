/*
 * Provides static helpers around a file-conversion run: registry settings for the data folder, CFR
 * audit logging of converted files, and small path and array utilities. LogToCFRDatabase drives
 * the audit path: for each record it calls IsDatabaseConfigured, which refreshes the static IsCFR
 * flag, then DoLogEvent, then LogFileTrackingRecord, then a history commit. LogFileTrackingRecord
 * writes nothing when IsCFR is false, so the flag must be refreshed first. All database writes go
 * through the shared FileConvertSessionData.ObjCfrUtility object. Most methods catch only
 * XConvertException, log it through XConvertUtilityClass.LogErrors and fall through to their
 * default return value.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Security.Principal;
using Microsoft.Win32;
using ThermoFisher.Foundation.Auditing.CFRDBResources;
using ThermoFisher.Foundation.Configuration;

namespace XConvert.Classes
{
    /// <summary>
    /// Has only static members; the private constructor keeps it from being instantiated.
    /// </summary>
    public sealed class Auditing
    {
        #region Variables

        /// <summary>
        /// Process-wide result of the last database-configuration check. IsDatabaseConfigured and
        /// the IsCFR setter write it, and LogFileTrackingRecord reads it to decide whether to write
        /// anything.
        /// </summary>
        private static bool isCFR;

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the shared flag. The setter lets a caller force the value without querying the
        /// database; the next IsDatabaseConfigured call overwrites it.
        /// </summary>
        public static bool IsCFR
        {
            get
            {
                return isCFR;
            }
            set
            {
                isCFR = value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Private so that callers use the static members only.
        /// </summary>
        private Auditing()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the Xcalibur data path.
        /// </summary>
        /// <param name="path">Xcalibur data path.</param>
        /// <returns>Success or failure of retrieving Xcalibur data path.</returns>
        public static bool GetXcaliburDataPath(ref string path)
        {
            try
            {
                // Opens the per-user settings key with read/write subtree access. The key can be
                // null, in which case the first DataFolders write is skipped.
                RegistryKey key = ThermoFisher.Foundation.Configuration.PlatformRegistry.GetCurrentUserRegistryKey(
                ThermoFisher.Foundation.Configuration.AuditingCurrentUserRegistryKey.XcaliburUserSettings,
                                    RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (key != null)
                {
                    string registryNameDataFolders = "DataFolders";
                    string platFormDataFolder = string.Empty;
                    // The platform path is looked up and written here before the success check
                    // below. If the lookup returns null or empty, the stored value is just
                    // "\Data".
                    GetXcaliburPath(ref platFormDataFolder);
                    key.SetValue(registryNameDataFolders, platFormDataFolder + "\\Data");
                }

                string xcaliburPath = string.Empty;
                // Only an empty platform path makes this method return false; path keeps its
                // incoming value in that case.
                if (!GetXcaliburPath(ref xcaliburPath))
                {
                    return false;
                }
                // For example, a platform path of "C:\Platform" gives "C:\Platform\Data".
                path = xcaliburPath + "\\Data";
                // Writes the same value to DataFolders a second time. Its boolean result is
                // ignored.
                SetXcaliburDataPath(path);
            }
            catch (XConvertException ex)
            {
                XConvertUtilityClass.LogErrors("FileConverter.cs", "GetXcaliburDataPath", ex.StackTrace);
            }
            // Also reached after a caught exception, so true does not guarantee that path was set.
            return true;
        }

        /// <summary>
        /// Gets the Xcalibur path.
        /// </summary>
        /// <param name="path">The Xcalibur Data path.</param>
        /// <returns>Success or failure of retrieving the Xcalibur path.</returns>
        private static bool GetXcaliburPath(ref string path)
        {
            // Assigns the shared core program path even when it is empty, so the caller's string
            // may become null or empty.
            path = ThermoFisher.Foundation.Auditing.CommonUtil.CommonUtils.GetPlatformCoreProgramPath;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the Xcalibur data path.
        /// </summary>
        /// <param name="path">The Xcalibur Data path.</param>
        /// <returns>Success or failure of setting the Xcalibur data path.</returns>
        private static bool SetXcaliburDataPath(string path)
        {
            // Rejects a null or empty path before the registry is touched, so DataFolders is never
            // cleared through this method.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            try
            {
                RegistryKey key = ThermoFisher.Foundation.Configuration.PlatformRegistry.GetCurrentUserRegistryKey(
                    ThermoFisher.Foundation.Configuration.AuditingCurrentUserRegistryKey.XcaliburUserSettings,
                                        RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (key != null)
                {
                    // Overwrites any existing DataFolders value; nothing is written if the key
                    // could not be opened.
                    key.SetValue("DataFolders", path);
                }
            }
            catch (XConvertException ex)
            {
                XConvertUtilityClass.LogErrors("FileConverter.cs", "SetXcaliburDataPath", ex.StackTrace);
            }
            // Returns true even when the key was null or an exception was logged.
            return true;
        }

        /// <summary>
        /// Determines whether this instance is configured.
        /// </summary>
        /// <returns>A value indicating whether data base file is configured or not.</returns>
        public static bool IsDatabaseConfigured()
        {
            // Queries the CFR utility on every call and caches the answer in the shared flag.
            // ObjCfrUtility is dereferenced without a null check, so it must already exist.
            isCFR = FileConvertSessionData.ObjCfrUtility.IsConfigured();
            return isCFR;
        }

        /// <summary>
        /// Logs the file tracking record.
        /// </summary>
        /// <param name="sessionData">File converter session data.</param>
        /// <param name="sFullFilename">Full name of the file.</param>
        /// <param name="status">status of the file.</param>
        private static void LogFileTrackingRecord(FileConvertSessionData sessionData, string sFullFilename, string status)
        {
            // Skips all tracking when the flag from the last configuration check is false.
            if (!IsCFR)
            {
                return;
            }
            try
            {
                // The collection holds exactly one record per call.
                DBFileTrackingCollection objCollection = new DBFileTrackingCollection();

                // Create a file tracking record.
                DBFileTrackingRecord objFileTrackingRecord = new DBFileTrackingRecord();

                // Identity fields are copied from the session data; the remaining fields describe
                // the file itself.
                objFileTrackingRecord.UserName = sessionData.LogOnName;
                objFileTrackingRecord.UserFullName = sessionData.FullName;
                objFileTrackingRecord.ComputerName = sessionData.WorkstationName;
                objFileTrackingRecord.ApplicationName = sessionData.ApplicationName;
                objFileTrackingRecord.DataSetName = sessionData.DataSetName;

                // For "D:\Out\a.raw" this gives FileName "a.raw" and FilePath "D:\Out\", with the
                // trailing separator added.
                objFileTrackingRecord.FileName = System.IO.Path.GetFileName(sFullFilename);
                objFileTrackingRecord.FilePath = System.IO.Path.GetDirectoryName(sFullFilename) + "\\";
                objFileTrackingRecord.DateTime = DateTime.Now;
                objFileTrackingRecord.FileStatus = status;

                objCollection.Add(objFileTrackingRecord);

                // A failure adding or committing the tracking record is logged here, and execution
                // still continues to CommitAll below.
                try
                {
                    FileConvertSessionData.ObjCfrUtility.AddFileTrackingRecord(objCollection);
                    FileConvertSessionData.ObjCfrUtility.CommitFileTracking();
                }

                catch (XConvertException ex)
                {
                    XConvertUtilityClass.LogErrors("FileConverter.cs", "LogFileTrackingRecord", ex.StackTrace);
                }

                // Unlike the record's FilePath, sFilePath has no trailing separator, e.g.
                // "D:\Out".
                string sFilename = System.IO.Path.GetFileName(sFullFilename);
                string sFilePath = System.IO.Path.GetDirectoryName(sFullFilename);

                // Commits the remaining pending work for this file. An exception here is caught by
                // the outer handler.
                FileConvertSessionData.ObjCfrUtility.CommitAll(sFilename, sFilePath);
            }
            catch (XConvertException ex)
            {
                XConvertUtilityClass.LogErrors("FileConverter.cs", "LogFileTrackingRecord", ex.StackTrace);
            }
        }

        /// <summary>
        /// Do the log event.
        /// </summary>
        /// <param name="sessionData">File converter session data.</param>
        /// <param name="sEvent">The event type like file created/failed etc.</param>
        /// <param name="sUserResponse">The user response.</param>
        /// <param name="sComments">The comments.</param>
        /// <returns>A value indicating whether log event is success or not.</returns>
        private static bool DoLogEvent(FileConvertSessionData sessionData, string sEvent, string sUserResponse, string sComments)
        {
            // Stays false only if building the event record throws.
            bool isEventLogged = false;

            try
            {
                // Create an event object.
                DBEventRecord cEvent = new DBEventRecord();

                DBEventCollection objCollection = new DBEventCollection();

                cEvent.DateTime = DateTime.Now;
                cEvent.Event = sEvent;
                cEvent.UserResponse = sUserResponse;
                cEvent.Comments = sComments;
                cEvent.ApplicationName = sessionData.ApplicationName;

                objCollection.Add(cEvent);

                try
                {
                    // When no CFR utility exists, nothing is logged, but the method still reports
                    // success.
                    if (FileConvertSessionData.ObjCfrUtility != null)
                    {
                        // Passing IntPtr.Zero reverts the thread to the process identity while the
                        // event is written and committed. Undo restores the previous identity
                        // afterward.
                        WindowsImpersonationContext wic = WindowsIdentity.Impersonate(IntPtr.Zero);
                        FileConvertSessionData.ObjCfrUtility.LogSystemEvent(objCollection);
                        FileConvertSessionData.ObjCfrUtility.CommitEvent();
                        wic.Undo();
                    }
                }

                catch (XConvertException ex)
                {
                    XConvertUtilityClass.LogErrors("FileConverter.cs", "DoLogEvent", ex.StackTrace);
                }

                // Set even when the inner logging call failed and was caught, so true means the
                // record was built, not that it was stored.
                isEventLogged = true;
            }
            catch (XConvertException ex)
            {
                XConvertUtilityClass.LogErrors("FileConverter.cs", "DoLogEvent", ex.StackTrace);
            }

            return isEventLogged;
        }

        /// <summary>
        /// Log to CFR data base.
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <param name="fileConvertRecordArray">File converter record array.</param>
        public static void LogToCFRDatabase(FileConvertSessionData sessionData, ThermoFisher.Foundation.FConvert.FConvertRecord[] fileConvertRecordArray)
        {
            // A null array is ignored; an empty array simply runs no iterations.
            if (fileConvertRecordArray != null)
            {
                try
                {
                    for (int i = 0; i < fileConvertRecordArray.Length; i++)
                    {
                        ThermoFisher.Foundation.FConvert.FConvertRecord tempFileConvertRecord = fileConvertRecordArray[i];
                        // Null records are skipped. The database check runs once per record and
                        // refreshes the shared IsCFR flag each time.
                        if (tempFileConvertRecord != null && IsDatabaseConfigured())
                        {
                            StringBuilder strFileName = new StringBuilder();
                            bool exceptionLog = true;

                            // For a failed record, the logged name combines the destination folder
                            // with the last path segment of the error text.
                            if (!string.IsNullOrEmpty(tempFileConvertRecord.RecordError))
                            {
                                string error = tempFileConvertRecord.RecordError;
                                // Error text without a colon is not logged at all. For example,
                                // "Error: C:\In\x.raw" with destination "D:\Out" becomes
                                // "D:\Out\x.raw".
                                int position = error.IndexOf(":", StringComparison.CurrentCulture);
                                if (position == -1)
                                {
                                    exceptionLog = false;
                                }
                                strFileName.Append(tempFileConvertRecord.RecordDestinationPath);
                                strFileName.Append("\\");
                                strFileName.Append(System.IO.Path.GetFileName(error));
                            }
                            else
                            {
                                // Successful records use the destination folder plus the
                                // destination name, e.g. "D:\Out" and "x.cdf" give "D:\Out\x.cdf".
                                strFileName.Append(tempFileConvertRecord.RecordDestinationPath);
                                strFileName.Append("\\");
                                strFileName.Append(tempFileConvertRecord.RecordDestinationName);
                            }

                            // Writes the event, then the file tracking record with the status as
                            // text, then the history commit, in that order.
                            if (exceptionLog)
                            {
                                Auditing.DoLogEvent(sessionData, "File Converter created File", "NA", strFileName.ToString());
                                Auditing.LogFileTrackingRecord(sessionData, strFileName.ToString(), tempFileConvertRecord.RecordStatus.ToString());

                                // Log for the history.
                                string currentFile = strFileName.ToString();
                                string filePath = tempFileConvertRecord.RecordDestinationPath;

                                // History is committed with the full file name and the bare
                                // destination folder.
                                FileConvertSessionData.ObjCfrUtility.CommitHistory(currentFile, filePath);
                            }
                        }
                    }
                }
                catch (XConvertException ex)
                {
                    XConvertUtilityClass.LogErrors("FileConverter.cs", "LogToCFRDatabase", ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Gets the auditing common info.
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <param name="historyRecord">History record.</param>
        public static void GetAuditingCommonInfo(FileConvertSessionData sessionData, ref DBHistoryRecord historyRecord)
        {
            // A null record is left as is.
            if (historyRecord != null)
            {
                // Only the timestamp and identity fields come from the session. Every other field
                // gets "NA", except UserData1, which gets a fixed label.
                historyRecord.DateTime = DateTime.Now;
                historyRecord.ComputerName = sessionData.WorkstationName;
                historyRecord.UserName = sessionData.LogOnName;
                historyRecord.UserFullName = sessionData.FullName;
                historyRecord.ApplicationName = sessionData.ApplicationName;
                historyRecord.DataSetName = "NA";
                historyRecord.FileName = "NA";
                historyRecord.FilePath = "NA";
                historyRecord.InstanceName = "NA";
                historyRecord.OldRow = "NA";
                historyRecord.NewRow = "NA";
                historyRecord.ChangeType = "NA";
                historyRecord.ItemChanged = "NA";
                historyRecord.OldValue = "NA";
                historyRecord.NewValue = "NA";
                historyRecord.UserData1 = "CXConvertDlg";
                historyRecord.UserData2 = "NA";
                historyRecord.UserData3 = "NA";
                historyRecord.UserData4 = "NA";
                historyRecord.UserData5 = "NA";
            }
        }

        /// <summary>
        /// Grow array objects.
        /// </summary>
        /// <param name="oldArray">The old array.</param>
        /// <param name="newSize">The new size.</param>
        /// <returns>File converter record array.</returns>
        public static ThermoFisher.Foundation.FConvert.FConvertRecord[] GrowArrayObject(ThermoFisher.Foundation.FConvert.FConvertRecord[] oldArray, int newSize)
        {
            // Stays null when oldArray is null.
            ThermoFisher.Foundation.FConvert.FConvertRecord[] newArray = null;
            try
            {
                int count = 0;
                if (oldArray != null)
                {
                    // Never shrinks: a newSize no larger than the current length returns the same
                    // array instance.
                    if (newSize <= oldArray.Length)
                    {
                        newArray = oldArray;
                    }
                    else
                    {
                        // For example, a 2-element array grown to 5 keeps elements 0 and 1 and
                        // leaves slots 2 to 4 null.
                        newArray = new ThermoFisher.Foundation.FConvert.FConvertRecord[newSize];
                        foreach (ThermoFisher.Foundation.FConvert.FConvertRecord newArrayElement in oldArray)
                        {
                            newArray[count] = newArrayElement;
                            count++;
                        }
                    }
                }
            }
            catch (XConvertException ex)
            {
                XConvertUtilityClass.LogErrors("FileConverter.cs", "GrowArrayObject", ex.StackTrace);
            }
            return newArray;
        }

        /// <summary>
        /// Gets the file extension.
        /// </summary>
        /// <param name="sourceName">File name.</param>
        /// <returns>File extension.</returns>
        public static string GetFileExtension(string sourceName)
        {
            // Strips every dot and any surrounding spaces, e.g. "run1.raw" gives "raw". A name
            // with no extension gives an empty string.
            string fileExtension = Path.GetExtension(sourceName);
            fileExtension = fileExtension.Replace(".", "").Trim(new char[] { ' ' });
            return fileExtension;
        }

        /// <summary>
        /// Gets the destination dir.
        /// </summary>
        /// <param name="destinationPath">The destination path.</param>
        /// <returns>A value indicating whether it is destination directory or not.</returns>
        public static bool GetDestinationDirectory(string destinationPath)
        {
            bool isDirectory = false;
            try
            {
                // True only for an existing directory; a path to a file or a missing path yields
                // false.
                if (Directory.Exists(destinationPath))
                {
                    isDirectory = true;
                }
            }
            catch (XConvertException ex)
            {
                XConvertUtilityClass.LogErrors("FileConverter.cs", "GetDestDir", ex.StackTrace);
            }
            return isDirectory;
        }

        /// <summary>
        /// Gets the source dir.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <returns>A value indicating whether it is source directory or not.</returns>
        public static bool GetSourceDir(string sourcePath)
        {
            bool isDirectory = false;
            try
            {
                // Same rule as GetDestinationDirectory: only an existing directory gives true.
                if (Directory.Exists(sourcePath))
                {
                    isDirectory = true;
                }
            }
            catch (XConvertException ex)
            {
                XConvertUtilityClass.LogErrors("FileConverter.cs", "GetSourceDir", ex.StackTrace);
            }
            return isDirectory;
        }

        /// <summary>
        /// Determines whether [is destination remote] [the specified destination path].
        /// </summary>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="destinationTypeValue">The destination type.</param>
        /// <returns>A value indicating whether the destination is remote or not.</returns>
        public static bool IsDestinationRemote(string destinationPath, string destinationTypeValue)
        {
            bool isRemote = false;
            try
            {
                // Both conditions must hold: the drive must be remote and the type name must parse
                // to a known format. Enum.Parse accepts a member name or a numeric string; any
                // other value throws ArgumentException, which this catch does not handle.
                int driveType = SafeNativeMethods.GetDriveTypeMethod(destinationPath);
                if ((driveType == SafeNativeMethods.DRIVE_REMOTE) && ((ThermoFisher.Foundation.FConvert.ConvertFileFormat)Enum.Parse(typeof(ThermoFisher.Foundation.FConvert.ConvertFileFormat), destinationTypeValue)
                                != ThermoFisher.Foundation.FConvert.ConvertFileFormat.CONVERT_FORMAT_UNKNOWN))
                {
                    isRemote = true;
                }
            }
            catch (XConvertException ex)
            {
                XConvertUtilityClass.LogErrors("FileConverter.cs", "IsDestRemote", ex.StackTrace);
            }
            return isRemote;
        }

        /// <summary>
        /// Determines whether [is source remote] [the specified source path].
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="sourceTypeValue">The source type value.</param>
        /// <returns>A value indicating whether the source is remote or not.</returns>
        public static bool IsSourceRemote(string sourcePath, string sourceTypeValue)
        {
            bool isRemote = false;
            try
            {
                // Same test as IsDestinationRemote, applied to the source path and source type.
                int driveType = SafeNativeMethods.GetDriveTypeMethod(sourcePath);
                if ((driveType == SafeNativeMethods.DRIVE_REMOTE) && ((ThermoFisher.Foundation.FConvert.ConvertFileFormat)Enum.Parse(typeof(ThermoFisher.Foundation.FConvert.ConvertFileFormat), sourceTypeValue)
                        != ThermoFisher.Foundation.FConvert.ConvertFileFormat.CONVERT_FORMAT_UNKNOWN))
                {
                    isRemote = true;
                }
            }
            catch (XConvertException ex)
            {
                XConvertUtilityClass.LogErrors("FileConverter.cs", "IsSourceRemote", ex.StackTrace);
            }
            return isRemote;
        }

        /// <summary>
        /// Gets the registry key object.
        /// </summary>
        /// <returns>Registry key object.</returns>
        public static RegistryKey GetRegistryKeyObject()
        {
            // Opens the per-user settings key with read/write subtree access. It may return null,
            // and the key is not closed here, so the caller holds it.
            RegistryKey key = ThermoFisher.Foundation.Configuration.PlatformRegistry.GetCurrentUserRegistryKey(
            ThermoFisher.Foundation.Configuration.AuditingCurrentUserRegistryKey.XconvertUserSettings, RegistryKeyPermissionCheck.ReadWriteSubTree);
            return key;
        }

        #endregion
    }
}
