/*
 * Implements `IMetricsSource` as a set of output targets for text metric files. Each getter asks
 * `TextFilenames` for a path built from `OutputFolder` and opens it through `GetFile`. The file is
 * created or truncated, opened write-only, and shared according to `SharePermission`. Most files
 * land directly in `OutputFolder`, but the by-lane and 2030 Q files go under its InterOp
 * subfolder. `FileMode.Create` does not create directories, so that subfolder must already exist.
 * Each returned stream belongs to the caller, who must dispose it.
 */
using System.IO;
using InterOp.IO.Read.Source;
using InterOp.IO.Utils;

namespace InterOp.IO.TextWrite
{
    public class TextFileSystemSource : IMetricsSource
    {
        /// <summary>
        /// Every path is built from this folder, and the value is read again on each open, so
        /// changing it redirects later calls only.
        /// </summary>
        public string OutputFolder { get; set; }

        /// <summary>
        /// Later opens use this value while earlier streams keep theirs. Other handles may open the
        /// same file at the same time only if their access fits this share mode.
        /// </summary>
        public FileShare SharePermission { get; set; }

        public TextFileSystemSource(string outputFolder)
        {
            OutputFolder = outputFolder;
            // The default lets readers and other writers open the file while this stream is still
            // open.
            SharePermission = FileShare.ReadWrite;
        }

        /// <summary>
        /// Every getter funnels through here. An existing file at the path is truncated to empty,
        /// and a missing parent folder throws `DirectoryNotFoundException`.
        /// </summary>
        private Stream GetFile(string path)
        {
            return new FileStream(path, FileMode.Create, FileAccess.Write, SharePermission);
        }

        public Stream GetRunParameters()
        {
            return GetFile(TextFilenames.RunParametersPath(OutputFolder));
        }

        public Stream GetRunInfo()
        {
            return GetFile(TextFilenames.RunInfoPath(OutputFolder));
        }

        public Stream GetDistortionCurves()
        {
            return GetFile(TextFilenames.DistortionCurveFilePath(OutputFolder));
        }

        public Stream GetImageMetrics()
        {
            return GetFile(TextFilenames.ImageMetricsFilePath(OutputFolder));
        }

        public Stream GetExtractionMetrics()
        {
            return GetFile(TextFilenames.ExtractionMetricsFilePath(OutputFolder));
        }

        public Stream GetQMetrics()
        {
            return GetFile(TextFilenames.QMetricsFilePath(OutputFolder));
        }

        public Stream GetQMetricsCollapsed2030()
        {
            // The path is `OutputFolder`/InterOp/QMetrics2030.txt, unlike most getters, which
            // write directly into `OutputFolder`.
            return GetFile(TextFilenames.CollapsedQMetricsFilePath(OutputFolder));
        }

        public Stream GetQMetricsCollapsedByLane()
        {
            // The path is `OutputFolder`/InterOp/QMetricsByLane.txt, so the InterOp subfolder has
            // to exist first.
            return GetFile(TextFilenames.QMetricsByLaneFilePath(OutputFolder));
        }

        public Stream GetErrorMetrics()
        {
            return GetFile(TextFilenames.ErrorMetricsFilePath(OutputFolder));
        }

        public Stream GetCorrectedIntMetrics()
        {
            return GetFile(TextFilenames.CorrectedIntMetricsFilePath(OutputFolder));
        }

        public Stream GetControlMetrics()
        {
            return GetFile(TextFilenames.ControlMetricsFilePath(OutputFolder));
        }

        public Stream GetTileMetrics()
        {
            return GetFile(TextFilenames.TileMetricsFilePath(OutputFolder));
        }

        public Stream GetIndexMetrics()
        {
            return GetFile(TextFilenames.IndexMetricsFilePath(OutputFolder));
        }

        public Stream GetPfGridMetrics()
        {
            return GetFile(TextFilenames.PfGridMetricsFilePath(OutputFolder));
        }

        public Stream GetRegistrationMetrics()
        {
            return GetFile(TextFilenames.RegistrationMetricsFilePath(OutputFolder));
        }

        public Stream GetEmpiricalPhasingMetrics()
        {
            return GetFile(TextFilenames.EmpiricalPhasingMetricsFilePath(OutputFolder));
        }

        public Stream GetEventMetrics()
        {
            return GetFile(TextFilenames.EventMetricsFilePath(OutputFolder));
        }

        public Stream GetColorMatrixMetrics()
        {
            return GetFile(TextFilenames.ColorMatrixMetricsFilePath(OutputFolder));
        }

        public Stream GetFwhmGridMetrics()
        {
            return GetFile(TextFilenames.FwhmGridMetricsFilePath(OutputFolder));
        }
    }
}
