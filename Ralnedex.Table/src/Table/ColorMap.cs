using System;

namespace Ralnedex.Table
{
	/// <summary>
	/// Builds colour palettes of a given number of entries.
	/// </summary>
	public class ColorMap
	{
		private int _size;

		public ColorMap(int size)
		{
			_size = size;
		}

		/// <summary>
		/// Blue through cyan, yellow and red. Each entry is alpha, red, green, blue (0..255).
		/// </summary>
		public int[,] Jet()
		{
			int[,] palette = new int[_size, 4];
			for (int i = 0; i < _size; i++)
			{
				float v = _size > 1 ? (float)i / (_size - 1) : 0f;
				palette[i, 0] = 255;
				palette[i, 1] = Channel(1.5f - Math.Abs(4f * v - 3f));
				palette[i, 2] = Channel(1.5f - Math.Abs(4f * v - 2f));
				palette[i, 3] = Channel(1.5f - Math.Abs(4f * v - 1f));
			}
			return palette;
		}

		private static int Channel(float f)
		{
			return (int)(Math.Max(0f, Math.Min(1f, f)) * 255f);
		}
	}
}
