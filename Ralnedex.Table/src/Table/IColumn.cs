/*
 * Describes one table column: its name, type, display width, number and date formatting, menu and
 * link flags, and a set of row indices marked invalid. A column may hold subcolumns, each taking
 * the parent's column index, its own position as subcolumn index, and a back link to the parent;
 * the parent's display width is then the sum of theirs. Serialize writes format version 7, while
 * Deserialize reads versions 1 through 7 and rejects anything newer. ToString gives a column with
 * subcolumns a shorter label built from a trailing number in its name.
 */
using System;
using System.Collections;
using System.IO;
using Ralnedex.InterOp.Common;
using System.Collections.Generic;

namespace Ralnedex.Table
{
    [ExcludeFromObfuscation]
    public class IColumn {
        protected TableColumnType _columnType;
        protected SortedType _sortedType;
        protected IColumn[] _subColumns;
        protected IColumn _parentColumn;

        /// <summary>
        /// -1 means unset; a top-level column keeps SubColIndex at -1, which the table accessors
        /// take as no subcolumn.
        /// </summary>
        protected int _colIndex = -1, _subcolIndex = -1;
        protected string _name = "";
        private string  _label = "";
        /// <summary>
        /// Values are stored as null; only the keys count.
        /// </summary>
        private Hashtable _invalidRowHash = new Hashtable(); //hashtable of row indices that are invalid

        protected int _numDecimalPlaces = 4;
        protected string _dateFormat = "G";
        protected int _displayWidth = 50;
        private bool _menuField = false;
        private bool _isLink = false;
        private bool _selected = false;
        private string[] _menuFieldEntries = new string[0];

        public IColumn() { }
        public IColumn(string name, TableColumnType type, int displayWidth, int colindex) {
            _name = name;
			_colIndex = colindex;
			_columnType = type;
            _displayWidth = displayWidth;
        }
       
        #region subcolumn code
        /// <summary>
        /// Appends by copying into a new array, then numbers the new subcolumns from the old count
        /// onward: with two existing subcolumns, three added ones get indices 2, 3 and 4. The
        /// parent's ColIndex is copied at this moment, so a later change to it does not reach them.
        /// An empty array still creates the subcolumn array, which makes HasSubColumns true.
        /// </summary>
        public void AddSubColumns(IColumn[] subcols) {
            if (_subColumns == null) _subColumns = new IColumn[0];
            IColumn[] origin = _subColumns;
			_subColumns = new IColumn[origin.Length + subcols.Length];
			for (int i = 0; i < origin.Length; i++) {
				_subColumns[i] = origin[i];
			}
			for (int i = 0; i < subcols.Length; i++) {
				_subColumns[i + origin.Length] = subcols[i];
			}
		    int index = origin.Length;
		    foreach (IColumn col in subcols)
		    {
		        col._subcolIndex = index++;
		        col._colIndex = ColIndex;
		        col._parentColumn = this;
		    }

        }



		/// <summary>
		/// Single-item form of AddSubColumns: the new subcolumn takes the old count as its index,
		/// so the first one gets 0.
		/// </summary>
		public void AddSubColumn(IColumn subcol)
		{
			if (_subColumns == null) _subColumns = new IColumn[0];
			IColumn[] origin = _subColumns;
			_subColumns = new IColumn[origin.Length + 1];
			for (int i = 0; i < origin.Length; i++)
			{
				_subColumns[i] = origin[i];
			}
			_subColumns[origin.Length] = subcol;
            subcol.SubColIndex = origin.Length;
		    subcol._parentColumn = this;
		    subcol._colIndex = ColIndex;
        }

        #endregion //end subcolumn code

        #region Properties

        public int ColIndex
        {
            get { return _colIndex; }
            set { _colIndex = value; }
        }

        public int SubColIndex
        {
            get { return _subcolIndex; }
            set { _subcolIndex = value; }
        }

        public IColumn ParentColumn {
            get { return _parentColumn; }
        }

        public IColumn[] SubColumns {
            get { return _subColumns; }
        }

        public bool HasSubColumns
        {
            // True once any add call has run, even one that added no subcolumns.
            get { return (_subColumns != null); }
        }

        /// <summary>
        /// The name of the column. This is what would appear in the column header of a display table.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        public string Label // Additional name info for display purposes only
        {
            get { return _label; }
            set { _label = value; }
        }

        public bool AtLeastOneRowInvalid()
        {
            return (_invalidRowHash.Count > 0);
        }

        public bool IsRowInvalid(int rowIndex)
        {
            return (_invalidRowHash.ContainsKey(rowIndex));
        }

        /// <summary>
        /// Works the same when repeated: marking an already invalid row or clearing a valid one
        /// changes nothing.
        /// </summary>
        public void SetRowInvalidState(int rowIndex, bool isinvalid)
        {
            if (isinvalid)
            {
                if (!_invalidRowHash.ContainsKey(rowIndex))
                    _invalidRowHash.Add(rowIndex, null);
            }
            else
            {
                if (_invalidRowHash.ContainsKey(rowIndex))
                    _invalidRowHash.Remove(rowIndex);
            }
        }

        public void SetInvalidStateForEntireColumn(int numrows, bool invalidstate)
        {
            // Replaces rather than clears the table, so a column sharing it through CopyParamsFrom
            // stops sharing; true marks rows 0 to numrows-1.
            _invalidRowHash = new Hashtable();
            if (invalidstate)
            {
                for (int i = 0; i < numrows; i++)
                    _invalidRowHash.Add(i, null);
            }

        }

        public int FloatDecimalPlaces
        {
            get { return _numDecimalPlaces; }
            set { _numDecimalPlaces = value; }
        }

        public string DateFormat
        {
            get { return _dateFormat; }
            set { _dateFormat = value; }
        }


        public TableColumnType Type {
            get { return _columnType; }
            protected set { _columnType = value; }
        }

        public string[] MenuFieldEntries // Used if the column is a string column and we want to force it to be one of several options
        {
            get { return _menuFieldEntries; }
            set { _menuFieldEntries = value;  }
        }

        public bool MenuField // Used to indicate whether this column should be converted to a pop-up menu if putative edit columns
        {
            get { return _menuField; }
            set { _menuField = value; }
        }

        public bool IsLink // Used to indicate whether this column should be converted to a link
        {
            get { return _isLink; }
            set { _isLink = value; }
        }


        public int DisplayWidth {
            get {
				// Recursive: a parent reports the sum of its subcolumns' widths and ignores its
				// own stored width, which the setter still changes.
				if (HasSubColumns) {
					int width =0;
					foreach (IColumn stc in SubColumns)
						width += stc.DisplayWidth;
					return width;
				} else 
				return _displayWidth;
			}//end getter     
            set { _displayWidth = value; }
        }

        public SortedType SortedType {
            get { return _sortedType; }
            set { _sortedType = value; }
        }
        public bool Selected {
            get { return _selected; }
            set { _selected = value; }
        }
        #endregion
        #region Work

        /// <summary>
        /// Writes the version, the date format (or "d" when null), width, decimal places, name, the
        /// invalid row count and indices, then the menu entry count and entries, in the order
        /// Deserialize reads for version 7. Column index, type, label and flags are not written.
        /// </summary>
        public virtual void Serialize(BinaryWriter bw, List<int> excludedRows)
        {
            bw.Write((int)7); // version
            
            // version 7  Add DateFormat
            if (_dateFormat == null)
                bw.Write("d");
                
            else
                bw.Write(_dateFormat);

            bw.Write(_displayWidth);
            bw.Write(_numDecimalPlaces);
            bw.Write(_name);
            // version 6
            bw.Write(_invalidRowHash.Count);
            foreach (int key in _invalidRowHash.Keys)
                bw.Write(key);

            // version 5 removed columCanBeInvalid
            //version 4 + MenuField
            bw.Write(_menuFieldEntries.Length);
            foreach (string entry in _menuFieldEntries)
                bw.Write(entry);    // version 4, add MenuField, MenuFieldEntries

        }
        /// <summary>
        /// Layouts by version: 1 also carries column index and type; 2 has only width and decimals;
        /// 3 and up add the name; 4 and 5 carry an obsolete flag, 6 and up the invalid rows; above
        /// 4 the menu entries follow, and above 6 the date format comes first. Fields missing from
        /// an older version keep their current values, except the invalid rows, which are cleared
        /// first.
        /// </summary>
        public virtual void Deserialize(BinaryReader br)
        {
            _invalidRowHash.Clear();
            int thisVersion = br.ReadInt32();
            if (thisVersion > 7)
                throw new Exception("Unrecognized SimpleTableColumn version");
            if (thisVersion > 6)
                _dateFormat = br.ReadString();
            if (thisVersion == 1)
            {
                _colIndex = br.ReadInt32();
                _columnType = (TableColumnType)br.ReadInt16();
                _displayWidth = br.ReadInt32();
                _name = br.ReadString();
                _numDecimalPlaces = br.ReadInt32();
            }
            else if (thisVersion == 2)
            {
                _displayWidth = br.ReadInt32();
                _numDecimalPlaces = br.ReadInt32();
            }
            else
            {
                _displayWidth = br.ReadInt32();
                _numDecimalPlaces = br.ReadInt32();
                _name = br.ReadString();
                if (thisVersion > 3)
                {
                    _invalidRowHash = new Hashtable();
                    if (thisVersion < 6)
                    {
                        br.ReadBoolean(); // obsolete columnCanBeInvalid flag
                    }
                    else
                    {
                        int n = br.ReadInt32();
                        _invalidRowHash.Clear();
                        for (int i = 0; i < n; i++)
                            _invalidRowHash.Add(br.ReadInt32(), null);
                    }
                }
            }
            if (thisVersion > 4)     // version 4, add MenuField,  MenuFieldEntries
            {
                int n = br.ReadInt32();
                _menuFieldEntries = new string[n];
                for (int i = 0; i < n; i++)
                    _menuFieldEntries[i] = br.ReadString();
            }
        }
 
        #endregion
        /// <summary>
        /// With subcolumns, Name "Intensity 3" and Label "Int" give "Int [3]". A single token, a
        /// non-digit last token or an empty Label returns Name, and a parse failure such as an
        /// empty or overflowing last token is caught and also returns Name.
        /// </summary>
        public override string ToString() {
            if (HasSubColumns) // Modifies name by truncating trailing number
            {               
                string[] tokens = Name.Split(' ');
                if (tokens.Length > 1)
                {
                    int colindex = 0;
                    try
                    {
                        for (int i = 0; i < tokens[tokens.Length - 1].Length; i++)
                        {
                            if (!Char.IsDigit(tokens[tokens.Length - 1], i))
                                return Name;
                        }
                        colindex = Int32.Parse(tokens[tokens.Length - 1]);
                        if (Label != null && Label.Length > 0)
                            return Label + " [" + colindex + "]";
                    }
                    catch { }
                }
            }
            return Name;
        }

        public void CopyParamsFrom(IColumn copycol) {
            // Shares the invalid row table by reference, so SetRowInvalidState on either column
            // affects both until one of them replaces it.
            _invalidRowHash = copycol._invalidRowHash;
            _displayWidth = copycol._displayWidth;
            _numDecimalPlaces = copycol._numDecimalPlaces;
        }

        /// <summary>
        /// Static, so one value is shared by every column; nothing in this class reads it.
        /// </summary>
        private static string _alternatePath = "";
        public static string AlternatePath {
            get { return _alternatePath; }
            set { _alternatePath = value; }
        }

    }
}
