/*
 * Maps each tab of the main window to a set of metric-file flags, and turns a flag set into a list
 * of per-file actions that the InterOp reader runs against a run folder. One static table pairs
 * every flag with how to open that file's stream, how to load it and how to record whether it
 * exists. LoadMetrics walks the table in order: files in the requested set are fully loaded and
 * report the bytes they read, and the others are only checked for existence. GetStreamsForTab uses
 * the same tab-to-flags mapping, so the byte total a caller sums for progress covers the same
 * files the load actions read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InterOp.IO.Read;
using InterOp.IO.Read.Source;
using InterOp.Model;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Tab indices of MainWindow's tab control whose metric sets the export mode loads: -t exports
    /// the imaging table, -s the summary, -i the index summary.
    /// </summary>
    public static class RunMetricsLoadOption
    {
        /// <summary>
        /// These values are also the case labels in GetAttributeFromTab, so changing one changes
        /// which metrics that tab loads.
        /// </summary>
        public const int Images = 1;
        public const int Summary = 2;
        public const int Index = 3;
    }

    /// <summary>
    /// Which metric files each tab of MainWindow reads, and the loaders for them.
    /// </summary>
    public static class MetricsToLoad
    {
        /// <summary>
        /// One flag per metric file of a run folder.
        /// </summary>
        [Flags]
        public enum MetricSets
        {
            /// <summary>
            /// A tab without a case maps to None; LoadMetrics then loads no file and only records
            /// which files exist.
            /// </summary>
            None = 0,
            /// <summary>
            /// Each value is its own bit, so sets combine with | and are tested with &amp;. A new
            /// file needs an unused bit and a matching entry in Loaders.
            /// </summary>
            Extraction = 1 << 0,
            CorrectedInt = 1 << 1,
            Quality = 1 << 2,
            QualityByLane = 1 << 3,
            CollapsedQuality = 1 << 4,
            Error = 1 << 5,
            EmpiricalPhasing = 1 << 6,
            Registration = 1 << 7,
            PfGrid = 1 << 8,
            Control = 1 << 9,
            Index = 1 << 10,
            Tile = 1 << 11,
            Event = 1 << 12,
            ColorMatrix = 1 << 13,
            FwhmGrid = 1 << 14,
            Image = 1 << 15,
            Distortion = 1 << 16
        }

        /// <summary>
        /// Stream opens the file from a source; a null result is read as the file being absent.
        /// Load reads the file into the run data and reports bytes to its progress callback.
        /// SetDataSourceExists records whether the file is present, or is null where the run data
        /// has no such flag.
        /// </summary>
        private class Loader
        {
            public MetricSets Set;
            public Func<IMetricsSource, Stream> Stream;
            public Action<RunMetrics, IMetricsSource, Action<int>> Load;
            public Action<RunMetrics, bool> SetDataSourceExists;
        }

        /// <summary>
        /// This order is the order in which LoadMetrics emits its actions and GetStreamsForTab
        /// returns its streams. Distortion has no existence setter, so it gets no action at all
        /// when it is not requested.
        /// </summary>
        private static readonly List<Loader> Loaders = new List<Loader>
        {
            new Loader { Set = MetricSets.Extraction, Stream = s => s.GetExtractionMetrics(), Load = RunHelper.LoadExtractionMetrics, SetDataSourceExists = (r, e) => r.ExtractionData.DataSourceExists = e },
            new Loader { Set = MetricSets.CorrectedInt, Stream = s => s.GetCorrectedIntMetrics(), Load = RunHelper.LoadCorrectedIntMetrics, SetDataSourceExists = (r, e) => r.CorrectedIntensityData.DataSourceExists = e },
            new Loader { Set = MetricSets.Quality, Stream = s => s.GetQMetrics(), Load = RunHelper.LoadQualityMetrics, SetDataSourceExists = (r, e) => r.QscoreData.DataSourceExists = e },
            new Loader { Set = MetricSets.QualityByLane, Stream = s => s.GetQMetricsCollapsedByLane(), Load = RunHelper.LoadQualityMetricsByLane, SetDataSourceExists = (r, e) => r.QscoreByLaneData.DataSourceExists = e },
            new Loader { Set = MetricSets.CollapsedQuality, Stream = s => s.GetQMetricsCollapsed2030(), Load = RunHelper.LoadCollapsedQualityMetrics, SetDataSourceExists = (r, e) => r.CollapsedQScoreData.DataSourceExists = e },
            new Loader { Set = MetricSets.Error, Stream = s => s.GetErrorMetrics(), Load = RunHelper.LoadErrorMetrics, SetDataSourceExists = (r, e) => r.ErrorData.DataSourceExists = e },
            new Loader { Set = MetricSets.EmpiricalPhasing, Stream = s => s.GetEmpiricalPhasingMetrics(), Load = RunHelper.LoadEmpiricalPhasingMetrics, SetDataSourceExists = (r, e) => r.EmpiricalPhasingData.DataSourceExists = e },
            new Loader { Set = MetricSets.Registration, Stream = s => s.GetRegistrationMetrics(), Load = RunHelper.LoadRegistrationMetrics, SetDataSourceExists = (r, e) => r.RegistrationData.DataSourceExists = e },
            new Loader { Set = MetricSets.PfGrid, Stream = s => s.GetPfGridMetrics(), Load = RunHelper.LoadPfGridMetrics, SetDataSourceExists = (r, e) => r.PfGridData.DataSourceExists = e },
            new Loader { Set = MetricSets.Control, Stream = s => s.GetControlMetrics(), Load = RunHelper.LoadControlMetrics, SetDataSourceExists = (r, e) => r.ControlData.DataSourceExists = e },
            new Loader { Set = MetricSets.Index, Stream = s => s.GetIndexMetrics(), Load = RunHelper.LoadIndexMetrics, SetDataSourceExists = (r, e) => r.IndexData.DataSourceExists = e },
            new Loader { Set = MetricSets.Tile, Stream = s => s.GetTileMetrics(), Load = RunHelper.LoadTileMetrics, SetDataSourceExists = (r, e) => r.TileMetricData.DataSourceExists = e },
            new Loader { Set = MetricSets.Event, Stream = s => s.GetEventMetrics(), Load = RunHelper.LoadEventMetrics, SetDataSourceExists = (r, e) => r.EventData.DataSourceExists = e },
            new Loader { Set = MetricSets.ColorMatrix, Stream = s => s.GetColorMatrixMetrics(), Load = RunHelper.LoadColorMatrixMetrics, SetDataSourceExists = (r, e) => r.ColorMatrixData.DataSourceExists = e },
            new Loader { Set = MetricSets.FwhmGrid, Stream = s => s.GetFwhmGridMetrics(), Load = RunHelper.LoadFwhmGridMetrics, SetDataSourceExists = (r, e) => r.FwhmGridData.DataSourceExists = e },
            new Loader { Set = MetricSets.Image, Stream = s => s.GetImageMetrics(), Load = RunHelper.LoadImageMetrics, SetDataSourceExists = (r, e) => r.ImageData.DataSourceExists = e },
            new Loader { Set = MetricSets.Distortion, Stream = s => s.GetDistortionCurves(), Load = RunHelper.LoadDistortionCurves, SetDataSourceExists = null }
        };

        /// <summary>
        /// The metric sets the view of a tab reads: 0 Analysis, 1 Imaging, 2 Summary, 3 Indexing,
        /// 4 Subtile Grid, 5 Event Metrics, 6 Run Information, 7 Run Diagnostics. The imaging table
        /// shows the phasing weights, registration and color matrix columns for internal use only.
        /// </summary>
        public static MetricSets GetAttributeFromTab(int tab, bool ralnedexUseOnly)
        {
            // Tab 6 (Run Information) has no case, so, like any other unlisted index, it falls to
            // the default.
            switch (tab)
            {
                case 0:
                    // Tabs 0 and 2 request the same seven sets.
                    return MetricSets.Tile | MetricSets.Extraction | MetricSets.Quality | MetricSets.QualityByLane |
                           MetricSets.CollapsedQuality | MetricSets.Error | MetricSets.CorrectedInt;
                case RunMetricsLoadOption.Images:
                    // The parentheses keep the conditional on the three extra sets only. With
                    // ralnedexUseOnly false, that part is None and adds no bits; with true, it
                    // adds three more sets.
                    return MetricSets.Tile | MetricSets.Extraction | MetricSets.Image | MetricSets.Quality |
                           MetricSets.Error | MetricSets.CorrectedInt |
                           (ralnedexUseOnly ? MetricSets.EmpiricalPhasing | MetricSets.Registration | MetricSets.ColorMatrix : MetricSets.None);
                case RunMetricsLoadOption.Summary:
                    return MetricSets.Tile | MetricSets.Extraction | MetricSets.Quality | MetricSets.QualityByLane |
                           MetricSets.CollapsedQuality | MetricSets.Error | MetricSets.CorrectedInt;
                case RunMetricsLoadOption.Index:
                    // Tile is included here along with the index file.
                    return MetricSets.Tile | MetricSets.Index;
                case 4:
                    return MetricSets.PfGrid | MetricSets.FwhmGrid;
                case 5:
                    return MetricSets.Event;
                case 7:
                    // This is the only tab that requests Distortion.
                    return MetricSets.Tile | MetricSets.Extraction | MetricSets.Image | MetricSets.Registration |
                           MetricSets.CorrectedInt | MetricSets.Distortion;
                default:
                    return MetricSets.None;
            }
        }

        /// <summary>
        /// Loaders for the given sets, for InterOpStreamReader.LoadRunData and LoadInterOps; each
        /// reports the bytes it reads to onLoad. The sets not loaded only get DataSourceExists, so
        /// the tabs that show them can be offered before they are read.
        /// </summary>
        public static List<Action<RunMetrics, IMetricsSource>> LoadMetrics(Action<int> onLoad, MetricSets what)
        {
            // For tab 5 (Event only), Event gets a load action and the other 15 sets that have a
            // setter get existence checks. Distortion gets nothing, which gives 16 actions in all.
            var loaders = new List<Action<RunMetrics, IMetricsSource>>();
            foreach (var loader in Loaders)
            {
                // Each lambda captures this local, so it runs the loader of its own iteration.
                var l = loader;
                // A nonzero AND means the set was requested. For example, Tile | Index against
                // Index gives Index, which is nonzero.
                if ((what & l.Set) != 0)
                    loaders.Add((r, s) => l.Load(r, s, onLoad));
                else if (l.SetDataSourceExists != null)
                    loaders.Add((r, s) =>
                    {
                        // The stream is opened only to test it against null, and the using
                        // disposes it at once. A null stream in a using is allowed and is not
                        // disposed.
                        using (var stream = l.Stream(s))
                            l.SetDataSourceExists(r, stream != null);
                    });
            }
            // None of these actions runs until the reader calls it with the run data and the
            // source.
            return loaders;
        }

        /// <summary>
        /// The streams of the files the tab reads (null where a file is missing), to count the
        /// bytes a load will report.
        /// </summary>
        public static List<Stream> GetStreamsForTab(IMetricsSource source, int tab, bool ralnedexUseOnly)
        {
            // This is the same mapping LoadMetrics gets through GetAttributeFromTab, so the files
            // counted match the files loaded.
            var what = GetAttributeFromTab(tab, ralnedexUseOnly);
            // One stream per requested set, in Loaders order. A missing file gives a null entry,
            // which GetInterOpBytes skips; the open streams go back to the caller.
            return Loaders.Where(l => (what & l.Set) != 0).Select(l => l.Stream(source)).ToList();
        }
    }
}
