/*
 * Builds the paths of text metric files and run descriptors for a given folder, and locates RTA
 * log files. Metric files are named {stem}Metrics.txt directly in the folder, with no Out variant.
 * The QMetricsByLane and QMetrics2030 files go into an InterOp subfolder instead. Log lookup lists
 * runFolder/RTALogs and takes the prefix of the newest GlobalLog file. It then returns the log
 * files of the requested type with that prefix, newest first. `TextFileSystemSource` calls these
 * methods with its output folder as `runFolder`.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InterOp.IO.Utils
{
    public class TextFilenames
    {
        private const string GlobalLogName = "GlobalLog";
        /// <summary>
        /// For example, ("out", "Tile") gives out/TileMetrics.txt, with no InterOp subfolder,
        /// unlike the binary naming.
        /// </summary>
        public static string MetricFileName(string runFolder, string filename)
        {
            return Path.Combine(runFolder, filename + "Metrics.txt");
        }

        /// <summary>
        /// Only the two Q summary paths use this subfolder.
        /// </summary>
        public static string InterOpFolderName(string runFolder)
        {
            return Path.Combine(runFolder, "InterOp");
        }

        /// <summary>
        /// The "StaticRun" stem gives StaticRunMetrics.txt.
        /// </summary>
        public static string DistortionCurveFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "StaticRun");
        }

        public static string ImageMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "Image");
        }

        public static string CorrectedIntMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "CorrectedInt");
        }

        public static string ErrorMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "Error");
        }

        public static string ExtractionMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "Extraction");
        }

        public static string PfGridMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "PFGrid");
        }

        public static string FwhmGridMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "FWHMGrid");
        }

        public static string QMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "Q");
        }

        /// <summary>
        /// This bypasses `MetricFileName`, so the file goes to InterOp/QMetricsByLane.txt under the
        /// folder.
        /// </summary>
        public static string QMetricsByLaneFilePath(string runFolder)
        {
            return Path.Combine(InterOpFolderName(runFolder), "QMetricsByLane.txt");
        }

        /// <summary>
        /// This likewise gives InterOp/QMetrics2030.txt.
        /// </summary>
        public static string CollapsedQMetricsFilePath(string runFolder)
        {
            return Path.Combine(InterOpFolderName(runFolder), "QMetrics2030.txt");
        }

        public static string RegistrationMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "Registration");
        }

        public static string EmpiricalPhasingMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "EmpiricalPhasing");
        }

        public static string ColorMatrixMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "ColorMatrix");
        }

        public static string TileMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "Tile"); 
        }

        public static string ControlMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "Control");
        }

        public static string IndexMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "Index");
        }

        public static string EventMetricsFilePath(string runFolder)
        {
            return MetricFileName(runFolder, "Event");
        }

        /// <summary>
        /// The XML descriptors are named exactly as in the binary layout and sit at the folder
        /// root.
        /// </summary>
        public static string RunParametersPath(string runFolder)
        {
            return Path.Combine(runFolder, "runParameters.xml");
        }

        public static string RtaConfigurationPath(string runFolder)
        {
            return Path.Combine(runFolder, "RTAConfiguration.xml");
        }

        public static string RunInfoPath(string runFolder)
        {
            return Path.Combine(runFolder, "RunInfo.xml");
        }

        /// <summary>
        /// With no prefix, a substring match on `logType` is enough. Otherwise the name must
        /// contain "_type_" and begin with the prefix. Results are sorted by last write time,
        /// newest first, and a missing RTALogs folder throws here.
        /// </summary>
        private static List<FileInfo> MostRecentLogFiles(string runFolder, string logType, string prefix = null)
        {
            var orderedFileInfos = new DirectoryInfo(GetLogFolder(runFolder)).GetFiles()
                .Where(f => prefix == null ? f.Name.Contains(logType) : f.Name.Contains("_" + logType + "_") && f.Name.StartsWith(prefix))
                .OrderByDescending(f => f.LastWriteTime)
                .ToArray();
            return orderedFileInfos.ToList();
        }

        private static string GetLogFolder(string runFolder)
        {
            return Path.Combine(runFolder, "RTALogs");
        }

        private static List<string> GetLogPaths(string runFolder, string logType)
        {
            // Missing folders return an empty list before any directory listing is attempted.
            if (!Directory.Exists(runFolder) || !Directory.Exists(GetLogFolder(runFolder))) return new List<string>();
            var globalOrderedFiles = MostRecentLogFiles(runFolder, GlobalLogName);
            // Without a GlobalLog file there is no prefix to group by, so nothing is returned for
            // any log type.
            if (!globalOrderedFiles.Any()) return new List<string>(); // no files found

            // The prefix is everything before the first underscore of the newest GlobalLog file's
            // name.
            var prefixValue = globalOrderedFiles.First().Name.Split('_')[0];
            var files = MostRecentLogFiles(runFolder, logType, prefixValue);
            return files.Select(f => f.FullName).ToList();
        }

        public static IEnumerable<string> ErrorLogPaths(string runFolder)
        {
            return GetLogPaths(runFolder, "ErrorLog");
        }

        public static IEnumerable<string> FileCopyLogPaths(string runFolder)
        {
            return GetLogPaths(runFolder, "FileCopy");
        }

        public static IEnumerable<string> GlobalLogPaths(string runFolder)
        {
            // The "_GlobalLog_" filter from the second pass applies here, so GlobalLog names
            // without surrounding underscores are skipped.
            return GetLogPaths(runFolder, GlobalLogName);
        }
        
        public static IEnumerable<string> RegistrationLogPaths(string runFolder)
        {
            return GetLogPaths(runFolder, "RegistrationLog");
        }

        /// <summary>
        /// The result is the full paths of WarningLog files sharing the current prefix, newest
        /// first.
        /// </summary>
        public static IEnumerable<string> WarningLogPaths(string runFolder)
        {
            return GetLogPaths(runFolder, "WarningLog");
        }

    }
}
