using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Ralnedex.Table;
using InterOp.Logic;
using InterOp.Logic.Utils;
using InterOp.Model;

namespace Ralnedex.InterOp
{
    /// <summary>
    /// Reorganizes table data for easy representation as a viewable/exportable table
    /// </summary>
    public class MetricsTable : ITable
    {
        /// <summary>
        /// Underlying data is a list of TableEntry objects
        /// </summary>
        public List<TableEntry> Data { get { return _data; } set { _data = value; } }

        /// <summary>
        /// Number of rows in the table, based on underlying data
        /// </summary>
        public override int NumRows { get { return _data.Count; } }
        /// <summary>
        /// Constructs table from MetricsModel paramaters; calls other methods to fill in table
        /// </summary>
        public void ConstructTable(RunMetrics runData, bool ralnedexUseOnly)
        {
            // Channel names must be set before ResetTable, which builds the per-channel sub-column
            // headers from them.
            _channels = runData.Run.Flowcell.ImageChannels;
            // The flags are indexed by ImagingTableColumnOrder position; GetImagingTable sets one
            // for each column that holds data.
            var filledColumns = new bool[Enum.GetNames(typeof (ImagingTableColumnOrder)).Length];
            IEnumerable<TableEntry> vals = ImagingLogic.GetImagingTable(runData, filledColumns);
            // Rows are sorted by tile, then lane, then cycle, so one tile's rows from every lane
            // stay together.
            _data = vals.OrderBy(o => o.Tile).ThenBy(o => o.Lane).ThenBy(o => o.Cycle).ToList();

            ResetTable(ralnedexUseOnly, filledColumns);
        }


        /// <summary>
        /// Constructs (or reconstructs) column settings array from input parameters
        /// </summary>
        /// <param name="ralnedexUseOnly">True if user is an Ralnedex employee</param>
        /// <param name="filledColumns">List of booleans indicating whether column has nonzero value in data</param>
        public void ResetTable(bool ralnedexUseOnly, bool[] filledColumns)
        {
            // Column order follows the enum declaration order. Each enum name must equal a
            // TableEntry property name, or GetProperty returns null and the attribute checks
            // throw.
            string[] names = Enum.GetNames(typeof (ImagingTableColumnOrder));
            // The next visible column index; hidden columns do not advance it, so indices stay
            // contiguous.
            int i = 0;
            var tempColumns = new List<IColumn>();     //temporary array to hold visible columns
            for (int nameIndex = 0; nameIndex < names.Length; ++nameIndex)
            {
                var columnName = names[nameIndex];
                PropertyInfo colValue = typeof (TableEntry).GetProperty(columnName);
                if (!ralnedexUseOnly && Attribute.IsDefined(colValue, typeof (RalnedexUseOnlyAttribute))) continue;
                if (!filledColumns[nameIndex]) continue;
                // The header is derived from the property name, and ConvertColumnNameToTableHeader
                // reverses these replacements to find the property again. Both must stay in step,
                // e.g. "PercentGreaterThanQ30" becomes "% > Q30" and then back.
                columnName = columnName.Replace("Percent", "%");
                columnName = columnName.Replace("GreaterThan", ">");
                columnName = columnName.Replace("KPermm2", "(k/mm2)");
                // A trailing K means thousands, e.g. "ClusterCountK" becomes "Cluster Count (k)".
                if (columnName[columnName.Length - 1] == 'K')
                    columnName = columnName.Substring(0, columnName.Length - 1) + " (k)";
                // A space goes before each capital letter to split camel case, and the leading
                // space this adds is removed below.
                columnName = Regex.Replace(columnName, "[A-Z]", " $0");
                if (columnName.Substring(0, 1) == " ")
                    columnName = columnName.Substring(1);
                tempColumns.Add(new IColumn(columnName, GetTableColumnType(typeof (TableEntry).GetProperty(names[nameIndex]).PropertyType), 80, i++));
                // Array properties get one sub-column per combination of label sets. Each
                // attribute multiplies the set, so channel then base gives 4 x 4 = 16 sub-columns
                // such as " A C".
                if (typeof (TableEntry).GetProperty(names[nameIndex]).PropertyType.IsArray)
                {
                    var subColValues = new List<string> {""};
                    if (Attribute.IsDefined(colValue, typeof (ChannelAttribute))) subColValues = subColValues.SelectMany(s => _channels, (s, channelValue) => s + " " + channelValue).ToList();
                    if (Attribute.IsDefined(colValue, typeof (BaseAttribute))) subColValues = subColValues.SelectMany(s => _bases, (s, baseValue) => s + " " + baseValue).ToList();
                    // NC is listed before the bases, so each prefix gives 5 labels: NC, A, C, G,
                    // T.
                    if (Attribute.IsDefined(colValue, typeof (BasePlusNCAttribute)))
                    {
                        var basePlusNcValues = new List<string>();
                        foreach (var s in subColValues)
                        {
                            basePlusNcValues.Add(s + " NC");
                            basePlusNcValues.AddRange(_bases.Select(baseValue => s + " " + baseValue));
                        }
                        subColValues = basePlusNcValues;
                    }
                    if (Attribute.IsDefined(colValue, typeof (AffineTransformAttribute))) subColValues = subColValues.SelectMany(s => _affineTransformElements, (s, affineTransformValue) => s + " " + affineTransformValue).ToList();
                    // Each subtile image is paired with each offset term: 4 images x 3 terms = 12
                    // labels per prefix, e.g. "NW Offset X".
                    if (Attribute.IsDefined(colValue, typeof (SubtileOffsetAttribute))) subColValues = subColValues.SelectMany(s => _subtileOffsetImages, (s, subtileImage) => new {s, subtileImage}).SelectMany(d => _subtileOffsetElements, (d, subtileOffsetTerm) => d.s + " " + d.subtileImage + " " + subtileOffsetTerm).ToList();
                    if (Attribute.IsDefined(colValue, typeof (ColorMatrixAttribute)))
                    {
                        // Recomputed from the current channels, since they change with each run's
                        // flowcell.
                        _colorMatrixElements = GetColorMatrixElements();
                        subColValues = subColValues.SelectMany(s => _colorMatrixElements, (s, colorMatrixValue) => s + " " + colorMatrixValue).ToList();
                    }
                    // i - 1 is the column just added above.
                    tempColumns[i - 1].AddSubColumns(subColValues.Select(subColValue => new IColumn(subColValue, GetTableColumnType(typeof (TableEntry).GetProperty(names[nameIndex]).PropertyType.GetElementType()), 80, 0)).ToArray());
                }
            }
            _columns = tempColumns.ToArray();
        }

        /// <summary>
        /// Get table column type from type of object in column (displays centered for int, float, bool)
        /// </summary>
        /// <param name="t">Type of object in column</param>
        /// <returns>Kind of data in column</returns>
        private TableColumnType GetTableColumnType(Type t)
        {
            switch (t.Name)
            {
                case "Int32":
                case "UInt16":
                    return TableColumnType.CenterInt32;
                case "Single":
                    return TableColumnType.CenterFloat;
                case "DateTime":
                    return TableColumnType.DateTime;
            }
            return t.IsArray ? TableColumnType.Array : TableColumnType.Others;
        }

        /// <summary>
        /// Get item at row, column and subcolumn number
        /// </summary>
        /// <param name="row">Row number at which to get object</param>
        /// <param name="col">Column number at which to get object</param>
        /// <param name="subcol">Subcolumn number for array-type entries</param>
        /// <returns>Item at row, col, subcol or null if the position is not valid</returns>
        public override object this[int row, int col, int subcol]
        {
            get
            {
                // Out-of-range rows fall through to the base indexer.
                if (row >= 0 && row < NumRows)
                {
                    var rowData = _data[row];
                    string colName = ConvertColumnNameToTableHeader(col);
                    object value = typeof(TableEntry).GetProperty(colName).GetValue(rowData);
                    // Array values are indexed by subcol; scalar values ignore it.
                    if(value != null && value.GetType().IsArray)
                    {
                        var arr = (Array) value;
                        return arr.GetValue(subcol);
                    }
                    return value;
                }
                return base[row, col];
            }
        }

        /// <summary>
        /// Get item at row and column number for non-array entries
        /// </summary>
        /// <param name="row">Row number at which to get object</param>
        /// <param name="col">Column number at which to get object</param>
        /// <returns>Item at row, col (or null if not valid position)</returns>
        public override object this[int row, int col]
        {
            get
            {
                if (row >= 0 && row < NumRows)
                {
                    var rowData = _data[row];
                    string colName = ConvertColumnNameToTableHeader(col);
                    object value = typeof(TableEntry).GetProperty(colName).GetValue(rowData);
                    // Array values fall through to the base indexer; reading them needs the
                    // sub-column overload.
                    if (value == null || !value.GetType().IsArray)
                    { return value; }
                }
                return base[row, col];
            }
        }
        /// <summary>
        /// Convert column number to the name of its property in the table entry
        /// </summary>
        /// <param name="col">Column number</param>
        /// <returns>Property name as a string</returns>
        private string ConvertColumnNameToTableHeader(int col)
        {
            string colName = _columns[col].Name;
            colName = colName.Replace("%", "Percent");
            colName = colName.Replace(">", "GreaterThan");
            // Spaces are removed before "(k)" is matched, since the header's " (k)" has a space in
            // front of it.
            colName = colName.Replace(" ", string.Empty);
            colName = colName.Replace("(k)", "K");
            colName = colName.Replace("(k/mm2)", "KPermm2");
            return colName;
        }
        /// <summary>
        /// Gets all possible cross talk terms (e.g. AT, CA, GT, TT,...) that are calculated by InterOp
        /// </summary>
        /// <returns>List of "from-to" channels</returns>
        private List<string> GetColorMatrixElements()
        {
            var tempColorMatrixElements = new List<string>();
            // The full matrix has numChannels squared entries, row-major: the uppercased source
            // channel followed by the target channel.
            int numChannels = _channels.Count;
            var canonColorMatrix = new string[numChannels * numChannels];
            int k = 0;
            foreach (var chan in _channels)
                foreach (var chan1 in _channels)
                    canonColorMatrix[k++] = chan.ToUpper() + chan1;
            // Only the cross-talk positions returned here are kept, so the label count equals the
            // number of returned indices.
            int[] colorMatrixXTalkIndices = ChannelUtils.GetColorMatrixCrossTalkElementIndices(_channels.ToArray());
            foreach (int colorMatrixIndex in colorMatrixXTalkIndices)
                tempColorMatrixElements.Add(canonColorMatrix[colorMatrixIndex]);
            return tempColorMatrixElements;
        }

        /// <summary>Data model for class</summary>
        List<TableEntry> _data = new List<TableEntry>();

        /// <summary>Reagent channels for flowcell channel and base information</summary>
        List<string> _channels = new List<string> { "A", "C", "G", "T" };            
        /// <summary>List of base/nucleotide/DNA acid sequences that are calculated by InterOp</summary>
        readonly List<string> _bases = new List<string> { "A", "C", "G", "T" };
        /// <summary>List of affine transformation elements that are calculated by InterOp</summary>
        readonly List<string> _affineTransformElements = new List<string> { "Translation X", "Translation Y", "Magnification X", "Magnification Y", "Shear XY", "Shear YX" };
        /// <summary>List of names of the different subtile images inside a HiSeqX tile</summary>
        readonly List<string> _subtileOffsetImages = new List<string> { "NW", "NE", "SW", "SE" };
        /// <summary>List of names of the different subtile offset values inside a HiSeqX subtile</summary>
        readonly List<string> _subtileOffsetElements = new List<string> { "Offset X", "Offset Y", "Score" };
        /// <summary>List of cross talk terms (e.g. AT, CA, GT, TT,...) that are calculated by InterOp</summary>
        List<string> _colorMatrixElements = new List<string>();
    }
}
