/*
 * A user control that wraps a drop-down list bound to a fixed array of named colors and draws each
 * entry itself as a small black-edged swatch followed by the color's name. ChosenColor reads the
 * selected item. When it is set, it looks first for an exact match in the list, then for a match
 * on red, green and blue alone, and falls back to the first entry. ColorSelectedChanged hands
 * subscriptions straight to the combo box, so handlers also fire when the setter changes the
 * selection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace UIUtils
{
    /// <summary>
    /// a drop-down that lets the user pick one of the named colors
    /// </summary>
    public class SimpleColorChooser : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Shared by every draw call for the name text, so it is created once rather than per item.
        /// </summary>
        private static readonly SolidBrush NameBrush = new SolidBrush( Color.Black );
        /// <summary>
        /// Array order is display order: index 0 (Black) is the setter's fallback and index 1
        /// (DimGray) is the constructor's initial selection.
        /// </summary>
        private static readonly Color[] SupportedColors =
        {
            Color.Black,
            Color.DimGray,
            Color.Gray,
            Color.DarkGray,
            Color.Silver,
            Color.LightGray,
            Color.Gainsboro,
            Color.WhiteSmoke,
            Color.White,
            Color.RosyBrown,
            Color.IndianRed,
            Color.Brown,
            Color.Firebrick,
            Color.LightCoral,
            Color.Maroon,
            Color.DarkRed,
            Color.Red,
            Color.Snow,
            Color.MistyRose,
            Color.Salmon,
            Color.Tomato,
            Color.DarkSalmon,
            Color.Coral,
            Color.OrangeRed,
            Color.LightSalmon,
            Color.Sienna,
            Color.SeaShell,
            Color.Chocolate,
            Color.SaddleBrown,
            Color.SandyBrown,
            Color.PeachPuff,
            Color.Peru,
            Color.Linen,
            Color.Bisque,
            Color.DarkOrange,
            Color.BurlyWood,
            Color.Tan,
            Color.AntiqueWhite,
            Color.NavajoWhite,
            Color.BlanchedAlmond,
            Color.PapayaWhip,
            Color.Moccasin,
            Color.Orange,
            Color.Wheat,
            Color.OldLace,
            Color.FloralWhite,
            Color.DarkGoldenrod,
            Color.Cornsilk,
            Color.Gold,
            Color.Khaki,
            Color.LemonChiffon,
            Color.PaleGoldenrod,
            Color.DarkKhaki,
            Color.Beige,
            Color.LightGoldenrodYellow,
            Color.Olive,
            Color.Yellow,
            Color.LightYellow,
            Color.Ivory,
            Color.OliveDrab,
            Color.YellowGreen,
            Color.DarkOliveGreen,
            Color.GreenYellow,
            Color.Chartreuse,
            Color.LawnGreen,
            Color.DarkSeaGreen,
            Color.ForestGreen,
            Color.LimeGreen,
            Color.PaleGreen,
            Color.DarkGreen,
            Color.Green,
            Color.Lime,
            Color.Honeydew,
            Color.SeaGreen,
            Color.MediumSeaGreen,
            Color.SpringGreen,
            Color.MintCream,
            Color.MediumSpringGreen,
            Color.MediumAquamarine,
            Color.Turquoise,
            Color.LightSeaGreen,
            Color.MediumTurquoise,
            Color.DarkSlateGray,
            Color.PaleTurquoise,
            Color.Teal,
            Color.DarkCyan,
            Color.Aqua,
            Color.Cyan,
            Color.LightCyan,
            Color.Azure,
            Color.DarkTurquoise,
            Color.CadetBlue,
            Color.PowderBlue,
            Color.LightBlue,
            Color.DeepSkyBlue,
            Color.SkyBlue,
            Color.LightSkyBlue,
            Color.SteelBlue,
            Color.AliceBlue,
            Color.DodgerBlue,
            Color.SlateGray,
            Color.LightSlateGray,
            Color.LightSteelBlue,
            Color.CornflowerBlue,
            Color.RoyalBlue,
            Color.MidnightBlue,
            Color.Lavender,
            Color.Navy,
            Color.DarkBlue,
            Color.MediumBlue,
            Color.Blue,
            Color.GhostWhite,
            Color.SlateBlue,
            Color.DarkSlateBlue,
            Color.MediumSlateBlue,
            Color.MediumPurple,
            Color.BlueViolet,
            Color.Indigo,
            Color.DarkOrchid,
            Color.DarkViolet,
            Color.MediumOrchid,
            Color.Thistle,
            Color.Plum,
            Color.Violet,
            Color.Purple,
            Color.DarkMagenta,
            Color.Magenta,
            Color.Fuchsia,
            Color.Orchid,
            Color.MediumVioletRed,
            Color.DeepPink,
            Color.HotPink,
            Color.LavenderBlush,
            Color.PaleVioletRed,
            Color.Crimson,
            Color.Pink,
            Color.LightPink
        };
        /// <summary>
        /// Built once in the constructor and reused by each DrawItem call to centre the name
        /// vertically and align it left.
        /// </summary>
        readonly StringFormat _stringFormatter;

        private System.Windows.Forms.ComboBox _colorComboBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        readonly System.ComponentModel.Container _components = null;

        public Color ChosenColor
        {
            // Needs a current selection, since an index of -1 cannot be used to read Items; the
            // constructor selects one.
            get{ return (Color)this._colorComboBox.Items[this._colorComboBox.SelectedIndex];}
            set
            {
                try
                {
                    // Color equality also compares how the color was created, not only its ARGB
                    // value, so Color.FromArgb(0, 0, 0) is not found here as Color.Black and falls
                    // to the loop below.
                    if ( this._colorComboBox.Items.IndexOf(value) == -1 )
                    {
                        // Takes the first entry whose red, green and blue match, ignoring alpha
                        // and name; e.g. FromArgb(255, 0, 255) matches both Magenta and Fuchsia,
                        // and Magenta wins because it comes earlier in the array.
                        for ( int i = 0 ; i < this._colorComboBox.Items.Count ; i++ )
                        {
                            if ( ( (Color)this._colorComboBox.Items[i] ).R == value.R )
                            {
                                if ( ( (Color)this._colorComboBox.Items[i] ).G == value.G )
                                {
                                    if ( ( (Color)this._colorComboBox.Items[i] ).B == value.B )
                                    {
                                        this._colorComboBox.SelectedIndex = i;
                                        return;
                                    }
                                }
                            }
                        }
                        // Black, the first array entry, when no entry shares the value's red,
                        // green and blue.
                        this._colorComboBox.SelectedIndex = 0; //can't find it, use a default color
                    }
                    else{ this._colorComboBox.SelectedIndex = this._colorComboBox.Items.IndexOf(value);}
                }
                catch ( Exception exc )
                {
                    // A failure while selecting is shown to the user rather than thrown back to
                    // the code that set the property.
                    MessageBox.Show( this, exc.Message, @"Error Setting Color" );
                }
            }
        }

        /// <summary>
        /// forwards the combo box's event, simplifies the interface
        /// </summary>
        public event EventHandler ColorSelectedChanged
        {
            // Handlers receive the combo box, not this control, as the sender.
            add { this._colorComboBox.SelectedIndexChanged += value;}
            remove{ this._colorComboBox.SelectedIndexChanged -= value;}
        }

        public SimpleColorChooser()
        {
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();
                // Created after InitializeComponent and used only when items are drawn.
                _stringFormatter = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Near};
                // Binds the shared static array, so the combo box items are the Color values
                // themselves, which the getter and both handlers cast back.
                this._colorComboBox.DataSource = SupportedColors;
                // Gives the bound items a display text, though DrawItem reads item.Name directly
                // when painting.
                this._colorComboBox.DisplayMember = @"Name";
                this._colorComboBox.SelectedIndex = 1;
            }
            catch ( Exception exc )
            {
                // Construction errors are shown in a message box, so the control can still be
                // created.
                MessageBox.Show( this, exc.Message, "Error in Color Chooser" );
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( _components != null )
                {
                    _components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._colorComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // _colorComboBox
            // 
            this._colorComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._colorComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this._colorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._colorComboBox.Location = new System.Drawing.Point(0, 0);
            this._colorComboBox.Name = "_colorComboBox";
            this._colorComboBox.Size = new System.Drawing.Size(186, 21);
            this._colorComboBox.TabIndex = 0;
            this._colorComboBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this._ColorComboBox_MeasureItem);
            this._colorComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this._ColorComboBox_DrawItem);
            // 
            // SimpleColorChooser
            // 
            this.Controls.Add(this._colorComboBox);
            this.Name = "SimpleColorChooser";
            this.Size = new System.Drawing.Size(186, 24);
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Sizes an entry from its name's measured text plus room for the swatch; an index of -1
        /// means there is no item to measure.
        /// </summary>
        private void _ColorComboBox_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
        {
            try
            {
                if ( e.Index == -1 )
                {
                    return;
                }
                SizeF stringSize = e.Graphics.MeasureString(((Color)this._colorComboBox.Items[e.Index]).Name, this._colorComboBox.Font);
                // Adds 4 pixels so neighbouring entries do not touch; a name measuring 13.6 high
                // gives an item height of 17.
                e.ItemHeight = (int)stringSize.Height + 4; //gives i little bit of space between colors
                // The extra 24 pixels match the name's left offset in DrawItem: a 2-pixel inset, a
                // 20-pixel swatch and a 2-pixel gap.
                e.ItemWidth = (int)stringSize.Width + 24; //the name plus room for the color swatch
            }
            catch{ /*exceptions are caused by bad indexes that we all ready accounted for...*/}
        }

        /// <summary>
        /// Paints one entry; e.Index is -1 when there is no item to paint, for example when nothing
        /// is selected in the edit area.
        /// </summary>
        private void _ColorComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            try
            {
                if ( e.Index == -1 )
                {
                    return;
                }
                Color item = (Color)this._colorComboBox.Items[e.Index];
                // Drawn first so the selection highlight sits beneath the swatch and the text.
                e.DrawBackground();
                // Inset 2 pixels on each side vertically; with a 15-pixel-high item the swatch is
                // 20 by 11, starting 2 pixels in from the left.
                Rectangle colorRectangle = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, 20, e.Bounds.Height - 4);
                //now the name rectangle
                RectangleF nameRectangle = new RectangleF(e.Bounds.X + 24, e.Bounds.Y, e.Bounds.Width - 24, e.Bounds.Height);

                // A brush is made per item because each entry has its own color, and it is
                // disposed straight after filling the swatch.
                using ( SolidBrush colorBrush = new SolidBrush( item ) )
                {
                    e.Graphics.FillRectangle( colorBrush, colorRectangle );
                }

                // Outlines the swatch so very light colors such as White and Snow stay visible
                // against the background.
                using( Pen colorEdgePen = new Pen ( Color.Black ) )
                {
                    e.Graphics.DrawRectangle(colorEdgePen, colorRectangle);
                }

                // Uses the shared black brush and formatter, so names are drawn black even on a
                // highlighted row.
                e.Graphics.DrawString(item.Name, this._colorComboBox.Font, NameBrush,
                                      nameRectangle, _stringFormatter);
            }
            catch{ /*exceptions are caused by bad indexes that we all ready accounted for...*/}
        }
    }
}
