namespace InterOp.Model.Enums
{
    /// <summary>
    /// Which base metrics are allowed
    /// </summary>
    public enum Base : int
    {
        /// <summary>
        /// Implicit values 0 to 3 are usable as array indices.
        /// </summary>
        A,
        C,
        G,
        T
    }
}
