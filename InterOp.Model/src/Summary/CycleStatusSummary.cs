namespace InterOp.Model.Summary
{
    /// <summary>
    /// Used to store cycle information for summary metrics
    /// </summary>
    public class CycleStatusSummary
    {
        /// <summary>
        /// Extracted cycle range
        /// </summary>
        public CycleRange ExtractedCycleRange { get; set; }

        /// <summary>
        /// Called cycle range
        /// </summary>
        public CycleRange CalledCycleRange { get; set; }

        /// <summary>
        /// Quality score cycle range
        /// </summary>
        public CycleRange QScoredCycleRange { get; set; }

        /// <summary>
        /// Error cycle range
        /// </summary>
        public CycleRange ErrorCycleRange { get; set; }

        /// <summary>
        /// Construtor
        /// </summary>
        public CycleStatusSummary()
        {
            // All four ranges start non-null with default 0-0 cycles, so readers need no null
            // checks.
            ExtractedCycleRange = new CycleRange();
            CalledCycleRange = new CycleRange();
            QScoredCycleRange = new CycleRange();
            ErrorCycleRange = new CycleRange();
        }
    }
}
