using System;
using ThermoFisher.Foundation.Auditing.CFRDBResources;

namespace XConvert.Classes
{
    /// <summary>
    /// The user, workstation and application of a conversion session, for the CFR audit.
    /// </summary>
    public class FileConvertSessionData
    {
        #region Constructor

        /// <summary>
        /// Initializes the session data from the environment.
        /// </summary>
        public FileConvertSessionData()
        {
            LogOnName = Environment.UserName;
            WorkstationName = Environment.MachineName;
            // The auditing tests expect the application name in the records to be XConvert.
            ApplicationName = Resources.CommonResourceFile.CurrentApplicationName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the CFR utility that writes the audit records.
        /// </summary>
        public static CFRUtility ObjCfrUtility { get; set; }

        public string LogOnName { get; set; }

        /// <summary>
        /// This and DataSetName are not set by the constructor, so they stay null until a caller
        /// assigns them.
        /// </summary>
        public string FullName { get; set; }

        public string WorkstationName { get; set; }

        public string ApplicationName { get; set; }

        public string DataSetName { get; set; }

        #endregion
    }
}
