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
        /// <summary>
        /// Names used by callers of other versions for the same conventions: a surface digit
        /// followed by three (FourDigit) or four (FiveDigit) digits; RunScan (no tile set in
        /// RunInfo) leaves the method to be found from the data, as Unknown does.
        /// </summary>
        ThreeDigit = FourDigit,
        FourAndEightDigit = FiveDigit,
        EightDigit = FiveDigit,
        RunScan = Unknown,
    }
}
