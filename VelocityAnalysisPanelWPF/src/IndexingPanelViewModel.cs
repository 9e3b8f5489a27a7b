/*
 * Holds indexing results for one lane: observable collections for grid binding and a plain list of
 * mapped-read values for plotting. InitializeData stores the run, and UpdateData rebuilds all
 * three from SummaryLogic's index summary for the selected lane. Setting SelectedLane raises a
 * change notice and rebuilds at once. Without run data, all three are emptied.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using InterOp.Logic.Summary;


using InterOp.Model;
using InterOp.Model.Summary;

namespace VelocityAnalysisPanelWPF
{
    public class IndexingPanelViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<IndexingCount> IndexingCountList { get; private set; }
        public ObservableCollection<IndexingSummary> IndexingSummaryList { get; private set; }
        public RunMetrics CurrentRunData { get; private set; }

        /// <summary>
        /// Zero-based; UpdateData adds 1 to get the lane number passed to SummaryLogic.
        /// </summary>
        private int _selectedLane;

        public int SelectedLane
        {
            get { return _selectedLane; }
            set
            {
                _selectedLane = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedLane"));
                UpdateData();
            }
        }
        
        private List<float> _mappedReadsList;

        /// <summary>
        /// Not observable, and UpdateData replaces the list rather than filling it, so callers must
        /// read it again after each update.
        /// </summary>
        public List<float> MappedReadsList
        {
            get { return _mappedReadsList; }
            set { _mappedReadsList = value; }
        }

        public IndexingPanelViewModel()
        {
            IndexingCountList = new ObservableCollection<IndexingCount>();
            IndexingSummaryList = new ObservableCollection<IndexingSummary>();
            _mappedReadsList = new List<float>();
        }

        public event PropertyChangedEventHandler PropertyChanged;
         
        public void InitializeData(RunMetrics currentRunData)
        {
            CurrentRunData = currentRunData;

            var indexCycleList = new List<int>();
            if (null != CurrentRunData && CurrentRunData.IsIndexed)
            {
                indexCycleList.AddRange(CurrentRunData.Run.Reads.Where(r => r.IsIndexed).Select(r => r.TotalCycles));
            }

            UpdateData();
        }

        public void UpdateData()
        {
            if (CurrentRunData == null)
            {
                IndexingSummaryList.Clear();
                IndexingCountList.Clear();
                // A fresh list instead of clearing, so a list taken from an earlier summary is
                // left as it was.
                _mappedReadsList = new List<float>();
                return;
            }

            // Selected lane 0 asks for the summary of lane 1.
            var laneSummary = SummaryLogic.GetIndexSummary(CurrentRunData, _selectedLane + 1);
            _mappedReadsList = laneSummary.MappedReads;
            IndexingSummaryList.Clear();
            // The summary collection holds exactly one item per update.
            IndexingSummaryList.Add(laneSummary.IndexingSummary);
            IndexingCountList.Clear();
            foreach (var count in laneSummary.IndexingCounts)
            {
                IndexingCountList.Add(count);
            }
        }
    }
}
