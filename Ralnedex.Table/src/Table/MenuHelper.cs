/*
 * Measures and paints one menu item with the Graphics and optional image list it was given.
 * DrawBackground fills the whole bounds, so it goes before DrawSeperator or DrawMenu, which paint
 * over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralnedex.Table
{
	/// <summary>
	/// Measures and draws an owner-drawn menu item: a background, an optional image from the
	/// image list, and the item's text.
	/// </summary>
	public class MenuHelper
	{
		private const int ImageMargin = 20;
		private MenuItem _item;
		private Graphics _graphics;
		private ImageList _images;

		public MenuHelper(MenuItem item, Graphics graphics, ImageList images)
		{
			_item = item;
			_graphics = graphics;
			_images = images;
		}

		public bool IsSeperator()
		{
			return _item.Text == "-";
		}

		public int CalcHeight()
		{
			if (IsSeperator())
				return 8;
			// Separators are 8 pixels high; other items take the text height plus 4, never less
			// than the system menu height.
			return Math.Max(SystemInformation.MenuHeight, (int)_graphics.MeasureString(_item.Text, SystemInformation.MenuFont).Height + 4);
		}

		public int CalcWidth()
		{
			// The 20-pixel margin holds the image; the text and the separator line both start
			// after it, so they line up.
			return ImageMargin + (int)_graphics.MeasureString(_item.Text, SystemInformation.MenuFont).Width + 8;
		}

		public void DrawBackground(Rectangle bounds, bool selected, Brush brush)
		{
			_graphics.FillRectangle(brush, bounds);
			if (selected)
				_graphics.DrawRectangle(SystemPens.Highlight, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
		}

		public void DrawSeperator(Rectangle bounds)
		{
			int y = bounds.Y + bounds.Height / 2;
			_graphics.DrawLine(SystemPens.ControlDark, bounds.X + ImageMargin, y, bounds.Right, y);
		}

		public void DrawMenu(Rectangle bounds, bool selected, int imageIndex, Brush brush)
		{
			// The image is drawn only for an index inside a non-null list, and it is centred
			// vertically in the bounds.
			if (_images != null && imageIndex >= 0 && imageIndex < _images.Images.Count)
				_graphics.DrawImage(_images.Images[imageIndex], bounds.X + 2, bounds.Y + (bounds.Height - _images.ImageSize.Height) / 2);
			if (_item.Checked)
				_graphics.DrawString("\u2713", SystemInformation.MenuFont, SystemBrushes.MenuText, bounds.X + 2, bounds.Y + 2);
			Brush textBrush = _item.Enabled ? SystemBrushes.MenuText : SystemBrushes.GrayText;
			_graphics.DrawString(_item.Text, SystemInformation.MenuFont, textBrush, bounds.X + ImageMargin, bounds.Y + 2);
		}
	}
}
