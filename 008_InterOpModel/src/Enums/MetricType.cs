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
        [Description("Density PF")]
        SubtileDensityPf,//Derived from Cluster Count PF
        [Description("Clusters")]
        SubtileClusters, //Derived from Cluster Count
        [Description("Clusters PF")]
        SubtileClustersPf, //Derived from Cluster Count PF

        [Description("FWHM")]
        SubtileFwhm, 

        [Description("Run Issues")]
        RunIssues,
    }
}
