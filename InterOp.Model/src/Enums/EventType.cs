/*
 * Lists the kinds of timed or milestone events in a run as consecutive integers starting at 0, and
 * binds a second set of names to some of those same values.
 */
namespace InterOp.Model.Enums
{
    /// <summary>
    /// Values follow declaration order, so RtaStarted is 0 and TemplateGenerationImageStored is 21;
    /// inserting a member anywhere above the end shifts every stored value after it, so new kinds
    /// belong at the end.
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
        TemplateGenerationImageStored,
        // Names the event table uses for the same stored values.
        BASECALLS_HANDOFF_WAIT = BasecallingAndQualityScoring,
        COORD_HANDOFF_WAIT = RegistrationAndExtraction,
        TILE_THREAD_NEIGHBOR_CORRECTION_FIND = NeighborCorrection,
        TILE_THREAD_COLOUR_CORRECTION = ColorMatrixCorrection,
        TILE_THREAD_ALIGNMENT_FIND = SequenceAlignment,
        TILE_THREAD_BCL_WRITING = BclWriting,
        URAP_INT_READ = IntensityFileReading,
        URAP_INT_WRITE = IntensityFileWriting
    }
}
