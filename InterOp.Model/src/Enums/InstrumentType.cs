using System;


namespace InterOp.Model.Enums
{
	/// <summary>
	/// Unknown is zero, so a default-initialized value reads as Unknown.
	/// </summary>
	public enum InstrumentType : int
	{
        /// <summary>
        /// Unknown Instrument Type
        /// </summary>
        Unknown,
		HiSeq,
		HiScan,
		MiSeq,
        NextSeq,
        NextSeq500 = NextSeq
	}
}
