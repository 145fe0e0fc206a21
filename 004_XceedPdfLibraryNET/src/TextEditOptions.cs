/*
 * Carries a caller's choices for editing existing text: a layout mode, which defaults to reflowing
 * following text on the same line, and an optional font override that stays null unless set.
 */
namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Controls the layout behavior performed when an existing text write is edited.
    /// </summary>
    public class TextEditOptions
    {
        public EditLayoutMode LayoutMode { get; set; } = EditLayoutMode.ReflowFollowingTextOnSameLine;

        /// <summary>
        /// Creates options with the <see cref="EditLayoutMode.ReflowFollowingTextOnSameLine"/> layout mode.
        /// </summary>
        public TextEditOptions()
        {
        }

        /// <param name="layoutMode">Specifies how the edit should handle line and paragraph layout.</param>
        public TextEditOptions(EditLayoutMode layoutMode)
        {
            // Nothing is validated, so any enum value, including an undefined one, is stored as
            // given.
            LayoutMode = layoutMode;
        }

        /// <summary>
        /// Overrides the font used by the final editable text write produced by an edit.
        /// This can be useful to preserve an existing glyph encoding for one text segment.
        /// </summary>
        /// <remarks>
        /// This is an advanced option.
        /// The selection can change on a page after another text edit. Make sure to adjust
        /// this font to match this expectation or do not keep this font between edit calls.
        /// </remarks>
        public Font FallbackFont { get; set; } = null;
    }
}
