using System;
using System.Collections.Generic;

namespace Ralnedex.InterOp.Common
{
    /// <summary>
    /// The profiler provides a logging interface for timed events.  Pair Profiler with TimedActivity to time events in an application.
    /// </summary>
    /// <remarks>
    /// The profiler keeps state across all threads of execution, which is to say, it's global (for the time being).  It can
    /// track activities executed in C++ code, using the Managed C++ wrapper class ProfilerWrapper as long as that wrapper class has
    /// MANAGEDCPP_WRAPPER != 1.  In this way you can mix managed and unmanaged implementations.
    /// </remarks>
    public class Profiler : IDisposable
    {
        // This event will be raised from any thread that has an actively bound profiler instance.
        public static ProfileEventHandler _profileEvent;

        // This is the current time profiler for a thread.
        [ThreadStatic]
        private static Profiler _threadInstance;
        /// <summary>
        /// True only for the first Profiler created on a thread. Later instances on the same thread
        /// are inert, and their Dispose does not unbind the first one.
        /// </summary>
        private bool _isThreadInstance;
        private ProfileContextData _contextData;
        private static bool _requireThreadProfiler = false;
        private static object _syncRoot = new object();

        /// <summary> Constructs a new profiler instance, bound to the current thread. </summary>
        public Profiler()
        {
            if (_threadInstance == null)
            {
                _isThreadInstance = true;
                // _threadInstance is ThreadStatic, so each thread binds its own profiler and keeps
                // its own activity path and context.
                _threadInstance = this;
                _contextData = new ProfileContextData();
            }
            else
                _isThreadInstance = false;
        }

        public Profiler(ClonedProfilerData clonedProfilerData)
        {
            if (_threadInstance == null)
            {
                _isThreadInstance = true;
                _threadInstance = this;

                if (clonedProfilerData == null)
                    _contextData = new ProfileContextData();
                else
                {
                    // The check and the set happen under one lock, so two threads cannot both
                    // claim the same cloned data. The second one to arrive gets an exception.
                    lock (clonedProfilerData)
                    {
                        if (clonedProfilerData.isUsed)
                            throw new ApplicationException("Attemted to use a ClonedProfilerData that has already been used");

                        clonedProfilerData.isUsed = true;
                    }

                    _activityString = clonedProfilerData.ActivityString;
                    _contextData = clonedProfilerData.ContextData;
                    // The cloned context is taken over directly, and the new thread's id is
                    // appended to its name.
                    _contextData.pushThreadName();
                }
            }
            else
                _isThreadInstance = false;
        }

        /// <summary> Performs cleanup for the Profiler, unbinding it from the current thread. </summary>
        public void Dispose()
        {
            if (_isThreadInstance)
                _threadInstance = null;
        }

        /// <summary> This event is fired whenever calls to the profiler set off some recordable event, such as a TimedActivity. </summary>
        public static event ProfileEventHandler Profile
        {
            add
            {
                lock (_syncRoot)
                {
                    _profileEvent += value;
                    // Kept in step with the subscriber list under the same lock that guards add,
                    // remove and raise.
                    _requireThreadProfiler = (_profileEvent != null);
                }
            }
            remove
            {
                lock (_syncRoot)
                {
                    _profileEvent -= value;
                    _requireThreadProfiler = (_profileEvent != null);
                }
            }
        }

        private void OnProfile(ProfileEvent theEvent)
        {
            // Handlers run inside the global lock, so events from all threads reach subscribers
            // one at a time. A slow handler holds up profiling on every thread.
            lock (_syncRoot)
            {
                if (_profileEvent != null)
                {
                    ProfileEventArgs args = new ProfileEventArgs(theEvent);
                    _profileEvent(null, args);
                }
            }
        }

        // Allows the context to be cloned for distribution across threads.
        // We allow for a ClonedProfilerData instance to only be used once.  If you think
        // about it, the technique is necessary to provide a contiguous view across the different
        // threads...  if you feel the need to re-use a cloned data, simply get a new instance.
        public static ClonedProfilerData GetClonedProfilerData()
        {
            // Just handle the single case early...
            if (_threadInstance == null)
                return null;

            // The snapshot copies the activity path and clones the context, so the new thread
            // starts from this thread's state without sharing its collection.
            return _threadInstance.GetClonedProfilerDataImpl();
        }

        private ClonedProfilerData GetClonedProfilerDataImpl()
        {
            return new ClonedProfilerData(this);
        }

        public string ActivityString
        {
            get
            {
                return _activityString;
            }
        }
        public Stack<string>ActivityStrings
        {
            get
            {
                return _activityStrings;
            }
        }
        public string _activityString = String.Empty;
        private Stack<string>_activityStrings = new Stack<string>();

        /// <summary> Records the beginning of a timed event. </summary>
        /// <param name="activity"> The timed activity that is starting. </param>
        public static void BeginActivity(TimedActivity activity)
        {
            // Returns early when this thread has no bound profiler.
            if (_threadInstance == null) return;
			_threadInstance.BeginActivityImpl(activity, null);
        }

        /// <summary> Records the beginning of a timed event. </summary>
        /// <param name="activity"> The timed activity that is starting. </param>
        /// <param name="message"> A contextual message to report with the time of the activity. </param>
        public static void BeginActivity(TimedActivity activity, string message)
        {
            if (_threadInstance == null) return;
			_threadInstance.BeginActivityImpl(activity, message);
        }

        /// <summary> Records the end of a timed event. </summary>
        /// <param name="activity"> The timed activity that is ending. </param>
        public static void EndActivity(TimedActivity activity)
        {
            if (_threadInstance == null) return;
			_threadInstance.EndActivityImpl(activity, null);
        }

        /// <summary> Records the end of a timed event. </summary>
        /// <param name="activity"> The timed activity that is ending. </param>
        /// <param name="message"> A contextual message to report with the time of the activity. </param>
        public static void EndActivity(TimedActivity activity, string message)
        {
            if (_threadInstance == null) return;
			_threadInstance.EndActivityImpl(activity, message);
        }

        /// <summary> Records the occurrence of a select event within a timed activity. </summary>
        /// <param name="activity"> The timed activity on which a mid-tier event took place. </param>
        /// <param name="message"> The details of the occurrence. </param>
        public static void LogActivityMilestone(TimedActivity activity, string message)
        {
            if (_threadInstance == null) return;
			_threadInstance.LogActivityMilestoneImpl(activity, message);
        }

        public void BeginActivityImpl(TimedActivity activity, string message)
        {
            // The parent path is saved before extending it, e.g. "Load" becomes "Load.Parse", so
            // the matching End can restore "Load".
            _activityStrings.Push(_activityString);
            if(_activityString == String.Empty)
                _activityString = activity.Name;
            else
                _activityString = _activityString + "." + activity.Name;

            if (_profileEvent != null)
            {
			    // Begin events report the activity's start time and a zero duration.
			    ProfileEvent theEvent = new ProfileEvent(activity.StartTime, TimeSpan.Zero, message, activity.Name, _activityString, ProfileEvent.EventType.Begin, new ProfileContext(_contextData));
				OnProfile(theEvent);
			}
        }
        public void EndActivityImpl(TimedActivity activity, string message)
        {
            if (_profileEvent != null)
            {
                ProfileEvent theEvent = new ProfileEvent(activity.EndTime, activity.Duration, message, activity.Name, _activityString, ProfileEvent.EventType.End, new ProfileContext(_contextData));
                OnProfile(theEvent);
            }

            // Restores the parent path. Every End must follow a Begin on the same thread; an End
            // with no matching Begin pops an empty stack and throws InvalidOperationException.
            _activityString = _activityStrings.Pop();
        }
        public void LogActivityMilestoneImpl(TimedActivity activity, string message)
        {
            if (_profileEvent == null) 
                return;

           	// A milestone is stamped with the current time, not a time stored on the activity, and
           	// it does not change the activity path.
           	ProfileEvent theEvent = new ProfileEvent(DateTime.Now, TimeSpan.Zero, message, activity.Name, _activityString, ProfileEvent.EventType.Milestone, new ProfileContext(_contextData));
			OnProfile(theEvent);
        }

        /// <summary>
        /// Allows client code to retrieve a snapshot of the context.
        /// </summary>
        internal ProfileContextData ContextData
        {
            get { return _contextData; }
        }

        /// <summary> Adds a contextual key/value metadata pair to each subsequent timed activity event until removed. </summary>
        /// <param name="value"> The metadata (key/value pair) to add. </param>
        /// <remarks>
        /// Client code should consider using a ProfileContextValue instance in conjuntion with GOF::RAII type pattern, C# using blocks, etc.  You
        /// can construct a ProfileContextValue and it will automatically add itself to the context stack.  You can then call Remove when that
        /// value is no longer desired, or use a using block, as:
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
        /// </remarks>
        public static void AddContextValue(ProfileContextValue value)
        {
            if (_threadInstance == null) return;
			_threadInstance.AddContextValueImpl(value);
        }

        /// <summary> Removes a contextual key/value metadata pair. </summary>
        /// <param name="value"> The metadata (key/value pair) to remove. </param>
        /// <remarks>
        /// Be sure to call remove for each matching call to add, or your context values will start bleeding into other parts of your
        /// code base.  The order of operations doesn't neccessarily need to be balanced, but you will want to pair calls, or hold on to
        /// references if removing one is dependent on having removed the other is dependent on having removed the other first, etc.
        /// </remarks>
        public static void RemoveContextValue(ProfileContextValue value)
        {
            if (_threadInstance == null) return;
            _threadInstance.RemoveContextValueImpl(value);
        }
        public void AddContextValueImpl(ProfileContextValue value)
        {
            _contextData.Add(value);
        }
        public void AddContextValueImpl(string key, string value)
        {
            _contextData.Add(key, value);
        }
        public void RemoveContextValueImpl(ProfileContextValue value)
        {
            _contextData.Remove(value);
        }
        public void RemoveContextValueImpl(string key)
        {
             _contextData.Remove(key);
        }
    }
}
