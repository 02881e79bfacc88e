/*
 * Runs a single file conversion from command-line switches: /dX picks the destination format, /sX
 * the source format and /o the output folder, and any other argument is taken as the source file
 * name. PerformCommandLineProcessing parses these into one FConvertRecord. It resolves the source
 * folder, falling back to a folder remembered in the user settings key, builds the destination
 * name and path, and flags network drives. It then calls FConvertClass.FConvertDoConversion and,
 * when the result is 1, logs the record through Auditing.LogToCFRDatabase.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.AccessControl;
using Microsoft.Win32;
using ThermoFisher.Foundation.FConvert;
using ThermoFisher.Foundation.Configuration;

namespace XConvert
{
    public class CommandLineParser
    {
        #region Variables
        /// <summary>
        /// Registry value name that remembers the last source folder between runs.
        /// </summary>
        private readonly string RegistryCommandLinePath = "CmdLineSPath";
        /// <summary>
        /// Single-letter format codes that follow /d or /s. The text code is accepted only for /d.
        /// </summary>
        private readonly string _textFormat = "t";
        private readonly string _rawFormat = "l";
        private readonly string _andiFormat = "a";
        private readonly string _icisFormat = "i";
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the application has Command line arguments or not.
        /// </summary>
        public bool HasCommandLineArguments
        {
            // Element 0 is the program itself, so more than one element means at least one user
            // argument.
            get { return Environment.GetCommandLineArgs().Length > 1; }
        }
        #endregion

        #region Public method

        /// <summary>
        /// Perform CommandLine processing.
        /// </summary>
        public void PerformCommandLineProcessing()
        {
            string commandLineArgument;
            string sourceFileName = string.Empty;
            string sourcePath = string.Empty;
            string destinationPath = string.Empty;
            bool isDestinationFormat = false;
            bool isSourceFormat = false;

            // The record starts with status 0 and all remote and parsing flags cleared.
            FConvertRecord file = new FConvertRecord();
            file.RecordStatus = 0;
            file.CheckSourceRemote = false;
            file.CheckDestinationRemote = false;
            file.CheckCommandLineParsing = false;
            file.Reserved = 0;

            string[] commandLineArgumentsArray = Environment.GetCommandLineArgs();

            // Opens the settings key with an explicit rights set. It may be null, and each later
            // use checks for that.
            RegistryKey key = ThermoFisher.Foundation.Configuration.PlatformRegistry.GetCurrentUserRegistryKey(
                                ThermoFisher.Foundation.Configuration.AuditingCurrentUserRegistryKey.XconvertUserSettings, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree,
                                RegistryRights.QueryValues | RegistryRights.SetValue | RegistryRights.CreateSubKey | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions);

            // Starts at 1 to skip the program path.
            for (int i = 1; i < commandLineArgumentsArray.Length; i++)
            {
                // Arguments are lowercased and trimmed, so file names and paths are also lowercase
                // from here on.
                commandLineArgument = commandLineArgumentsArray[i].ToLower().Trim();

                // The argument must be exactly three characters long. For example, "/dl" selects
                // raw, while "/dab" is not a switch and ends up as the source file name.
                if (commandLineArgument.StartsWith("/d", StringComparison.Ordinal) && (commandLineArgument.Length == 3))
                {
                    string arg = commandLineArgument.Substring(2, 1);
                    if (string.Equals(arg, _rawFormat, StringComparison.OrdinalIgnoreCase))
                    {
                        file.RecordDestinationFormat = ConvertFileFormat.CONVERT_FORMAT_RAW_XCALIBUR;
                    } 
                    else if (string.Equals(arg, _icisFormat, StringComparison.OrdinalIgnoreCase))
                    {
                        file.RecordDestinationFormat = ConvertFileFormat.CONVERT_FORMAT_ICIS;
                    }
                    else if (string.Equals(arg, _andiFormat, StringComparison.OrdinalIgnoreCase))
                    {
                        file.RecordDestinationFormat = ConvertFileFormat.CONVERT_FORMAT_ANDI;
                    }
                    else if (string.Equals(arg, _textFormat, StringComparison.OrdinalIgnoreCase))
                    {
                        file.RecordDestinationFormat = ConvertFileFormat.CONVERT_FORMAT_TEXT_XY;
                    }
                    else 
                    {
                        // An unknown letter stops processing without converting anything.
                        Console.WriteLine(string.Format("{0} is not supported", commandLineArgument));
                        return;
                    }

                    isDestinationFormat = true;
                }
                else if (commandLineArgument.StartsWith("/s", StringComparison.Ordinal) && (commandLineArgument.Length == 3))
                {
                    // Because the length is 3, the last character is the format letter, e.g. "/sa"
                    // gives "a" for the andi format.
                    string arg = commandLineArgument.Substring(commandLineArgument.Length - 1);
                    if (string.Equals(arg, _rawFormat, StringComparison.OrdinalIgnoreCase))
                    {
                        file.RecordSourceFormat = ConvertFileFormat.CONVERT_FORMAT_RAW_XCALIBUR;
                    }
                    else if (string.Equals(arg, _icisFormat, StringComparison.OrdinalIgnoreCase))
                    {
                        file.RecordSourceFormat = ConvertFileFormat.CONVERT_FORMAT_ICIS;
                    }
                    else if (string.Equals(arg, _andiFormat, StringComparison.OrdinalIgnoreCase))
                    {
                        file.RecordSourceFormat = ConvertFileFormat.CONVERT_FORMAT_ANDI;
                    }
                    else
                    {
                        // The text format is not accepted as a source.
                        Console.WriteLine(string.Format("{0} is not supported", commandLineArgument));
                        return;
                    }

                    isSourceFormat = true;
                }
                else if (commandLineArgument.StartsWith("/o", StringComparison.Ordinal))
                {
                    // "/od:\out" takes the inline folder. A bare "/o" consumes the next argument,
                    // and a bare "/o" at the very end leaves the destination empty.
                    if (commandLineArgument.Length > 2)
                    {
                        destinationPath = commandLineArgument.Substring(2);
                    }
                    else if ((commandLineArgumentsArray.Length - i - 1) > 0)
                    {
                        i++;
                        destinationPath = commandLineArgumentsArray[i].ToLower();
                    }
                    else
                    {
                        destinationPath = string.Empty;
                    }
                }
                else
                {
                    // Any other argument replaces the source name, so the last such argument wins.
                    sourceFileName = commandLineArgument;
                }
            }

            // Both a source and a destination switch are required.
            if (!(isSourceFormat && isDestinationFormat))
            {
                Console.WriteLine(Environment.NewLine + "source/destionation switch is not set");
                return;
            }

            // At least one side must be the raw format; otherwise the method returns without any
            // message.
            if (file.RecordSourceFormat != ConvertFileFormat.CONVERT_FORMAT_RAW_XCALIBUR && file.RecordDestinationFormat != ConvertFileFormat.CONVERT_FORMAT_RAW_XCALIBUR)
            {
                return;
            }

            // Without a source name, path setup is skipped and the partly filled record goes
            // straight to conversion.
            if (!string.IsNullOrEmpty(sourceFileName))
            {
                // Converting a format to itself is rejected.
                if (file.RecordSourceFormat == file.RecordDestinationFormat)
                {
                    Console.WriteLine(Environment.NewLine + "source format and destination format are same");
                    return;
                }

                string driveLetter, directoryName, currentFilename;
                string fileExtension = string.Empty;
                    
                // For "c:\data\run1.raw" this gives root "c:\", directory "c:\data", name "run1"
                // and extension ".raw".
                driveLetter = Path.GetPathRoot(sourceFileName);
                directoryName = Path.GetDirectoryName(sourceFileName);
                currentFilename = Path.GetFileNameWithoutExtension(sourceFileName);
                fileExtension = Path.GetExtension(sourceFileName);
                    
                if (file.RecordSourceFormat == ConvertFileFormat.CONVERT_FORMAT_UNKNOWN)
                {
                    string tempFileName = driveLetter + directoryName;
                    driveLetter = Path.GetPathRoot(tempFileName);
                    directoryName = Path.GetDirectoryName(tempFileName);
                    currentFilename = Path.GetFileNameWithoutExtension(tempFileName);
                    fileExtension = Path.GetExtension(tempFileName);
                }

                // A bare file name has no directory. The remembered folder is used, or, on first
                // use, the current directory, which is also stored. When the key is null, the else
                // branch keeps the empty directory.
                if (directoryName.Length == 0 && key != null)
                {
                    if (key.GetValue(RegistryCommandLinePath) == null)
                    {
                        sourcePath = Environment.CurrentDirectory;
                        key.SetValue(RegistryCommandLinePath, sourcePath);
                    }
                    else
                    {
                        // Becomes null if the stored value is not a string.
                        sourcePath = key.GetValue(RegistryCommandLinePath) as string;
                    }
                }
                else
                {
                    // An explicit folder is remembered for the next run.
                    sourcePath = directoryName;
                    if (key != null)
                    {
                        key.SetValue(RegistryCommandLinePath, sourcePath);
                    }
                }

                file.RecordSourcePath = sourcePath;

                // A name without an extension gets the default extension of the source format.
                if (fileExtension.Length == 0)
                {
                    fileExtension = FConvertClass.FConvertGetFileFormatExt(file.RecordSourceFormat, true);
                }

                file.RecordSourceName = currentFilename + fileExtension;

                // Combining with the current directory roots a relative path; a rooted sourcePath
                // replaces the current directory instead.
                DriveType driveType = GetDriveType(Path.GetPathRoot(Path.Combine(Environment.CurrentDirectory, sourcePath)));

                if ((driveType == DriveType.Network) && (file.RecordSourceFormat != ConvertFileFormat.CONVERT_FORMAT_UNKNOWN))
                {
                    file.CheckSourceRemote = true;
                }
                else
                {
                    file.CheckSourceRemote = false;
                }

                // The destination always reuses the source base name with the destination format's
                // extension. Only the folder depends on /o.
                string newFileExtension = FConvertClass.FConvertGetFileFormatExt(file.RecordDestinationFormat, true);

                if (string.IsNullOrEmpty(destinationPath))
                {
                    file.RecordDestinationName = currentFilename + newFileExtension;
                    // Without /o, the output goes next to the source file.
                    file.RecordDestinationPath = sourcePath;
                }
                else
                {
                    file.RecordDestinationName = currentFilename + newFileExtension;
                    file.RecordDestinationPath = destinationPath;
                }

                // Applies the same network-drive test to the destination folder.
                driveType = GetDriveType(Path.GetPathRoot(Path.Combine(Environment.CurrentDirectory, file.RecordDestinationPath)));

                if ((driveType == DriveType.Network) && (file.RecordDestinationFormat != ConvertFileFormat.CONVERT_FORMAT_UNKNOWN))
                {
                    file.CheckDestinationRemote = true;
                }
                else
                {
                    file.CheckDestinationRemote = false;
                }
            }

            // Only a result of 1 counts as success. Any other result prints nothing and logs
            // nothing.
            if (FConvertClass.FConvertDoConversion(file) == 1)
            {
                string strMessage =
                    string.Format(
                        "Conversion Successfully completed for source type {0} to destination type {1}",
                        file.RecordSourceName,
                        file.RecordDestinationName);

                Console.WriteLine(Environment.NewLine + strMessage);
                // Audits just this one record, using a newly created session data object.
                Classes.Auditing.LogToCFRDatabase(new Classes.FileConvertSessionData(), new FConvertRecord[] { file });
            }
        }

        #endregion

        /// <summary>
        /// Retrieves the drive type.
        /// </summary>
        /// <param name="driveName">Drive name.</param>
        /// <returns>Drive type.</returns>
        [DllImport("kernel32.dll")]
        private static extern DriveType GetDriveType([MarshalAs(UnmanagedType.LPStr)]string driveName);

        /// <summary>
        /// Declares the kernel32 function that attaches this process to the console of the given
        /// process.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int processId);
    }
}
