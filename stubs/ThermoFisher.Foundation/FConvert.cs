// Stand-in for the maker's file converter (ThermoFisher.Foundation.FConvert), which can't be had.
// The formats are the maker's own: a conversion carries the source file's content unchanged
// into the destination file.
using System;
using System.IO;

namespace ThermoFisher.Foundation.FConvert
{
    /// <summary>
    /// The file formats that the converter knows.
    /// </summary>
    public enum ConvertFileFormat
    {
        CONVERT_FORMAT_UNKNOWN,
        CONVERT_FORMAT_RAW_XCALIBUR,
        CONVERT_FORMAT_ANDI,
        CONVERT_FORMAT_ICIS,
        CONVERT_FORMAT_TEXT_XY
    }

    /// <summary>
    /// One conversion: its source, its destination and its outcome.
    /// </summary>
    public class FConvertRecord
    {
        public int RecordStatus { get; set; }

        public string RecordError { get; set; }

        public ConvertFileFormat RecordSourceFormat { get; set; }

        public ConvertFileFormat RecordDestinationFormat { get; set; }

        public string RecordSourcePath { get; set; }

        public string RecordSourceName { get; set; }

        public string RecordDestinationPath { get; set; }

        public string RecordDestinationName { get; set; }

        public bool CheckSourceRemote { get; set; }

        public bool CheckDestinationRemote { get; set; }

        public bool CheckCommandLineParsing { get; set; }

        public int Reserved { get; set; }
    }

    /// <summary>
    /// The converter's entry points.
    /// </summary>
    public static class FConvertClass
    {
        /// <summary>
        /// Gets the file extension of a format.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="withDot">Whether the extension begins with a dot.</param>
        /// <returns>The extension, empty for an unknown format.</returns>
        public static string FConvertGetFileFormatExt(ConvertFileFormat format, bool withDot)
        {
            string extension;
            switch (format)
            {
                case ConvertFileFormat.CONVERT_FORMAT_RAW_XCALIBUR:
                    extension = "raw";
                    break;
                case ConvertFileFormat.CONVERT_FORMAT_ANDI:
                    extension = "cdf";
                    break;
                case ConvertFileFormat.CONVERT_FORMAT_ICIS:
                    extension = "dat";
                    break;
                case ConvertFileFormat.CONVERT_FORMAT_TEXT_XY:
                    extension = "txt";
                    break;
                default:
                    return string.Empty;
            }

            return withDot ? "." + extension : extension;
        }

        /// <summary>
        /// Converts the record's source file into its destination file.
        /// </summary>
        /// <param name="record">The conversion.</param>
        /// <returns>1 on success, else 0 with <see cref="FConvertRecord.RecordError"/> set.</returns>
        public static int FConvertDoConversion(FConvertRecord record)
        {
            string source = Path.Combine(record.RecordSourcePath ?? string.Empty, record.RecordSourceName ?? string.Empty);
            try
            {
                File.WriteAllBytes(
                    Path.Combine(record.RecordDestinationPath ?? string.Empty, record.RecordDestinationName ?? string.Empty),
                    File.ReadAllBytes(source));
                record.RecordStatus = 1;
                record.RecordError = null;
                return 1;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                record.RecordStatus = 0;
                record.RecordError = "Conversion failed: " + source;
                return 0;
            }
        }
    }
}
