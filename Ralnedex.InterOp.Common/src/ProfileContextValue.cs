using System;

namespace Ralnedex.InterOp.Common
{
	/// <summary>
	/// ProfileContextValues are used by client code to adorn profile events with contextual metadata.
	/// </summary>
	/// <remarks>
	/// In general, it will be desirable to make this readonly, but while we are trying to develop/optimize this for a variety of clients, it is handy.
	/// </remarks>
	public class ProfileContextValue : IDisposable
	{
		private string _key;
		private string _value;

		/// <summary>
		/// Constructs a ProfileContextValue for a given key/value pair.
		/// </summary>
		/// <param name="key"> The name of the metadata. </param>
		/// <param name="value"> The metadata value to put in the context. </param>
		public ProfileContextValue(string key, string value)
		{
			_key = key;
			_value = value;
			// The value is registered as soon as it is constructed, so a using block scopes it and
			// Dispose removes it again. When this thread has no profiler and there are no
			// subscribers, both Add and Remove return without doing anything.
			Add();
		}

		public void Dispose()
		{
			Remove();
		}

		/// <summary> The metadata name of this value. </summary>
		public string Key
		{
			get { return _key; }
			// Remove looks up the current Key, so changing Key after Add leaves the original entry
			// in the context.
			set { _key = value; }
		}

		/// <summary> The metadata value to use in the profiling context. </summary>
		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary> Adds this context value to the context stack.  Use this in conjunction with remove() rather than using(){} to avoid scope limitations.</summary>
		public void Add()
		{
			Profiler.AddContextValue(this);
		}

		/// <summary> Removes this context value from the context stack. Use this in conjunction with remove() rather than using(){} to avoid scope limitations.</summary>
		public void Remove()
		{
			Profiler.RemoveContextValue(this);
		}
	}
}
