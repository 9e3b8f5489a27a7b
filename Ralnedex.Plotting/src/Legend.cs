using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Ralnedex.Plotting
{
    /// <summary>
    /// A list of named colour swatches that BaseGraphControl draws in the upper-right corner of
    /// the plot area when ShowLegend is on.
    /// </summary>
    public class Legend {

        public enum LegendOrientation {
            Horizontal = 0,
            Vertical
        }

        class LegendElement {
            public string label;
            public Color color;
            public HatchStyle hatch;

            public LegendElement(string l, Color c, HatchStyle h) {
                label = l;
                color = c;
                hatch = h;
            }
        }

        private Font legendFont_ = new Font("Microsoft Sans Serif", 8);
        private LegendOrientation orientation_ = LegendOrientation.Horizontal;
        private ArrayList elements_ = new ArrayList();

        public Font LegendFont {
            get {
                return legendFont_;
            }
            set {
                legendFont_ = value;
            }
        }

        public LegendOrientation Orientation {
            get {
                return orientation_;
            }
            set {
                orientation_ = value;
            }
        }

        public ArrayList Elements {
            get {
                return elements_;
            }
        }

        public void add(string label, Color color, HatchStyle hatch) {
            elements_.Add(new LegendElement(label, color, hatch));
        }

        /// <summary>
        /// Each entry is a swatch as high as the font with its label to the right. Vertical stacks
        /// the entries down from the upper-right corner of area; Horizontal puts them in one row
        /// that ends at the right edge.
        /// </summary>
        public void draw(Graphics g, RectangleF area) {
            if (elements_.Count == 0) {
                return;
            }
            float box = legendFont_.GetHeight(g);
            float widest = 0, total = 0;
            foreach (LegendElement e in elements_) {
                float w = box + 3 + g.MeasureString(e.label, legendFont_).Width;
                widest = Math.Max(widest, w);
                total += w + 5;
            }
            float x, y = area.Top + 5;
            if (orientation_ == LegendOrientation.Vertical) {
                x = area.Right - widest - 5;
                using (Brush back = new SolidBrush(Color.FromArgb(200, Color.White))) {
                    g.FillRectangle(back, x - 2, y - 2, widest + 4, elements_.Count * (box + 2) + 2);
                }
            } else {
                x = area.Right - total;
            }
            foreach (LegendElement e in elements_) {
                using (Brush br = new HatchBrush(e.hatch, e.color, Color.White)) {
                    g.FillRectangle(br, x, y, box, box);
                }
                g.DrawRectangle(Pens.Black, x, y, box, box);
                g.DrawString(e.label, legendFont_, Brushes.Black, x + box + 3, y);
                if (orientation_ == LegendOrientation.Vertical) {
                    y += box + 2;
                } else {
                    x += box + 3 + g.MeasureString(e.label, legendFont_).Width + 5;
                }
            }
        }
    }
}
