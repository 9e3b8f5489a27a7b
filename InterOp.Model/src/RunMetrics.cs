/*
 * Gathers a run's description with one set per metric kind, and derives cycle counts and the run's
 * shape from its reads. The constructor creates every set except DistortionData, which stays null
 * until assigned. The computed properties read Run.Reads and Run.Flowcell on each access, so Run
 * must be non-null when they are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using InterOp.Model.Metrics;

namespace InterOp.Model
{
    public class RunMetrics
    {   
        public Run Run { get; set; }
        public List<RunDistortion> DistortionData { get; set; }
        public ImageMetricSet ImageData { get; set; }
        public ExtractionMetricSet ExtractionData { get; set; }
        public QScoreMetricSet QscoreData { get; set; }
        public QScoreMetricSet QscoreByLaneData { get; set; }
        public CollapsedQScoreMetricSet CollapsedQScoreData { get; set; }
        public ErrorMetricSet ErrorData { get; set; }
        public TileMetricSet TileMetricData { get; set; }
        public CorrectedIntMetricSet CorrectedIntensityData { get; set; }
        public ControlMetricSet ControlData { get; set; }
        public IndexMetricSet IndexData { get; set; }
        public RegistrationMetricSet RegistrationData { get; set; }
        public EmpiricalPhasingMetricSet EmpiricalPhasingData { get; set; }
        public PfGridMetricSet PfGridData { get; set; }
        public EventMetricSet EventData { get; set; }
        public ColorMatrixMetricSet ColorMatrixData { get; set; }
        public FwhmGridMetricSet FwhmGridData { get; set; }
        public float MedianCycleTime { get; set; }
        /// <summary>
        /// Recomputed from all reads on every access; with no reads it gives 0.
        /// </summary>
        public int TotalCycles { get { return Run.Reads.Sum(read => read.TotalCycles); } }
        public int UseableCycles { get { return Run.Reads.Sum(read => read.UseableCycles); } }
        public bool IsIndexed { get { return Run.Reads.Any(read => read.IsIndexed); } }
        /// <summary>
        /// Paired-end means more than one non-indexed read: two sequencing reads plus two index
        /// reads gives true, while one sequencing read plus any number of index reads gives false.
        /// </summary>
        public bool IsPairedEnd { get { return Run.Reads.Count(read => !read.IsIndexed) > 1; } } 
        /// <summary>
        /// True only when the flowcell reports two or more surfaces.
        /// </summary>
        public bool SupportsMultiSurface { get { return Run.Flowcell.SurfaceCount > 1; } }

        /// <summary>
        /// Returns the first read whose FirstCycle to LastCycle range, inclusive at both ends,
        /// holds the cycle, or the default when none does; with reads spanning 1–101 and 102–109,
        /// cycle 101 gives the first and 102 the second.
        /// </summary>
        public Read GetReadByCycle(int cycle)
        {
            return Run.Reads.FirstOrDefault(read => cycle >= read.FirstCycle && cycle <= read.LastCycle);
        }
        public RunMetrics()
        {
            Run = new Run();
            ImageData = new ImageMetricSet();
            ExtractionData = new ExtractionMetricSet();
            QscoreData = new QScoreMetricSet();
            QscoreByLaneData = new QScoreMetricSet();
            CollapsedQScoreData = new CollapsedQScoreMetricSet();
            ErrorData = new ErrorMetricSet();
            TileMetricData = new TileMetricSet();
            CorrectedIntensityData = new CorrectedIntMetricSet();
            ControlData = new ControlMetricSet();
            IndexData = new IndexMetricSet();
            RegistrationData = new RegistrationMetricSet();
            EmpiricalPhasingData = new EmpiricalPhasingMetricSet();
            PfGridData = new PfGridMetricSet();
            EventData = new EventMetricSet();
            ColorMatrixData = new ColorMatrixMetricSet();
            FwhmGridData = new FwhmGridMetricSet();
        }
    }
}
