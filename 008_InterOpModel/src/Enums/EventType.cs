namespace InterOp.Model.Enums
{
    /// <summary>
    /// Values are implicit from zero; reordering or inserting members changes the number stored for
    /// every later event.
    /// </summary>
    public enum EventType : int
    {
        RtaStarted,
        CycleStarted,
        TemplateGenerationStarted,
        TemplateGenerationCompleted,
        PostTemplateMaxClustersInit,
        SystemMemoryAvailableGigabyte,
        RegistrationAndExtraction,
        NeighborCorrection,
        ColorMatrixCorrection,
        TemplateGeneration,
        BasecallingAndQualityScoring,
        SequenceAlignment,
        BclWriting,
        ReadStarted,
        ReadCompleted,
        FilterAlignStarted,
        FilterAlignCompleted,
        CycleCompleted,
        RtaCompleted,
        IntensityFileReading,
        IntensityFileWriting,
        TemplateGenerationImageStored
    }
}
