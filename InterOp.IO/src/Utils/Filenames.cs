/*
 * Builds paths inside a run folder. Binary metric files live in runFolder/InterOp, XML descriptors
 * sit at the run root, and RTA logs live in runFolder/RTALogs. The path methods only combine
 * strings and never touch the disk. The log methods list the RTALogs folder and group files by the
 * prefix before the first underscore of the newest GlobalLog file. They then return the matching
 * log files for that prefix, newest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InterOp.IO.Utils
{
    public class Filenames
    {
        /// <summary>
        /// This name is used both to pick the run prefix and as a log type of its own.
        /// </summary>
        private const string GlobalLogName = "GlobalLog";
        /// <summary>
        /// For example, ("run", "Tile") gives run/InterOp/TileMetricsOut.bin, and passing false
        /// gives run/InterOp/TileMetrics.bin.
        /// </summary>
        public static string MetricFileName(string runFolder, string filename, bool useOutMetrics = true)
        {
            return Path.Combine(InterOpFolderName(runFolder), filename + "Metrics" + (useOutMetrics ? "Out.bin" : ".bin"));
        }

        public static string InterOpFolderName(string runFolder)
        {
            return Path.Combine(runFolder, "InterOp");
        }

        /// <summary>
        /// The distortion curves use the "StaticRun" stem, so the default file is
        /// StaticRunMetricsOut.bin.
        /// </summary>
        public static string DistortionCurveFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "StaticRun", useOutMetrics);
        }

        public static string ImageMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "Image", useOutMetrics);
        }

        public static string CorrectedIntMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "CorrectedInt", useOutMetrics);
        }

        public static string ErrorMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "Error", useOutMetrics);
        }

        public static string ExtractionMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "Extraction", useOutMetrics);
        }

        public static string PfGridMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "PFGrid", useOutMetrics);
        }

        public static string FwhmGridMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "FWHMGrid", useOutMetrics);
        }

        /// <summary>
        /// The stem is just "Q", which gives QMetricsOut.bin by default.
        /// </summary>
        public static string QMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "Q", useOutMetrics);
        }

        /// <summary>
        /// This name does not go through `MetricFileName`, and it defaults to the non-Out form, so
        /// the default is InterOp/QMetricsByLane.bin.
        /// </summary>
        public static string QMetricsByLaneFilePath(string runFolder, bool useOutMetrics = false)
        {
            return Path.Combine(InterOpFolderName(runFolder), "QMetricsByLane" + (useOutMetrics ? "Out.bin" : ".bin"));
        }

        /// <summary>
        /// This also defaults to the non-Out form, giving InterOp/QMetrics2030.bin unless true is
        /// passed.
        /// </summary>
        public static string CollapsedQMetricsFilePath(string runFolder, bool useOutMetrics = false)
        {
            return Path.Combine(InterOpFolderName(runFolder), "QMetrics2030" + (useOutMetrics ? "Out.bin" : ".bin"));
        }

        public static string RegistrationMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "Registration", useOutMetrics);
        }

        public static string EmpiricalPhasingMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "EmpiricalPhasing", useOutMetrics);
        }

        public static string ColorMatrixMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "ColorMatrix", useOutMetrics);
        }

        public static string TileMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "Tile", useOutMetrics); 
        }

        public static string ControlMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "Control", useOutMetrics);
        }

        public static string IndexMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "Index", useOutMetrics);
        }

        public static string EventMetricsFilePath(string runFolder, bool useOutMetrics = true)
        {
            return MetricFileName(runFolder, "Event", useOutMetrics);
        }

        /// <summary>
        /// The three XML descriptors sit at the run root, not in InterOp.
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
        /// With no prefix, any file whose name contains `logType` anywhere matches. With a prefix,
        /// the name must contain `logType` framed by underscores and start with the prefix. Matches
        /// are sorted newest first by last write time. This throws if the RTALogs folder is
        /// missing, so callers check first.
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
            // A missing run or log folder yields an empty list instead of the
            // `DirectoryNotFoundException` that listing the folder would raise.
            if (!Directory.Exists(runFolder) || !Directory.Exists(GetLogFolder(runFolder))) return new List<string>();
            // The first pass has no prefix, so any file whose name merely contains "GlobalLog"
            // counts here.
            var globalOrderedFiles = MostRecentLogFiles(runFolder, GlobalLogName);
            if (!globalOrderedFiles.Any()) return new List<string>(); // no files found

            // The run prefix is the text before the first underscore of the newest GlobalLog name.
            // If that name has no underscore, the whole name becomes the prefix.
            var prefixValue = globalOrderedFiles.First().Name.Split('_')[0];
            // The second pass needs "_type_" in the name, so even `GlobalLogPaths` returns only
            // GlobalLog files written with underscores around the type.
            var files = MostRecentLogFiles(runFolder, logType, prefixValue);
            return files.Select(f => f.FullName).ToList();
        }

        /// <summary>
        /// Each public log getter returns full paths, newest first, or an empty sequence when
        /// nothing matches.
        /// </summary>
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
            return GetLogPaths(runFolder, GlobalLogName);
        }
        
        public static IEnumerable<string> RegistrationLogPaths(string runFolder)
        {
            return GetLogPaths(runFolder, "RegistrationLog");
        }

        public static IEnumerable<string> WarningLogPaths(string runFolder)
        {
            return GetLogPaths(runFolder, "WarningLog");
        }
    }
}
