namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Global static variables
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Gets or sets the data loader for interop files
        /// </summary>
        public static Flowcell Flowcell = new Flowcell();
    }
}
