/*
 * Starts the converter. It asks Authorization whether running the application is allowed and
 * returns at once if not. Otherwise it stores a CFRUtility built from the CFRDatabasePath app
 * setting in the shared FileConvertSessionData.ObjCfrUtility, then lets CommandLineParser process
 * the command line.
 */
using System;
using System.Configuration;
using ThermoFisher.Foundation.Auditing.CFRDBResources;
using ThermoFisher.Foundation.Auditing.FinSSClientLibrary;
using XConvert.Classes;

namespace XConvert
{
    public static class Program
    {
        /// <summary>
        /// Checks the run permission, then converts the file that the command line names.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            string baseKey = string.Empty;
            if (!new Authorization().OperationAllowed(Authorization.ID_RUN_APP_ALLOWED, true, ref baseKey, new SecurityCheck(), string.Empty, string.Empty))
            {
                return;
            }

            FileConvertSessionData.ObjCfrUtility = new CFRUtility(ConfigurationManager.AppSettings["CFRDatabasePath"]);
            new CommandLineParser().PerformCommandLineProcessing();
        }
    }
}
