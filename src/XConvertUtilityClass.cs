using System;

namespace XConvert
{
    public static class XConvertUtilityClass
    {
        /// <summary>
        /// Logs an error to the standard error.
        /// </summary>
        /// <param name="fileName">The file that caught the error.</param>
        /// <param name="methodName">The method that caught the error.</param>
        /// <param name="stackTrace">The error's stack trace.</param>
        public static void LogErrors(string fileName, string methodName, string stackTrace)
        {
            // Each call writes one line, such as "Program.cs Main: " followed by the stack trace.
            Console.Error.WriteLine(string.Format("{0} {1}: {2}", fileName, methodName, stackTrace));
        }
    }
}
