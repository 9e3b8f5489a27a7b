using System.Collections;

namespace Ralnedex.Table
{
	/// <summary>
	/// Column that holds its own cell values, one per row.
	/// </summary>
	public class SimpleTableColumn : IColumn
	{
		private ArrayList _data = new ArrayList();

		public SimpleTableColumn(string name, TableColumnType type, int displayWidth, int colindex)
			: base(name, type, displayWidth, colindex)
		{
		}

		public ArrayList Data
		{
			get { return _data; }
		}
	}
}
