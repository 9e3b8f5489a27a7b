namespace InterOp.Model.Enums
{
    /*
     * Instrument optical configuration 
     */

    /// <summary>
    /// Sensor Channel description
    /// </summary>
    public enum Channel : int
    {
        /// <summary>
        /// Red Channel
        /// </summary>
        Red,

        /// <summary>
        /// Green Channel
        /// </summary>
        Green,

        /// <summary>
        /// Blue Channel
        /// </summary>
        Blue,

        /// <summary>
        /// Black Channel
        /// </summary>
        Black,

        /// <summary>
        /// Orange Channel
        /// </summary>
        Orange
    }
}
