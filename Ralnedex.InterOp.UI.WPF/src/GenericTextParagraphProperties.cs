using System.Windows;
using System.Windows.Media.TextFormatting;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Paragraph properties of a text line drawn with the WPF TextFormatter
    /// </summary>
    public class GenericTextParagraphProperties : TextParagraphProperties
    {
        private readonly FlowDirection _flowDirection;
        private readonly TextAlignment _textAlignment;
        private readonly bool _firstLineInParagraph;
        private readonly bool _alwaysCollapsible;
        private readonly TextRunProperties _defaultTextRunProperties;
        private readonly TextWrapping _textWrap;
        private readonly double _lineHeight;
        private readonly double _indent;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="flowDirection">Flow direction</param>
        /// <param name="textAlignment">Text alignment</param>
        /// <param name="firstLineInParagraph">Whether the line is the first of its paragraph</param>
        /// <param name="alwaysCollapsible">Whether the line can always be collapsed</param>
        /// <param name="defaultTextRunProperties">Default text run properties</param>
        /// <param name="textWrap">Text wrapping</param>
        /// <param name="lineHeight">Line height</param>
        /// <param name="indent">Indent</param>
        public GenericTextParagraphProperties(FlowDirection flowDirection, TextAlignment textAlignment, bool firstLineInParagraph,
            bool alwaysCollapsible, TextRunProperties defaultTextRunProperties, TextWrapping textWrap, double lineHeight, double indent)
        {
            _flowDirection = flowDirection;
            _textAlignment = textAlignment;
            _firstLineInParagraph = firstLineInParagraph;
            _alwaysCollapsible = alwaysCollapsible;
            _defaultTextRunProperties = defaultTextRunProperties;
            _textWrap = textWrap;
            _lineHeight = lineHeight;
            _indent = indent;
        }

        /// <summary>
        /// See base class
        /// </summary>
        public override FlowDirection FlowDirection { get { return _flowDirection; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override TextAlignment TextAlignment { get { return _textAlignment; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override bool FirstLineInParagraph { get { return _firstLineInParagraph; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override bool AlwaysCollapsible { get { return _alwaysCollapsible; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override TextRunProperties DefaultTextRunProperties { get { return _defaultTextRunProperties; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override TextWrapping TextWrapping { get { return _textWrap; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override double LineHeight { get { return _lineHeight; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override double Indent { get { return _indent; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override TextMarkerProperties TextMarkerProperties { get { return null; } }

        /// <summary>
        /// See base class
        /// </summary>
        public override double ParagraphIndent { get { return 0; } }
    }
}
