namespace Ralnedex.InterOp.Common
{
	/// <summary>
	/// Encapsulates data from a Profiler object designed for single use in constructing a new Profiler object.
	/// </summary>
	public class ClonedProfilerData
	{
		public readonly string ActivityString;
		internal readonly ProfileContextData ContextData;
		private bool _isUsed;

		public ClonedProfilerData(Profiler parentProfile)
		{
			ActivityString = parentProfile.ActivityString;
			// The clone is taken when the data is created, so context changes made later on the
			// parent thread are not carried over.
			ContextData = (ProfileContextData) parentProfile.ContextData.Clone();
		}

		public bool isUsed
		{
			get { return _isUsed; }
			// The OR makes the flag one-way: once it is true, assigning false leaves it true.
			set { _isUsed |= value; }
		}
	}
}
