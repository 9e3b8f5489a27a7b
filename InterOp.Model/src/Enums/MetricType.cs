/*
 * Lists the metric kinds as an int-backed enum, and many members carry a Description attribute
 * that gives a display label such as "% >Q30". The first block, Intensity through RunIssues, takes
 * the values 0 to 26 in declaration order. The names appended after it continue from Any = 27.
 * Labels repeat across members, so a label alone does not lead back to a single value. Members
 * without a Description have no display label in this enum.
 */
using System.ComponentModel;


namespace InterOp.Model.Enums
{
    /// <summary>
    /// Values are implicit from Intensity = 0, so appending is the only change that keeps existing
    /// numeric values.
    /// </summary>
    public enum MetricType : int
    {
        //Extraction
        [Description("Intensity")]
        Intensity = 0,
        /// <summary>
        /// FWHM takes 1, the value after Intensity's explicit 0, and each later member is one more
        /// than the member before it.
        /// </summary>
        [Description("FWHM")]
        FWHM,
        
        //Corrected Intensity
        [Description("% Base")]
        BasePercent,
        [Description("% >Q20")]
        Q20Percent,
        [Description("% >Q30")]
        Q30Percent,
        [Description("Median QScore")]
        QScore,

        //Tile Metrics
        [Description("Density")]
        Clusters, //P100
        /// <summary>
        /// Clusters above is 6 and ClustersPF is 7, so the P-numbers in the trailing comments are
        /// not these enum values. Converting to or from tile codes therefore needs an explicit
        /// mapping.
        /// </summary>
        [Description("Density PF")]
        ClustersPF, //P101

        [Description("Clusters")]
        ClusterCount, //P102
        [Description("Clusters PF")]
        ClusterCountPF, //P103
        
        [Description("Aligned Read Count")]
        AlignedReadCount,
        
        //ErrorMetrics
        [Description("Error Rate")]
        ErrorRate,

        [Description("% Phasing")]
        PercentPhasing,
        [Description("% Prephasing")]
        PercentPrephasing,
        [Description("% Aligned")]
        PercentAligned,

        [Description("Corrected Int")]
        CorrectedIntensity,
        [Description("Called Int")]
        CalledIntensity,

        [Description("% Corrected Int")]
        PercentCorrectedInt,
        [Description("% Called Int")]
        PercentCalledInt,

        [Description("Signal to Noise")]
        SignalToNoise,

        [Description("% PF")]
        PercentPf,
        
        //Subtile Metrics

        [Description("Density")]
        SubtileDensity, //Derived from Cluster Count
        /// <summary>
        /// SubtileDensity (21) shares the "Density" label with Clusters (6), and this member shares
        /// "Density PF" with ClustersPF, so the same text names several values.
        /// </summary>
        [Description("Density PF")]
        SubtileDensityPf,//Derived from Cluster Count PF
        [Description("Clusters")]
        SubtileClusters, //Derived from Cluster Count
        [Description("Clusters PF")]
        SubtileClustersPf, //Derived from Cluster Count PF

        [Description("FWHM")]
        SubtileFwhm, 

        /// <summary>
        /// RunIssues is 26, the last value of the first block. Inserting any member before it
        /// shifts RunIssues and every appended value by one.
        /// </summary>
        [Description("Run Issues")]
        RunIssues,

        // Names used by callers of other versions; appended so the values above keep their numbers.
        Any,
        /// <summary>
        /// Any is 27, so AllAverageQscore is 28, and the appended names run on from there.
        /// </summary>
        AllAverageQscore,
        AllGridMetrics,
        AllHistograms,
        AllPercentBasesAboveQscore,
        AllQscoreHistograms,
        AllQscoreMetrics,
        AllQscoreSummary,
        AllRegistrationMetrics,
        AllTileSummary,
        Base,
        CalledByCycle,
        /// <summary>
        /// ClusterCountPf differs from ClusterCountPF only in letter case. C# keeps them as two
        /// members with different values, 39 here against 9, and this one has no Description.
        /// </summary>
        ClusterCountPf,
        [Description("Clusters PF")]
        ClusterCount_Pf,
        [Description("Density PF")]
        ClusterDensityPf,
        [Description("Density")]
        ClusterDensityRaw,
        [Description("Clusters")]
        ClustersRaw,
        Corrected,
        CorrectedIntAll,
        CorrectedIntCalled,
        Correction,
        [Description("Density")]
        CountDensity,
        Cycle,
        [Description("Density")]
        Density,
        [Description("Density PF")]
        DensityPF,
        DensityPFDifference,
        [Description("Density PF")]
        Density_Pf,
        [Description("Error Rate")]
        ErrRate,
        Error,
        ErrorCount,
        ExtendedTile,
        Extraction,
        ExtractionCorrectedIntensity,
        ExtractionIntensity,
        ExtractionNoise,
        ExtractionV1,
        FWHMByTile,
        FWHMGridMetric,
        FirstCycleIntensity,
        FociMetric,
        FocusingMetrics,
        /// <summary>
        /// Fwhm likewise differs from FWHM only in case, yet it is a separate value that carries
        /// the same "FWHM" label.
        /// </summary>
        [Description("FWHM")]
        Fwhm,
        FwhmGrid,
        HeatMap,
        HighDensity,
        ImagingTableCorrectedIntensity,
        Index,
        IndexMetrics,
        IntensityCycle1,
        Isree,
        IssueCount,
        NormalizedCorrectedIntensity,
        NucMedian,
        Occupied,
        /// <summary>
        /// Percent carries the "% Aligned" label of PercentAligned, not a general percent label.
        /// </summary>
        [Description("% Aligned")]
        Percent,
        [Description("% Base")]
        PercentBase,
        PercentBasesAboveQ30,
        PercentHighQ,
        PercentIntensity0,
        PercentIntensityAfterN,
        PercentIntensityAfterNCalled,
        PercentNoCalls,
        PercentPassFilter,
        PercentPfByLane,
        PercentPfByLaneByTile,
        PercentPfBySurface,
        PercentPfBySurfaceByTile,
        PercentPfByTile,
        [Description("% PF")]
        PercentPfClusters,
        [Description("% >Q30")]
        PercentQ30,
        PercentUnindentifiedClusters,
        PercentUniquenessEstimation,
        Pf,
        [Description("Density PF")]
        PfCountDensity,
        [Description("Density PF")]
        PfDensity,
        PfGridMedian,
        [Description("% Phasing")]
        Phased,
        PhasingCorrectedIntensity,
        PhasingPrePhasing,
        PhasingPrePhasingApplied,
        [Description("% Phasing")]
        PhasingRate,
        PhasingSignalDrop,
        PhasingTotalPhaseRate,
        [Description("% Prephasing")]
        Prephased,
        PrephasingCorrectedIntensity,
        [Description("% Prephasing")]
        PrephasingRate,
        [Description("% >Q20")]
        Q20,
        [Description("% >Q30")]
        Q30,
        QScoreHistogram,
        QScoreMetric,
        QScoreMetricBinned,
        Qscore,
        ReadPf,
        ReadQ20,
        ReadQ30,
        ReadQ40,
        Scaling,
        StaticCorrectedIntensity,
        TileControls,
        /// <summary>
        /// Yield is the last member, so new names must go after it to keep every value above
        /// unchanged.
        /// </summary>
        Yield,
    }
}
