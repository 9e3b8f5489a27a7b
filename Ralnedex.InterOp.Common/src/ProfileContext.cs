namespace Ralnedex.InterOp.Common
{
	/// <summary>
	/// Provides a profile context that is a snapshot of the state when a timed event occurs.
	/// </summary>
	public class ProfileContext
	{
		private ProfileContextData _profileContext;

		/// <summary> Constructor. </summary>
		/// <param name="profileContext"> Captured profile context information. </param>
		public ProfileContext(ProfileContextData profileContext)
		{
			// Holds a reference to the data, not a copy. Values added or removed later on the same
			// thread show through this object.
			_profileContext = profileContext;
		}

		/// <summary> Creates a grouping ID based on the chain of thread initiation. </summary>
		public string ThreadId
		{
			get { return _profileContext.ThreadName; }
		}

		/// <summary> Dictionary-style access to the captured context state. </summary>
		public string this[string key]
		{
			get { return _profileContext[key]; }
		}
	}
}
