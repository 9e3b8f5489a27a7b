using System.Drawing;

namespace Ralnedex.Table
{
	/// <summary>
	/// A band of values (or one discrete value) drawn in one colour on the scatter plot.
	/// </summary>
	public class DataRange
	{
		public float RangeStart;
		public float RangeEnd;
		public string DiscreteValue;
		public Color DisplayColor;
	}
}
