using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Text run properties taken from a <see cref="FontRendering"/>
    /// </summary>
    public class GenericTextRunProperties : TextRunProperties
    {
        private readonly FontRendering _fontRendering;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fontRendering">Font, size, decorations and colour of the run</param>
        public GenericTextRunProperties(FontRendering fontRendering)
        {
            _fontRendering = fontRendering;
        }

        /// <summary>
        /// See base class
        /// </summary>
        public override Typeface Typeface { get { return _fontRendering.Typeface; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override double FontRenderingEmSize { get { return _fontRendering.FontSize; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override double FontHintingEmSize { get { return _fontRendering.FontSize; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override TextDecorationCollection TextDecorations { get { return _fontRendering.TextDecorations; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override Brush ForegroundBrush { get { return _fontRendering.TextColor; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override Brush BackgroundBrush { get { return null; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override CultureInfo CultureInfo { get { return CultureInfo.GetCultureInfo("en-US"); } }

        /// <summary>
        /// See base class
        /// </summary>
        public override TextEffectCollection TextEffects { get { return null; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override BaselineAlignment BaselineAlignment { get { return BaselineAlignment.Baseline; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override TextRunTypographyProperties TypographyProperties { get { return null; } }
    }
}
