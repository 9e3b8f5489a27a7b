namespace InterOp.Model.Enums
{ 
    /// <summary>
    /// The method used to name tiles
    /// </summary>
    public enum TileNamingMethod
    {
        /// <summary>
        /// Unknown tile naming convention
        /// </summary>
        Unknown,
        /// <summary>
        /// TileNameing method based on Four digit tile number (e.g. 4xxx)
        /// </summary>
        FourDigit,
        /// <summary>
        /// Tile naming method based on Five digit tile number (e.g. 5xxx)
        /// </summary>
        FiveDigit,
        /// <summary>
        /// Tile naming method based on the absolute tile number
        /// </summary>
        Absolute,
    }
}
