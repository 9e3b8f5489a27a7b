/*
 * User control holding a read header whose text is set through the write-only Label property.
 */
using InterOp.Model.Summary;
using System.Windows;
using System.Windows.Controls;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Interaction logic for ReadSummaryTable.xaml
    /// </summary>
    public partial class ReadSummaryTable : UserControl
    {
        public ReadSummaryTable()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Has no getter; the value goes straight into ReadHeader.
        /// </summary>
        public string Label { set { ReadHeader.Text = value; } }
        public void LoadData(string filepath)
        {
        }
    }
}
