using System.Globalization;
using System.Windows.Media.TextFormatting;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Text source holding one string drawn with one <see cref="FontRendering"/>
    /// </summary>
    public class CustomTextSource : TextSource
    {
        /// <summary>
        /// Text to draw
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Font, size, decorations and colour of the text
        /// </summary>
        public FontRendering FontRendering { get; set; }

        /// <summary>
        /// The text from the given index to its end as one run, then the end of the paragraph
        /// </summary>
        /// <param name="textSourceCharacterIndex">Index of the first character of the run</param>
        /// <returns>Text run</returns>
        public override TextRun GetTextRun(int textSourceCharacterIndex)
        {
            if (textSourceCharacterIndex >= Text.Length)
            {
                return new TextEndOfParagraph(1);
            }
            return new TextCharacters(Text, textSourceCharacterIndex, Text.Length - textSourceCharacterIndex,
                new GenericTextRunProperties(FontRendering));
        }

        /// <summary>
        /// No text is kept before the run, so the preceding text is empty
        /// </summary>
        public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit)
        {
            return new TextSpan<CultureSpecificCharacterBufferRange>(0,
                new CultureSpecificCharacterBufferRange(CultureInfo.GetCultureInfo("en-US"), CharacterBufferRange.Empty));
        }

        /// <summary>
        /// The text source has no text effects, so the index is its own
        /// </summary>
        public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int textSourceCharacterIndex)
        {
            return textSourceCharacterIndex;
        }
    }
}
