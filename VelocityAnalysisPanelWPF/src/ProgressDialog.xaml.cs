/*
 * Loading window with a progress bar and status text; SetProgress writes the bar's value directly,
 * and Message keeps a copy of the text it shows.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : Window
    {
        public ProgressDialog()
        {
            InitializeComponent();
        }

        public void SetProgress(double percentComplete)
        {
            // The value is used as given, so its scale must match the bar's range.
            Progress.SetValue(RangeBase.ValueProperty, percentComplete);
        }

        public string Message
        {
            get { return _message; }
            set 
            {
                _message = value;
                StatusText.Text = _message;
            }
        }
        /// <summary>
        /// Message returns this default, but it is only written to StatusText once the setter runs.
        /// </summary>
        private string _message = "Loading data...";
    }
}
