using System;
using System.Windows;
using System.Windows.Input;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Sets the hour glass cursor
    /// </summary>
    public class TempWaitCursor : IDisposable
    {
        #region Private implementation
        /// <summary>
        /// Sets the current mouse cursor through the Windows API
        /// </summary>
        /// <param name="hCursor">handle of the cursor to show</param>
        [DllImport("User32.dll", CharSet=CharSet.Auto)]
        public static extern IntPtr SetCursor(IntPtr hCursor);



        #region Wrapper Functions
        /// <summary>
        /// Calls the lambda function 
        /// </summary>
        /// <param name="control">used to determine how to set the cursor to busy</param>
        /// <param name="action">used to call a function with the temporary busy cursor</param>
        public static void Wait(FrameworkElement control, Action action)
        {
            // The wait cursor is restored even when the action throws, because the using block
            // disposes it on exit.
            using (new TempWaitCursor(control))
                action.Invoke();
        }

        #endregion

        #endregion

        #region constructor
        /// <summary>
        /// Constructor - Sets the mouse cursor
        /// </summary>
        /// <param name="control">the control used for setting the cursor</param>
        public TempWaitCursor(FrameworkElement control)
        {
            // keep our control and make sure its Cursor isn't null
            _oldForce = control.ForceCursor;
            _hadCursor = control.Cursor != null;
            // A null cursor is recorded as Arrow, so Dispose always has a cursor to restore and
            // pass to SetCursor.
            _oldCursor = control.Cursor != null ? control.Cursor : Cursors.Arrow;
            _control = control;
            // ForceCursor makes the wait cursor win over any cursor set by child elements while
            // the work runs.
            _control.ForceCursor = true;
            _control.Cursor = Cursors.Wait;

            PropertyInfo handleInfo = typeof(Cursor).GetProperty("Handle", BindingFlags.NonPublic |
                                 BindingFlags.GetProperty | BindingFlags.Instance);
            // WPF keeps the native cursor handle in a non-public property, so reflection is the
            // only way to reach it here; the cursor is pushed to Windows at once so it shows
            // before the message loop runs again.
            SafeHandle hCursor = (SafeHandle)handleInfo.GetValue(_control.Cursor, BindingFlags.GetProperty, null, null, null);
            
            // Set the current cursor using the Windows API
            SetCursor(hCursor.DangerousGetHandle());
        }
        #endregion

        #region dispose method
        /// <summary>
        /// Dispose - set the cursor back to the way it was
        /// </summary>
        public void Dispose()
        {
            _control.ForceCursor = _oldForce;
            _control.Cursor = _oldCursor;

            PropertyInfo handleInfo = typeof(Cursor).GetProperty("Handle", BindingFlags.NonPublic |
                     BindingFlags.GetProperty | BindingFlags.Instance);
            SafeHandle hCursor = (SafeHandle)handleInfo.GetValue(_control.Cursor, BindingFlags.GetProperty, null, null, null);

            // Set the current cursor using the Windows API
            SetCursor(hCursor.DangerousGetHandle());

            // When the control had no cursor of its own, clearing it after restoring hands cursor
            // choice back to WPF. A second Dispose call would throw because _control is null.
            if (!_hadCursor)
                _control.Cursor = null;
            _control = null;
        }
        #endregion

        #region private members
        FrameworkElement _control;      // control to do 'waitcursor' for
        private readonly bool _oldForce;            // previous ForceCursor property
        private readonly Cursor _oldCursor;         // previous cursor property
        private readonly bool _hadCursor;           // whether the control had its own cursor
        #endregion
    }
}
