/*
 * Drives the main viewer window: it takes a run folder from the text box, the history combo box, a
 * folder dialog, a drop or the command line, checks that it holds a RunInfo.xml, and loads its
 * metrics on a background thread while a progress dialog shows status. Load status, completion and
 * errors come back from the shared file adapter or from load callbacks, and are marshalled to the
 * UI thread with the Dispatcher. After a full load, DataLoaded decides which tabs are visible and
 * fills the selected one; other tabs are filled on first selection, tracked per tab in
 * _tabsLoaded, which each new run resets. Disabling the tab control while loading keeps a second
 * load from starting. The recent-folder list is kept most recent first, capped at ten, and saved
 * on close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelocityAnalysisPanelWPF.Properties;
using Ralnedex.InterOp;
using DialogResult = System.Windows.Forms.DialogResult;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using TextDataFormat = System.Windows.TextDataFormat;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Raised on the UI thread by LoadData only after a load leaves RunData non-null; handled
        /// by Window2_DataLoaded.
        /// </summary>
        private event EventHandler DataLoaded;

        /// <summary>
        /// LoadButton_Click compares the text box to this empty string, so an empty box gets the
        /// "select a run folder" warning instead of the "does not exist" one.
        /// </summary>
        private const string DefaultRunFolderText = "";

        /// <summary>
        /// Set to false in the constructor; nothing else in this class reads or writes it.
        /// </summary>
        protected bool IndexedRun { get; set; }

        /// <summary>
        /// Holds the most recently released keys, checked by OnKeyUpHandler against a fixed key
        /// sequence.
        /// </summary>
        private readonly RingBuffer _keyStrokes = new RingBuffer();
        /// <summary>
        /// Replaced by each run load and each tab load; status updates and
        /// FileAdapter_LoadCompleted act on whichever dialog the field holds when their dispatched
        /// action runs.
        /// </summary>
        private ProgressDialog _progressDialog;
        /// <summary>
        /// In-memory recent-folder list: loaded in the constructor, saved on close and when the
        /// history is cleared.
        /// </summary>
        private readonly RunFolderHistory _runFolderHistory = new RunFolderHistory();

        /// <summary>
        /// One flag per tab item, indexed like _TabControl.SelectedIndex; LoadTab sets a flag,
        /// LoadData clears them all after a new run is read.
        /// </summary>
        private readonly bool[] _tabsLoaded;

        /// <summary>
        /// History is loaded before the combo box is filled from it, and _tabsLoaded is sized only
        /// after InitializeComponent because it needs the tab count. Handlers are attached to
        /// events of the shared Globals.Flowcell.FileAdapter, so that adapter's loads report into
        /// this window.
        /// </summary>
        public MainWindow()
        {
            IndexedRun = false;
            InitializeComponent();
            RunFolderTextBox.SelectAll();
            RunFolderTextBox.Focus();
            _runFolderHistory.Load();
            foreach (var folder in _runFolderHistory.Folders) RunComboBox.Items.Add(folder);
            // Return in the text box goes through LoadButton_Click, so the empty and
            // missing-folder checks apply.
            RunFolderTextBox.KeyDown +=
                (sender, args) =>
                {
                    if (Key.Return == args.Key)
                        LoadButton_Click(this, new RoutedEventArgs());
                };
            DataLoaded += Window2_DataLoaded;
            Globals.Flowcell.FileAdapter.UpdateLoadStatus += InterOpMetrics_UpdateLoadStatus;
            var version = System.Windows.Forms.Application.ProductVersion.Split('.');
            Title += " " + version[0] + "." + version[1] + "." + version[2];
            WindowState = WindowState.Maximized;
            // The two FlowcellTileSelected overloads are chosen by each handler's delegate type;
            // every one switches to the imaging tab.
            analysisPanel.FlowcellControl.TileSelectionHandler = FlowcellTileSelected;
            subtilePanel.SubtileControl.TileSelectionHandler = FlowcellTileSelected;
            runDiagnosticsPanel.TileSelectionHandler = FlowcellTileSelected;
            Globals.Flowcell.FileAdapter.ExceptionOccurred += FileAdapter_ExceptionOccurred;
            Globals.Flowcell.FileAdapter.LoadCompleted += FileAdapter_LoadCompleted;
            _TabControl.SelectionChanged += OnTabChange;
            _tabsLoaded = new bool[_TabControl.Items.Count];
            RunFolderTextBox.AllowDrop = true;
            RunFolderTextBox.PreviewDragEnter += TextPathPreviewDragEnter;
            RunFolderTextBox.PreviewDragOver += TextPathPreviewDragOver;
            RunFolderTextBox.Drop += TextPathDrop;
            // The restricted-use setting shows the extra tabs at start; Window2_DataLoaded later
            // hides any whose data source is missing.
            if (Settings.Default.RalnedexUseOnly)
            {
                AppTitleTextBlock.Text += " RALNEDEX USE ONLY";
                SubtileTab.Visibility = Visibility.Visible;
                EventMetricsTab.Visibility = Visibility.Visible;
                RunInfoTab.Visibility = Visibility.Visible;
                RunDiagnosticsTab.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Raised from a loader thread, so the UI work is queued to the dispatcher. Setting Cursor
        /// to null drops the wait cursor, and re-enabling the tab control ends the lock checked in
        /// LoadDataWithProgressBar and set in OnTabChange. LoadDataForTab also calls this directly.
        /// </summary>
        private void FileAdapter_LoadCompleted(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                _progressDialog.Close();
                Cursor = null;
                LoadButton.IsEnabled = true;
                _TabControl.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Only shows the message; the controls are left as they are.
        /// </summary>
        private void FileAdapter_ExceptionOccurred(object sender, ExceptionEventArgs e)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => VelocityMessageBox.Show(this, "An error occurred while loading the data: " + e.Exception.Message, MessageBoxButton.OK, MessageBoxImage.Error)));
        }

        /// <summary>
        /// The cycle is the largest of 1 and the cycles selected in the analysis and subtile
        /// panels: analysis 0 and subtile 12 gives 12, both 0 gives 1. Index 1 is the imaging tab,
        /// and selecting it can start a lazy load through OnTabChange.
        /// </summary>
        private void FlowcellTileSelected(int lane, int tile)
        {
            var cycle = Math.Max(Math.Max(1, analysisPanel.SelectedCycle), subtilePanel.SelectedCycle);
            _TabControl.SelectedIndex = 1;
            imagingPanel.ViewThumbnail.Select(lane, tile, cycle);
        }

        /// <summary>
        /// Same as the overload above, but with the cycle given by the caller.
        /// </summary>
        private void FlowcellTileSelected(int lane, int tile, int cycle)
        {
            _TabControl.SelectedIndex = 1;
            imagingPanel.ViewThumbnail.Select(lane, tile, cycle);
        }

        /// <summary>
        /// The null check runs at call time, before the dispatched action. Callers in this class
        /// pass a fraction times 100, so 0.25 shows as 25.
        /// </summary>
        private void InterOpMetrics_UpdateLoadStatus(object sender, LoadMetricsEventArgs e)
        {
            if (_progressDialog != null)
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        _progressDialog.StatusText.Text = e.Message;
                        _progressDialog.SetProgress(e.PercentComplete);
                    }));
        }

        /// <summary>
        /// Starts the dialog on the current folder when that folder exists. On OK it loads at once,
        /// skipping LoadButton_Click's checks; LoadDataWithProgressBar still checks for
        /// RunInfo.xml.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var folderDialog = new FolderBrowserDialog();

            if (Directory.Exists(RunFolderTextBox.Text))
                folderDialog.SelectedPath = RunFolderTextBox.Text;

            if (FolderBrowserLauncher.ShowFolderBrowser(folderDialog) == System.Windows.Forms.DialogResult.OK)
            {
                RunFolderTextBox.Text = folderDialog.SelectedPath;
                LoadDataWithProgressBar();
            }
        }

        /// <summary>
        /// Empty text is checked before existence so each case gets its own warning; a valid folder
        /// then goes on to the RunInfo.xml check.
        /// </summary>
        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            if (RunFolderTextBox.Text.Equals(DefaultRunFolderText))
            {
                VelocityMessageBox.Show(this, "Please select a run folder.",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!Directory.Exists(RunFolderTextBox.Text))
            {
                VelocityMessageBox.Show(this,
                    "Run folder does not exist.  Please select a new run folder.",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            LoadDataWithProgressBar();
        }

        /// <summary>
        /// Can be called from the loader thread. The shared RunData is cleared first, then
        /// Dispatcher.Invoke runs the panel resets synchronously on the UI thread with the analysis
        /// tab selected. The extra panels are reset only with the restricted-use setting.
        /// </summary>
        private void ClearData()
        {
            Globals.Flowcell.RunData = null;
            Dispatcher.Invoke(() =>
            {
                AnalysisPanel.IsSelected = true;
                analysisPanel.Refresh();
                imagingPanel.Refresh();
                summaryPanel.SetData(null, "");
                indexingPanel.SetData(null);
                if (Settings.Default.RalnedexUseOnly)
                {
                    subtilePanel.Refresh();
                    runInfoPanel.Refresh();
                    eventMetricsPanel.Refresh();
                    runDiagnosticsPanel.Refresh();
                }
            });
        }

        private void LoadDataWithProgressBar()
        {
            // The tabs are disabled while a run or a tab loads, so F5, Return, Browse or a drop
            // then start no second load.
            if (!_TabControl.IsEnabled) return;
            // Read once so that later edits to the text box don't change the folder this load
            // uses.
            var runFolder = RunFolderTextBox.Text;

            // The RunInfo.xml path is built from the folder by the InterOp library; without that
            // file the panels are cleared instead of loading.
            if (!File.Exists(InterOp.IO.Utils.Filenames.RunInfoPath(runFolder)))
            {
                VelocityMessageBox.Show(this,
                    "Folder does not link to a valid run - there is no RunInfo.xml file",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                ClearData();
                return;
            }

            // The chosen folder always ends up first. A new folder is inserted at the front, and
            // an existing one is moved there. Past ten entries the last, oldest one is dropped:
            // with ten folders a new one makes eleven, and the eleventh is removed. The combo box
            // is then rebuilt in the same order.
            if (!_runFolderHistory.Folders.Contains(runFolder))
            {
                _runFolderHistory.Folders.Insert(0, runFolder);
                var count = _runFolderHistory.Folders.Count;
                if (count > 10)
                {
                    _runFolderHistory.Folders.RemoveAt(count - 1);
                }
                RunComboBox.Items.Clear();
                foreach (var folder in _runFolderHistory.Folders) RunComboBox.Items.Add(folder);
            }
            else
            {
                _runFolderHistory.Folders.Remove(runFolder);
                _runFolderHistory.Folders.Insert(0, runFolder);
                var count = _runFolderHistory.Folders.Count;
                if (count > 10)
                {
                    _runFolderHistory.Folders.RemoveAt(count - 1);
                }
                RunComboBox.Items.Clear();
                foreach (var folder in _runFolderHistory.Folders) RunComboBox.Items.Add(folder);
            }

            // Locked before the thread starts; FileAdapter_LoadCompleted unlocks both controls.
            _TabControl.IsEnabled = false;
            LoadButton.IsEnabled = false;

            // Stored on the shared flowcell before the loader thread starts.
            Globals.Flowcell.RunFolder = runFolder;

            // The wait cursor is copied to the window so it shows over both.
            _progressDialog = new ProgressDialog { Owner = this, Cursor = Cursors.Wait };
            _progressDialog.Show();
            Cursor = _progressDialog.Cursor;

            // A background thread doesn't keep the process alive after the window closes.
            var bs = new ThreadStart(LoadData);
            var t = new Thread(bs) { IsBackground = true };
            t.Start();
        }

        /// <summary>
        /// The title is rebuilt with the run name, or the flowcell Id when the name is null. Each
        /// optional tab is shown or hidden from its data source and the setting. If the selected
        /// tab gets hidden, the selection moves to tab 0, which OnTabChange then loads because
        /// LoadData cleared every flag; otherwise the selected tab is filled directly.
        /// </summary>
        private void Window2_DataLoaded(object sender, EventArgs e)
        {
            try
            {
                var version = System.Windows.Forms.Application.ProductVersion.Split('.');

                Title = "Ralnedex Sequencing Analysis Viewer";
                Title += " " + version[0] + "." + version[1] + "." + version[2];

                Title += " - " + (Globals.Flowcell.RunData.Run.Name ?? Globals.Flowcell.Id);

                var loadDefault = false;

                // The indexing tab needs both an indexed run and an existing index data source.
                if (Globals.Flowcell.RunData.IsIndexed && Globals.Flowcell.RunData.IndexData.DataSourceExists)
                {
                    IndexingTab.Visibility = Visibility.Visible;
                }
                else
                {
                    if (_TabControl.SelectedIndex == 3) loadDefault = true;
                    IndexingTab.Visibility = Visibility.Collapsed;
                }

                if (Settings.Default.RalnedexUseOnly &&
                    (Globals.Flowcell.RunData.PfGridData.DataSourceExists || Globals.Flowcell.RunData.FwhmGridData.DataSourceExists))
                {
                    SubtileTab.Visibility = Visibility.Visible;
                }
                else
                {
                    if (_TabControl.SelectedIndex == 4) loadDefault = true;
                    SubtileTab.Visibility = Visibility.Collapsed;
                }

                if (Settings.Default.RalnedexUseOnly && (Globals.Flowcell.RunData.EventData.DataSourceExists))
                {

                    EventMetricsTab.Visibility = Visibility.Visible;
                }
                else
                {
                    if (_TabControl.SelectedIndex == 5) loadDefault = true;
                    EventMetricsTab.Visibility = Visibility.Collapsed;
                }

                if (Settings.Default.RalnedexUseOnly)
                {
                    RunInfoTab.Visibility = Visibility.Visible;
                    RunDiagnosticsTab.Visibility = Visibility.Visible;
                }
                else
                {
                    // Tabs 6 and 7 are run information and run diagnostics.
                    if (_TabControl.SelectedIndex == 6 || _TabControl.SelectedIndex == 7) loadDefault = true;
                    RunInfoTab.Visibility = Visibility.Collapsed;
                    RunDiagnosticsTab.Visibility = Visibility.Collapsed;
                }

                if (loadDefault)
                    _TabControl.SelectedIndex = 0;
                else
                    LoadTab(_TabControl.SelectedIndex);
            }
            catch (Exception ex)
            {
                // Any failure while populating resets RunData and the panels through ClearData.
                VelocityMessageBox.Show(this, "An error occurred while populating the data: " + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                ClearData();
            }
        }


        /// <summary>
        /// Runs on the loader thread. The selected index is read with a synchronous
        /// Dispatcher.Invoke because the tab control belongs to the UI thread, then passed to
        /// Globals.Flowcell.LoadData with a callback that turns fractions into percentages for the
        /// progress dialog.
        /// </summary>
        private void LoadData()
        {
            try
            {
                var selectedIndex = -1;
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() => { selectedIndex = _TabControl.SelectedIndex; }));
                Globals.Flowcell.LoadData((percent, msg) => InterOpMetrics_UpdateLoadStatus(this, new LoadMetricsEventArgs(msg, percent * 100)), selectedIndex);

                // Cleared after the new run is read so every tab refills from it on first visit.
                for (var i = 0; i < _tabsLoaded.Length; ++i)
                    _tabsLoaded[i] = false;

                // BeginInvoke queues DataLoaded without making this thread wait for the UI.
                if (Globals.Flowcell.RunData != null)
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => DataLoaded(this, null)));
            }
            catch (Exception ex)
            {
                // The message is queued to the UI thread, while ClearData runs here and makes its
                // own synchronous Invoke.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    VelocityMessageBox.Show(this, "An error occurred while populating the data: " + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error)));
                ClearData();
            }
        }

        /// <summary>
        /// The history is rebuilt from the combo box items, which LoadDataWithProgressBar keeps in
        /// the same order as the list, and is then saved.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (_progressDialog != null && _progressDialog.ShowActivated)
                _progressDialog.Close();
            _runFolderHistory.Folders.Clear();
            foreach (string item in RunComboBox.Items)
            {
                _runFolderHistory.Folders.Add(item);
            }
            _runFolderHistory.Save();
            base.OnClosing(e);
        }

        /// <summary>
        /// The first command-line argument after the program path is taken as a run folder unless
        /// it is "-iuo" in any case. It then goes through LoadButton_Click's checks.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var args = Environment.GetCommandLineArgs();
            if (args.Length > 1 && args[1].ToLower() != "-iuo")
            {
                var runFolder = args[1];
                RunFolderTextBox.Text = runFolder;
                LoadButton_Click(LoadButton, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Source: http://stackoverflow.com/questions/9978050/wpf-detecting-konami-code
        /// </summary>
        /// <param name="sender">calling instance</param>
        /// <param name="e">key event arguments</param>
        private void OnKeyUpHandler(object sender, KeyEventArgs e)
        {
            // After each key release, once the last twelve keys match the sequence, the
            // restricted-use setting is turned on. The extra tabs appear at the next data load,
            // when Window2_DataLoaded reads it; the setting is not saved here.
            _keyStrokes.Add(e.Key);
            if (_keyStrokes.Matches())
            {
                Settings.Default.RalnedexUseOnly = true;
            }
        }

        /// <summary>
        /// Source: http://stackoverflow.com/questions/9978050/wpf-detecting-konami-code
        /// </summary>
        public class RingBuffer
        {
            /// <summary>
            /// Most recent keys, oldest at the front of the queue.
            /// </summary>
            readonly Queue<Key> _keys;
            readonly int _maxSize;
            /// <summary>
            /// Fixed twelve-key sequence; its length also sets the buffer's capacity.
            /// </summary>
            readonly List<Key> _match = new List<Key>()
            {
                Key.Up, Key.Up, Key.Down, Key.Down, Key.Left, Key.Right, Key.Left, Key.Right,
                Key.B, Key.A, Key.Space, Key.Return
            };

            public RingBuffer()
            {
                _maxSize = _match.Count;
                _keys = new Queue<Key>(_maxSize);
            }

            /// <summary>
            /// Dropping from the front keeps only the newest _maxSize keys, so after 13 presses the
            /// first is gone.
            /// </summary>
            public void Add(Key key)
            {
                _keys.Enqueue(key);
                while (_keys.Count > _maxSize)
                {
                    _keys.Dequeue();
                }
            }

            /// <summary>
            /// Fewer keys than the sequence never match. Otherwise the keys are compared oldest to
            /// newest with the sequence in order, and the first difference fails.
            /// </summary>
            public bool Matches()
            {
                if (_keys.Count < _match.Count) return false;
                var count = 0;
                foreach (var key in _keys)
                {
                    if (key != _match[count++]) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// SelectionChanged also bubbles up from selectors inside the tabs, so the Source check
        /// limits this to the tab control itself. Already-loaded or out-of-range tabs do nothing.
        /// Otherwise the tab control is disabled until FileAdapter_LoadCompleted, and the tab's
        /// data is loaded on a background thread.
        /// </summary>
        private void OnTabChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source != _TabControl) return;
            if (_TabControl.SelectedIndex < 0) return;
            if (_TabControl.SelectedIndex >= _tabsLoaded.Length) return;
            if (_tabsLoaded[_TabControl.SelectedIndex]) return;
            _TabControl.IsEnabled = false;

            // The index is captured at selection time and passed boxed as the thread's start
            // argument.
            var bs = new ParameterizedThreadStart(o => LoadDataForTab((int)o));
            var t = new Thread(bs)
            {
                IsBackground = true
            };

            t.Start(_TabControl.SelectedIndex);
        }

        /// <summary>
        /// Runs on a worker thread. Showing the dialog is queued before the completion call queues
        /// its close, at the same priority, so the dialog is shown before it is closed. The lock is
        /// released on success and on failure; a failure goes to the file adapter's
        /// OnExceptionOccurred and the tab is not filled.
        /// </summary>
        private void LoadDataForTab(int selectedIndex)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                _progressDialog = new ProgressDialog { Owner = this, Cursor = Cursors.Wait };
                _progressDialog.Show();
                Cursor = _progressDialog.Cursor;
            }));

            try
            {
                Globals.Flowcell.LoadInterOpsForTab(selectedIndex,
                    (percent, msg) => InterOpMetrics_UpdateLoadStatus(this, new LoadMetricsEventArgs(msg, percent * 100)));
                FileAdapter_LoadCompleted(this, new EventArgs());
            }
            catch (Exception ex)
            {
                FileAdapter_LoadCompleted(this, new EventArgs());
                Globals.Flowcell.FileAdapter.OnExceptionOccurred(ex);
                return;
            }
            // Queued after the completion action, so the panel is filled once the controls are
            // enabled again.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { LoadTab(selectedIndex); }));
        }

        /// <summary>
        /// Fills one tab from the loaded run: 0 analysis, 1 imaging, 2 summary, 3 indexing, 4
        /// subtile, 5 event metrics, 6 run information, 7 run diagnostics. On failure the first
        /// three clear their panel and stay selected; the others hide their tab and return to tab
        /// 0.
        /// </summary>
        private void LoadTab(int index)
        {
            switch (index)
            {
                case 0:
                    try
                    {
                        analysisPanel.Refresh();
                    }
                    catch (Exception ex)
                    {
                        analysisPanel.ClearPanel();
                        VelocityMessageBox.Show(this, "An error occurred while populating the analysis tab: " + ex.Message,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case 1:
                    try
                    {
                        imagingPanel.Refresh();
                    }
                    catch (Exception ex)
                    {
                        imagingPanel.ViewThumbnail.ClearData();
                        VelocityMessageBox.Show(this, "An error occurred while populating the imaging tab: " +
                                              ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case 2:
                    try
                    {
                        summaryPanel.SetData(Globals.Flowcell.RunData, RunFolderTextBox.Text);
                    }
                    catch (Exception ex)
                    {
                        summaryPanel.ClearData();
                        VelocityMessageBox.Show(this, "An error occurred while populating the summary tab: " +
                                              ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case 3:
                    try
                    {
                        indexingPanel.SetData(Globals.Flowcell.RunData);
                    }
                    catch (Exception ex)
                    {
                        IndexingTab.Visibility = Visibility.Collapsed;
                        // Changing the selection raises SelectionChanged, so OnTabChange loads the
                        // analysis tab if it is not yet loaded.
                        _TabControl.SelectedIndex = 0;
                        VelocityMessageBox.Show(this, "An error occurred while populating the indexing tab: " + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case 4:
                    try
                    {
                        subtilePanel.Refresh();
                    }
                    catch (Exception ex)
                    {
                        SubtileTab.Visibility = Visibility.Collapsed;
                        _TabControl.SelectedIndex = 0;
                        VelocityMessageBox.Show(this, "An error occurred while populating the subtile grid tab: " + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case 5:
                    try
                    {
                        eventMetricsPanel.Refresh();
                    }
                    catch (Exception ex)
                    {
                        EventMetricsTab.Visibility = Visibility.Collapsed;
                        _TabControl.SelectedIndex = 0;
                        VelocityMessageBox.Show(this, "An error occurred while populating the event metrics tab: " + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case 6:
                    try
                    {
                        runInfoPanel.Refresh();
                    }
                    catch (Exception ex)
                    {
                        RunInfoTab.Visibility = Visibility.Collapsed;
                        _TabControl.SelectedIndex = 0;
                        VelocityMessageBox.Show(this, "An error occurred while populating the run information tab: " + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case 7:
                    try
                    {
                        runDiagnosticsPanel.Refresh();
                    }
                    catch (Exception ex)
                    {
                        RunDiagnosticsTab.Visibility = Visibility.Collapsed;
                        _TabControl.SelectedIndex = 0;
                        VelocityMessageBox.Show(this, "An error occurred while populating the run diagnostics tab: " + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
            }

            // Set even after a failure, so a tab isn't retried until the next run load clears the
            // flags.
            _tabsLoaded[index] = true;
        }

        // To prompt user to drag and drop a run folder:  change the drag cursor
        private void TextPathPreviewDragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Marking the preview handled stops the event from reaching the text box's own drag
            // handling, which would replace the effect set on enter.
            e.Handled = true;
        }

        // To prompt user to drag and drop a run folder:  if text can be dragged onto drop target then set effect
        private void TextPathPreviewDragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // Only file drops get the copy effect; dragged text is refused.
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                e.Effects = System.Windows.DragDropEffects.Copy;
            else
                e.Effects = System.Windows.DragDropEffects.None;
        }

        // To prompt user to drag and drop a run folder:  populate the text box if run folder is dropped
        private void TextPathDrop(object sender, System.Windows.DragEventArgs e)
        {
            // Only the first dropped path is used. A dropped file rather than a folder fails the
            // RunInfo.xml check in LoadDataWithProgressBar.
            var dataObject = e.Data as System.Windows.DataObject;

            if (dataObject.ContainsFileDropList())
            {
                RunFolderTextBox.Text = string.Empty;
                var fileDropList = dataObject.GetFileDropList();
                RunFolderTextBox.Text = fileDropList[0];
                LoadDataWithProgressBar();
            }
        }

        /// <summary>
        /// Any control using this handler ignores every key except Tab, so focus can still move.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Tab)
            {
                e.Handled = true;
            }
        }

        private void OnPreviewKeyDownForm(object sender, KeyEventArgs e)
        {
            // F5 reloads the folder in the text box, skipping LoadButton_Click's checks but not
            // the RunInfo.xml check.
            if (e.Key == Key.F5)
            {
                LoadDataWithProgressBar();
            }
        }

        /// <summary>
        /// Picking a history entry only fills the text box; Load, Return or F5 starts the load. A
        /// negative index, as after the list is cleared, is ignored.
        /// </summary>
        private void RunComboBoxChanged(object sender, SelectionChangedEventArgs e)
        {
            if (RunComboBox.SelectedIndex < 0) return;
            RunFolderTextBox.Text = (string)RunComboBox.SelectedItem;
        }

        /// <summary>
        /// Empties both the combo box and the saved list.
        /// </summary>
        private void RunFolder_ClearHistory(object sender, RoutedEventArgs e)
        {
            RunComboBox.Items.Clear();
            _runFolderHistory.Folders.Clear();
            _runFolderHistory.Save();
        }

        private void RunFolder_ClearHistoryInvalid(object sender, RoutedEventArgs e)
        {
            RunComboBox.Items.Clear();
            // Keeps only folders that still exist and contain an InterOp subfolder, in their
            // current order.
            _runFolderHistory.Folders = _runFolderHistory.Folders.Where(s => Directory.Exists(s) && Directory.Exists(Path.Combine(s, "InterOp"))).ToList();
            _runFolderHistory.Save();
            foreach (var folder in _runFolderHistory.Folders) RunComboBox.Items.Add(folder);
        }
    }
}
