using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms.Integration;
using Ralnedex.InterOp.UI.WPF;
using Ralnedex.Table;
using InterOp.Model;
using InterOp.Model.Enums;
using System.Globalization;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Interaction logic for ViewThumbnail.xaml
    /// </summary>
    public partial class ViewThumbnail : UserControl
    {
        #region Properties

        /// <summary>
        /// Return the run folder of the flowcell
        /// </summary>
        public string RunFolder{ get { return Globals.Flowcell.RunData != null ? Globals.Flowcell.RunFolder : string.Empty; } }
 
        #endregion

        /// <summary>
        /// Resets combo boxes to defaults
        /// </summary>
        public void ResetComboBoxes()
        {
            LaneComboBox.Visibility = Visibility.Collapsed;
            SubsectionComboBox.Visibility = Visibility.Collapsed;
            SurfaceComboBox.Visibility = Visibility.Collapsed;
            SwathComboBox.Visibility = Visibility.Collapsed;
            CycleComboBox.Visibility = Visibility.Collapsed;
            ReadComboBox.Visibility = Visibility.Collapsed;
            TileNumberComboBox.Visibility = Visibility.Collapsed;
        }
        #region Private Member Variables

        private readonly Ralnedex.InterOp.MetricsTable _thumbnailMetricsTable = new Ralnedex.InterOp.MetricsTable();
        private readonly List<RadioButton> _channelRBs = new List<RadioButton>();
        private readonly List<RadioButton> _scatterPlotRBs = new List<RadioButton>();
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public ViewThumbnail()
        {
            InitializeComponent();
            
            //Setup the thumbnail table
            ThumbnailTableControl.HeaderHeight = 75;
            ThumbnailTableControl.ITable = _thumbnailMetricsTable;

            ThumbnailTableControl.SelectedRowIndexChangedEvent +=ThumbnailTableControl_SelectedRowIndexChangedEvent;

            //Fill the surface ComboBox with the surface names
            ComboBoxLogic.AddOptionsToComboBox(SurfaceComboBox, Enum.GetNames(typeof(Surface)));

            ResetComboBoxes();

            _channelRBs.Add(RadioButtonA);
            _channelRBs.Add(RadioButtonC);
            _channelRBs.Add(RadioButtonG);
            _channelRBs.Add(RadioButtonT);

            InitializeScatterPlotRBs();
            SetChannels(null);

            PictureBox.HorizontalAlignment = HorizontalAlignment.Center;
            PictureBox.VerticalAlignment = VerticalAlignment.Center;
        }
        #endregion

        /// <summary>
        /// Initialize scatter plot channel radio buttons
        /// </summary>
        private void InitializeScatterPlotRBs()
        {
             if (Properties.Settings.Default.RalnedexUseOnly)
             {
                 ValueComboBox.Visibility = Visibility.Visible;
                 ComboBoxLogic.AddOptionsToComboBox(ValueComboBox, new[] { "Thumbnails", "Scatter Plots" }, false);
                 _scatterPlotRBs.Clear();
                 _scatterPlotRBs.Add(ScatterPlotButton1);
                 _scatterPlotRBs.Add(ScatterPlotButton2);
                 _scatterPlotRBs.Add(ScatterPlotButton3);
                 _scatterPlotRBs.Add(ScatterPlotButton4);
                 _scatterPlotRBs.Add(ScatterPlotButton5);
                 _scatterPlotRBs.Add(ScatterPlotButton6);
             }
        }

        /// <summary>
        /// Set scatter plot and thumbnail image channels with the specified run
        /// </summary>
        /// <param name="runData">run</param>
        private void SetChannels(RunMetrics runData)
        {
            // With no run loaded, four default channel names are shown, so the buttons always have
            // content.
            List<string> channels = runData == null ? 
                new List<string>{"a", "c", "g", "t"} : runData.Run.Flowcell.ImageChannels;
            for (int i = 0; i < _channelRBs.Count; i++)
            {
                if (i < channels.Count)
                {
                    _channelRBs[i].Visibility = Visibility.Visible;
                    _channelRBs[i].IsEnabled = true; // Fix for the DataSource being deleted.
                    _channelRBs[i].Content = channels[i].Replace("Base ", string.Empty);
                }
                else
                {
                    _channelRBs[i].Visibility = Visibility.Collapsed;
                }
            }
            // Checking the first button raises Checked, which loads a thumbnail straight away.
            _channelRBs[0].IsChecked = true;

            if (!Properties.Settings.Default.RalnedexUseOnly) return;

            foreach (RadioButton radioButton in _scatterPlotRBs)
            {
                radioButton.Visibility = Visibility.Collapsed;
            }
            int j = 0;
            for (int i = 0; i < channels.Count; i++)
            {
                for (int k = i + 1; k < channels.Count; k++)
                {
                    // Pairs are numbered in order (0,1),(0,2),(0,3),(1,2),(1,3),(2,3); j counts
                    // the pairs already used by earlier i. With four channels, i=1 starts at j=3,
                    // so buttons 3 to 5 are filled. Six buttons cover at most four channels.
                    _scatterPlotRBs[j + k - i - 1].Visibility = Visibility.Visible;
                    _scatterPlotRBs[j + k - i - 1].IsEnabled = true;
                    _scatterPlotRBs[j + k - i - 1].Content = channels[i] + "/" + channels[k];
                }
                j += channels.Count - i - 1;
            }
            // In scatter mode this loads the first pair's plot.
            _scatterPlotRBs[0].IsChecked = true;
        }
        #region Events

        /// <summary>
        /// The selected table row changed so fire this event
        /// </summary>
        /// <param name="newRowIndex">selected row</param>
        private void ThumbnailTableControl_SelectedRowIndexChangedEvent(int newRowIndex)
        {
            int plotOption = ValueComboBox.SelectedIndex;
            if (plotOption == 1)
                LoadScatterPlot();
            else
                LoadThumbnail();
        }

        /// <summary>
        /// Channel radio button changed value
        /// </summary>
        /// <param name="sender">object sending the event</param>
        /// <param name="e">arguments for the event</param>
        private void ChannelRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            LoadThumbnail();
        }

        /// <summary>
        /// Channel radio button changed value
        /// </summary>
        /// <param name="sender">object sending the event</param>
        /// <param name="e">arguments for the event</param>
        private void ScatterRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            LoadScatterPlot();
        }
        #endregion
        /// <summary>
        /// Get the selected channel name abbreviations
        /// </summary>
        /// <returns>returns all of the channel abbreviations</returns>
        private string GetSelectedChannelName()
        {
            foreach (RadioButton channelRB in _channelRBs)
            {
                if (channelRB.IsChecked != null && channelRB.IsChecked.Value)
                    return (string) channelRB.Content;
            }
            return string.Empty;
        }

        /// <summary>
        /// Get the selected channel name abbreviations
        /// </summary>
        /// <returns>returns all of the channel abbreviations</returns>
        private string GetSelectedScatterPlotName()
        {
            foreach (RadioButton channelRB in _scatterPlotRBs)
            {
                if (channelRB.IsChecked != null && channelRB.IsChecked.Value)
                    return (string) channelRB.Content;
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads the thumbnail based upon the selected row and the selected channel radio button
        /// </summary>
        private void LoadScatterPlot()
        {
            if (ScatterPlotButton1 == null ||
                ScatterPlotButton2 == null ||
                ScatterPlotButton3 == null ||
                ScatterPlotButton4 == null ||
                ScatterPlotButton5 == null ||
                ScatterPlotButton6 == null)
                return;
            if (!Properties.Settings.Default.RalnedexUseOnly)
                return;
            string channel = GetSelectedScatterPlotName();
            if (string.IsNullOrEmpty(channel))
                return;
            using (new TempWaitCursor(this))
            {
                string[] parts = channel.Split('/');
                if (ThumbnailTableControl.IsAnySelectedRowShowing)
                {

                    string path = RunFolder;

                    //Update the Path
                    path = Path.Combine(path, "Data", "ScatterPlots");

                    //Get the information for the selected row
                    int index = ThumbnailTableControl.SelectedRow;

                    if (index >= 0 && index < _thumbnailMetricsTable.NumRows)
                    {
                        TableEntry entry = _thumbnailMetricsTable.Data[index];
                        // Scatter plot folders are named lane_tile with no padding.
                        path = Path.Combine(path, entry.Lane + "_" + entry.Tile);
                        //Combine the path with the specific information for the selected row
                        string ruPath = Path.Combine(path, "s_" + entry.Cycle+ "_"+ parts[1]+"_vs_"+parts[0] +".png");

                        LoadImage(ruPath);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the thumbnail based upon the selected row and the selected channel radio button
        /// </summary>
        private void LoadThumbnail()
        {
            if (RadioButtonA == null ||
                RadioButtonT == null ||
                RadioButtonC == null ||
                RadioButtonG == null)
                return;
            string channel = GetSelectedChannelName();
            if (string.IsNullOrEmpty(channel))
                return;
            using (new TempWaitCursor(this))
            {
                if (ThumbnailTableControl.IsAnySelectedRowShowing)
                {
                    string path = RunFolder;

                    //Update the Path
                    path = Path.Combine(path, "Thumbnail_Images");

                    //Get the information for the selected row
                    int index = ThumbnailTableControl.SelectedRow;

                    if (index >= 0 && index < _thumbnailMetricsTable.NumRows)
                    {
                        TableEntry entry = _thumbnailMetricsTable.Data[index];
                        // Lane folders are padded to three digits, so lane 1 gives "L001"; cycle
                        // folders get a ".1" suffix, so cycle 12 gives "C12.1".
                        path = Path.Combine(path, "L" + entry.Lane.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0'));
                        path = Path.Combine(path, "C" + entry.Cycle + ".1");
                        string ruPath = Path.Combine(path, "s_" + entry.Lane + "_" + entry.Tile + "_" + channel + ".jpg");
                        //Fall back to the numbered channel name (A to 2, C to 1)
                        if (!File.Exists(ruPath))
                        {
                            // Runs may name channel images either by letter or by number, so each
                            // naming is tried when the other is missing; the path stays unchanged
                            // if neither file exists.
                            if (channel == "A" || channel == "C")
                            {
                                string altChannelName;
                                altChannelName = channel == "A" ? "2" : "1";
                                string altPath = Path.Combine(path, "s_" + entry.Lane + "_" + entry.Tile + "_" + altChannelName + ".jpg");
                                if (File.Exists(altPath))
                                    ruPath = altPath;

                            }
                        }
                        //Fall back to the lettered channel name (1 to C, 2 to A)
                        if (!File.Exists(ruPath))
                        {
                            if (channel == "1" || channel == "2")
                            {
                                string altChannelName;
                                altChannelName = channel == "1" ? "C" : "A";
                                string altPath = Path.Combine(path, "s_" + entry.Lane + "_" + entry.Tile + "_" + altChannelName + ".jpg");
                                if (File.Exists(altPath))
                                    ruPath = altPath;

                            }
                        }

                        LoadImage(ruPath);
                    }
                }
            }

        }

        /// <summary>
        /// Loads the image at the specified path
        /// </summary>
        /// <param name="path">filename and path of the image in the file system</param>
        private void LoadImage(string path)
        {
            BitmapImage source;
            string errorMessage = "";
            if (File.Exists(path))
            {
                //Decode the image, and set the source of the picture box to the decoded image
                try
                {
                    source = new BitmapImage();

                    using (FileStream stream = File.OpenRead(path))
                    {
                        source.BeginInit();
                        // OnLoad reads the whole image while the stream is open, so the file is
                        // not locked and the stream can close when the using block ends.
                        source.CacheOption = BitmapCacheOption.OnLoad;
                        source.CreateOptions = BitmapCreateOptions.None;
                        source.StreamSource = stream;
                        source.EndInit();
                    }
                }
                catch (Exception ex)
                {
                    source = null;
                    errorMessage = "Error loading up the thumbnail image at Path:  " + path +
                        "   Error Message:  " + ex.Message;
                }
            }
            else
            {
                source = null;
                errorMessage = string.Format("Image thumbnail \"{0}\" is not available.", path);
            }

            
            if (source != null)
            {
                PictureBox.Source = source;
                PictureBoxGrid.Visibility = Visibility.Visible;
                ErrorGrid.Visibility = Visibility.Hidden;
            }
            else
            {
                ErrorText.Text = errorMessage;
                PictureBoxGrid.Visibility = Visibility.Hidden;
                ErrorGrid.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Filter the table by the selected lane, cycle, or surface
        /// </summary>
        private void FilterTable()
        {
            using (new TempWaitCursor(this))
            {
                int lane = LaneComboBox.SelectedIndex;
                // Index 0 of each combo box means no filter. The cycle is parsed from its text
                // because after a read is chosen, index and cycle number no longer match.
                int cycle = CycleComboBox.SelectedIndex <= 0 
                    ? 0
                    : int.Parse(((string) CycleComboBox.SelectedValue));
                int surface = SurfaceComboBox.SelectedIndex;
                int subsection = SubsectionComboBox.SelectedIndex;
                int swath = SwathComboBox.SelectedIndex;
                int read = ReadComboBox.SelectedIndex;
                int tile = TileNumberComboBox.SelectedIndex;

                ThumbnailTableControl.TableFilter.Text = "";
                if (lane > 0 || cycle > 0 || surface > 0 ||
                    subsection > 0 || read > 0 || swath > 0 ||
                    tile > 0)
                {
                    List<string> whereClauses = new List<string>();
                    if (lane > 0)
                        whereClauses.Add("(\"Lane\" = " + lane + ")");
                    // Hidden combo boxes are skipped so a stale selection cannot filter the table.
                    if (surface > 0 && SurfaceComboBox.Visibility == Visibility.Visible)
                        whereClauses.Add("(\"Surface\" = " + surface + ")");
                    if (subsection > 0 && SubsectionComboBox.Visibility == Visibility.Visible)
                        whereClauses.Add("(\"Section\" = " + SubsectionComboBox.SelectedItem + ")");
                    if (swath > 0 && SwathComboBox.Visibility == Visibility.Visible)
                        whereClauses.Add("(\"Swath\" = " + swath + ")");
                    if (cycle > 0)
                        whereClauses.Add("(\"Cycle\" = " + cycle + ")");
                    if (read > 0 && ReadComboBox.Visibility == Visibility.Visible)
                        whereClauses.Add("(\"Read\" = " + ReadComboBox.SelectedItem + ")");
                    if (tile > 0 && TileNumberComboBox.Visibility == Visibility.Visible)
                        whereClauses.Add("(\"Tile Number\" = " + TileNumberComboBox.SelectedItem + ")");
                    if (whereClauses.Count > 0)
                    {
                        // Clauses are joined with AND inside brackets, for example [("Lane" = 2)
                        // AND ("Cycle" = 5)].
                        string filter = "[" + whereClauses[0];
                        for (int i = 1; i < whereClauses.Count; i++)
                        {
                            filter += " AND " + whereClauses[i];
                        }
                        filter += "]";
                        ThumbnailTableControl.TableFilter.Text = filter;
                    }
                }
                // The filter runs even when the text is empty, so clearing every combo box brings
                // back all rows.
                ThumbnailTableControl.RunFilter();
                ThumbnailTableControl.Invalidate(true);
            }
        }

        /// <summary>
        /// Hides the thumbnail picture if no values are selected from the combo boxes
        /// </summary>
        /// <param name="show">show the thumbnail picture</param>
        private void HideThumbnailPicture(bool show)
        {
            using (new TempWaitCursor(this))
            {
                // The error text only replaces a visible picture, so an error message already
                // shown is kept.
                if (!show && PictureBoxGrid.Visibility == Visibility.Visible)
                {   //if none of the comboboxes have a value selected
                    //   hide the picturebox in the thumbnail tab
                    ErrorText.Text = "Data Not Selected or Found";
                    ErrorGrid.Visibility = Visibility.Visible;
                    PictureBoxGrid.Visibility = Visibility.Hidden;
                }
            }

        }
        #region Events
        /// <summary>
        /// The visible changed of the ThumbnailCharacteristics GUI
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">event arguments</param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #region ComboBox Selection Changes

        #region Read/Lane/Cycle/Surface/TileNumber Combo Box Index Changed

        /// <summary>
        /// Switches between thumbnails and scatter plots for the selected combo box item
        /// </summary>
        /// <param name="sender">The object that fired the event</param>
        /// <param name="e">event arguments</param>
        private void Plots_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int plotOption = ValueComboBox.SelectedIndex;
            // Index 1 is "Scatter Plots"; any other index, including -1 with no options, shows
            // thumbnails.
            if (plotOption == 1)
            {
                ScatterStackPanel1.Visibility = Visibility.Visible;
                ScatterStackPanel2.Visibility = Visibility.Visible;
                ThumbnailStackPanel.Visibility = Visibility.Collapsed;
                LoadScatterPlot();
            }
            else
            {
                ScatterStackPanel1.Visibility = Visibility.Collapsed;
                ScatterStackPanel2.Visibility = Visibility.Collapsed;
                ThumbnailStackPanel.Visibility = Visibility.Visible;
                LoadThumbnail();
            }
        }

        /// <summary>
        /// Clears all metrics, resets the combo boxes and rebuilds the table.
        /// </summary>
        public void ClearData()
        {
            InitializeScatterPlotRBs();
            SetChannels(Globals.Flowcell.RunData);
            // The same table object is kept and only refilled, because the control holds a
            // reference to it.
            _thumbnailMetricsTable.Dispose();
            _thumbnailMetricsTable.Data = new List<TableEntry>();
            ThumbnailTableControl.ITable = _thumbnailMetricsTable;
            ResetComboBoxes();
        }

        /// <summary>
        /// Refreshes the page after files and metrics have been loaded
        /// </summary>
        public void Refresh()
        {
            ClearData();
            if (Globals.Flowcell.RunData == null)
                return;
            // Selecting index 0 clears any old surface filter before the table is rebuilt.
            SurfaceComboBox.Visibility = Globals.Flowcell.RunData.SupportsMultiSurface ? Visibility.Visible : Visibility.Collapsed;
            SurfaceComboBox.SelectedIndex = 0;
            ComboBoxLogic.AddOptionsToComboBox(LaneComboBox, Globals.Flowcell.RunData.Run.Flowcell.LaneCount);
            HideThumbnailPicture(false);
            ThumbnailTableControl.ClearSelected(false);
            ComboBoxLogic.AddOptionsToComboBox(CycleComboBox, Globals.Flowcell.RunData.TotalCycles);

            if (Globals.Flowcell.RunData.Run.Flowcell.SwathCount > 1)
            {
                SwathComboBox.Visibility = Visibility.Visible;
                int swaths = Globals.Flowcell.RunData.Run.Flowcell.SwathCount;
                string[] names = new string[swaths];
                switch (swaths)
                {
                    // Two or three swaths get position names; any other count is numbered from 1.
                    case 2:
                        names[0] = "Left";
                        names[1] = "Right";
                        break;
                    case 3:
                        names[0] = "Left";
                        names[1] = "Middle";
                        names[2] = "Right";
                        break;
                    default:
                        names = Enumerable.Range(1, swaths).Select(n => n.ToString(CultureInfo.InvariantCulture)).ToArray();
                        break;
                }
                ComboBoxLogic.AddOptionsToComboBox(SwathComboBox, names);
            }
            else
            {
                SwathComboBox.Visibility = Visibility.Collapsed;
            }
            ComboBoxLogic.AddOptionsToComboBox(ReadComboBox, Globals.Flowcell.RunData.Run.Reads.Count);

            ComboBoxLogic.AddOptionsToComboBox(TileNumberComboBox, Globals.Flowcell.RunData.Run.Flowcell.TileCount);

            //Fill the SubsectionCombobox when the flowcell has sections, otherwise hide it
            int sectionPerLane = Globals.Flowcell.RunData.Run.Flowcell.SectionPerLane;
            int lanePerSection = Globals.Flowcell.RunData.Run.Flowcell.LanePerSection;
            if (sectionPerLane > 1 || lanePerSection > 1)
            {
                SubsectionComboBox.Visibility = Visibility.Visible;
                int lanes = Globals.Flowcell.RunData.Run.Flowcell.LaneCount;
                // For example 8 lanes, 2 lanes per section and 2 sections per lane give 8 options.
                // The division is integer, and it runs only when one of the values is above 1.
                int subsections = lanes / lanePerSection * sectionPerLane;
                ComboBoxLogic.AddOptionsToComboBox(SubsectionComboBox, subsections);
            }
            else
            {
                SubsectionComboBox.Visibility = Visibility.Collapsed;
            }
            // The table is filled only after every combo box is set, so FilterTable reads the new
            // options.
            _thumbnailMetricsTable.ConstructTable(Globals.Flowcell.RunData, Properties.Settings.Default.RalnedexUseOnly); // fill the _thumbnailMetricsTable with its contents
            ThumbnailTableControl.ITable = _thumbnailMetricsTable;
            FilterTable();
            InvalidateVisual();
        }
        /// <summary>
        /// Select a lane, tile, and cycle
        /// </summary>
        /// <param name="lane">lane to select</param>
        /// <param name="tile">tile to select</param>
        /// <param name="cycle">cycle to select</param>
        internal void Select(int lane, int tile, int cycle)
        {
            // The search walks displayed rows only, so a row hidden by the filter is never
            // selected.
            foreach (int i in ThumbnailTableControl.DisplayRowOrder)
            {
                TableEntry entry = _thumbnailMetricsTable.Data[i];
                if (entry.Lane == lane && entry.Tile == tile && entry.Cycle == cycle)
                {
                    ThumbnailTableControl.Select();
                    ThumbnailTableControl.Focus();
                    ThumbnailTableControl.SelectAndShowRow(i);
                    break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Fills the cycle metriccombo box with the correct range of cycles and then calls the filter table function
        /// </summary>
        /// <param name="sender">The object that fired the event</param>
        /// <param name="e">event arguments</param>
        private void ComboBox_ReadIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Globals.Flowcell.RunData == null)
                ComboBoxLogic.AddOptionsToComboBox(CycleComboBox, 1);
            else if (ReadComboBox.SelectedIndex <= 0)
                ComboBoxLogic.AddOptionsToComboBox(CycleComboBox, Globals.Flowcell.RunData.TotalCycles);
            else
            {
                // Read options start at index 1, so index minus one gives the read; the cycle list
                // runs from the read's first cycle over its total cycles.
                int min = Globals.Flowcell.RunData.Run.Reads[ReadComboBox.SelectedIndex - 1].FirstCycle;
                int total = Globals.Flowcell.RunData.Run.Reads[ReadComboBox.SelectedIndex - 1].TotalCycles;
                string[] cycles = Enumerable.Range(min, total).Select(n => n.ToString(CultureInfo.InvariantCulture)).ToArray();
                ComboBoxLogic.AddOptionsToComboBox(CycleComboBox, cycles);
            }
            // The cycle list has just been replaced, so the table is filtered again with the new
            // selection.
            ComboBox_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Filters the information being populated by the table based upon what comboBox selected information
        /// </summary>
        /// <param name="sender">The object that fired the event</param>
        /// <param name="e">event arguments</param>
        private void ComboBox_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterTable();
            // The picture is hidden once the selected row drops out of the filtered view.
            HideThumbnailPicture(ThumbnailTableControl.IsAnySelectedRowShowing);

        }
        #endregion

        #endregion
    }
}
