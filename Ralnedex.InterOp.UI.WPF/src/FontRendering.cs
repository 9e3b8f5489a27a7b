using System.Windows;
using System.Windows.Media;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Font, size, alignment, decorations and colour of a text drawn with the WPF TextFormatter
    /// </summary>
    public class FontRendering
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="emSize">Font size</param>
        /// <param name="alignment">Text alignment</param>
        /// <param name="decorations">Text decorations</param>
        /// <param name="textColor">Text brush</param>
        /// <param name="face">Typeface</param>
        public FontRendering(double emSize, TextAlignment alignment, TextDecorationCollection decorations, Brush textColor, Typeface face)
        {
            FontSize = emSize;
            Alignment = alignment;
            TextDecorations = decorations;
            TextColor = textColor;
            Typeface = face;
        }

        /// <summary>
        /// Font size
        /// </summary>
        public double FontSize { get; private set; }

        /// <summary>
        /// Text alignment
        /// </summary>
        public TextAlignment Alignment { get; private set; }

        /// <summary>
        /// Text decorations
        /// </summary>
        public TextDecorationCollection TextDecorations { get; private set; }

        /// <summary>
        /// Text brush
        /// </summary>
        public Brush TextColor { get; private set; }

        /// <summary>
        /// Typeface
        /// </summary>
        public Typeface Typeface { get; private set; }
    }
}
