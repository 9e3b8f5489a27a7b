using System;
using System.Collections.Specialized;
using System.Threading;

namespace Ralnedex.InterOp.Common
{
	/// <summary>
	/// Provides a profile context that is a snapshot of the state when a timed event occurs.
	/// </summary>
	/// <remarks>
	/// For usability, we provide customizable dictionary access so client code can easily do:
	/// <code lang="cs">
	/// Profiler.BeginActivity(new TimedActivity("Foo"));
	/// using(new ProfileContextValue("Foo", "Bar"))
	/// {
	///     Profiler.BeginActivity(new TimedActivity("Bar"));
	///     DoBar();
	///     Profiler.EndActivity(new TimedActivity("Bar"));
	/// }
	/// Profiler.EndActivity(new TimedActivity("Foo"));
	/// </code>
	/// But we also provide named members for client code that wants strong typing for a well-defined context:
	/// <code lang="cs">
	/// Profiler.BeginActivity(new TimedActivity("Foo"), "Foo started!");
	/// using(new ProfileContextValue("SampleID", "12345"))
	/// {
	///     Profiler.BeginActivity(new TimedActivity("Bar"), "Bar started!");
	///     DoBar();
	///     Profiler.EndActivity(new TimedActivity("Bar"), "Bar finished!");
	/// }
	/// Profiler.EndActivity(new TimedActivity("Foo"), "Foo finished!");
	/// </code>
	/// </remarks>
	public class ProfileContextData : ICloneable
	{
		private string _threadName;
		/// <summary>
		/// A NameValueCollection keeps duplicate keys: a second Add with the same key joins both
		/// values with a comma under that key. The indexer returns null for a key that is absent.
		/// </summary>
		private NameValueCollection _dict = new NameValueCollection();

		/// <summary> Constructs a new instance of ProfileContextData. </summary>
		public ProfileContextData()
		{
			_threadName = getThreadName();
		}

		/// <summary>
		/// A human-readable thread descriptor.
		/// </summary>
		/// <remarks>
		/// This is intended to be handy when you don't want to scroll the events to understand how 
		/// multiple threads interact.  If the thread has an assigned name, that is used, otherwise
		/// the ID for the thread is used.
		/// </remarks>
		public string ThreadName
		{
			get { return _threadName; }
			set { _threadName = value; }
		}

		/// <summary> Exposes a dictionary-like interface for retrieving named context values. </summary>
		/// <param name="key"> The metadata name of the requested value. </param>
		/// <returns> The string-typed value associated with the key. </returns>
		public string this[string key]
		{
			get { return _dict[key]; }
		}

		private string getThreadName()
		{
			Thread currentThread = Thread.CurrentThread;
			string name = currentThread.Name;

			// If the thread doesn't have a name (which is often the case), use the ID.
			if (name == null || name.Length == 0)
				name = currentThread.ManagedThreadId.ToString();

			return name;
		}

		// If we fork off a new thread, we use a tiered identification scheme, so we know 
		// what thread spawned us.
		internal void pushThreadName()
		{
			// This is an odd case... would you only get this with a user-supplied bad thread name.
			if (_threadName == null || _threadName == "")
			{
				_threadName = getThreadName();
			}
			else // This is the normal case...
			{
				// if we hit pathological cases here, or want to make a smarter parser, we might
				// switch to an ArrayList, but would likely lose the nice path output format.
				_threadName = _threadName + '.' + getThreadName();
			}
		}

		/// <summary> Adds a context value to the current context data object. </summary>
		/// <param name="value"> The value and key to add. </param>
		public void Add(ProfileContextValue value)
		{
			_dict.Add(value.Key, value.Value);
		}

		internal void Add(string key, string value)
		{
			_dict.Add(key, value);
		}

		/// <summary> Removes a value from the current context.  The order of operations (Add + Remove) doesn't matter. </summary>
		/// <param name="value"> The value within the context to remove. </param>
		public void Remove(ProfileContextValue value)
		{
			// Removes every value held under this key, including values added by another
			// ProfileContextValue that uses the same key.
			_dict.Remove(value.Key);
		}

		internal void Remove(string key)
		{
			_dict.Remove(key);
		}

		/// <summary> Removes all items from the context. </summary>
		public void Clear()
		{
			_dict.Clear();
		}

		/// <summary> Provides a copy constructor to explicitly capture snapshots of the current context state.  This also prevents race conditions and threading conflicts. </summary>
		public object Clone()
		{
			// Make a shallow copy of this object.
			ProfileContextData copy = (ProfileContextData) this.MemberwiseClone();

			// Replace the name/value collection with a copy.  
			// Force a deep copy because collections are reference types.
			copy._dict = (NameValueCollection) new NameValueCollection(this._dict);

			return copy;
		}
	}
}
