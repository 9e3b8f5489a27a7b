/*
 * Plots one table column against another as a scatter graph, colouring each point by a third label
 * column or by the table's row markings, with an optional fitted line. Picker changes, row-order
 * events and the checkboxes call UpdatePlot, which checks the pickers on the UI thread and starts
 * a worker thread. Workers run one at a time under _updateLock; each rebuilds the points and the
 * colour bins in Ranges, fills the legend, then fits the line and redraws through Invoke. Redraw
 * only recolours the existing points and does not reread data. _gps also serves as the lock over
 * the point set and Ranges.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using InterOp.Logic.Utils;
using Ralnedex.Plotting;
using Ralnedex.InterOp.Common;

namespace Ralnedex.Table
{
    /// <summary>
    /// Registered with the table's event dispatcher as an observer and handed to the graph as its
    /// container, so mark, row-order and point-selection changes reach this form.
    /// </summary>
    public class ScatterPlotForm : Form, ITableEventObserver, TableGraphControl.IGraphControlContainer
    {
        /// <summary>
        /// Order matters here: the picker controls must exist before TableControl is assigned,
        /// since its setter pushes the table into all three pickers. The point set and best-fit
        /// line are built on baseGraph only after InitializeComponent has created it.
        /// </summary>
        public ScatterPlotForm(TableControl tableControl)
        {
            InitializeComponent();

            // The designer wires only the sub-column event of the label picker, so its column
            // event is hooked here to make a new label column trigger a replot too.
            columnPickerLabels.SelectedColumnIndicesChanged += new ColumnPicker.SelectedIndicesChanged(columnPickerLabels_SelectedColumnIndicesChanged);
            // Remembers the table's version so AllValidEntries can tell when the pickers need
            // refreshing.
            _versionUpdateCounter = tableControl.ITable.VersionUpdateCounter;

            TableControl = tableControl;
            _gps = new GraphPointSet(baseGraph);
            _gps.dotWidth = 5;
            _bestfitline = new GraphLine(baseGraph);


            // Both the form and the graph control listen to the dispatcher; OnClosing removes both
            // again.
            TableControl.EventDispatcher.Add(this);
            TableControl.EventDispatcher.Add(baseGraph);


            // Pre-selects the Y axis from the columns already selected in the table, skipping
            // parent columns that carry sub-columns.
            foreach (IColumn col in tableControl.ITable.AllColumns)
            {
                if (!col.HasSubColumns && col.Selected)
                {
                    columnPickerYAxis.SelectColumn(col.ColIndex, col.SubColIndex);
                }
            }

            baseGraph.TheFormContainer = this;
            baseGraph.ShowXAxisLabel = false;

            baseGraph.ShowLegend = false;
            baseGraph.GraphLegend.LegendFont = new Font(FontFamily.GenericSansSerif, 8);
            baseGraph.GraphLegend.Orientation = Legend.LegendOrientation.Vertical;
            
            // Selecting points on the graph only recolours them through Redraw; no data is reread.
            baseGraph.SelectedPointsChanged += new TableGraphControl.SelectedPointsChangedHandler(baseGraphControl1_SelectedPointsChanged);
            
        }

        void baseGraphControl1_SelectedPointsChanged(TableGraphControl graph)
        {
            Redraw();
        }

        void columnPickerLabels_SelectedColumnIndicesChanged(List<int> indices)
        {
            columnPicker_SelectedColumnIndicesChanged(indices);
        }

        #region members
        /// <summary>
        /// Table version last seen; a mismatch makes AllValidEntries reassign TableControl.
        /// </summary>
        int _versionUpdateCounter;
        /// <summary>
        /// Colour bins built by GenerateDataRanges from the label column and read by GetPointColor
        /// and the legend; when null or empty, points fall back to the row marking colours.
        /// </summary>
        private List<DataRange> Ranges = new List<DataRange>();
        /// <summary>
        /// Serialises the worker threads started by UpdatePlot so full updates never overlap.
        /// </summary>
        private readonly object _updateLock = new object();
        /// <summary>
        /// Points shown on the graph, drawn with dot width 5. It is also the lock object for itself
        /// and Ranges.
        /// </summary>
        private GraphPointSet _gps = null;
        /// <summary>
        /// Line whose slope and intercept DoLineFit sets; DoLineFit stores a NaN slope when the fit
        /// is switched off.
        /// </summary>
        GraphLine _bestfitline = null;
        #endregion members



        #region properties
        private TableControl _tableControl;
        /// <summary>
        /// Setting this also hands the table to all three pickers. AllValidEntries assigns the
        /// property to itself only to repeat that push after the table's version changes.
        /// </summary>
        public TableControl TableControl
        {
            get
            {
                return _tableControl;
            }
            set
            {
                _tableControl = value;

                columnPickerXAxis.TableControl = value;
                columnPickerYAxis.TableControl = value;
                columnPickerLabels.TableControl = value;
            }
        }
        #endregion properties




        #region helper methods


        /// <summary>
        /// Reads one cell as a float and turns every kind of missing or unusable number into NaN,
        /// so callers need only one IsNaN test. A negative column index (no column picked) gives
        /// NaN. Ints use int.MinValue as their missing marker. Other types go through
        /// Convert.ChangeType, and float.MinValue, NaN and either infinity count as missing. For
        /// example, an int cell of 7 returns 7f, and an int.MinValue cell returns NaN.
        /// </summary>
        private float GetValue(int col, int subcol, int row)
        {
            if (col < 0)

                return float.NaN;
            object v = _tableControl.ITable[row, col, subcol];
            if (v == null)
            {
                return float.NaN;
            }

            if (v is int)
            {
                int i = (int)v;
                //int.MinValue represents NaN for ints
                if (i == int.MinValue)
                {
                    return float.NaN;
                }
                else
                {
                    return (float)i;
                }
            }
            else
            {
                float f = (float)Convert.ChangeType(v, typeof(float));
                //float.MinValue represents NaN for floats
                if (f == float.MinValue)
                {
                    return float.NaN;
                }
                //float.NaN represents NaN for floats also
                if (float.IsNaN(f))
                {
                    return float.NaN;
                }
                if (float.IsInfinity(f))
                {
                    return float.NaN;
                }

                return f;
            }
        }

        /// <summary>
        /// Lets AllValidEntries re-run itself on the UI thread through Invoke.
        /// </summary>
        delegate bool BoolHandler();
        /// <summary>
        /// Returns true only when exactly one X and exactly one Y column are picked and, for each,
        /// a parent column also has a sub-column picked. It is called from both the UI thread and
        /// the worker threads. The picker reads are marshalled to the UI thread through Invoke,
        /// which blocks the worker until the answer comes back.
        /// </summary>
        private bool AllValidEntries()
        {
            // This runs before the thread check, so when the table's version has moved on, the
            // pickers are refreshed by reassigning TableControl.
            if (_versionUpdateCounter != TableControl.ITable.VersionUpdateCounter)
            {
                _versionUpdateCounter = TableControl.ITable.VersionUpdateCounter;
                TableControl = TableControl;
            }

            if (this.InvokeRequired)
            {
                return (bool)this.Invoke(new BoolHandler(AllValidEntries));
            }

            List<int> selected = columnPickerXAxis.SelectedColIndices;
            //nothing entered yet?
            if (selected.Count != 1)
            {
                return false;
            }
            //Can't plot one row at a time, if you have only selected a parent
            if (_tableControl.ITable.GetColumn(selected[0]).Type == TableColumnType.PARENT && columnPickerXAxis.SelectedSubColIndex == -1)
            {
                return false;
            }
            selected = columnPickerYAxis.SelectedColIndices;
            //nothing entered yet?
            if (selected.Count != 1)
            {
                return false;
            }
            //Can't plot one row at a time, if you have only selected a parent
            if (_tableControl.ITable.GetColumn(selected[0]).Type == TableColumnType.PARENT && columnPickerYAxis.SelectedSubColIndex == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as UpdatePlot, but passes 0 to the worker, which makes UpdatePlot(object[]) leave
        /// the current axis limits alone instead of fitting them to the data.
        /// </summary>
        private void UpdatePlotWithoutResize()
        {
            if (AllValidEntries() == false)
            {
                return;
            }
            Thread workerThread = new Thread(ThreadUpdatePlot);
            workerThread.Start(0);
        }

        /// <summary>
        /// Worker body: wraps the int passed to Thread.Start into the args array that
        /// UpdatePlot(object[]) expects. Exceptions are caught and written to the console so they
        /// do not escape the thread, since an unhandled exception on a worker thread ends the
        /// process.
        /// </summary>
        private void ThreadUpdatePlot(object Parameter)
        {
            object[] args = { (int)Parameter };
            try
            {
                // A column pick raises two picker events and so starts two updates; they run one
                // after the other so the second clear is not mixed into the first one's points.
                lock (_updateLock)
                    UpdatePlot(args);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error updating plot:");
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Full update. It checks the pickers first so no thread is started while the X or Y choice
        /// is incomplete, then hands the work to a new thread with argument 1, which makes the axis
        /// limits refit to the data.
        /// </summary>
        private void UpdatePlot()
        {
            if (AllValidEntries() == false)
            {
                return;
            }
            Thread workerThread = new Thread(ThreadUpdatePlot);
            //send 1 argument to updatePlot so it knows to call the first column "size"
            workerThread.Start(1);
        }

        /// <summary>
        /// Used to marshal parameterless calls (RedrawGraphs, DoLineFit) onto the UI thread.
        /// </summary>
        delegate void EmptyHandler();
        /// <summary>
        /// Always does its work on the UI thread: a call from the worker re-enters itself through
        /// Invoke and then returns.
        /// </summary>
        private void RedrawGraphs()
        {
            if (this.InvokeRequired)
            {
                Invoke(new EmptyHandler(RedrawGraphs));
                return;
            }
            baseGraph.SetUpAxes();
            baseGraph.Redraw();
        }



        #endregion helper methods






        /// <summary>
        /// Sub-column changes on any of the three pickers replot only while Instant Update is
        /// ticked; otherwise the Update button does it.
        /// </summary>
        private void columnPicker_SelectedSubColumnIndexChanged(int index)
        {
            if (cbInstantUpdate.Checked == false)
                return;
            
            UpdatePlot();
        }                                               

        /// <summary>
        /// Column changes on the X and Y pickers, and on the label picker through the constructor's
        /// hook, replot only while Instant Update is ticked.
        /// </summary>
        private void columnPicker_SelectedColumnIndicesChanged(List<int> indices)
        {
            if (cbInstantUpdate.Checked == false)
                return;

            UpdatePlot();
        }




        /// <summary>
        /// Reports the first selected column of a picker, or -1 for both outputs when none is
        /// selected. The sub-column index is taken from the picker only for columns with
        /// sub-columns and stays -1 otherwise; UpdatePlot's axis-title code tests for that -1.
        /// </summary>
        private void GetSelectedColIndex(ColumnPicker picker, out int colindex, out int subcolindex)
        {
            List<int> indices = picker.SelectedColIndices;
            colindex = -1;
            subcolindex = -1;
            if (indices.Count == 0)
            {
                return;
            }
            colindex = indices[0];
            if (_tableControl.ITable.GetColumn(colindex).HasSubColumns)
            {
                subcolindex = picker.SelectedSubColIndex;
            }
        }

        /// <summary>
        /// Rebuilds Ranges, the colour bins for the label column. Ranges stays null when no column
        /// is picked, a needed sub-column is missing, the column holds dates, or a string column
        /// has more than 10 distinct values. Strings and ints with at most 10 distinct values get
        /// one bin per value. Other ints and floats get up to 10 equal-width bins between the 5%
        /// and 95% ranks. Each bin then gets a Jet colour from the midpoint of its span.
        /// </summary>
        private void GenerateDataRanges(int ZColumnIndex, int ZSubColumnIndex)
        {
            // Starts from null; each branch below fills it only when its conditions hold, and the
            // numeric branch tests for null to learn whether an earlier branch succeeded.
            Ranges = null;
            if (ZColumnIndex < 0)
            {
                //it's not set, so there are no markings
                return;
            }
            IColumn current_col = _tableControl.ITable.GetColumn(ZColumnIndex);

            if (current_col.HasSubColumns && ZSubColumnIndex < 0)
            {
                return;
            }
            if (!current_col.HasSubColumns)
            {
                if (current_col.Type == TableColumnType.DATE)
                {
                    return;
                }
            }
            else
            {
                if (current_col.SubColumns[ZSubColumnIndex].Type == TableColumnType.DATE)
                {
                    return;
                }
            }

            //deal with string columns
            if (!current_col.HasSubColumns && current_col.Type == TableColumnType.STRING
            || current_col.HasSubColumns && current_col.SubColumns[ZSubColumnIndex].Type == TableColumnType.STRING)
            {
                // A sorted dictionary, so the values get their bin positions in string order.
                SortedDictionary<string, DataRange> ds = new SortedDictionary<string, DataRange>();
                string currentMarking;
                DataRange currentRange;
                for (int i = 0; i < _tableControl.ITable.NumRows; i++)
                {
                    if (current_col.HasSubColumns)
                    {
                        currentMarking = (string)_tableControl.ITable[i, ZColumnIndex, ZSubColumnIndex];
                    }
                    else
                    {
                        currentMarking = (string)_tableControl.ITable[i, ZColumnIndex];
                    }
                    // An empty cell gets no colour of its own; its point stays blue.
                    if (currentMarking == null)
                        continue;
                    if (!ds.ContainsKey(currentMarking))
                    {
                        currentRange = new DataRange();
                        currentRange.DiscreteValue = currentMarking;
                        ds[currentMarking] = currentRange;
                        //too many different values, don't colour them
                        if (ds.Keys.Count > 10)
                        {
                            // Returning here leaves Ranges null, so neither the numeric bins nor
                            // the palette run, and points keep the marking colours.
                            return;
                        }
                    }
                }
                // Each string gets a zero-width range at its sorted position. For example, values
                // c, a, b become a at 0, b at 1 and c at 2, which spreads them evenly over the
                // palette below.
                Ranges = new List<DataRange>();
                int j = 0;
                foreach (DataRange current in ds.Values)
                {
                    current.RangeStart = j;
                    current.RangeEnd = j;
                    Ranges.Add(current);
                    j++;
                }
            }

            if (!current_col.HasSubColumns && current_col.Type == TableColumnType.INT
            || current_col.HasSubColumns && current_col.SubColumns[ZSubColumnIndex].Type == TableColumnType.INT)
            {
                // One bin per distinct int, sorted by value, spanning v to v+0.5, so
                // GetPointColor's first "RangeEnd >= value" test lands on exactly that value's
                // bin.
                SortedDictionary<int, DataRange> ds = new SortedDictionary<int, DataRange>();
                int curval;
                DataRange currentRange;
                for (int i = 0; i < _tableControl.ITable.NumRows; i++)
                {
                    if (current_col.HasSubColumns)
                    {
                        curval = (int)Convert.ChangeType(_tableControl.ITable[i, ZColumnIndex, ZSubColumnIndex], typeof(int));
                    }
                    else
                    {
                        curval = (int)Convert.ChangeType(_tableControl.ITable[i, ZColumnIndex], typeof(int));
                    }
                    if (!ds.ContainsKey(curval))
                    {
                        currentRange = new DataRange();
                        currentRange.DiscreteValue = curval.ToString();
                        currentRange.RangeStart = curval;
                        currentRange.RangeEnd = curval + 0.5f;
                        ds[curval] = currentRange;
                        //too many different values, don't colour them
                        if (ds.Keys.Count > 10)
                        {
                            // This only breaks the loop. With more than 10 values Ranges stays
                            // null, and the numeric branch below bins the ints instead.
                            break;
                        }
                    }
                }
                if (ds.Keys.Count <= 10)
                {
                    Ranges = new List<DataRange>();
                    foreach (DataRange dr in ds.Values)
                    {
                        Ranges.Add(dr);
                    }
                }
            }

            // Reached for floats, and for ints with more than 10 distinct values.
            if (Ranges == null)
            {
                //deal with numeric columns
                Ranges = new List<DataRange>();

                //generate 10 ranges using 90th - 10th percentile
                float[] values = new float[_tableControl.ITable.NumRows];
                for (int i = 0; i < values.Length; i++)
                {

                    // Int cells are converted through int and then widened to float; float cells
                    // are cast directly.
                    if (!current_col.HasSubColumns && current_col.Type == TableColumnType.INT
                    || current_col.HasSubColumns && current_col.SubColumns[ZSubColumnIndex].Type == TableColumnType.INT)
                    {
                        if (current_col.HasSubColumns)
                        {
                            values[i] = (int)Convert.ChangeType(_tableControl.ITable[i, ZColumnIndex, ZSubColumnIndex], typeof(int));
                        }
                        else
                        {
                            values[i] = (int)Convert.ChangeType(_tableControl.ITable[i, ZColumnIndex], typeof(int));
                        }
                    }
                    else if (current_col.HasSubColumns == false)
                    {
                        values[i] = (float)_tableControl.ITable[i, ZColumnIndex];
                    }
                    else
                    {
                        values[i] = (float)_tableControl.ITable[i, ZColumnIndex, ZSubColumnIndex];
                    }


                }
                //throw away 5% of the low and take the 5% of the high as outliers-- just display them as the max color
                float start = MathSupportFunctions.FastPercentile(values, 0, values.Length - 1, (int)(0.05 * values.Length));
                // The ranks passed are (int)(0.05*n) and (int)(0.95*n) of the n rows, for example
                // 10 and 190 for 200 rows. Values outside start..end still get the first or last
                // bin's colour in GetPointColor.
                float end = MathSupportFunctions.FastPercentile(values, 0, values.Length - 1, (int)(0.95 * values.Length));

                // Splits start..end into ten equal bins. For int columns the edges are floored, a
                // bin is widened to 1 if flooring made it empty, and a bin that starts where the
                // previous one started is dropped. With start 0 and end 5 this gives 0-1, 1-2,
                // 2-3, 3-4 and 4-5: five bins instead of ten.
                for (int i = 0; i < 10; i++)
                {
                    DataRange nrange = new DataRange();
                    nrange.RangeStart = start + (float)i / 10f * (end - start);
                    nrange.RangeEnd = start + (float)(i + 1) / 10f * (end - start);
                    if (!current_col.HasSubColumns && current_col.Type == TableColumnType.INT
                    || current_col.HasSubColumns && current_col.SubColumns[ZSubColumnIndex].Type == TableColumnType.INT)
                    {
                        //round down to nearest integer
                        nrange.RangeStart = (int)Math.Floor(nrange.RangeStart);
                        nrange.RangeEnd = (int)Math.Floor(nrange.RangeEnd);
                        if (nrange.RangeStart == nrange.RangeEnd)
                            nrange.RangeEnd = nrange.RangeStart + 1;

                        if (Ranges.Count > 0)
                        {
                            if (nrange.RangeStart == Ranges[Ranges.Count - 1].RangeStart)
                            {
                                //no duplicate range, edges rounded down
                                //  ie. 0.1-0.2 and 0.1-0.9 and 0.1-1.2 all == 0.1-1
                                continue;
                            }
                        }

                    }
                    // Whole-number label used as the legend text for int bins; the legend code
                    // formats float bins itself with four decimals.
                    nrange.DiscreteValue = String.Format("{0:F0}-{1:F0}", nrange.RangeStart, nrange.RangeEnd);
                    Ranges.Add(nrange);
                }
            }

            int[,] fullpalette = null;

            // A 1024-entry Jet palette; each row holds four components, which are passed to
            // Color.FromArgb as alpha, red, green and blue.
            ColorMap palettemaker = new ColorMap(1024);
            fullpalette = palettemaker.Jet();
            // Colours are spread over the whole span, from the first bin's start to the last bin's
            // end.
            float dataStart = Ranges[0].RangeStart;
            float rangesize = (Ranges[Ranges.Count - 1].RangeEnd - Ranges[0].RangeStart);

            //apply colours to DataRanges, using a range from Palette
            for (int i = 0; i < Ranges.Count; i++)
            {
                //use mid point of range to calculate palette colour and assign the same colour to the entire range
                float midpoint = (Ranges[i].RangeEnd - Ranges[i].RangeStart) / 2f + Ranges[i].RangeStart;
                // Maps the bin midpoint to a palette row and clamps it to 0..1023. For example,
                // string bins at 0, 1 and 2 have span 2 and get rows 0, 512 and 1024, which is
                // clamped to 1023.
                int index = (int)(((midpoint - dataStart) / rangesize) * 1024f);
                if (index < 0)
                    index = 0;
                else if (index > 1023)
                    index = 1023;
                Color c = Color.FromArgb((byte)fullpalette[index, 0], (byte)fullpalette[index, 1], (byte)fullpalette[index, 2], (byte)fullpalette[index, 3]);
                Ranges[i].DisplayColor = c;

            }

        }

        /// <summary>
        /// Picks the colour for one table row. It is blue when no label column is picked, a bin
        /// colour when Ranges has bins, and otherwise the row's marking colour if the row is
        /// marked. When the label picker has a sub-column selected, the type tested is that
        /// sub-column's type.
        /// </summary>
        private Color GetPointColor(int rowIndex)
        {
            IColumn col = null;
            int col_index = -1;
            int sub_col_index = -1;
            if (columnPickerLabels.SelectedColIndices.Count > 0)
            {
                col_index = columnPickerLabels.SelectedColIndices[0];
                col = _tableControl.ITable.GetColumn(col_index);
                sub_col_index = columnPickerLabels.SelectedSubColIndex;
                if (col.HasSubColumns && columnPickerLabels.SelectedSubColIndex > -1)
                {
                    col = col.SubColumns[columnPickerLabels.SelectedSubColIndex];

                }
            }

            Color c = Color.Blue;

            if (col == null)
            {
                return c;
            }
            if (Ranges != null && Ranges.Count > 0)
            {
                switch (col.Type)
                {
                    case TableColumnType.FLOAT:
                        {
                            // Starts at the last bin so values above every bin end (the top
                            // outliers) get the highest colour, while values below the first bin
                            // fall into the first one. For example, with bins ending at 2, 4 and
                            // 6, a value of 3 gets the second colour and 9 gets the third.
                            c = Ranges[Ranges.Count - 1].DisplayColor;
                            foreach (DataRange range in Ranges)
                            {
                                if (range.RangeEnd >= (float)_tableControl.ITable[rowIndex, col_index, sub_col_index])
                                {
                                    c = range.DisplayColor;
                                    break;
                                }
                            }
                        }
                        break;
                    case TableColumnType.INT:
                        {
                            // Same rule for ints. With one-bin-per-value ranges (v to v+0.5), a
                            // value v matches its own bin, because every smaller value's bin ends
                            // below v; for example, 5 among bins 3, 5 and 7 skips 3.5 and stops at
                            // 5.5.
                            c = Ranges[Ranges.Count - 1].DisplayColor;
                            foreach (DataRange range in Ranges)
                            {
                                if (range.RangeEnd >= (int)Convert.ChangeType(_tableControl.ITable[rowIndex, col_index, sub_col_index], typeof(int)))
                                {
                                    c = range.DisplayColor;
                                    break;
                                }
                            }
                            break;
                        }
                    case TableColumnType.STRING:
                        {
                            // Needs an exact text match; a string with no bin keeps the default
                            // blue.
                            foreach (DataRange range in Ranges)
                            {
                                if (range.DiscreteValue == (string)_tableControl.ITable[rowIndex, col_index, sub_col_index])
                                {
                                    c = range.DisplayColor;
                                    break;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            else if ((_tableControl.EventDispatcher != null) && (_tableControl.EventDispatcher.TheMarkings.GetMarkedRow(rowIndex) != null))
            {
                // Check out of the EventDispatcher
                c = _tableControl.EventDispatcher.TheMarkings.GetMarkedRow(rowIndex).MarkColor;
            }
            return c;

        }

        /// <summary>
        /// Worker-thread body of a full update, run under _updateLock. It reads the three pickers
        /// and sets the axis titles. It then clears the points and rebuilds Ranges under the _gps
        /// lock, and rebuilds the legend. Next it adds one point per usable row in DisplayRowOrder.
        /// Finally it fits the line and redraws on the UI thread. args[0] is 1 for a rescaling
        /// update and 0 to keep the axis limits.
        /// </summary>
        private void UpdatePlot(object[] args)
        {
            if (AllValidEntries() == false)
            {
                return;
            }
            // Sentinels: if no row yields a point, MinS stays float.MaxValue and the rescale at
            // the end is skipped.
            float MinR = float.MaxValue;
            float MaxR = float.MinValue;
            float MinS = float.MaxValue;
            float MaxS = float.MinValue;


            int threadNumber = (int)args[0];

            //Initialise graph
            int col_index_X = 0;
            int sub_col_index_X = 0;
            GetSelectedColIndex(columnPickerXAxis, out col_index_X, out sub_col_index_X);
            int col_index_Y = 0;
            int sub_col_index_Y = 0;
            GetSelectedColIndex(columnPickerYAxis, out col_index_Y, out sub_col_index_Y);
            int col_index_Z = 0;
            int sub_col_index_Z = 0;
            GetSelectedColIndex(columnPickerLabels, out col_index_Z, out sub_col_index_Z);

            // A -1 sub-column means the column has none, so the axis title is just the column;
            // otherwise it is the column and sub-column joined by a space.
            if (sub_col_index_X == -1)
            {
                baseGraph.XLabel = _tableControl.ITable.GetColumn(col_index_X).ToString();
            }
            else
            {
                baseGraph.XLabel = _tableControl.ITable.GetColumn(col_index_X) + " " + _tableControl.ITable.GetColumn(col_index_X).SubColumns[sub_col_index_X];
            }

            if (sub_col_index_Y == -1)
            {
                baseGraph.YLabel = _tableControl.ITable.GetColumn(col_index_Y).ToString();
            }
            else
            {
                baseGraph.YLabel = _tableControl.ITable.GetColumn(col_index_Y) + " " + _tableControl.ITable.GetColumn(col_index_Y).SubColumns[sub_col_index_Y];
            }

            lock (_gps)
            {
                _gps.clear();
                GenerateDataRanges(col_index_Z, sub_col_index_Z);
            }
            //create legend
            IColumn col_z = null;

            IColumn col_x = _tableControl.ITable.GetColumn(col_index_X, sub_col_index_X);

            baseGraph.GraphLegend.Elements.Clear();
            // When there are bins, the legend lists one entry per bin, with float bins shown to
            // four decimals; otherwise it lists every mark name and colour held by the
            // dispatcher's markings.
            if (Ranges != null && Ranges.Count > 0)
            {
                // For a parent column the bins came from the chosen sub-column, so that
                // sub-column's type decides the legend format.
                col_z = _tableControl.ITable.GetColumn(col_index_Z);
                if (col_z.Type == TableColumnType.PARENT)
                {
                    col_z = col_z.SubColumns[sub_col_index_Z];
                }
                foreach (DataRange range in Ranges)
                {
                    string name;
                    switch (col_z.Type)
                    {
                        case TableColumnType.FLOAT:
                            {
                                name = string.Format("{0:F4}-{1:F4}", range.RangeStart, range.RangeEnd);
                            }
                            break;
                        case TableColumnType.INT:
                            {
                                name = range.DiscreteValue;
                            }
                            break;
                        case TableColumnType.STRING:
                            {
                                name = range.DiscreteValue;

                            }
                            break;
                        default:
                            {
                                name = range.DiscreteValue;
                            }
                            break;
                    }
                    baseGraph.GraphLegend.add(name, range.DisplayColor, System.Drawing.Drawing2D.HatchStyle.Percent90);
                }
            }
            else
            {
                foreach (object key in _tableControl.EventDispatcher.TheMarkings.ListOfMarks.Keys)
                {
                    string name = (string)key;
                    Color c = (Color)_tableControl.EventDispatcher.TheMarkings.ListOfMarks[key];
                    baseGraph.GraphLegend.add(name, c, System.Drawing.Drawing2D.HatchStyle.Percent90);
                }
            }

           
            // Date X axis: x is measured in days from the earliest date among the usable rows, and
            // OriginDate holds that date for the graph's axis labelling. For example, a row 10.5
            // days after the earliest plots at x = 10.5.
            if (col_x.Type == TableColumnType.DATE)
            {





                baseGraph.IsDateXAxis = true;
                baseGraph.DrawBoldYAxis = false;
                List<float> vals = new List<float>();
                List<DateTime> dates = new List<DateTime>();
                List<int> rowindex = new List<int>();
                DateTime earliest = DateTime.MaxValue;
                DateTime latest = DateTime.MinValue;
                // A first pass collects the usable rows and the date span, since every x depends
                // on the earliest date. Rows with a missing Y or a DateTime.MinValue date are
                // skipped.
                foreach (int i in _tableControl.DisplayRowOrder)
                {
                    float y = GetValue(col_index_Y, sub_col_index_Y, i);
                    if (float.IsNaN(y))
                    {
                        continue;
                    }
                    DateTime x = (DateTime)_tableControl.ITable.GetDataByCol(i, col_index_X, sub_col_index_X);
                    if (x == DateTime.MinValue)
                    {
                        continue;
                    }
                    vals.Add(y);
                    dates.Add(x);
                    rowindex.Add(i);
                    if (x < earliest)
                    {
                        earliest = x;
                    }
                    if (x > latest)
                    {
                        latest = x;
                    }
                    if (y < MinS)
                    {
                        MinS = y;
                    }
                    if (y > MaxS)
                    {
                        MaxS = y;
                    }
                }

                // The X range always starts at 0 days and ends at the span between the earliest
                // and latest dates.
                MinR = 0;
                MaxR = (float)latest.Subtract(earliest).TotalDays;
                baseGraph.OriginDate = earliest;
                for (int i = 0; i < vals.Count; i++)
                {
                    float y = vals[i];
                    DateTime x = dates[i];
                    int currentRow = rowindex[i];
                    // In this branch colours come only from the row markings, not from Ranges.
                    Color currentDataColor = Color.Blue;

                    if ((_tableControl.EventDispatcher != null) && (_tableControl.EventDispatcher.TheMarkings.GetMarkedRow(currentRow) != null))
                    {
                        currentDataColor = _tableControl.EventDispatcher.TheMarkings.GetMarkedRow(currentRow).MarkColor;
                    }

                    string labelValue = "";
                    // The tooltip label is the label column's text, or empty when no label column
                    // is picked.
                    if (col_index_Z != -1)
                    {
                        labelValue = _tableControl.ITable.GetDataStr(currentRow, col_index_Z, sub_col_index_Z);
                    }
                    lock (_gps)
                    {
                        _gps.AddPoint((float)x.Subtract(earliest).TotalDays, y, labelValue, currentRow, currentDataColor, _tableControl.IsSelected(currentRow));
                    }
                }
            }
            else
            {
                // Numeric X axis: both values go through GetValue, so a row is plotted only if
                // both X and Y are real numbers. The min and max of each are tracked for the
                // rescale below.
                baseGraph.IsDateXAxis = false;
                baseGraph.DrawBoldYAxis = true;
                foreach (int i in _tableControl.DisplayRowOrder)
                {
                    float y = GetValue(col_index_Y, sub_col_index_Y, i);
                    float x = GetValue(col_index_X, sub_col_index_X, i);
                    if (float.IsNaN(y) || float.IsNaN(x))
                    {
                        continue;
                    }
                    if (x < MinR)
                    {
                        MinR = x;
                    }
                    if (x > MaxR)
                    {
                        MaxR = x;
                    }
                    if (y < MinS)
                    {
                        MinS = y;
                    }
                    if (y > MaxS)
                    {
                        MaxS = y;
                    }

                    string labelValue = "";
                    if (col_index_Z != -1)
                    {
                        labelValue = _tableControl.ITable.GetDataStr(i, col_index_Z, sub_col_index_Z);
                    }


                    // The colour comes from the label-column bins or, without them, from the
                    // markings.
                    Color currentDataColor = GetPointColor(i);
                    lock (_gps)
                    {
                        _gps.AddPoint(x, y, labelValue, i, currentDataColor, _tableControl.IsSelected(i));
                    }
                }

            }


            // The fit writes to labels, so it runs on the UI thread. Invoke blocks until it
            // finishes, so it sees all the points added above.
            Invoke(new EmptyHandler(DoLineFit));

            // Rescales only when threadNumber is 1 and at least one point was added. Each axis is
            // padded by a tenth of its span plus 0.1. For example, Y values from 0 to 50 give a
            // pad of 5.1, so the Y axis runs from -5.1 to 55.1.
            if (threadNumber != 0 && MinS != float.MaxValue && MinR != float.MaxValue)
            {
                float adjustS = +.1f + (MaxS - MinS) / 10f;
                float adjustR = +.1f + (MaxR - MinR) / 10f;

                baseGraph.MinY = MinS - adjustS;
                baseGraph.MaxY = MaxS + adjustS;
                baseGraph.MinX = MinR - adjustR;
                baseGraph.MaxX = MaxR + adjustR;
            }

            // Sets up the axes and repaints, going through the UI thread.
            RedrawGraphs();
        }

        /// <summary>
        /// Fits a straight line to the points currently in _gps and shows its equation and R
        /// squared, or clears both labels when the checkbox is off. LinearFit's result is read as
        /// the intercept at index 0 and the slope at index 1. It is reached from the worker only
        /// through Invoke, so it runs on the UI thread.
        /// </summary>
        private void DoLineFit()
        {
            if (cbShowBestFitLine.Checked == true)
            {
                List<float> x_values = new List<float>();
                List<float> y_values = new List<float>();
                foreach (GraphPoint gp in _gps.Data)
                {
                    x_values.Add(gp.X);
                    y_values.Add(gp.Y);
                }
                float[] x = x_values.ToArray();
                float[] y = y_values.ToArray();

                float[] linefit = MathSupportFunctions.LinearFit(x, y);
                float b = linefit[0];
                float m = linefit[1];
                float R2 = MathSupportFunctions.CalculateR2(x, y);

                // A positive intercept is shown with "+"; zero or a negative intercept is shown as
                // "- |b|". For example, b = -2 and m = 0.5 give "y = 0.5 x - 2".
                if (b > 0)
                {
                    labelLineEquation.Text = "y = " + m + " x + " + b;
                }
                else
                {
                    labelLineEquation.Text = "y = " + m + " x - " + Math.Abs(b);

                }

                //update *data* line
                _bestfitline.m = m;
                _bestfitline.b = b;

                labelR2.Text = "Rsquared = " + R2;

            }
            else
            {
                labelLineEquation.Text = "";
                labelR2.Text = "";
                // A NaN slope is stored rather than removing the line object; the intercept keeps
                // its previous value.
                _bestfitline.m = float.NaN;
            }

        }


        #region events

        /// <summary>
        /// Growing the form by one pixel in each direction after load changes its size, which
        /// raises a resize and a fresh layout of the child controls.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Size = new Size(Width + 1, Height + 1);
        }

        /// <summary>
        /// Unregisters both observers added in the constructor before the form closes, so table
        /// events stop reaching it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            TableControl.EventDispatcher.Remove(this);
            TableControl.EventDispatcher.Remove(baseGraph);
            base.OnClosing(e);
        }

        /// <summary>
        /// Manual update; it always rescales the axes, whatever the Instant Update setting.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            UpdatePlot();
        }

        /// <summary>
        /// The Update button is only enabled while instant updates are off.
        /// </summary>
        private void cbInstantUpdate_CheckedChanged(object sender, EventArgs e)
        {
            if (cbInstantUpdate.Checked)
            {
                //just in case updates got enabled, then 'Update' was frozen in the enabled state
                buttonUpdate.Enabled = false;
            }
            else
            {
                buttonUpdate.Enabled = true;
            }
        }

        #region ITableEventObserver Members

        /// <summary>
        /// Empty accessors: subscriptions to this form's own observer events are accepted and
        /// dropped.
        /// </summary>
        event ColumnOrderChangedHandler ITableEventObserver.ColOrderEvent
        {
            add { }
            remove { }
        }

        void ITableEventObserver.ColumnOrderChanged(ITableEventObserver originator, int[] newColumnOrder)
        {
            //not interested
        }

        /// <summary>
        /// Marking colours changed: recolour the existing points without rereading data.
        /// </summary>
        void ITableEventObserver.MarkColorsChanged(ITableEventObserver originator, System.Collections.Hashtable markedRows, System.Collections.Hashtable markColors)
        {
            Redraw();
        }

        event MarkColorsChangedHandler ITableEventObserver.MarkEvent
        {
            add { }
            remove { }
        }

        void ITableEventObserver.ObserverAddedToDispatcher(object dispatcher)
        {
        }

        void ITableEventObserver.ObserverRemovedFromDispatcher(object dispatcher)
        {
        }

        /// <summary>
        /// A new row order changes DisplayRowOrder, so the whole plot is rebuilt and rescaled.
        /// </summary>
        void ITableEventObserver.RowOrderChanged(ITableEventObserver originator, int[] newRowOrder)
        {

            UpdatePlot();

        }

        event RowOrderChangedHandler ITableEventObserver.RowOrderEvent
        {
            add { }
            remove { }
        }

        event SelectionStateChangedHandler ITableEventObserver.SelectionEvent
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Nothing to do here; point selection on the graph reaches Redraw through
        /// SelectedPointsChanged.
        /// </summary>
        void ITableEventObserver.SelectionStateChanged(ITableEventObserver originator, int[] selectedRowIndices)
        {

        }

        #endregion


        #endregion events

        /// <summary>
        /// Recolours every point already on the graph from the current Ranges and markings, then
        /// repaints, without rereading X or Y. Box plots among the graph objects are redrawn first.
        /// GetIndex returns the table row a point came from, which is what GetPointColor and
        /// setColorForIndexWithLookup are given. That is why the reverse lookup is built before the
        /// loop.
        /// </summary>
        public void Redraw()
        {
            foreach (GraphObject gobj in baseGraph.properties.GraphObjects)
            {
                if (gobj is GraphBoxPlot)
                {
                    (gobj as GraphBoxPlot).Redraw();
                }
            }


            // The worker clears and fills the point set and Ranges under the same lock.
            lock (_gps)
            {
                _gps.createReverseLookup();
                for (int i = 0; i < _gps.points.Count; i++)
                {
                    int index = _gps.GetIndex(i);
                    Color pointColor = GetPointColor(index);
                    _gps.setColorForIndexWithLookup(index, pointColor);
                }
            }
            baseGraph.Redraw();

        }

        private void baseGraphControl1_DrawBackground(Graphics g)
        {
        }

        /// <summary>
        /// Rebuilds and rescales the whole plot, even with Instant Update off; both the legend and
        /// best-fit checkboxes go through here, so the legend and line fit are redone.
        /// </summary>
        private void HandleEnables()
        {
            UpdatePlot();

        }

        private void cbShowLegend_CheckedChanged(object sender, EventArgs e)
        {
            baseGraph.ShowLegend = cbShowLegend.Checked;
            HandleEnables();
        }
        private void cbShowBestFitLine_CheckedChanged(object sender, EventArgs e)
        {
            HandleEnables();
        }

        #region Disposable pattern
        /// <summary>
        /// Unregisters the form from the dispatcher once more, which also covers disposal without a
        /// close, then disposes the designer container when present.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            TableControl.EventDispatcher.Remove(this);
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Ralnedex.Plotting.GraphProperties graphProperties1 = new Ralnedex.Plotting.GraphProperties();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.baseGraph = new Ralnedex.Table.TableGraphControl();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.columnPickerXAxis = new Ralnedex.Table.ColumnPicker();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.columnPickerYAxis = new Ralnedex.Table.ColumnPicker();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.columnPickerLabels = new Ralnedex.Table.ColumnPicker();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelR2 = new System.Windows.Forms.Label();
            this.labelLineEquation = new System.Windows.Forms.Label();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.cbShowBestFitLine = new System.Windows.Forms.CheckBox();
            this.cbShowLegend = new System.Windows.Forms.CheckBox();
            this.cbInstantUpdate = new System.Windows.Forms.CheckBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.baseGraph);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Size = new System.Drawing.Size(851, 567);
            this.splitContainer1.SplitterDistance = 541;
            this.splitContainer1.TabIndex = 0;
            // 
            // baseGraph
            // 
            this.baseGraph.AutoScaleX = true;
            this.baseGraph.AutoScaleY = true;
            this.baseGraph.BackColor = System.Drawing.Color.Transparent;
            this.baseGraph.CurrentMode = Ralnedex.Plotting.BaseGraphControl.MouseMode.DRAGZOOM;
            this.baseGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.baseGraph.DrawBoldYAxis = true;
            this.baseGraph.IsDateXAxis = false;
            this.baseGraph.IsRelativeDate = false;
            this.baseGraph.LargeCaption = null;
            this.baseGraph.Location = new System.Drawing.Point(0, 0);
            this.baseGraph.MaxX = 100F;
            this.baseGraph.MaxY = 100F;
            this.baseGraph.MinX = 0F;
            this.baseGraph.MinY = 0F;
            this.baseGraph.MouseEventCoords = new System.Drawing.Point(1, 1);
            this.baseGraph.Name = "baseGraph";
            this.baseGraph.OriginDate = new System.DateTime(2009, 9, 4, 0, 0, 0, 0);
            graphProperties1.AxesLabelColor = System.Drawing.Color.Black;
            graphProperties1.AxesLabelFont = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            graphProperties1.BackColor = System.Drawing.Color.White;
            graphProperties1.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            graphProperties1.CaptionLabelColor = System.Drawing.Color.Red;
            graphProperties1.DragZoomOn = true;
            graphProperties1.DrawGridLines = true;
            graphProperties1.ForeColor = System.Drawing.Color.Black;
            graphProperties1.GridColor = System.Drawing.Color.LightGray;
            graphProperties1.LabelColor = System.Drawing.Color.Black;
            graphProperties1.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 7F);
            graphProperties1.LargeCaption = null;
            graphProperties1.MaxX = 100F;
            graphProperties1.MaxY = 100F;
            graphProperties1.MinX = 0F;
            graphProperties1.MinY = 0F;
            graphProperties1.PointSize = 0F;
            graphProperties1.SquareAspectRatio = false;
            graphProperties1.Title = null;
            graphProperties1.TitleColor = System.Drawing.Color.Black;
            graphProperties1.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            graphProperties1.XLabel = null;
            graphProperties1.YLabel = null;
            this.baseGraph.properties = graphProperties1;
            this.baseGraph.ShowHours = false;
            this.baseGraph.ShowLegend = false;
            this.baseGraph.ShowOnlySelected = false;
            this.baseGraph.ShowXAxisLabel = true;
            this.baseGraph.Size = new System.Drawing.Size(541, 567);
            this.baseGraph.SquareAspectRatio = false;
            this.baseGraph.TabIndex = 0;
            this.baseGraph.TheFormContainer = null;
            this.baseGraph.Title = null;
            this.baseGraph.XLabel = null;
            this.baseGraph.XLogScale = false;
            this.baseGraph.YLabel = null;
            this.baseGraph.DrawBackgroundEvent += new TableGraphControl.DrawBackgroundHandler(baseGraphControl1_DrawBackground);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(306, 432);
            this.tabControl1.TabIndex = 2;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.splitContainer2);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(298, 406);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Data";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(3, 3);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.groupBox2);
            this.splitContainer2.Size = new System.Drawing.Size(292, 400);
            this.splitContainer2.SplitterDistance = 148;
            this.splitContainer2.TabIndex = 5;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.columnPickerXAxis);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(148, 400);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "X Values";
            // 
            // columnPickerXAxis
            // 
            this.columnPickerXAxis.AllowDates = true;
            this.columnPickerXAxis.AllowFloats = true;
            this.columnPickerXAxis.AllowMultiColumnSelect = false;
            this.columnPickerXAxis.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnPickerXAxis.Location = new System.Drawing.Point(3, 16);
            this.columnPickerXAxis.Name = "columnPickerXAxis";
            this.columnPickerXAxis.NumericColumnsOnly = true;
            this.columnPickerXAxis.Size = new System.Drawing.Size(142, 381);
            this.columnPickerXAxis.TabIndex = 3;
            this.columnPickerXAxis.TableControl = null;
            this.columnPickerXAxis.SelectedSubColumnIndexChanged += new ColumnPicker.SelectedIndexChanged(columnPicker_SelectedSubColumnIndexChanged);
            this.columnPickerXAxis.SelectedColumnIndicesChanged += new ColumnPicker.SelectedIndicesChanged(columnPicker_SelectedColumnIndicesChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.columnPickerYAxis);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(140, 400);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Y Values";
            // 
            // columnPickerYAxis
            // 
            this.columnPickerYAxis.AllowDates = false;
            this.columnPickerYAxis.AllowFloats = true;
            this.columnPickerYAxis.AllowMultiColumnSelect = false;
            this.columnPickerYAxis.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnPickerYAxis.Location = new System.Drawing.Point(3, 16);
            this.columnPickerYAxis.Name = "columnPickerYAxis";
            this.columnPickerYAxis.NumericColumnsOnly = true;
            this.columnPickerYAxis.Size = new System.Drawing.Size(134, 381);
            this.columnPickerYAxis.TabIndex = 4;
            this.columnPickerYAxis.TableControl = null;
            this.columnPickerYAxis.SelectedSubColumnIndexChanged += new ColumnPicker.SelectedIndexChanged(columnPicker_SelectedSubColumnIndexChanged);
            this.columnPickerYAxis.SelectedColumnIndicesChanged += new ColumnPicker.SelectedIndicesChanged(columnPicker_SelectedColumnIndicesChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.columnPickerLabels);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(346, 406);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Labels (Tooltips)";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // columnPickerLabels
            // 
            this.columnPickerLabels.AllowDates = false;
            this.columnPickerLabels.AllowFloats = true;
            this.columnPickerLabels.AllowMultiColumnSelect = false;
            this.columnPickerLabels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnPickerLabels.Location = new System.Drawing.Point(0, 0);
            this.columnPickerLabels.Name = "columnPickerLabels";
            this.columnPickerLabels.NumericColumnsOnly = false;
            this.columnPickerLabels.Size = new System.Drawing.Size(346, 406);
            this.columnPickerLabels.TabIndex = 5;
            this.columnPickerLabels.TableControl = null;
            this.columnPickerLabels.SelectedSubColumnIndexChanged += new ColumnPicker.SelectedIndexChanged(columnPicker_SelectedSubColumnIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.labelR2);
            this.panel1.Controls.Add(this.labelLineEquation);
            this.panel1.Controls.Add(this.buttonUpdate);
            this.panel1.Controls.Add(this.cbShowBestFitLine);
            this.panel1.Controls.Add(this.cbShowLegend);
            this.panel1.Controls.Add(this.cbInstantUpdate);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 432);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(306, 135);
            this.panel1.TabIndex = 1;
            // 
            // labelR2
            // 
            this.labelR2.AutoSize = true;
            this.labelR2.Location = new System.Drawing.Point(71, 113);
            this.labelR2.Name = "labelR2";
            this.labelR2.Size = new System.Drawing.Size(0, 13);
            this.labelR2.TabIndex = 4;
            // 
            // labelLineEquation
            // 
            this.labelLineEquation.AutoSize = true;
            this.labelLineEquation.Location = new System.Drawing.Point(71, 92);
            this.labelLineEquation.Name = "labelLineEquation";
            this.labelLineEquation.Size = new System.Drawing.Size(0, 13);
            this.labelLineEquation.TabIndex = 3;
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Enabled = false;
            this.buttonUpdate.Location = new System.Drawing.Point(131, 11);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(75, 23);
            this.buttonUpdate.TabIndex = 2;
            this.buttonUpdate.Text = "Update";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // cbShowBestFitLine
            // 
            this.cbShowBestFitLine.AutoSize = true;
            this.cbShowBestFitLine.Location = new System.Drawing.Point(29, 72);
            this.cbShowBestFitLine.Name = "cbShowBestFitLine";
            this.cbShowBestFitLine.Size = new System.Drawing.Size(114, 17);
            this.cbShowBestFitLine.TabIndex = 1;
            this.cbShowBestFitLine.Text = "Show Best Fit Line";
            this.cbShowBestFitLine.UseVisualStyleBackColor = true;
            this.cbShowBestFitLine.CheckedChanged += new System.EventHandler(this.cbShowBestFitLine_CheckedChanged);
            // 
            // cbShowLegend
            // 
            this.cbShowLegend.AutoSize = true;
            this.cbShowLegend.Location = new System.Drawing.Point(29, 49);
            this.cbShowLegend.Name = "cbShowLegend";
            this.cbShowLegend.Size = new System.Drawing.Size(92, 17);
            this.cbShowLegend.TabIndex = 1;
            this.cbShowLegend.Text = "Show Legend";
            this.cbShowLegend.UseVisualStyleBackColor = true;
            this.cbShowLegend.CheckedChanged += new System.EventHandler(this.cbShowLegend_CheckedChanged);
            // 
            // cbInstantUpdate
            // 
            this.cbInstantUpdate.AutoSize = true;
            this.cbInstantUpdate.Checked = true;
            this.cbInstantUpdate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbInstantUpdate.Location = new System.Drawing.Point(29, 15);
            this.cbInstantUpdate.Name = "cbInstantUpdate";
            this.cbInstantUpdate.Size = new System.Drawing.Size(96, 17);
            this.cbInstantUpdate.TabIndex = 1;
            this.cbInstantUpdate.Text = "Instant Update";
            this.cbInstantUpdate.UseVisualStyleBackColor = true;
            this.cbInstantUpdate.CheckedChanged += new System.EventHandler(this.cbInstantUpdate_CheckedChanged);
            // 
            // ScatterPlotForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(851, 567);
            this.Controls.Add(this.splitContainer1);
            this.Name = "ScatterPlotForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Table Scatter Plot";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion designer generated code

        #region details
        /// <summary>
        /// Disposed in Dispose when not null; InitializeComponent does not assign it.
        /// </summary>
        private IContainer components;
        private SplitContainer splitContainer1;
        private GroupBox groupBox2;
        private GroupBox groupBox1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private SplitContainer splitContainer2;
        private TabPage tabPage3;
        private Panel panel1;
        private Button buttonUpdate;
        /// <summary>
        /// Checked at start, so picker changes replot immediately by default.
        /// </summary>
        private CheckBox cbInstantUpdate;
        #endregion details

        /// <summary>
        /// Pickers for the X, Y and label columns. The constructor pre-selects the Y picker, and
        /// the label picker's choice drives both the tooltips and the colour bins.
        /// </summary>
        public ColumnPicker columnPickerXAxis;
        public ColumnPicker columnPickerYAxis;
        public ColumnPicker columnPickerLabels;
        /// <summary>
        /// Graph control that draws _gps and _bestfitline; it is itself registered with the table's
        /// event dispatcher.
        /// </summary>
        TableGraphControl baseGraph;
        CheckBox cbShowLegend;
        /// <summary>
        /// DoLineFit reads its state to decide whether a line is fitted.
        /// </summary>
        private CheckBox cbShowBestFitLine;
        /// <summary>
        /// R squared and line equation text, written by DoLineFit.
        /// </summary>
        private Label labelR2;
        private Label labelLineEquation;



    }
}
