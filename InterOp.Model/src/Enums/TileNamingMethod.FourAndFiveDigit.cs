namespace InterOp.Model.Enums
{
    /// <summary>
    /// How is tile numbering
    /// </summary>
    public enum TileNamingMethod
    {
        /// <summary>
        /// four digit naming
        /// </summary>
        FourDigit,

        /// <summary>
        /// five digit naming
        /// </summary>
        FiveDigit,
    }
}
