using System;
using System.Text.RegularExpressions;
using InterOp.Logic;
using System.Collections.Generic;
using System.Linq;
using InterOp.Model;
using Ralnedex.Table;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    ///     Implements the <see cref="ITable" /> interface for the <see cref="RunMetrics" />
    /// </summary>
    public class RunIssuesTable : ITable
    {
        private bool _fiveDigitTileNames;
        /// <summary>
        ///     Logical table of data
        /// </summary>
        public List<RunIssues> Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        ///     Number of rows
        /// </summary>
        public override int NumRows
        {
            get { return _data.Count; }
        }

        private bool[] _feasibleIssues;

        private List<RunIssues> _data = new List<RunIssues>();

        /// <summary>
        ///     This constructs a table of data from the RunMetrics object Uses the Ralnedex.Table.ITable interface
        /// </summary>
        /// <param name="runData"><see cref="RunMetrics" /></param>
        public void ConstructTable(RunMetrics runData, out bool[] feasibleIssues)
        {
            // Fills _feasibleIssues as a side effect; ResetTable and the indexer both rely on it,
            // so this must run before ResetTable.
            var _unsortedTableEntries = RunIssueLogic.GetRunIssues(runData, out _feasibleIssues);
            _fiveDigitTileNames = runData.Run.Flowcell.TileNamingMethod == global::InterOp.Model.Enums.TileNamingMethod.FiveDigit;
            // Rows are ordered by tile first, then lane, then cycle.
            _data = _unsortedTableEntries.OrderBy(o => o.Tile).ThenBy(o => o.Lane).ThenBy(o => o.Cycle).ToList();

            ResetTable();
            feasibleIssues = _feasibleIssues;
        }

        /// <summary>
        ///     Resets column order for when there is more( or less) metric data from Run or image analysis Lane stats
        /// </summary>
        public void ResetTable()
        {
            var names = Enum.GetNames(typeof(global::InterOp.Model.IssueColumnOrder));
            var i = 0;
            var columns = new List<IColumn>();
            columns.Add(new IColumn("Lane", TableColumnType.Int, 80, i++));
            columns.Add(new IColumn("Tile", TableColumnType.Int, 80, i++));
            columns.Add(new IColumn("Cycle", TableColumnType.Int, 80, i++));
            for (int j = 0; j < names.Length; j++)
            {
                // Assumes _feasibleIssues has at least as many entries as IssueColumnOrder has
                // names, in the same order, since index j is used for both.
                if (_feasibleIssues[j])
                {
                    string name = names[j];
                    name = name.Replace("Percent", "%");
                    name = name.Replace("GreaterThan", ">");
                    name = name.Replace("KPermm2", "(k/mm2)");
                    // A trailing 'K' marks a count in thousands and becomes " (k)"; this runs
                    // after the KPermm2 replacement so that suffix is already gone and is not
                    // caught here.
                    if (name[name.Length - 1] == 'K') // able to differentiate between tile numbers and counts over k
                    {
                        name = name.Substring(0, name.Length - 1) + " (k)";
                    }
                    // split the name up with spaces at the capital characters
                    name = Regex.Replace(name, "[A-Z]", " $0");

                    // The regex adds a leading space when the name starts with a capital; names
                    // starting with a symbol such as "%" keep no leading space.
                    if (name.Substring(0, 1) == " ") // remove the space at index 0
                    {
                        name = name.Substring(1);
                    }
                    columns.Add(new IColumn(name, TableColumnType.Object, 80, i++));
                }
            }
            columns.Add(new IColumn("Surface", TableColumnType.Int, 80, i++));
            columns.Add(new IColumn("Swath", TableColumnType.Int, 80, i++));
            // Section is only shown for five-digit tile names; the indexer uses the same flag to
            // place Tile Number.
            if (_fiveDigitTileNames)
                columns.Add(new IColumn("Section", TableColumnType.Int, 80, i++));
            // Last column, so the counter is not advanced.
            columns.Add(new IColumn("Tile Number", TableColumnType.Int, 80, i));
            _columns = columns.ToArray();
        }

        private string ConvertColumnNameToTableHeader(int col)
        {
            // Reverses the display renaming in ResetTable; the replacements must stay the inverse
            // of those, and "(k)" is restored before "(k/mm2)" is tried.
            string colName = _columns[col].Name;
            colName = colName.Replace("%", "Percent");
            colName = colName.Replace(">", "GreaterThan");
            colName = colName.Replace(" ", string.Empty);
            colName = colName.Replace("(k)", "K");
            colName = colName.Replace("(k/mm2)", "KPermm2");
            return colName;
        }
        /// <summary>
        ///     Get value item from table located at the row and the column
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public override object this[int row, int col]
        {
            get
            {
                if (row >= 0 && row < NumRows)
                {

                    // Recounted on every cell read so that column positions always match the last
                    // ResetTable call.
                    int feasibleColumns = _feasibleIssues.Count(value => value);
                    var rowData = _data[row];

                    switch (col)
                    {
                        case 0: return rowData.Lane;
                        case 1: return rowData.Tile;
                        case 2: return rowData.Cycle;
                        default:

                            // Issue columns sit between the three fixed columns and the trailing
                            // ones, so trailing indexes shift with the count of feasible issues.
                            // With 4 feasible issues, Surface is column 7, Swath 8, and Section 9
                            // only for five-digit tile names, which pushes Tile Number from 9 to
                            // 10.
                            if (col == feasibleColumns + 3) return rowData.Surface;
                            if (col == feasibleColumns + 4) return rowData.Swath;
                            if (col == feasibleColumns + 5 && _fiveDigitTileNames) return rowData.Section;
                            if (col == feasibleColumns + 5 && !_fiveDigitTileNames || col == feasibleColumns + 6 && _fiveDigitTileNames) return rowData.TileNumber;
                            string columnHeader = ConvertColumnNameToTableHeader(col);
                            // The header is turned back into an enum member name by reversing the
                            // display renaming, so display names must round-trip; Enum.Parse
                            // throws if a renamed header no longer matches an IssueColumnOrder
                            // member.
                            return rowData.Issues[(int)Enum.Parse(typeof(global::InterOp.Model.IssueColumnOrder),columnHeader)].ToString();
                    }
                }
                return base[row, col];
            }
        }
        
    }
#if OLDER_METRICS_TABLE // older copy of Ralnedex.InterOp.MetricsTable, which is the one built
    /// <summary>
    ///     Implements the <see cref="ITable" /> interface for the <see cref="RunMetrics" />
    /// </summary>
    public class MetricsTable : ITable
    {
        /// <summary>
        ///     Logical table of data
        /// </summary>
        public List<TableEntry> Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        ///     Number of rows
        /// </summary>
        public override int NumRows
        {
            get { return _data.Count; }
        }

        private List<TableEntry> _data = new List<TableEntry>();

        private List<string> _channels = new List<string>() {"A", "C", "G", "T"};
        private readonly List<string> _bases = new List<string>() {"A", "C", "G", "T"};
        private readonly List<string> _affineTransformElements = new List<string>{"Translation X", "Translation Y","Magnification X","Magnification Y", "Shear XY","Shear YX"};
        private readonly List<string> _subtileOffsetImages = new List<string>{"NW", "NE", "SW", "SE"};
        private readonly List<string> _subtileOffsetElements = new List<string>() { "Offset X", "Offset Y", "Score" };

        private List<string> _colorMatrixElements = new List<string>();

        /// <summary>
        ///     This constructs a table of data from the RunMetrics object Uses the Ralnedex.Table.ITable interface
        /// </summary>
        /// <param name="runData"><see cref="RunMetrics" /></param>
        public void ConstructTable(RunMetrics runData, bool ralnedexUseOnly)
        {
            // Channel names come from the flowcell, so channel sub-columns and colour-matrix
            // elements follow the run rather than the A/C/G/T default.
            this._channels = runData.Run.Flowcell.ImageChannels;
            // One flag per ImagingTableColumnOrder member, set by GetImagingTable for columns that
            // hold data; indexed the same way in ResetTable.
            var filledColumns = new bool[Enum.GetNames(typeof(ImagingTableColumnOrder)).Length];

            var _unsortedTableEntries = ImagingLogic.GetImagingTable(runData, filledColumns);
            this._data = _unsortedTableEntries.OrderBy(o => o.Tile).ThenBy(o => o.Lane).ThenBy(o => o.Cycle).ToList();

            this.ResetTable(ralnedexUseOnly, filledColumns);
        }

        /// <summary>
        ///     Resets column order for when there is more( or less) metric data from Run or image analysis Lane stats
        /// </summary>
        public void ResetTable( bool ralnedexUseOnly, bool[] filledColumns)
        {

            var names = Enum.GetNames(typeof(ImagingTableColumnOrder));
            var i = 0;
            var columns = new List<IColumn>();
            for (int nameIndex = 0; nameIndex < names.Length; nameIndex++)
            {
                var name = names[nameIndex];
                // Enum member names must equal TableEntry property names; a mismatch gives a null
                // property and the attribute check fails.
                var prop = typeof(TableEntry).GetProperty(name);
                // Properties marked RalnedexUseOnly are hidden unless ralnedexUseOnly is set.
                if (ralnedexUseOnly || !Attribute.IsDefined(prop, typeof(RalnedexUseOnlyAttribute)))
                {
                    if (filledColumns[nameIndex])
                    {
                        var tempName = name;
                        tempName = tempName.Replace("Percent", "%");
                        // Here "GreaterThan" becomes ">=", unlike ">" in the run issue table;
                        // ConvertColumnNameToTableHeader in this class reverses ">=".
                        tempName = tempName.Replace("GreaterThan", ">=");
                        tempName = tempName.Replace("KPermm2", "(k/mm2)");

                        if (tempName[tempName.Length - 1] == 'K') //able to differentiate between tile numbers and counts over k
                        {
                            tempName = tempName.Substring(0, tempName.Length - 1) + " (k)";
                        }
                        // split the name up with spaces at the capital characters
                        tempName = Regex.Replace(tempName, "[A-Z]", " $0");

                        if (tempName.Substring(0, 1) == " ") // remove the space at index 0
                            tempName = tempName.Substring(1);
                        columns.Add(new IColumn(tempName, GetTableColumnType(typeof(TableEntry).GetProperty(names[nameIndex]).PropertyType), 80, i++));

                        // Array properties get one sub-column per element; the prefix list is the
                        // cross product of each attribute's labels, in the order checked below.
                        if (typeof(TableEntry).GetProperty(names[nameIndex]).PropertyType.IsArray)
                        {
                            var prefix = new List<string>() { "" };
                            if (Attribute.IsDefined(prop, typeof(ChannelAttribute)))
                                prefix = prefix.SelectMany(s => _channels, (s, channelValue) => s + " " + channelValue).ToList();
                            if (Attribute.IsDefined(prop, typeof(BaseAttribute)))
                                prefix = prefix.SelectMany(s => _bases, (s, baseValue) => s + " " + baseValue).ToList();
                            if (Attribute.IsDefined(prop, typeof(AffineTransformAttribute)))
                                prefix = prefix.SelectMany(s => _affineTransformElements, (s, affineTransformValue) => s + " " + affineTransformValue).ToList();
                            // Each of the four sub-tile images gets three terms, giving 12
                            // sub-columns such as " NW Offset X".
                            if (Attribute.IsDefined(prop, typeof(SubtileOffsetAttribute)))
                                prefix = prefix.SelectMany(s => _subtileOffsetImages, (s, subtileImage) => new { s, subtileImage }).SelectMany(a => _subtileOffsetElements, (a, subtileOffsetTerm) => a.s + " " + a.subtileImage + " " + subtileOffsetTerm).ToList();
                            if (Attribute.IsDefined(prop, typeof(ColorMatrixAttribute)))
                            {
                                // Rebuilt from the current channels each time, since the channel
                                // list can change between runs.
                                _colorMatrixElements = this.GetColorMatrixElements();
                                prefix = prefix.SelectMany(s => _colorMatrixElements,(s,colorMatrixValue) => s + " " + colorMatrixValue).ToList();
                            }
                            // Sub-column labels begin with a space from the initial empty prefix.
                            columns[(columns.Count) - 1].AddSubColumns(prefix.Select(subColValue => new IColumn(subColValue, GetTableColumnType(typeof(TableEntry).GetProperty(names[nameIndex]).PropertyType.GetElementType()), 80, 0)).ToArray());
                        }
                    }

                }
            }
            _columns = columns.ToArray();
        }

        private TableColumnType GetTableColumnType(Type t)
        {
            // Matches on the type name only; any other type, other than arrays, is shown as a
            // plain object.
            switch(t.Name)
            {
                case "Int32":
                case "UInt16":
                    return TableColumnType.Int;
                case "Single":
                    return TableColumnType.Double;
                case "DateTime":
                    return TableColumnType.DateTime;
            }
            if (t.IsArray)
                return TableColumnType.Array;
            return TableColumnType.Object;
        }

        public override object this[int row, int col, int subcol]
        {
            get
            {
                if (row >= 0 && row < NumRows)
                {
                    TableEntry entry = _data[row];
                    string columnName = this.ConvertColumnNameToTableHeader(col);
                    var property = typeof(TableEntry).GetProperty(columnName);
                    var value = property.GetValue(entry);
                    // Scalar properties return their value directly and the sub-column index is
                    // ignored.
                    if (value == null || !value.GetType().IsArray)
                        return value;

                    var array = (Array)value;
                    // Throws if subcol is beyond the array length, so the array must have as many
                    // elements as the sub-column labels.
                    return array.GetValue(subcol);
                }
                return base[row, col];
            }
        }
        /// <summary>
        ///     Get value item from table located at the row and the column
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public override object this[int row, int col]
        {
            get
            {
                if (row >= 0 && row < NumRows)
                {
                    TableEntry entry = _data[row];                 
                    string columnName = this.ConvertColumnNameToTableHeader(col);
                    var property = typeof(TableEntry).GetProperty(columnName);
                    var value = property.GetValue(entry);
                    // Array values are not returned here; they go through the base indexer and are
                    // read per sub-column instead.
                    if (value == null || !value.GetType().IsArray)
                        return value;
                }
                return base[row, col];
            }
        }
        
        private string ConvertColumnNameToTableHeader(int col)
        {
            string colName = _columns[col].Name;
            colName = colName.Replace("%", "Percent");
            colName = colName.Replace(">=", "GreaterThan");
            colName = colName.Replace(" ", string.Empty);
            colName = colName.Replace("(k)", "K");
            colName = colName.Replace("(k/mm2)", "KPermm2");
            return colName;
        }

        /// <summary>
        /// Builds labels for every channel pair as upper-cased first channel plus second channel,
        /// then keeps only the cross-talk entries. With 2 channels the buffer holds 4 labels at
        /// indices 0 to 3.
        /// </summary>
        private List<string> GetColorMatrixElements()
        {
            var output = new List<string>();
            int N = this._channels.Count;
            var buffer = new string[N * N];
            var i = 0;
            foreach (var channel0 in _channels)
                foreach (var channel1 in _channels)
                    buffer[i++] = channel0.ToUpper() + channel1;
            var indices = global::InterOp.Logic.Utils.ChannelUtils.GetColorMatrixCrossTalkElementIndices(this._channels.ToArray());
            foreach (var index in indices)
                output.Add(buffer[index]);
            return output;
        }

        
    }
#endif
}
