using System.Drawing;

namespace Ralnedex.Table
{
	/// <summary>
	/// A named colour that rows can be marked with.
	/// </summary>
	public class RowMark
	{
		public string Name;
		public Color MarkColor;

		public RowMark(string name, Color markColor)
		{
			Name = name;
			MarkColor = markColor;
		}

		/// <summary>
		/// The mark list is searched by name (ArrayList.Contains and Remove with a mark name), so a
		/// mark equals the string of its name.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is string)
				return Name == (string)obj;
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
