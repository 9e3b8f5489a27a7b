using System.IO;
using InterOp.Model;

namespace InterOp.IO.Read.Source
{
    /// <summary>
    /// Metric source interface
    /// </summary>
    public interface IMetricsSource
    {
        /// <summary>
        /// Get the run parameters stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetRunParameters();

        /// <summary>
        /// Get the run info stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetRunInfo();

        /// <summary>
        /// Get the extraction metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetExtractionMetrics();

        /// <summary>
        /// Get the quality metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetQMetrics();

        /// <summary>
        /// Get the 2030 quality metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetQMetricsCollapsed2030();

        /// <summary>
        /// Get quality metrics, obtained by-lane
        /// </summary>
        /// <returns></returns>
        Stream GetQMetricsCollapsedByLane();

        /// <summary>
        /// Get the error metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetErrorMetrics();

        /// <summary>
        /// Get the corrected intensity metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetCorrectedIntMetrics();

        /// <summary>
        /// Get the control metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetControlMetrics();

        /// <summary>
        /// Get the tile metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetTileMetrics();

        /// <summary>
        /// Get the index metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetIndexMetrics();

        /// <summary>
        /// Get the pf grid metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetPfGridMetrics();

        /// <summary>
        /// Get the registration metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetRegistrationMetrics();

        /// <summary>
        /// Get the empirical phasing metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetEmpiricalPhasingMetrics();

        /// <summary>
        /// Get the event metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetEventMetrics();

        /// <summary>
        /// Get the color matrix metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetColorMatrixMetrics();

        /// <summary>
        /// Get the fwhm metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetFwhmGridMetrics();

        /// <summary>
        /// Get the image metrics stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetImageMetrics();

        /// <summary>
        /// Get the distortion curves stream for a run
        /// </summary>
        /// <returns></returns>
        Stream GetDistortionCurves();

    }
}
