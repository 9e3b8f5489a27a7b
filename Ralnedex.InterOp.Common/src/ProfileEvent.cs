using System;

namespace Ralnedex.InterOp.Common
{
	/// <summary>
	/// Stores the values representing a single profiler event.
	/// </summary>
	public class ProfileEvent
	{
		/// <summary> Stores the type of event.  (Although you can still consider all events completed activities.)</summary>
		public enum EventType
		{
			Begin = 0,
			/// <summary> A point within an activity representing an intermediate milestone.  For instance, "data loaded, starting calculations ..." </summary>
			Milestone = 1,
			End = 2,
		};

		public readonly DateTime Timestamp;
		/// <summary>
		/// Zero for Begin and Milestone events; only End events carry the measured duration.
		/// </summary>
		public readonly TimeSpan Duration;
		public readonly string Message;
		public readonly EventType Type;
		public readonly ProfileContext Context;
		public readonly string ActivityName;
		/// <summary>
		/// The dotted path of the enclosing activities ending with this one, e.g. "Load.Parse".
		/// </summary>
		public readonly string ActivityFullName;

		/// <summary> Constructs a new instance of a ProfileEvent. </summary>
		public ProfileEvent(DateTime timestamp, TimeSpan duration, string message, string activityName, string activityFullName, EventType eventType, ProfileContext context)
		{
			Timestamp = timestamp;
			Duration = duration;
			Message = message;
			ActivityName = activityName;
			ActivityFullName = activityFullName;
			Type = eventType;
			Context = context;
		}
	}

	/// <summary>
	/// Event args for the Profiler's ProfileEvent.
	/// </summary>
	public class ProfileEventArgs : EventArgs
	{
		private ProfileEvent _event;

		/// <summary> Instantiates a new instance of a ProfileEventArgs. </summary>
		/// <param name="theEvent"> The actual profile event to wrap. </param>
		public ProfileEventArgs(ProfileEvent theEvent)
		{
			_event = theEvent;
		}

		/// <summary> The actual profile event to wrap. </summary>
		public ProfileEvent Event
		{
			get { return _event; }
		}
	}
}
