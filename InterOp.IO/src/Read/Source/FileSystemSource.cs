/*
 * Supplies metric and run description streams from a folder on disk: each getter builds its path
 * through Filenames from RunFolder and, for most metric kinds, UseOutMetrics, then opens it
 * through a single shared helper. A file that is absent yields null rather than an error, which
 * lets loaders record that the data source does not exist. Streams are opened read-only with
 * shared read and write access, and each caller must dispose the stream it receives.
 */
using System.IO;
using InterOp.IO.Utils;

namespace InterOp.IO.Read.Source
{
    /// <summary>
    /// Reads a run folder: the run description files in the folder and the binary metric files under
    /// its InterOp folder. A file that is missing gives a null stream.
    /// </summary>
    public class FileSystemSource : IMetricsSource
    {
        /// <summary>
        /// Root of the run; every path below is derived from it when the getter is called, so
        /// changing it later affects subsequent reads.
        /// </summary>
        public string RunFolder { get; set; }

        /// <summary>
        /// True reads the Out metric files (e.g. TileMetricsOut.bin), false the plain ones (TileMetrics.bin).
        /// </summary>
        public bool UseOutMetrics { get; set; }

        /// <summary>
        /// The two settings are stored unchanged; no check is made on the folder here, so a wrong
        /// folder only shows up as null streams.
        /// </summary>
        public FileSystemSource(string runFolder, bool useOutMetrics)
        {
            RunFolder = runFolder;
            UseOutMetrics = useOutMetrics;
        }

        /// <summary>
        /// Opens for reading while others may still write the file. The caller owns the returned stream.
        /// </summary>
        private static Stream GetFile(string path)
        {
            // FileShare.ReadWrite lets the file be opened while another process still has it open
            // for writing. The existence check and the open are separate steps, so a file removed
            // between them makes the constructor throw instead of returning null.
            return File.Exists(path) ? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) : null;
        }

        public Stream GetRunParameters()
        {
            // The run description files are located from RunFolder alone; UseOutMetrics plays no
            // part.
            return GetFile(Filenames.RunParametersPath(RunFolder));
        }

        public Stream GetRunInfo()
        {
            return GetFile(Filenames.RunInfoPath(RunFolder));
        }

        public Stream GetDistortionCurves()
        {
            return GetFile(Filenames.DistortionCurveFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetImageMetrics()
        {
            return GetFile(Filenames.ImageMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetExtractionMetrics()
        {
            return GetFile(Filenames.ExtractionMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetQMetrics()
        {
            return GetFile(Filenames.QMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetQMetricsCollapsed2030()
        {
            // The collapsed quality file path ignores UseOutMetrics, so the same file is read
            // either way.
            return GetFile(Filenames.CollapsedQMetricsFilePath(RunFolder));
        }

        public Stream GetQMetricsCollapsedByLane()
        {
            // The by-lane quality file path also ignores UseOutMetrics.
            return GetFile(Filenames.QMetricsByLaneFilePath(RunFolder));
        }

        public Stream GetErrorMetrics()
        {
            return GetFile(Filenames.ErrorMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetCorrectedIntMetrics()
        {
            return GetFile(Filenames.CorrectedIntMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetControlMetrics()
        {
            return GetFile(Filenames.ControlMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetTileMetrics()
        {
            return GetFile(Filenames.TileMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetIndexMetrics()
        {
            return GetFile(Filenames.IndexMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetPfGridMetrics()
        {
            return GetFile(Filenames.PfGridMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetRegistrationMetrics()
        {
            return GetFile(Filenames.RegistrationMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetEmpiricalPhasingMetrics()
        {
            return GetFile(Filenames.EmpiricalPhasingMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetEventMetrics()
        {
            return GetFile(Filenames.EventMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetColorMatrixMetrics()
        {
            return GetFile(Filenames.ColorMatrixMetricsFilePath(RunFolder, UseOutMetrics));
        }

        public Stream GetFwhmGridMetrics()
        {
            return GetFile(Filenames.FwhmGridMetricsFilePath(RunFolder, UseOutMetrics));
        }
    }
}
