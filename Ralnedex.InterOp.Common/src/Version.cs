namespace Ralnedex.InterOp.Common{

    /// <summary>
    /// Summary description for Version.
    /// </summary>
    public class Version{
			/// <summary>
			/// A constant, so referencing assemblies compile this value into themselves.
			/// </summary>
			public const string String = "1.0.0.18"; 
    }
}
