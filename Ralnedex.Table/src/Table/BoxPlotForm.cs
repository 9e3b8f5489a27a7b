/*
 * Builds a box plot, or a scatter of all points, from a table: rows are grouped into categories
 * taken from one or two group-by columns, and the values of one numeric column are collected per
 * category. A picker or option change calls updatePlot(), which checks the selections and starts
 * the worker overload updatePlot(fpwt, args) through FormProgressWithThread. The worker calls
 * getXAxisCategories to build the Category lists, crosses them when there are two group-by
 * columns, and routes each displayed row into the first Category whose Fits accepts it. It then
 * fills the graph with one GraphBoxPlot per category or with the shared point set. Reads of picker
 * state from the worker go through Invoke, and the form registers with the table's EventDispatcher
 * on construction and unregisters on closing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ralnedex.UI.Utils;
using Ralnedex.Plotting;

using Ralnedex.InterOp.Common;

namespace Ralnedex.Table
{
    public partial class BoxPlotForm : Form, ITableEventObserver, TableGraphControl.IGraphControlContainer
    {
        /// <summary>
        /// Point set reused across rebuilds for the all-points mode; it is cleared at the start of
        /// each graph rebuild and added to the graph only when "Display All Points" is checked.
        /// </summary>
        private GraphPointSet _gps;
        private TableControl _tableControl;
        /// <summary>
        /// When true, automatic date categories span one hour; when false, they span one whole day.
        /// </summary>
        public bool ByHour = true;
        /// <summary>
        /// Bin definitions edited by BoxPlotBinForm and read only when Manual binning is on and
        /// exactly one group-by column is picked.
        /// </summary>
        private BoxPlotBinForm.NumericBins _manualNumericBins = new BoxPlotBinForm.NumericBins();
        private BoxPlotBinForm.DateBins _manualDateBins = new BoxPlotBinForm.DateBins();

        public BoxPlotForm(TableControl tableControl)
        {
            // InitializeComponent must run first, because the TableControl setter writes to the
            // column pickers and the radio button that it creates.
            InitializeComponent();

            this.TableControl = tableControl;
            _gps = new GraphPointSet(baseGraphControl1);

            // Both the form and the graph control listen for table events; OnClosing removes both
            // of them again.
            this.TableControl.EventDispatcher.Add(this);
            this.TableControl.EventDispatcher.Add(this.baseGraphControl1);

            // Any columns without sub-columns that are already selected in the table become the
            // initial Values column.
            foreach (IColumn col in tableControl.ITable.AllColumns)
            {
                if (!col.HasSubColumns)
                {
                    if (col.Selected)
                    {
                        this.columnPickerYAxis.SelectColumn(col.ColIndex, col.SubColIndex);
                    }
                }
            }
            
            baseGraphControl1.TheFormContainer = this;
            baseGraphControl1.ShowXAxisLabel = true;
            this.columnPickerXAxis.AllowMultiColumnSelect = true;
            setup();
        }
        /// <summary>
        /// Hides the grouping-mode panel and fixes the mode to distinct values, the only mode this
        /// form offers.
        /// </summary>
        private void setup()
        {
            int colIndex;
            for (colIndex = 0; colIndex < _tableControl.ITable.NumCols; colIndex++)
            {
                if (_tableControl.ITable.GetColumn(colIndex).Type == TableColumnType.PARENT)
                    break;
            }


            panelGroup.Visible = false;
            rbDistinctValues.Checked = true;
        }
        /// <summary>
        /// Reads one cell as a float, with NaN standing for every missing or unusable value: a null
        /// entry, Int32.MinValue, Single.MinValue, NaN or infinity; a negative col also yields NaN.
        /// </summary>
        private float getValue(int col, int subcol, int row)
        {
            if (col >= 0)
            {
                object entry = _tableControl.ITable[row, col, subcol];
                if (entry == null)
                    return Single.NaN;
                if (entry is int)
                {
                    int ival = (int)entry;
                    if (ival == Int32.MinValue)
                        return Single.NaN;
                    return (float)ival;
                }
                else
                {
                    float fval = (float)entry;
                    if (fval == Single.MinValue)
                        return Single.NaN;
                    if (Single.IsNaN(fval))
                        return Single.NaN;
                    if (Single.IsInfinity(fval))
                        return Single.NaN;
                    return fval;
                }
            }
            return Single.NaN;
        }
        private delegate bool BoolHandler();
        /// <summary>
        /// Checks that one or two group-by columns and exactly one Values column are picked, and
        /// that a picked parent column has a sub-column chosen. When called off the UI thread, the
        /// check is re-run on the UI thread through Invoke, because it reads control state.
        /// </summary>
        private bool AllValidEntries()
        {
            if (this.InvokeRequired)
            {
                return (bool)Invoke(new BoolHandler(AllValidEntries));
            }
            
            List<int> colIndices = this.columnPickerXAxis.SelectedColIndices;

            // you can select 1 or 2
            if (colIndices.Count < 1 || colIndices.Count > 2)
                return false;

            // A parent column is only usable once one of its sub-columns is picked. Every group-by
            // column is checked this way.
            if (colIndices.Exists(c => this._tableControl.ITable.GetColumn(c).Type == TableColumnType.PARENT) &&
                (this.columnPickerXAxis.SelectedSubColIndex == -1))
            {
                return false;
            }

            colIndices = this.columnPickerYAxis.SelectedColIndices;

            // you can only select 1
            if (colIndices.Count != 1)
                return false;


            // Example: picking a parent Values column without a sub-column returns false, so no
            // rebuild starts.
            if ((this._tableControl.ITable.GetColumn(colIndices[0]).Type == TableColumnType.PARENT) &&
                (this.columnPickerYAxis.SelectedSubColIndex == -1) )
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// UI-side entry point: it checks the selections first, so nothing starts for an incomplete
        /// choice, then runs the two-argument overload under a progress dialog.
        /// </summary>
        private void updatePlot()
        {
            if (!AllValidEntries())
                return;

            FormProgressWithThread fpwt = new FormProgressWithThread(updatePlot, new object[0]);
            fpwt.Start();

        }
        /// <summary>
        /// The delegate and the wrapper below let the worker read a picker's sub-column index
        /// through Invoke.
        /// </summary>
        private delegate int ColumnPickerHandler(ColumnPicker cp);
        private int getSubColumnIndex(ColumnPicker cp)
        {
            return cp.SelectedSubColIndex;
        }
        /// <summary>
        /// Same pattern for a picker's selected column indices.
        /// </summary>
        private delegate List<int> ColumnPickerHandlerIndices(ColumnPicker cp);
        private List<int> getColumnIndices(ColumnPicker cp)
        {
            return cp.SelectedColIndices;
        }
        private delegate void EmptyHandler();
        /// <summary>
        /// Marshals to the UI thread when needed, then recalculates the axes before drawing so the
        /// new MinX/MaxX/MinY/MaxY values take effect.
        /// </summary>
        private void RedrawGraphs()
        {
            if (this.InvokeRequired)
            {
                Invoke(new EmptyHandler(RedrawGraphs));
                return;
            }

            baseGraphControl1.SetUpAxes();
            baseGraphControl1.Redraw();

        }
        /// <summary>
        /// One plotted column: a rule that decides which group-by cell values belong to it, plus
        /// the Name shown as its axis label.
        /// </summary>
        public class Category
        {
            public enum Type
            {
                STRING,
                DATE_RANGE,
                INT,
                INT_RANGE,
                FLOAT_RANGE
            }
            private Type _type;
            private string _name;
            private float _floatMin;
            private float _floatMax;
            private bool _floatMaxIncluded;
            private Int32 _intVal;
            private Int32 _intMin;
            private Int32 _intMax;
            private DateTime _dateMin;
            private DateTime _dateMax;
            /// <summary>
            /// Set only for a combined category of two group-by columns; Fits then delegates to
            /// these two parts instead of its own fields.
            /// </summary>
            private Category _first;
            private Category _second;
            public Category()
            { 
            }
            public Category(string val)
            {
                _type = Type.STRING;
                _name = val;
            }
            /// <summary>
            /// Covers [dateMin, dateMax). The name shows the start date, plus a two-digit hour when
            /// the start is not at midnight, e.g. hour 7 appends " 07".
            /// </summary>
            public Category(DateTime dateMin, DateTime dateMax)
            {
                _type = Type.DATE_RANGE;
                _dateMin = dateMin;
                _dateMax = dateMax;
                _name = _dateMin.ToShortDateString();
                if (dateMin.Hour > 0)
                {
                    _name += " " + dateMin.Hour.ToString("00");
                }
            }
            /// <summary>
            /// The "first_second" category of two group-by columns: a row fits when its first cell
            /// fits first and its second cell fits second.
            /// </summary>
            public Category(Category first, Category second)
                : this(first.Name + "_" + second.Name)
            {
                _first = first;
                _second = second;
            }
            /// <summary>
            /// Matches one exact integer value.
            /// </summary>
            public Category(Int32 val)
            {
                _type = Type.INT;
                _intVal = val;
                _name = val.ToString();
            }
            /// <summary>
            /// Covers [minval, maxval), with the name "min &lt;-&gt; max".
            /// </summary>
            public Category(Int32 minval, Int32 maxval)
            {
                _type = Type.INT_RANGE;
                _intMin = minval;
                _intMax = maxval;
                _name = _intMin.ToString() + " <-> " + _intMax.ToString();
            }
            /// <summary>
            /// The name uses two decimals, e.g. 0 and 0.5 give "0.00 &lt;-&gt; 0.50".
            /// </summary>
            public Category(float minval, float maxval, bool maxIncluded = false)
            {
                _type = Type.FLOAT_RANGE; 
                _floatMin = minval;
                _floatMax = maxval;
                _floatMaxIncluded = maxIncluded;
                _name = minval.ToString("F2") + " <-> " + maxval.ToString("F2");
            }
            public string Name 
            { 
                get 
                { 
                    return _name;
                }
                set
                {
                    _name = value;
                }
            }
            /// <summary>
            /// obj is the cell from the first group-by column, and obj2 is the cell from the second
            /// one, or null. A category of two group-by columns matches each cell against its own
            /// part. Date and float ranges include the lower bound and exclude the upper bound,
            /// unless a float range was made with maxIncluded.
            /// </summary>
            public bool Fits(object obj, object obj2)
            {
                // This is checked first because a combined category is built through the string
                // constructor: its own _type is STRING and its _name is "first_second", which
                // would never match a real cell.
                if (_first != null)
                    return _first.Fits(obj, null) && _second.Fits(obj2, null);
                if (obj is DateTime)
                {
                    DateTime val = (DateTime)obj;
                    // The branch is chosen by the runtime type of the cell, not by _type, so the
                    // cell type must match the kind of category that was built from the same
                    // column.
                    return (val >= _dateMin) && (val < _dateMax);
                }
                if (obj is string)
                {
                    string val = (string)obj;
                    return val == _name;
                }
                if (obj is int)
                {
                    // INT categories compare for equality; every other category type falls through
                    // to the half-open INT_RANGE test.
                    if (this._type == Type.INT)
                    {
                        return (_intVal == (int)obj);
                    }
                    return ((int)obj >= _intMin) && ((int)obj < _intMax);
                }
                if (obj is float)
                {
                    return ((float)obj >= _floatMin) && ((float)obj < _floatMax || _floatMaxIncluded && (float)obj == _floatMax);
                }
                return false;
            }
            /// <summary>
            /// Turns a float range from the manual bin dialog into an integer range for an INT
            /// column by widening it outward. Example: 1.5 to 3.2 becomes [1, 4), so Fits tests int
            /// cells against the int bounds.
            /// </summary>
            internal void ConvertToInt()
            {
                this._intMin = (int)Math.Floor(this._floatMin);
                this._intMax = (int)Math.Ceiling(this._floatMax);
                this._type = Type.INT_RANGE;
            }
        }
        /// <summary>
        /// The values collected for one Category; Values, Indices and Labels are parallel lists, so
        /// entry k of each belongs to the same table row.
        /// </summary>
        private class DataColumn
        {
            private Category _category;
            private List<float> _values;
            private List<Int32> _indices;
            private List<string> _labels;
            public DataColumn()
            {
                _values = new List<float>();
                _indices = new List<Int32>();
                _labels = new List<string>();
            }
            public Category Category { get { return _category; } set { _category = value; } }
            public List<float> Values { get { return _values; } }
            public List<Int32> Indices { get { return _indices; } }
            public List<string> Labels { get { return _labels; } }
        }
        /// <summary>
        /// All categories for one plot, in axis order.
        /// </summary>
        private class Data
        {
            private List<DataColumn> _dataColumns;
            public void Clear()
            {
                _dataColumns.Clear();
            }
            public Data()
            {
                _dataColumns = new List<DataColumn>();
            }
            public List<DataColumn> DataColumns { get { return _dataColumns; } }
            /// <summary>
            /// A row goes to the first category that fits; rows that fit no category are dropped
            /// and never plotted. The break means overlapping categories never count a row twice.
            /// </summary>
            public void Process(object xaxisObj, object xAxisObj2, float val, Int32 index, string label)
            {
                foreach (DataColumn dc in _dataColumns)
                {
                    if (dc.Category.Fits(xaxisObj, xAxisObj2))
                    {
                        dc.Values.Add(val);
                        dc.Indices.Add(index);
                        dc.Labels.Add(label);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Builds one Data per group-by column with empty DataColumns, one per category. On a bad
        /// selection it returns early; a null entry in xAxisColumns tells the caller to stop, and
        /// with two group-by columns a late early return can leave dataarray[1] without categories.
        /// Distinct categories are capped at numPoints, and only rows in DisplayRowOrder are
        /// scanned.
        /// </summary>
        private void getXAxisCategories(out Data[] dataarray, out IColumn[] xAxisColumns)
        {
            dataarray = new Data[1];
            xAxisColumns = new IColumn[1];
            int col = 0;
            int subCol = -1;
            xAxisColumns[0] = null;
            List<int> xaxis = this.columnPickerXAxis.SelectedColIndices;

            // must have 1 or 2
            if (xaxis.Count < 1 || xaxis.Count > 2)
                return;

            string firstname = "";
            int[] displayOrder = _tableControl.DisplayRowOrder;
            // Cap on the number of distinct categories, and also the bin count for FLOAT and wide
            // INT columns.
            int numPoints = 100;

            dataarray = new Data[xaxis.Count];
            xAxisColumns = new IColumn[xaxis.Count];

            for (int j = 0; j < xaxis.Count; j++)
            {
                col = xaxis[j];
                subCol = -1;
                dataarray[j] = new Data();
                xAxisColumns[j] = _tableControl.ITable.GetColumn(col);
                firstname += xAxisColumns[j].Name;
                // Both group-by columns use the picker's single SelectedSubColIndex, because the
                // picker holds only one sub-column choice.
                if (this._tableControl.ITable.GetColumn(col).HasSubColumns)
                {
                    subCol = this.columnPickerXAxis.SelectedSubColIndex;
                    if (subCol == -1)
                    {
                        xAxisColumns[j] = null;
                        return;
                    }
                    xAxisColumns[j] = this._tableControl.ITable.GetColumn(col, subCol);
                    firstname = firstname + "." + xAxisColumns[j].Name;
                }
                // The label grows with each column. Example: columns A, then B with sub-column s,
                // give "A" and then "A B.s".
                this.baseGraphControl1.XLabel = firstname;

                firstname += " ";

                dataarray[j].Clear();

                // Manual bins apply only to a single group-by column and replace automatic
                // categories. The return is safe because this is the only iteration; a column that
                // is neither DATE, INT nor FLOAT falls through to the automatic categories.
                if (xaxis.Count == 1 && this.rbManualBin.Checked)
                {
                    if (xAxisColumns[j].Type == TableColumnType.DATE)
                    {
                        int numBinsDates = _manualDateBins.DateBinArray.Length;
                        for (int i = 0; i < numBinsDates; i++)
                        {
                            DataColumn dataColumnDates = new DataColumn();
                            dataColumnDates.Category = _manualDateBins.DateBinArray[i].ToCategory();
                            dataarray[j].DataColumns.Add(dataColumnDates);
                        }
                        return;
                    }
                    if (xAxisColumns[j].Type == TableColumnType.INT || xAxisColumns[j].Type == TableColumnType.FLOAT)
                    {
                        int numBinsNumeric = _manualNumericBins.NumericBinArray.Length;
                        for (int i = 0; i < numBinsNumeric; i++)
                        {
                            DataColumn dataColumn = new DataColumn();
                            dataColumn.Category = _manualNumericBins.NumericBinArray[i].ToCategory();
                            if (xAxisColumns[j].Type == TableColumnType.INT) dataColumn.Category.ConvertToInt();
                            dataarray[j].DataColumns.Add(dataColumn);
                        }
                        return;
                    }
                }

                switch (xAxisColumns[j].Type)
                {
                    case TableColumnType.DATE:
                        {
                            Dictionary<DateTime, Int32> dicDates = new Dictionary<DateTime, Int32>();
                            // Each value is truncated to its day, or to its hour when ByHour is
                            // set; the first 100 distinct keys found in display order become
                            // categories.
                            foreach (Int32 row in _tableControl.DisplayRowOrder)
                            {
                                DateTime dt = (DateTime)this._tableControl.ITable[row, col, subCol];
                                DateTime dtd = new DateTime(dt.Year, dt.Month, dt.Day);
                                if (ByHour)
                                {
                                    dtd = dtd.AddHours(dt.Hour);
                                }
                                if (!dicDates.ContainsKey(dtd))
                                {
                                    dicDates.Add(dtd, 0);
                                    if (dicDates.Count >= numPoints)
                                        break;
                                }
                            }
                            foreach (DateTime dt in dicDates.Keys)
                            {
                                DataColumn dataColumn = new DataColumn();
                                // The category end is one day later, or one hour later with
                                // ByHour, so categories do not overlap.
                                DateTime dtd = dt.AddDays(1);
                                if (ByHour)
                                {
                                    dtd = dt.AddHours(1);
                                }
                                dataColumn.Category = new Category(dt, dtd);
                                dataarray[j].DataColumns.Add(dataColumn);
                            }
                        }
                        break;
                    case TableColumnType.FLOAT:
                        float minFloat = float.MaxValue;
                        float maxFloat = float.MinValue;
                        bool hasValidFloat = false;
                        foreach (Int32 row in _tableControl.DisplayRowOrder)
                        {
                            float f = (float)this._tableControl.ITable[row, col, subCol];
                            // MinValue and NaN count as missing cells and are left out of the
                            // range.
                            if ((f != float.MinValue) && (!Single.IsNaN(f)))
                            {
                                if (f < minFloat)
                                    minFloat = f;
                                if (f > maxFloat)
                                    maxFloat = f;
                                hasValidFloat = true;
                            }
                        }
                        // No usable float leaves this column's Data without categories, so every
                        // row is later dropped.
                        if (!hasValidFloat)
                        {
                            return;
                        }
                        // The range is split into numPoints equal bins that are closed at the
                        // bottom and open at the top. Example: min 0, max 50 gives a step of 0.5,
                        // and the bins are [0,0.5), [0.5,1) and so on, up to [49.5,50]: the last
                        // bin ends at the maximum and includes it.
                        float avgTotalFloat = (maxFloat - minFloat);
                        float floatStep = avgTotalFloat / ((float)numPoints);

                        for (int i = 0; i < numPoints; i++)
                        {
                            DataColumn dataColumn = new DataColumn();
                            bool last = i == numPoints - 1;
                            dataColumn.Category = new Category(minFloat + (i * floatStep),
                                                                   last ? maxFloat : minFloat + ((i + 1) * floatStep), last);
                            dataarray[j].DataColumns.Add(dataColumn);
                        }
                        break;
                    case TableColumnType.INT:
                        // Distinct values are collected until 100 are found; reaching 100 distinct
                        // values switches to equal-width ranges instead.
                        Dictionary<Int32, Int32> dicInt = new Dictionary<Int32, Int32>();
                        foreach (Int32 row in _tableControl.DisplayRowOrder)
                        {
                            Int32 val = (Int32)this._tableControl.ITable[row, col, subCol];
                            if (val != Int32.MinValue)
                            {
                                if (!dicInt.ContainsKey(val))
                                {
                                    dicInt.Add(val, 0);
                                    if (dicInt.Count >= numPoints)
                                        break;
                                }
                            }
                        }
                        if (dicInt.Count < numPoints)
                        {
                            foreach (Int32 val in dicInt.Keys)
                            {
                                DataColumn dataColumn = new DataColumn();
                                dataColumn.Category = new Category(val);
                                dataarray[j].DataColumns.Add(dataColumn);
                            }
                        }
                        else
                        {
                            int minInt = int.MaxValue;
                            int maxInt = int.MinValue;
                            foreach (Int32 row in _tableControl.DisplayRowOrder)
                            {
                                Int32 val = (Int32)this._tableControl.ITable[row, col, subCol];
                                if (val != Int32.MinValue)
                                {
                                    if (val < minInt)
                                        minInt = val;
                                    if (val > maxInt)
                                        maxInt = val;
                                }
                            }
                            // The step is the range divided by 100, plus 1, which keeps the top
                            // bound past the maximum. Example: min 0, max 500 gives step 6 and
                            // bins [0,6), [6,12) through [594,600), so 500 falls inside [498,504).
                            int totalInt = maxInt - minInt;
                            float stepInt = (float)totalInt / (float)numPoints + 1;
                            for (int i = 0; i < numPoints; i++)
                            {
                                DataColumn dataColumn = new DataColumn();
                                dataColumn.Category = new Category(minInt + (int)(i * stepInt), minInt + (int)((i + 1) * stepInt));
                                dataarray[j].DataColumns.Add(dataColumn);
                            }
                        }
                        break;
                    case TableColumnType.STRING:
                        // Each distinct string becomes an exact-match category, in the order first
                        // seen, up to 100.
                        Dictionary<string, Int32> dicString = new Dictionary<string, Int32>();
                        foreach (Int32 row in _tableControl.DisplayRowOrder)
                        {
                            string val = (string)this._tableControl.ITable[row, col, subCol];
                            if (!dicString.ContainsKey(val))
                            {
                                dicString.Add(val, 0);
                                if (dicString.Count >= numPoints)
                                    break;
                            }
                        }
                        foreach (string val in dicString.Keys)
                        {
                            DataColumn dataColumn = new DataColumn();
                            dataColumn.Category = new Category(val);
                            dataarray[j].DataColumns.Add(dataColumn);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Worker body run by FormProgressWithThread. It builds the categories, routes each
        /// displayed row's value into them, then draws boxes or points and sets the Y range. Picker
        /// state is read through Invoke, and drawing ends in RedrawGraphs, which marshals to the UI
        /// thread.
        /// </summary>
        private void updatePlot(FormProgressWithThread fpwt, object[] args)
        {
            if (!AllValidEntries())
                return;

            AxisLabels axisLabels = baseGraphControl1.GraphXAxis;

            // Category names are drawn vertically and centred under each column position.
            axisLabels.Orientation = AxisLabels.AxisOrientation.VERT;
            axisLabels.LabelLocation = AxisLabels.AxisLabelLocation.MIDDLE;
            this.baseGraphControl1.DrawBoldYAxis = false;

            Data[] xAxisData = null;
            IColumn[] xaxis = null;

            getXAxisCategories(out xAxisData, out xaxis);
            axisLabels.reset();

            // With one group-by column its categories are plotted directly.
            Data data = xAxisData[0];

            // With two group-by columns, the cross product of both category lists becomes the
            // plotted columns. Each is named "first_second" and Category.Fits matches each of the
            // two cell values against its own part.
            if (xAxisData.Length > 1)
            {
                data = new Data();
                
                foreach (DataColumn dc in xAxisData[0].DataColumns)
                {
                    foreach (DataColumn dc2 in xAxisData[1].DataColumns)
                    {
                        DataColumn dc3 = new DataColumn();
                        dc3.Category = new Category(dc.Category, dc2.Category);
                        data.DataColumns.Add(dc3);
                    }
                }
            }

            // Labels are added in DataColumns order, so label k sits under column k, which is
            // drawn at x = k.
            foreach (DataColumn dc in data.DataColumns)
            {
                axisLabels.add(dc.Category.Name);
            }
            
            // The X range from -1 to the column count leaves one unit of margin on each side of
            // columns 0 through count-1.
            baseGraphControl1.MinX = -1;
            baseGraphControl1.MaxX = data.DataColumns.Count;
            
            foreach (DataColumn dc in data.DataColumns)
            {
                dc.Values.Clear();
                dc.Indices.Clear();
                dc.Labels.Clear();
            }

            // Optional tooltip column: it stays null, and labels stay empty, unless exactly one
            // label column is picked and, for a parent, a sub-column is chosen.
            IColumn colTT = null;
            List<Int32> colIndices = null;
            try
            {
                // A failing Invoke, e.g. while the form is being torn down, ends the rebuild
                // quietly.
                colIndices = (List<Int32>)Invoke(new ColumnPickerHandlerIndices(getColumnIndices), this.columnPickerLabels);
            }
            catch (Exception)
            {
                return;
            }
            if (colIndices.Count == 1)
            {
                int subCol = -1;
                if (this._tableControl.ITable.GetColumn(colIndices[0]).HasSubColumns)
                {
                    subCol = (int)Invoke(new ColumnPickerHandler(getSubColumnIndex), this.columnPickerLabels);
                    
                    if (subCol != -1)
                    {
                        colTT = this._tableControl.ITable.GetColumn(colIndices[0], subCol);
                    }
                }
                else
                {
                    colTT = this._tableControl.ITable.GetColumn(colIndices[0]);
                }
            }
            int pos = 0;
            int numRows = _tableControl.DisplayRowOrder.Length;
            // Progress is reported every tenth of the rows; the floor of 1 keeps the modulo valid
            // for fewer than ten rows.
            int interval = numRows / 10;
            if (interval < 1)
                interval = 1;

            
            // Null here means getXAxisCategories rejected the group-by choice, so nothing is
            // plotted; the axis labels were already reset.
            if (xaxis[0] == null)
            {
                return;
            }

            colIndices = (List<Int32>)Invoke(new ColumnPickerHandlerIndices(getColumnIndices), this.columnPickerYAxis);
                
            // you can only select 1
            if (colIndices.Count == 0)
            {
                return;
            }
                
            if (colIndices.Count > 1)
            {
                return;
            }

            // color holds the Values column index used for every cell read below.
            int color = colIndices[0];
            int subColumn = -1;
            string yaxisLabel = _tableControl.ITable.GetColumn(color).Name;
            if (_tableControl.ITable.GetColumn(color).HasSubColumns)
            {
                subColumn = (int)Invoke(new ColumnPickerHandler(getSubColumnIndex), columnPickerYAxis);
                if (subColumn == -1) return;
                yaxisLabel += "." + _tableControl.ITable.GetColumn(color, subColumn);
            }

            baseGraphControl1.YLabel = yaxisLabel;
            
            foreach (Int32 row in _tableControl.DisplayRowOrder)
            {
                pos++;
                // Checked on every row, so cancelling the progress dialog stops collection and
                // plots the rows gathered so far.
                if (fpwt.Abort)
                    break;
                // update the progress every 10%
                if (pos > 0 && interval > 0)
                {
                    if (pos % interval == 0 && numRows > 0)
                        fpwt.UpdateProgress((float)pos / (float)numRows, "Calculating...");
                }
                else if (numRows > 0)
                    fpwt.UpdateProgress((float)pos / (float)numRows, "Calculating...");

                object val = this._tableControl.ITable[row, color, subColumn];

                // label
                string tt = "";

                if (colTT != null)
                {
                    tt = _tableControl.ITable.GetDataStr(row, colTT.ColIndex, colTT.SubColIndex);
                }

                float fval = 0f;

                // Missing numbers are skipped: NaN or Single.MinValue for floats, and
                // Int32.MinValue for integers; UInt16 cells are widened to Int32 first.
                if (val is float)
                {
                    fval = (float)val;
                    if (Single.IsNaN(fval))
                        continue;
                    if (fval == Single.MinValue)
                        continue;
                }
                else if (val is Int32 || val is UInt16)
                {
                    fval = (Int32)Convert.ChangeType(val, typeof(Int32));
                    if (fval == Int32.MinValue)
                        continue;
                }

                // The group-by cells are read through the resolved IColumn's own ColIndex and
                // SubColIndex, so sub-columns are handled here too.
                object obj = this._tableControl.ITable[row, xaxis[0].ColIndex, xaxis[0].SubColIndex];
                object obj2 = null;
                if (xaxis.Length > 1)
                {
                     obj2 = this._tableControl.ITable[row, xaxis[1].ColIndex, xaxis[1].SubColIndex];
                }

                data.Process(obj, obj2, fval, row, tt);
            }
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            // The graph is emptied before rebuilding, so boxes or points from the previous plot do
            // not linger.
            _gps.clear();
            baseGraphControl1.properties.GraphObjects.Clear();
                
            bool showall = this.rbAllPoints.Checked;

            // The shared point set is added once and then filled; all points of category i share x
            // = i.
            if (showall)
                baseGraphControl1.AddObject(_gps);

            for (int i = 0; i < data.DataColumns.Count; i++)
            {
                for (int j = 0; j < data.DataColumns[i].Values.Count; j++)
                {
                    float yval = data.DataColumns[i].Values[j];
                    if (yval > maxY)
                        maxY = yval;
                    if (yval < minY)
                        minY = yval;
                    if (showall)
                    {
                        // Points are blue unless the row carries a marking, in which case the mark
                        // colour is used; the selection state is passed with each point.
                        Color pointColor = Color.Blue;
                        if (_tableControl.EventDispatcher != null &&
                            _tableControl.EventDispatcher.TheMarkings.GetMarkedRow(data.DataColumns[i].Indices[j]) != null)
                        {
                            RowMark marking = _tableControl.EventDispatcher.TheMarkings.GetMarkedRow(data.DataColumns[i].Indices[j]);
                            pointColor = marking.MarkColor;
                        }
                        _gps.AddPoint((float)i, yval, data.DataColumns[i].Labels[j], data.DataColumns[i].Indices[j],
                                      pointColor,
                                      _tableControl.IsSelected(data.DataColumns[i].Indices[j]));
                    }
                }
                if (!showall)
                {
                    // One box per category, built from that column's values with the same labels
                    // and row indices that points would carry.
                    GraphBoxPlot boxPlot = new GraphBoxPlot(baseGraphControl1, i, data.DataColumns[i].Values,
                                                              data.DataColumns[i].Labels,
                                                              data.DataColumns[i].Indices,
                                                              _tableControl);

                }
            }

            // The padding is a tenth of the Y range plus 0.1, so a single value still gets a
            // non-zero span. Example: values 10 to 20 give the axis 8.9 to 21.1. If no values were
            // collected, the Y axis keeps its previous range.
            if (minY <= maxY)
            {
                float extra = .1f + (maxY - minY) / 10f;
                baseGraphControl1.MinY = minY - extra;
                baseGraphControl1.MaxY = maxY + extra;
            }

            RedrawGraphs();

        }

        /// <summary>
        /// set size
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Growing the form by one pixel after loading changes its size, which makes it lay out
            // again at its final size.
            this.Size = new System.Drawing.Size(this.Width + 1, this.Height + 1);
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Removes the observers added in the constructor so the dispatcher stops calling a
            // closed form.
            this.TableControl.EventDispatcher.Remove(this);
            this.TableControl.EventDispatcher.Remove(this.baseGraphControl1);
            base.OnClosing(e);
        }
        public TableGraphControl BaseGraphControl { get { return baseGraphControl1; } }
        /// <summary>
        /// Setting the table also hands it to all three column pickers. Tables with more than 1000
        /// rows disable the all-points option, which is left in place if the table is later
        /// replaced.
        /// </summary>
        public TableControl TableControl
        {
            get { return _tableControl; }
            set
            {
                _tableControl = value;
                if (_tableControl.ITable.NumRows > 1000)
                    rbAllPoints.Enabled = false;
                columnPickerXAxis.TableControl = value;
                columnPickerYAxis.TableControl = value;
                columnPickerLabels.TableControl = value;

            }
        }

        /// <summary>
        /// Picker changes rebuild at once only while Instant Update is on; otherwise the Update
        /// button rebuilds.
        /// </summary>
        private void columnPicker_SelectedSubColumnIndexChanged(int index)
        {
            if (this.cbInstantUpdate.Checked)
                updatePlot();
        }
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            updatePlot();
        }
        /// <summary>
        /// The Update button is enabled exactly when instant updating is off.
        /// </summary>
        private void cbInstantUpdate_CheckedChanged(object sender, EventArgs e)
        {
            if (this.cbInstantUpdate.Checked)
            {
                this.buttonUpdate.Enabled = false;
            }
            else
            {
                this.buttonUpdate.Enabled = true;
            }
        }
        private void columnPicker_SelectedColumnIndicesChanged(List<Int32> indices)
        {
            if (this.cbInstantUpdate.Checked)
                updatePlot();
        }
        #region ITableEventObserver Members

        event ColumnOrderChangedHandler ITableEventObserver.ColOrderEvent
        {
            add { }
            remove { }
        }

        void ITableEventObserver.ColumnOrderChanged(ITableEventObserver originator, int[] newColumnOrder)
        {
        }

        void ITableEventObserver.MarkColorsChanged(ITableEventObserver originator, Hashtable markedRows, Hashtable markColors)
        {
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
        /// Categories and values are read in DisplayRowOrder, so a new row order triggers a
        /// rebuild; every other table event is ignored here.
        /// </summary>
        void ITableEventObserver.RowOrderChanged(ITableEventObserver originator, int[] newRowOrder)
        {
            updatePlot();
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

        void ITableEventObserver.SelectionStateChanged(ITableEventObserver originator, int[] selectedRowIndices)
        {
        }

        #endregion

        /// <summary>
        /// Refresh without rebuilding: each box plot redraws itself, and every point is recoloured
        /// from the current row markings, blue when unmarked. createReverseLookup runs first so
        /// setColorForIndexWithLookup can find points by table row index.
        /// </summary>
        public void Redraw()
        {
            foreach (object obj in baseGraphControl1.properties.GraphObjects)
            {
                if (obj is GraphBoxPlot)
                    (obj as GraphBoxPlot).Redraw();
            }
            _gps.createReverseLookup();
            for (int i = 0; i < _gps.points.Count; i++)
            {
                int index = _gps.GetIndex(i);
                Color pointColor = Color.Blue;
                if (_tableControl.EventDispatcher != null &&
                    _tableControl.EventDispatcher.TheMarkings.GetMarkedRow(index) != null)
                {
                    RowMark marking = _tableControl.EventDispatcher.TheMarkings.GetMarkedRow(index);
                    pointColor = marking.MarkColor;
                }
                _gps.setColorForIndexWithLookup(index, pointColor);
            }
            this.baseGraphControl1.Redraw();
        }

        private void rbBoxes_CheckedChanged(object sender, EventArgs e)
        {
            if (this.cbInstantUpdate.Checked)
                updatePlot();
        }

        private void baseGraphControl1_DrawBackground(Graphics g)
        {
        }

        private void columnPicker_SelectedColumnIndicesChanged()
        {
        }

        private void buttonSetManualBins_Click(object sender, EventArgs e)
        {
            // The dialog receives the form's bin holders; on OK the plot is rebuilt, and
            // getXAxisCategories reads them when Manual binning is on.
            BoxPlotBinForm form = new BoxPlotBinForm(_manualNumericBins, _manualDateBins);
            if (form.ShowDialog() == DialogResult.OK) updatePlot();
              
        }

        /// <summary>
        /// The "set..." button is usable only in Manual mode. The plot is rebuilt even when Instant
        /// Update is off, and because switching options raises CheckedChanged on both radio
        /// buttons, a switch calls this twice.
        /// </summary>
        private void handleEnables()
        {
            this.buttonSetManualBins.Enabled = this.rbManualBin.Checked;
            updatePlot();
        }

        private void rbManualBin_CheckedChanged(object sender, EventArgs e)
        {
            handleEnables();
        }

        private void rbAutoBin_CheckedChanged(object sender, EventArgs e)
        {
            handleEnables();
        }

    }
}
