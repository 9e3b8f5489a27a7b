using System;

namespace Ralnedex.InterOp.Common
{
    /// <summary>
    /// TimedActivity encapsulates tracking of the duration of an activity, and also provides the infrastructure for reporting the activities start and end times back to the Profiler.
    /// </summary>
    public class TimedActivity : IDisposable
    {
        private string _name;
        private DateTime _startTime;
        private DateTime _endTime;
        private TimeSpan _duration;

        /// <summary> Creates a new instance of a timed activity. </summary>
        /// <param name="name"> A unique name for the activity (for display and diagnostic purposes). </param>
        public TimedActivity(string name)
        {
            _name = name;
            // Construction starts timing and reports Begin immediately, so creating the activity
            // in a using block pairs Begin with End through Dispose.
            Begin();
        }

        /// <summary> Creates a new instance of a timed activity. </summary>
        /// <param name="name"> A unique name for the activity (for display and diagnostic purposes). </param>
        /// <param name="message"> An explicit message describing the start of the activity. </param>
        public TimedActivity(string name, string message)
        {
            _name = name;
            Begin(message);
        }

        /// <summary> Ends the timed activity.  Must be parired with BeginActivity(). </summary>
        public void Dispose()
        {
            // Dispose always calls End. Calling End explicitly and then disposing reports the end
            // twice and pops the activity path twice.
            End();
        }

        /// <summary> The unique name for this activity (for display and diagnostic purposes). </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary> The time this activity started.  Provided to the profiler to mark the begining of the activity.  Format 2005-07-18 1:34 PM  </summary>
        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary> The time this activity ended.  Provided to the profiler to mark the end of the activity.  Format 2005-07-18 1:34 PM  </summary>
        public DateTime EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        /// <summary> How long the activity took in seconds.  Format DD:HH:MM:SS.SSSSSSS.  </summary>
        public TimeSpan Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary> Marks the timed activity as starting.  Must be paired with End. </summary>
        public void Begin()
        {
            _startTime = DateTime.Now;
            Profiler.BeginActivity(this);
        }

        /// <summary> Marks the timed activity as starting.  Must be paired with End. </summary>
        /// <param name="message"> A specific message to associate with this moment in the timed activity. </param>
        public void Begin(string message)
        {
            _startTime = DateTime.Now;
            Profiler.BeginActivity(this, message);
        }

        /// <summary> Marks a mid-tier event within a timed activity. </summary>
        /// <param name="message"> The details of the occurrence. </param>
        public void Milestone(string message)
        {
            // Milestones do not touch the start time or the duration.
            Profiler.LogActivityMilestone(this, message);
        }

        /// <summary> Marks the timed activity as ending.  Must be paired with Begin. </summary>
        public void End()
        {
            _endTime = DateTime.Now;
            // Both times come from DateTime.Now, local wall-clock time. A start at 10:00:00 and an
            // end at 10:00:02.5 give a duration of 2.5 seconds.
            _duration = _endTime - _startTime;
            Profiler.EndActivity(this);
        }

        /// <summary> Marks the timed activity as ending.  Must be paired with Begin. </summary>
        /// <param name="message"> A specific message to associate with this moment in the timed activity. </param>
        public void End(string message)
        {
            _endTime = DateTime.Now;
            _duration = _endTime - _startTime;
            Profiler.EndActivity(this, message);
        }
    }
}
