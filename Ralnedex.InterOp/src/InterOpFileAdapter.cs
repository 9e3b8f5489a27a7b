using System;
using System.CodeDom;
using InterOp.Logic.Utils;
using InterOp.Model;

namespace Ralnedex.InterOp
{
    /// <summary>
    /// Main data adapter to read all supporting interop files and generate a plottable model
    /// </summary>
    public class InterOpFileAdapter
    {
        ///<summary> Progress Event handler to report the load progress</summary>
        public event EventHandler<LoadMetricsEventArgs> UpdateLoadStatus;
        /// <summary> Account exceptions and fire event </summary>
        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;
        /// <summary> Indicate the load has completed </summary>
        public event EventHandler<EventArgs> LoadCompleted;
        ///<summary>Fire the load progress update</summary>
        ///<param name="message">Update message</param>
        ///<param name="percentComplete">Total completion (between 0 and 100)</param>
        public void OnLoadStatusChanged(string message, float percentComplete)
        {
            // With no subscribers the event field is null, and invoking it would throw a
            // NullReferenceException.
            if (UpdateLoadStatus == null) return;
            UpdateLoadStatus(this, new LoadMetricsEventArgs(message, percentComplete));
        }
        /// <summary>Report metric exception occurred</summary>
        /// <param name="ex">Exception which occurred</param>
        public void OnExceptionOccurred(Exception ex)
        {
            // With no subscribers the exception is dropped without being reported.
            if (ExceptionOccurred == null) return;
            ExceptionOccurred(this, new ExceptionEventArgs(ex));
        }
        /// <summary>Report Load completed</summary>
        public void OnLoadComplete()
        {
            // The field is null when nobody has subscribed, so this check prevents a
            // NullReferenceException.
            if (LoadCompleted == null) return;
            LoadCompleted(this, new EventArgs());
        }
    }
    /// <summary>
    /// Event args for update to metric loading
    /// </summary>
    public class LoadMetricsEventArgs : EventArgs
    {
        /// <summary>
        /// Status message
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Percent complete between 0 and 100
        /// </summary>
        public float PercentComplete { get; set; }
        /// <summary>
        /// Initializes an LoadMetricsEventArgs object.
        /// </summary>
        /// <param name="message">Update message</param>
        /// <param name="percentComplete">Total completion (between 0 and 100)</param>
        public LoadMetricsEventArgs(string message, float percentComplete)
        {
            // The percentage is passed through unchecked; keeping it within 0 to 100 is the
            // caller's job.
            Message = message;
            PercentComplete = percentComplete;
        }
    }
    /// <summary>
    /// Exception event args
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Exception which occurred
        /// </summary>
        public Exception Exception { get; set; }
        /// <summary>
        /// Initializes an ExceptionEventArgs object.
        /// </summary>
        /// <param name="exception">Exception which occurred</param>
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
