using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Web.UI;

namespace Ralnedex.UI.Utils
{
	/// <summary>
    /// Form that will start off a thread specified by the user (given it a delegate) and display 
    /// progress and messages in a window with a Cancel button
	/// </summary>
	public class FormProgressWithThread : System.Windows.Forms.Form
	{
        const string buttonTextCancel = "Cancel";
        const string buttonTextDone = "Done";
        const string buttonTextAborting = "Aborting...";
		private System.Windows.Forms.ProgressBar progressBar1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Form _parent;
		private Hashtable subTask = new Hashtable();
        private Thread _thr;
        private WorkingThreadMethod _userAction;
        /// <summary>
        /// convenient place to ouput status/progress to.  not required, just a clean location!
        /// </summary>
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.Button buttonCancel;
        private object[] _userArgs;
        /// <summary>
        /// What the work method threw, raised again by Start on the caller's thread.
        /// </summary>
        private System.Runtime.ExceptionServices.ExceptionDispatchInfo _userException;
        /// <summary>
        /// Starts true so any close before ProgressComplete runs counts as a user cancel.
        /// ProgressComplete clears it, so the close it makes itself is not treated as an abort.
        /// </summary>
        private bool _setAbort = true;
        private EventHandler OnAbortingEvent;
        /// <summary>
        /// this is raised after the dialog closes when the user cancelled before the work was done.
        /// Must be subscribed prior to calling this.Start()
        /// </summary>
        public event EventHandler OnAborting {
            add { OnAbortingEvent += value; }
            remove { OnAbortingEvent -= value; }
        }
        private EventHandler OnCompletingEvent;
        /// <summary>
        /// this is raised prior to the dialog being destroyed by the framewrok.
        /// </summary>
        public event EventHandler OnCompleting
        {
            add { OnCompletingEvent += value; }
            remove { OnCompletingEvent -= value; }
        }
        /// <summary>
        /// Set only by the Closing handler, once the dialog is already closing. The worker may poll
        /// Abort to stop early, but nothing here stops the thread.
        /// </summary>
        private bool _abort = false;
        /// <summary>
        /// a convenient way to communicate a user abort.  _abort gets raised
        /// when the user closes the dialog with cancel before the thread has completed.
        /// </summary>
        public bool Abort
        {
            get { return _abort; }
            set { _abort = value; }
        }
        private bool _userSetMessage;
        /// <summary>
        /// Runs on the worker thread. The update methods below marshal themselves to the UI thread,
        /// so the target can call them directly.
        /// </summary>
        public delegate void WorkingThreadMethod(FormProgressWithThread fpwt, object[] args);
        /// <summary>
        /// construct a new psuedo-modal dialog that watches a second thread and returns control to the caller once the 
        /// second thread is completed or aborted.  Your dialog should only start a single thread instance and exit once it completes or the
        /// cancel button is clicked.
        /// 
        /// The target is run on the thread; the userArgs argument is passed along as the args to this function.
        /// </summary>
        public FormProgressWithThread(WorkingThreadMethod target, params object[] userArgs) {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _userAction = target;
            _userArgs = userArgs;
            _parent = null;
            this.Text = Application.ProductName + " Progress Status";
            this.labelMessage.Text = "Starting...";
            this.buttonCancel.Text = buttonTextCancel;
            // The thread is only created here and is started by Start. A Thread cannot be
            // restarted, so Start may be called once per instance.
            _thr = new Thread(new ThreadStart(userThread));
            _thr.Priority = ThreadPriority.BelowNormal;
            // As a background thread it does not keep the process alive if the application exits
            // while work is still running.
            _thr.IsBackground = true;
        }
        private void userThread()
        {
            try
            {
                _userAction(this,_userArgs);
            }
            catch (Exception e) {
                _userException = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e);
            }
            finally {
                // In finally so the dialog closes even when the work throws. Start then throws the
                // exception on the caller's thread.
                this.ProgressComplete();
            }
        }
        /// <summary>
        /// returns the thread that does the actual work -- do not mess with this!
        /// </summary>
        public Thread UserThread {
            get {return _thr;}
        }
        /// <summary>
        /// start the thread running and show the dialog until it is closed.
        /// </summary>
        public void Start() {
            // ShowDialog blocks the caller until the form closes. Meanwhile the worker runs and
            // normally closes the form through ProgressComplete. The worker starts once the dialog
            // is shown, so its updates and its close always find the window to marshal to.
            Shown += delegate { _thr.Start(); };
            ShowDialog(_parent);
            // Skipped when the button already reads Done. UpdateProgress also sets Done once the
            // bar reaches its maximum, so a cancel at 100% is not reported as an abort.
            if (_abort && !buttonCancel.Text.Equals(buttonTextDone) && OnAbortingEvent != null) OnAbortingEvent(this,new EventArgs());
            if (_userException != null) _userException.Throw();
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormProgressWithThread));
            this.progressBar1 = new ProgressBar();
            this.labelMessage = new Label();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            //
            // progress bar
            this.progressBar1.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.progressBar1.Location = new System.Drawing.Point(42, 16);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(284, 23);
            this.progressBar1.TabIndex = 0;
            //
            // label
            this.labelMessage.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.labelMessage.Location = new System.Drawing.Point(42, 48);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(284, 23);
            this.labelMessage.TabIndex = 1;
            this.labelMessage.Text = "label1";
            //
            // cancel button
            this.buttonCancel.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(148, 80);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(72, 24);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = buttonTextCancel;
            this.buttonCancel.Click += new EventHandler(button1_Click);
            //
            // form
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(368, 110);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormProgressWithThread";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "FormProgress";
            // lastly, as a failsafe, plug into the closing event
            this.Closing += new CancelEventHandler(this.FormProgress_Closing);
            this.ResumeLayout(false);
		}
        #endregion
        public delegate void MessageUpdate(string message);
        public delegate void PerCentUpdate(Int32 frac_complete);
        public delegate void UpdateProgressAndMessage(float fraction, string message);
        /// <summary>
        /// signature for Control.update.
        /// </summary>
        public delegate void Updater();
        /// <summary>
        /// this is called with every message passed to UpdateText.
        /// </summary>
        public MessageUpdate Logger;
        public void ProgressComplete() {
            // fake a close, set our button to Done and change our behavior to 
            // ok = true, O no cancel next time...
            if ( InvokeRequired ) {
                // Invoke runs this on the UI thread and blocks the worker until it returns.
                Updater d = new Updater( ProgressComplete );
                this.Invoke(d);
            } else {
                _setAbort=false;
                this.buttonCancel.Text = buttonTextDone;
                // This does not affect the close below, since _setAbort is already false. It only
                // leaves the Done button usable.
                this.CanCancel = true;
                this.Close();
            }
        }
        public bool CanCancel {
            get {return this.buttonCancel.Enabled;}
            set {this.buttonCancel.Enabled=value;}
        }
        /// <summary>
        /// The button's DialogResult is Cancel, so the form closes after this handler. Setting
        /// _setAbort makes the Closing handler record that close as an abort.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e) {
            _setAbort = true;
            buttonCancel.Text = buttonTextAborting;
        }
        public void UpdateText(string message) {
            if ( this.InvokeRequired ) {
                MessageUpdate mu = new MessageUpdate( UpdateText );
                object[] args = new object[]{message};
                this.Invoke(mu,args);
            } else {
                // After the first message, UpdateProgress no longer overwrites the label with
                // percentage text.
                _userSetMessage=true;
                labelMessage.Text = message;
                BringToFront();
                try {
                    // Logger failures are swallowed so a failing logger cannot break the label
                    // update or the worker waiting on Invoke.
                    if (Logger != null) Logger(message);
                } catch (System.Exception ){}
            }
        }
        public string DialogTitle {
            get{return this.Text;}
            set{this.Text=value;}
        }
        /// <summary>
        /// just sets the percent complete on the progress bar, mapped through any pushed sub-tasks.
        /// </summary>
        /// <param name="progress"></param>
        public void UpdateProgress(Int32 progress ) {
            if ( this.InvokeRequired ) {
                PerCentUpdate d = new PerCentUpdate( UpdateProgress );
                object[] args = new object[]{progress};
                this.Invoke(d,args);
            } else {
                // Mapped through pushed sub-tasks first, then clamped to the bar range, so
                // out-of-range input never reaches Value.
                progress = this.CalculateProgress(progress);
                if (progress<this.progressBar1.Minimum) progress=this.progressBar1.Minimum;
                if (progress>this.progressBar1.Maximum) progress=this.progressBar1.Maximum;
                if ( !_userSetMessage ) this.labelMessage.Text = "Current Progress is "+progress.ToString()+"%";
                this.progressBar1.Value = progress;
                if (progress >= this.progressBar1.Maximum) this.buttonCancel.Text = buttonTextDone;
                BringToFront();
            }
        }
        /// <summary>
        /// sets the progress from a fraction between 0 and 1 and shows the message.
        /// </summary>
        /// <param name="fraction"></param>
        /// <param name="message"></param>
        public void UpdateProgress(float fraction, string message) {
            // Truncates rather than rounds: 0.999 gives 99 and 0.5 gives 50. Fractions outside
            // 0..1 end up clamped by the other overload.
            UpdateProgress((int)(100*fraction));
            UpdateText(message);
            UpdateGui();
        }
        public UpdateProgressAndMessage GetProgressDelegate() {
            return new UpdateProgressAndMessage(UpdateProgress);
        }

        public void UpdateGui() {
            if ( this.InvokeRequired ) {
                Updater d = new Updater(UpdateGui);
                this.Invoke(d);
            }else {
                // DoEvents processes pending window messages, so handlers such as the Cancel click
                // can run re-entrantly from here.
                Application.DoEvents();
            }
        }
        private void FormProgress_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // A close that is not from ProgressComplete is refused while the button is disabled.
            // This also covers the title-bar close box.
            if (_setAbort && !buttonCancel.Enabled) {
                e.Cancel = true;
                MessageBox.Show("This operation can not be cancelled.","Progress Interruption",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
            } else {
                // Only closes not caused by ProgressComplete set Abort. OnCompleting fires for
                // both finished and cancelled closes.
                if (_setAbort) _abort=true;
                if (OnCompletingEvent != null) OnCompletingEvent(this,new EventArgs());
            }
        }
        /// <summary>
        /// user can push a subtask into the progress bar
        /// positioning.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void PushSubTask( float min, float max ) {
            Pair range = new Pair((object)min,(object)max);
            // Keys run 0..Count-1 as long as pushes and pops pair up, so the newest range always
            // sits at key Count-1.
            int key = subTask.Count;
            subTask[key] = range;
        }
        /// <summary>
        /// user can pop a subtask out of the progress bar 
        /// positioning.
        /// </summary>
        public void PopSubTask() {
            // With nothing pushed this removes key -1, which Hashtable ignores, so an extra pop is
            // a no-op.
            int key = subTask.Count-1;
            subTask.Remove(key);
        }
        /// <summary>
        /// all sub-tasks are small fractinos of the time.  This figures the overall time.
        /// </summary>
        /// <param name="subTaskProgress"></param>
        /// <returns></returns>
        public Int32 CalculateProgress(Int32 subTaskProgress) {
            return CalculateProgress(subTaskProgress,subTask.Count);
        }
        /// <summary>
        /// Maps from the innermost range outward; each range is in percent of the range enclosing
        /// it. Example: push (0,50), then push (20,40), then report 50. The inner range gives
        /// 20+20*50/100 = 30, and the outer gives 0+50*30/100 = 15. The value is truncated to int
        /// at each level.
        /// </summary>
        private Int32 CalculateProgress(Int32 subTaskProgress, Int32 level) {
            if (level == 0) {
                return subTaskProgress;
            } else {
                Pair range = subTask[level-1] as Pair;
                // The unboxing cast needs float values, which PushSubTask always stores.
                Single from = (Single)range.First;
                Single to = (Single)range.Second;
                Single calculated = from + (to - from)*subTaskProgress/100.0F;
                return CalculateProgress((Int32)calculated,level-1);
            }
        }
	}
}
