/*
 * Holds a graph's display settings (labels, axis ranges, colors, fonts and option flags) along
 * with the list of graph objects. The Category attributes group the settings for a property grid.
 * Most properties simply store and return a field. ForeColor also sets three other colors, and
 * PointSize reads from and writes to the point sets in the object list. CopySettings copies a
 * subset of the appearance fields from another instance.
 */
using System.Collections;
using System.Drawing;
using System.ComponentModel;
namespace Ralnedex.Plotting
{
	public class GraphProperties {

        private string title_;
        private string ylabel_;
        private string xlabel_;
        private string largeCaption_;
        private float minX_;
        private float minY_;
        private bool squareAspectRatio_;

        [Category("Labels")]
        public string Title
        {
            get
            {
                return title_;
            }
            set
            {
                title_ = value;
            }
        }

        [Category("Labels")]
        public string YLabel
        {
            get
            {
                return ylabel_;
            }
            set
            {
                ylabel_ = value;
            }
        }

        [Category("Labels")]
        public string XLabel
		{
			get
			{
				return xlabel_;
			}
            set
            {
                xlabel_ = value;
            }
		}

        [Category("Labels")]
        public string LargeCaption
        {
            get
            {
                return largeCaption_;
            }
            set
            {
                largeCaption_ = value;
            }
        }

        [Category("Options")]
        public bool DrawGridLines
        {
            get
            {
                return drawGridLines_;
            }
            set
            {
                drawGridLines_ = value;
            }
        }

        [Category("Axis Settings")]
        public float MinX
        {
            get
            {
                return minX_;
            }
            set
            {
                minX_ = value;
            }
        }

        [Category("Axis Settings")]
        public float MinY
        {
            get
            {
                return minY_;
            }
            set
            {
                minY_ = value;
            }
        }

        [Category("Axis Settings")]
        public float MaxX
        {
            get
            {
                return maxX_;
            }
            set
            {
                maxX_ = value;
            }
        }

        [Category("Axis Settings")]
        public float MaxY
        {
            get
            {
                return maxY_;
            }
            set
            {
                maxY_ = value;
            }
        }

        [Category("Axis Settings")]
        public bool SquareAspectRatio {
            get {
                return squareAspectRatio_;
            }
            set {
                squareAspectRatio_ = value;
            }
        }

        [Category("Colors")]
        public Color GridColor
        {
            get
            {
                return gridColor_;
            }
            set
            {
                gridColor_ = value;
            }
        }

        [Category("Colors")]
        public Color BackColor
        {
            get
            {
                return backColor_;
            }
            set
            {
                backColor_ = value;
            }
        }

        [Category("Colors")]
        public Color ForeColor
        {
            get
            {
                return foreColor_;
            }
            // Setting this overwrites LabelColor, TitleColor and AxesLabelColor with the same
            // value, so set any of those afterwards to make them differ. CaptionLabelColor,
            // GridColor and BackColor are untouched.
            set
            {
                foreColor_ = value;
                LabelColor = TitleColor = AxesLabelColor = value;
            }
        }

        [Category("Colors")]
        public Color LabelColor
        {
            get
            {
                return labelColor_;
            }
            set
            {
                labelColor_ = value;
            }
        }

        [Category("Colors")]
        public Color TitleColor
        {
            get
            {
                return titleColor_;
            }
            set
            {
                titleColor_ = value;
            }
        }

        [Category("Colors")]
        public Color AxesLabelColor
        {
            get
            {
                return axesLabelColor_;
            }
            set
            {
                axesLabelColor_ = value;
            }
        }

        [Category("Colors")]
        public Color CaptionLabelColor
        {
            get
            {
                return captionLabelColor_;
            }
            set
            {
                captionLabelColor_ = value;
            }
        }

        [Category("Fonts")]
        public Font LabelFont
        {
            get
            {
                return labelFont_;
            }
            set
            {
                labelFont_ = value;
            }
        }

        [Category("Fonts")]
        public Font TitleFont
        {
            get
            {
                return titleFont_;
            }
            set
            {
                titleFont_ = value;
            }
        }

        [Category("Fonts")]
        public Font AxesLabelFont
        {
            get
            {
                return axesLabelFont_;
            }
            set
            {
                axesLabelFont_ = value;
            }
        }

        [Category("Fonts")]
        public Font CaptionFont
        {
            get
            {
                return captionFont_;
            }
            set
            {
                captionFont_ = value;
            }
        }

        /// <summary>
        /// Returns the list itself, so changes made through it affect this instance; there is no
        /// setter.
        /// </summary>
        [Category("Objects"),Browsable(false)]
        public ArrayList GraphObjects
        {
            get
            {
                return graphObjects_;
            }
        }

        [Category("Objects"),Browsable(true)]
        public float PointSize
        {
            // Returns the dotWidth of the first GraphPointSet in the list, GraphLinePlot included
            // since it derives from it. Objects of other types are skipped, and 0 is returned when
            // no point set is present.
            get
            {
                for (int i = 0; i < graphObjects_.Count; i++) {
                    try {
                        GraphPointSet gps = graphObjects_[i] as GraphPointSet;
                        if (gps != null) {
                            return gps.dotWidth;
                        }
                    } catch {
                        // might be a line, so keep going
                    }
                }
                return 0;
            }
            set {
                // Applies the value to every point set. The direct cast throws
                // InvalidCastException for other object types, and the empty catch lets the loop
                // move on to the next entry.
                for (int i = 0; i < graphObjects_.Count; i++) {
                    try {
                        GraphPointSet gps = (GraphPointSet)graphObjects_[i];
                        if (gps != null) {
                            gps.dotWidth = value;
                        }
                    } catch {
                        // might be a line, so keep going
                    }
                }
            }
        }

		/// <summary>
		/// Defaults: grid lines and drag zoom on, axes from 0 to 100 (the minimums keep the float
		/// default of 0), a light gray grid on white, black text and a red caption.
		/// </summary>
		private bool drawGridLines_ = true;
		private float maxX_ = 100, maxY_ = 100;

		private Color gridColor_ = Color.LightGray;
		private Color backColor_ = Color.White;
		private Color foreColor_ = Color.Black;
		private Color labelColor_ = Color.Black;
		private Color titleColor_ = Color.Black;
		private Color axesLabelColor_ = Color.Black;
        private Color captionLabelColor_ = Color.Red;

		/// <summary>
		/// Each instance creates its own Font objects at these sizes in points; CopySettings later
		/// replaces them with the source's fonts by reference.
		/// </summary>
		private Font labelFont_ = new Font("Microsoft Sans Serif",7);
		private Font titleFont_ = new Font("Microsoft Sans Serif",9);
		private Font axesLabelFont_ = new Font("Microsoft Sans Serif",9);
        private Font captionFont_ = new Font("Microsoft Sans Serif",14);

        private ArrayList graphObjects_ = new ArrayList();

        private bool dragZoomOn_ = true;
        public bool DragZoomOn {
            get {
                return dragZoomOn_;
            }
            set {
                dragZoomOn_ = value;
            }
        }
        /// <summary>
        /// Copies the colors, fonts, title, axis labels and the square aspect flag. It does not
        /// copy the axis ranges, the large caption with its font and color, the grid and drag zoom
        /// flags, or the object list. Fonts are references, so both instances then share the same
        /// Font objects.
        /// </summary>
        public void CopySettings(GraphProperties orig) {
            axesLabelColor_ = orig.axesLabelColor_;
            axesLabelFont_ = orig.axesLabelFont_;
            backColor_ = orig.backColor_;
            foreColor_ = orig.foreColor_;
            gridColor_ = orig.gridColor_;
            labelFont_ = orig.labelFont_;
            title_ = orig.title_;
            titleColor_ = orig.titleColor_;
            titleFont_ = orig.titleFont_;
            xlabel_ = orig.xlabel_;
            ylabel_ = orig.ylabel_;
            labelColor_ = orig.labelColor_;
            squareAspectRatio_ = orig.squareAspectRatio_;
        }

	}
}
