/*
 * Keeps a list of x-axis label strings and places them under a graph control, one label per
 * whole-number x value. Callers fill the list with setXAxisLabels, addXAxisLabels or add, call
 * calculate, and then call draw. calculate reads the control's visible x range and picks a font
 * size small enough for the longest visible label, working down in half-point steps. It also sets
 * a pixel position for each visible label. draw uses that font with the shared orientation and
 * alignment.
 */
#region -- using --

using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
#endregion



namespace Ralnedex.Plotting
{



	/// <summary>
	/// Summary description for AxisLabels.
	/// </summary>
	public class AxisLabels
	{
        private BaseGraphControl baseGraphControl_;

        public AxisLabels(BaseGraphControl s)
        {
            this.baseGraphControl_ = s;
        }

        public enum AxisOrientation
        {
            VERTICAL = 0,
            HORIZONTAL,
            /// <summary>
            /// VERT has the same value, 0, as VERTICAL, so either name selects vertical text.
            /// </summary>
            VERT = VERTICAL
        };

        public enum AxisLabelLocation
        {
            LEFTFLUSH = 0,
            CENTER,
            RIGHTFLUSH,
            /// <summary>
            /// MIDDLE has the same value as CENTER.
            /// </summary>
            MIDDLE = CENTER
        }

        /// <summary>
        /// One label string and its pixel position; X and Y are written by calculate, and draw
        /// reads the parent's current orientation and alignment each time it runs.
        /// </summary>
        class AxisElement
        {
            public string            label;
            public double            X,Y;
            AxisLabels  axisLabel;
            
            
            public AxisElement(string l, AxisLabels s)
            {
                this.label = l;
                this.axisLabel = s;
            }
            public void draw(Graphics g,System.Drawing.Font font)
            {
                StringFormat verticalFormat = new StringFormat();
                verticalFormat.FormatFlags = StringFormatFlags.DirectionVertical;
                // In horizontal mode LabelLocation sets the alignment: LEFTFLUSH is Near, CENTER
                // is Center and RIGHTFLUSH is Far. Otherwise the text is drawn top to bottom with
                // DirectionVertical at (X, Y).
                if (this.axisLabel.orientation_ == AxisLabels.AxisOrientation.HORIZONTAL)
                {
                    
                    StringFormat horFormat = new StringFormat();
                    switch (this.axisLabel.LabelLocation)
                    {
                        case AxisLabelLocation.LEFTFLUSH:
                            horFormat.Alignment = StringAlignment.Near;
                        break;
                        case AxisLabelLocation.CENTER:
                            horFormat.Alignment = StringAlignment.Center;
                        break;
                        case AxisLabelLocation.RIGHTFLUSH:
                            horFormat.Alignment = StringAlignment.Far;
                        break;
                    }
                    g.DrawString(label, font, Brushes.Black, (float)X, (float)Y, horFormat);
                }
                else
                {
                    switch (this.axisLabel.Orientation)
                    {
                        case AxisOrientation.VERTICAL:
                        g.DrawString(label, font, Brushes.Black, (float)(X), (float)Y,verticalFormat);
                        break;
                    }
                }
            }
        };
		
       
		private  Font          defaultFont_ = new Font("Microsoft Sans Serif",20);
       
		
		/// <summary>
		/// Holds AxisElement objects; a label's index in this list is the x value that calculate
		/// places it at.
		/// </summary>
		private ArrayList      axisElements_ = new ArrayList();  
       
        
        public Font LegendFont
		{
			get {return defaultFont_;}
			set {defaultFont_ = value;}
		}
        private Font          font_ = new Font("Microsoft Sans Serif", 20);

		public AxisOrientation Orientation
		{
			get {return orientation_;}
			set {orientation_ = value;}
		}
		public AxisLabelLocation LabelLocation
		{
			get {return label_orientation_;}
			set {label_orientation_ = value;}
		}
		

		/// <summary>
		/// Draws every element with font_, including those parked off-screen, at the positions from
		/// the last calculate call.
		/// </summary>
		public virtual void draw(Graphics g)
		{
            
			IEnumerator iEnum = this.axisElements_.GetEnumerator();
			while (iEnum.MoveNext())
			{
				AxisElement e = iEnum.Current as AxisElement;
				e.draw(g,font_);
			}
		}
		
		public virtual void calculate()
		{
			if (axisElements_ == null)
			{
				return;
			}
			if (axisElements_.Count == 0)
			{
				return;
			}
			if (font_ != null)
			{
				font_.Dispose();
			}
			// Each call starts again from a 12-point generic sans-serif font, so an earlier shrink
			// does not carry over.
			font_ = new Font(FontFamily.GenericSansSerif, 12);
            // The visible index range is MinX and MaxX rounded down, then limited to 0..Count. For
            // example, MinX -0.5 and MaxX 7.8 with 5 labels give minIndx -1, raised to 0, and
            // maxIndx 7, lowered to 5.
            int minIndx = (int)Math.Floor(baseGraphControl_.MinX);
            int maxIndx = (int)Math.Floor(baseGraphControl_.MaxX);
            if (maxIndx > axisElements_.Count)
            {
                maxIndx = axisElements_.Count;
            }
            if (minIndx < 0)
            {
                minIndx = 0;
            }
			Graphics g = Graphics.FromHwnd(this.baseGraphControl_.Handle);

            // find which label has maximum width
            string maxXLabel = "A";
            // Picks the longest trimmed visible label by character count. Starting from "A" means
            // at least one character is always measured.
            for (int i = minIndx; i < maxIndx; i++)
            {
                AxisElement e = axisElements_[i] as AxisElement;
                string xAxisTemp = e.label.Trim();
                 if (xAxisTemp.Length > maxXLabel.Length)
                 {
                    maxXLabel = xAxisTemp;
                 }
            }
            SizeF sz = g.MeasureString(maxXLabel, font_);

            //calculate width of a cluster
            double width = Math.Abs(this.baseGraphControl_.XToPixel(1) - this.baseGraphControl_.XToPixel(0))+1;

            // fntTemp is the font being shrunk; font_ is replaced only after the loop, and only if
            // fntTemp ended up smaller.
            Font fntTemp = new Font(font_.FontFamily, font_.Size);
            if (this.orientation_ == AxisOrientation.HORIZONTAL)
            {
                // Drops 0.5 point per pass until the label's width fits one x unit's pixel span
                // plus 1. For example, a label that measures 80 px at 12 pt against a 60 px span
                // is tried at 11.5, 11 and so on. If the next size would be 0.1 or less, the loop
                // settles on 0.5 pt and stops.
                while (sz.Width > width)
                {
                    float fsz = fntTemp.Size;
                    fsz = fsz - (float)0.5;
                    if (fsz <= 0.1)
                    {
                        fntTemp = new Font(font_.FontFamily, (float)0.5);
                        sz = g.MeasureString(maxXLabel, fntTemp);
                        break; ;
                    }
                    if (fntTemp != null)
                    {
                        fntTemp.Dispose();
                    }
                    fntTemp = new Font(font_.FontFamily, fsz);
                    sz = g.MeasureString(maxXLabel, fntTemp);
                }
            }
            else if (this.orientation_ == AxisOrientation.VERTICAL)
            {
                // Vertical text runs downward, so the line height must fit one x unit's span and
                // the string length must fit within the bottom padding.
                while (sz.Height > width || sz.Width > this.baseGraphControl_.GetBottomPadding())
                {
                    float fsz = fntTemp.Size;
                    fsz = fsz - (float)0.5;
                    if (fsz <= 0.1)
                    {
                        if (fntTemp != null)
                        {
                            fntTemp.Dispose();
                        }
                        fntTemp = new Font(font_.FontFamily, (float)(0.5));
                        sz = g.MeasureString(maxXLabel, fntTemp);
                        break;
                    }
                    if (fntTemp != null)
                    {
                        fntTemp.Dispose();
                    }
                    fntTemp = new Font(font_.FontFamily, fsz);
                    sz = g.MeasureString( maxXLabel, fntTemp);
                }
            }
           
            g.Dispose();
            // Adopts the shrunk size only when it is smaller than the starting 12 points.
            if (fntTemp.Size < font_.Size)
            {
                if (this.font_ != null)
                {
                   this.font_.Dispose();
                }
                this.font_ = new Font(font_.FontFamily, fntTemp.Size);
            }
            // Moves every label to -15000, -15000 so labels outside the visible range are drawn
            // off-screen.
            for (int i = 0; i < axisElements_.Count; i++)
			{
					AxisElement e = axisElements_[i] as AxisElement;
					e.X = -15000;
					e.Y = -15000;
			}
			// The upper bound is inclusive, so the label just past the floored MaxX is also placed
			// if it exists. The index check ends the method at the end of the list. Y sits 5
			// pixels below the plot's bottom edge, which is Height minus BOTTOMPADDING.
			for (int i  = minIndx; i <= maxIndx; i++)
			{
                if (i >= axisElements_.Count)
                {
                    return;
                }
				AxisElement e = axisElements_[i] as AxisElement;
                e.X = this.baseGraphControl_.XToPixel(i);
                e.Y = this.baseGraphControl_.Height - this.baseGraphControl_.BOTTOMPADDING + 5;
			}

		}

        /// <summary>
        /// Appends the labels after any already held; a null array adds nothing.
        /// </summary>
        public void addXAxisLabels(string[] labels)
        {
            if (labels != null)
            {
                for (int i = 0; i < labels.Length; i++)
                {
                    this.axisElements_.Add(new AxisElement(labels[i], this));
                }
            }
        }
		/// <summary>
		/// Clears the list before adding, so the given array replaces the current labels.
		/// </summary>
		public void setXAxisLabels(string[] labels)
		{
			this.reset();
            this.addXAxisLabels(labels);
		}
		public virtual void reset()
		{
			axisElements_.Clear();
		}
		public virtual void add(string label)
		{
			this.axisElements_.Add(new AxisElement(label,this));
		}
		/// <summary>
		/// The defaults are vertical text, and centered alignment when horizontal.
		/// </summary>
		private AxisOrientation orientation_   = AxisOrientation.VERTICAL;
		private AxisLabelLocation label_orientation_ = AxisLabelLocation.CENTER;
	};
}
