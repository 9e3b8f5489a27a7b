/*
 * Abstract base for tabular data held as an array of columns. Values are read through row and
 * column indexers that only understand SimpleTableColumn data, with a subcolumn index of -1
 * meaning the top-level column, and GetDataStr turns those values into display text by column
 * type. Column lookups, a column list flattened with subcolumns and a column count round it out,
 * while derived classes supply the row count.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Ralnedex.Table {

	#region DataTable/DataColumn Interface
	public abstract class ITable
	{
		protected IColumn[] _columns;
		/// <summary>
		/// Cleared by ClearHash and Dispose; nothing here adds to it.
		/// </summary>
		protected Hashtable _hash = new Hashtable();
	    public abstract int NumRows { get; }
	    public int VersionUpdateCounter { get; set; }

		public ITable()
		{
			_columns = null;
		}

		public ITable(IColumn[] columns) {
			_columns = columns;
		}

		/// <summary>
		/// Generic get data from table.  Assumes column is a SimpleTableColumn.. could change for database tables
		/// </summary>
		/// <param name="row">Row in column to get data from</param>
		/// <param name="col">column to access</param>
		/// <returns>data stored in row</returns>
		public virtual object this[int row, int col] {
			get {
				// Any other column type, or a row outside the data list, yields null rather than
				// an exception; a column index out of range still throws.
				IColumn colObj = _columns[col];
				if (colObj is SimpleTableColumn) {
					ArrayList al = ((SimpleTableColumn)colObj).Data;
					if (row >= 0 && row < al.Count)
						return al[row];
					else
						return null;
				}
				return null;
			}
		}


		public virtual void SetDataForMenuFieldCol(IColumn col, int row, string val) {

		}

		/// <summary>
		/// Afterwards NumCols reports 0, but AllColumns and GetColumn need the column array and
		/// throw on null.
		/// </summary>
		public void Dispose() {
			_hash.Clear();
			_columns = null;
		}


        /// <summary>
        /// Generic get data from table (includes access to subcolumns)
        /// </summary>
        /// <param name="row">Row in column to get data from</param>
        /// <param name="col">column to access</param>
        /// <returns>data stored in row</returns>

        public virtual object this[int row, int col, int subcol] {
			get {
				if (subcol == -1)
					return this[row, col];

				// A row at or past the data count, a column without subcolumns, or a subcolumn
				// that is not a SimpleTableColumn yields null.
				if (_columns[col].HasSubColumns) {
					if (_columns[col].SubColumns[subcol] is SimpleTableColumn) {
						SimpleTableColumn theCol = _columns[col].SubColumns[subcol] as SimpleTableColumn;
						if (theCol.Data.Count <= row)
							return null;
						else
							return theCol.Data[row];
					}
				}
				return null;
			}
		}

		public virtual object GetDataByCol(int row, int col, int subcol) {
			if (subcol == -1)
				return this[row, col];
			else
				return this[row, col, subcol];
		}

        /// <summary>
        /// Returns "" for a null value, for a column type without a case here, and for the MinValue
        /// of int, float or DateTime, which display as empty. Floats show up to five decimals:
        /// 3.14159265 gives "3.14159", 2.5 gives "2.5" and 4 gives "4".
        /// </summary>
        public virtual string GetDataStr(int rowIndex, int colIndex, int subcolIndex)
        {
            if (subcolIndex == -1)
                return GetDataStr(rowIndex, colIndex);
            IColumn column = GetColumn(colIndex).SubColumns[subcolIndex];
            string ret = "";
            object val = this[rowIndex, colIndex, subcolIndex];
            if (val != null)
            {
                switch (column.Type)
                {
                    case TableColumnType.STRING:
                        ret = (string)val;
                        if (ret == null)
                            ret = "";
                        break;
                    case TableColumnType.INT:
                        {
                            // Convert accepts any convertible boxed number here, unlike the
                            // unboxing cast in the two-argument overload, which needs a boxed int.
                            int ival = Convert.ToInt32(val);
                            if (ival != int.MinValue)
                                ret = ival.ToString();
                        } break;
                    case TableColumnType.FLOAT:
                        {
                            float ival = (float)val;
                            if (ival != float.MinValue)
                                ret = ival.ToString("0.#####");
                        }
                        break;
                    case TableColumnType.DATE:
                        {
                            DateTime d = (DateTime)val;
                            if (d != DateTime.MinValue)
                            {
                                // A null or empty DateFormat falls back to the culture's short
                                // date pattern.
                                if (column.DateFormat == null || column.DateFormat == "")
                                    ret = d.ToShortDateString();
                                else
                                    ret = d.ToString(column.DateFormat);
                            }
                        } break;
                }
            }
            return ret;
        }
	    

		public virtual string GetDataStr(int rowIndex, int colIndex) {

			IColumn column = GetColumn(colIndex);
            string ret = "";
			object val = this[rowIndex, colIndex];
			if (val != null) {
				switch (column.Type) {
					case TableColumnType.STRING:
						ret =(string)val;
						if(ret==null) ret = "";
						break;
					case TableColumnType.INT:
                        {
                            int ival = (int)val;
                            if (ival != int.MinValue)
                                ret = ival.ToString();
                        }
                        break;
                    case TableColumnType.FLOAT:
                        {
                            float ival = (float)val;
                            if (ival != float.MinValue)
                                ret = ival.ToString("0.#####");
                        }
                        break;
                    case TableColumnType.DATE:
                        {
                            DateTime d= (DateTime)val;
                            if (d != DateTime.MinValue)
                            {
                                if (column.DateFormat == null || column.DateFormat == "")
                                    ret = d.ToShortDateString();
                                else
                                    ret = d.ToString(column.DateFormat);
                            }
                        } break;
				}
			}

			return ret;
		}
		public int NumCols {
			get { 
				// Null columns, from the parameterless constructor or after Dispose, count as
				// zero.
				if (_columns == null) return 0;
				return _columns.Length; 
			}
		}

		/// <summary>
		/// returns all columns, including all defined columns and all subcolumns.  Subcolumns listed directly after each
		/// primary column
		/// </summary>
		public ArrayList AllColumns {
			get {
				ArrayList al = new ArrayList();
				// Columns A with subcolumns A0 and A1, then B, give A, A0, A1, B.
				foreach (IColumn col in _columns) {
					al.Add(col);
					if (col.HasSubColumns)
						al.AddRange(col.SubColumns);
				}
				return al;
			}
		}


		public IColumn GetColumn(int colIndex) {

			// Out-of-range indices give null instead of throwing.
			if (colIndex >= _columns.Length || colIndex < 0)
				return null;

			return _columns[colIndex];
		}

		public IColumn GetColumn(int colIndex, int subColIndex)
		{
			if (subColIndex == -1)
				return GetColumn(colIndex);

			IColumn theCol = GetColumn(colIndex);
			if (theCol == null)
				return null;
			// A column without subcolumns throws here, while an out-of-range subcolumn index fails
			// with the array's own exception.
			if (!theCol.HasSubColumns)
				throw new Exception("Error - attempt to access subcolumns of a column without subcolumns");
			return theCol.SubColumns[subColIndex];
		}


		public void ClearHash() {
			_hash.Clear();
		}

	}  // end class ITable

	#endregion
}
