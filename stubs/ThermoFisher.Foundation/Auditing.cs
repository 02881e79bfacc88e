// Stand-in for the maker's auditing libraries (ThermoFisher.Foundation.Auditing), which can't be had:
// the security server's client (a sign-in service: a plain stand-in that denies only the ids it is
// given), the 21 CFR Part 11 database (one text file, one line a committed record) and the
// platform's program folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ThermoFisher.Foundation.Auditing.FinSSClientLibrary
{
    /// <summary>
    /// Answers the security server's questions from a set of denied ids.
    /// </summary>
    public class SecurityCheck
    {
        private readonly HashSet<uint> deniedIds;

        public SecurityCheck(params uint[] deniedIds)
        {
            this.deniedIds = new HashSet<uint>(deniedIds);
        }

        public bool IsAllowed(uint id, uint reserved, string eventType, string comment, bool showWarning)
        {
            return !deniedIds.Contains(id);
        }

        public bool IsControlHidden(uint id, uint reserved)
        {
            return deniedIds.Contains(id);
        }

        public bool IsForbidden(uint id, uint reserved)
        {
            return deniedIds.Contains(id);
        }
    }
}

namespace ThermoFisher.Foundation.Auditing.CFRDBResources
{
    public class DBEventRecord
    {
        public DateTime DateTime { get; set; }

        public string Event { get; set; }

        public string UserResponse { get; set; }

        public string Comments { get; set; }

        public string ApplicationName { get; set; }

        public override string ToString()
        {
            return string.Join("\t", "Event", DateTime.ToString("o"), Event, UserResponse, Comments, ApplicationName);
        }
    }

    public class DBFileTrackingRecord
    {
        public DateTime DateTime { get; set; }

        public string UserName { get; set; }

        public string UserFullName { get; set; }

        public string ComputerName { get; set; }

        public string ApplicationName { get; set; }

        public string DataSetName { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public string FileStatus { get; set; }

        public override string ToString()
        {
            return string.Join("\t", "FileTracking", DateTime.ToString("o"), UserName, UserFullName, ComputerName, ApplicationName, DataSetName, FileName, FilePath, FileStatus);
        }
    }

    public class DBHistoryRecord
    {
        public DateTime DateTime { get; set; }

        public string ComputerName { get; set; }

        public string UserName { get; set; }

        public string UserFullName { get; set; }

        public string ApplicationName { get; set; }

        public string DataSetName { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public string InstanceName { get; set; }

        public string OldRow { get; set; }

        public string NewRow { get; set; }

        public string ChangeType { get; set; }

        public string ItemChanged { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        public string UserData1 { get; set; }

        public string UserData2 { get; set; }

        public string UserData3 { get; set; }

        public string UserData4 { get; set; }

        public string UserData5 { get; set; }
    }

    public class DBEventCollection : List<DBEventRecord>
    {
    }

    public class DBFileTrackingCollection : List<DBFileTrackingRecord>
    {
    }

    /// <summary>
    /// The CFR database: records wait until committed, then each is appended as one line
    /// to the file at the configured path.
    /// </summary>
    public class CFRUtility
    {
        private readonly string databasePath;
        private readonly List<object> pendingEvents = new List<object>();
        private readonly List<object> pendingFileTracking = new List<object>();

        public CFRUtility(string databasePath)
        {
            this.databasePath = databasePath;
        }

        public bool IsConfigured()
        {
            return !string.IsNullOrEmpty(databasePath);
        }

        public void LogSystemEvent(DBEventCollection events)
        {
            pendingEvents.AddRange(events);
        }

        public void CommitEvent()
        {
            Commit(pendingEvents);
        }

        public void AddFileTrackingRecord(DBFileTrackingCollection records)
        {
            pendingFileTracking.AddRange(records);
        }

        public void CommitFileTracking()
        {
            Commit(pendingFileTracking);
        }

        public void CommitHistory(string fileName, string filePath)
        {
            Commit(new List<object> { string.Join("\t", "History", DateTime.Now.ToString("o"), fileName, filePath) });
        }

        public void CommitAll(string fileName, string filePath)
        {
            CommitEvent();
            CommitFileTracking();
        }

        private void Commit(List<object> records)
        {
            if (IsConfigured() && records.Count > 0)
            {
                File.AppendAllLines(databasePath, records.Select(record => record.ToString()));
            }

            records.Clear();
        }
    }
}

namespace ThermoFisher.Foundation.Auditing.CommonUtil
{
    public static class CommonUtils
    {
        /// <summary>
        /// Gets the running program's folder.
        /// </summary>
        public static string GetPlatformCoreProgramPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar); }
        }
    }
}
