/*
 * Buffers styled text segments and newline markers, then turns them into positioned lines inside a
 * rectangle and returns them as one text object with per-line and overall bounds. Append and
 * AppendNewline fill the buffer. Format splits it at hard breaks through ApplyLineBreakPolicy,
 * cuts it into TextLine values with the no-wrap or wrapping layout, and passes those lines to the
 * private Format, which aligns and measures each one. FormatStacked skips the buffer and places
 * one text element per row. ParagraphContinuation snapshots the buffer with a character-code
 * position, so a paragraph can be laid out box after box, each call reporting what fit, the height
 * used and where to resume.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Encapsulates logic for formatting text, including layout, alignment 
    /// and flow control, which can also produce the text lines.
    /// </summary>
    internal sealed class TextFormatter
    {
        /// <summary>
        /// Buffer filled by Append and AppendNewline in call order and read by Format and
        /// ParagraphContinuation.Create. Those two methods keep every entry at the rotation angle
        /// of the first entry, because layout builds its line matrix from one segment's style and
        /// moves down from there.
        /// </summary>
        private List<TextSegment> Segments { get; } = new List<TextSegment>();

        /// <summary>
        /// Formats one string as use when it is stacked in single character units.
        /// </summary>
        /// <param name="text">Characters to render.</param>
        /// <param name="position">Logical reference point for the first character.</param>
        /// <param name="textStyle">Initial text style.</param>
        /// <param name="pageSpace">Target page space.</param>
        /// <returns>The format result.</returns>
        internal static FormatResult FormatStacked(string text,
            Point position, TextStyle textStyle, IPageSpace pageSpace)
        {
            if (textStyle == null)
            {
                throw new ArgumentNullException(nameof(textStyle));
            }
            if (pageSpace == null)
            {
                throw new ArgumentNullException(nameof(pageSpace));
            }
            // Empty text returns before the style checks below, so an empty string never throws
            // for a bad style; null text also lands here.
            if (string.IsNullOrEmpty(text))
            {
                return FormatResult.Empty;
            }
            if (textStyle.FontSize <= 0.0)
            {
                throw new ArgumentException(
                    "Stacked text requires a positive font size.",
                    nameof(textStyle));
            }
            if (!MathUtils.IsFinite(textStyle.HorizontalScaling) ||
                textStyle.HorizontalScaling <= 0.0)
            {
                throw new ArgumentException(
                    "Stacked text requires finite, positive horizontal scaling.",
                    nameof(textStyle));
            }
            if (textStyle.RotationAngle != 0.0)
            {
                throw new ArgumentException(
                    "Stacked text requires an unrotated text style.",
                    nameof(textStyle));
            }
            if (!MathUtils.IsFinite(textStyle.Leading))
            {
                throw new ArgumentException("The leading must be finite.", nameof(textStyle));
            }
            // A zero or negative leading falls back to the font size, so a 12-point style with
            // leading 0 gets rows 12 × 1.2 = 14.4 units apart.
            if (textStyle.Leading <= 0.0)
            {
                textStyle = textStyle.SetLeading(textStyle.FontSize);
            }

            // Both CRLF and a lone CR become LF first, so each line break counts as one element.
            // Enumerating text elements rather than chars keeps a base character and its combining
            // marks in the same row.
            var enumerator = StringInfo.GetTextElementEnumerator(
                text.Replace("\r\n", "\n").Replace('\r', '\n'));
            var segments = new List<TextSegment>();
            double width = 0.0;
            int visibleCharacterCount = 0;

            while (enumerator.MoveNext())
            {
                string stackedCharacter = enumerator.GetTextElement();
                // Whitespace, including the LF from a line break, keeps an empty row. The null
                // placeholder adds to segments.Count, which sets the height, and still advances
                // the matrix below, but yields no line.
                if (string.IsNullOrWhiteSpace(stackedCharacter))
                {
                    segments.Add(null);
                    continue;
                }

                TextSegment segment = new TextSegment(stackedCharacter, textStyle);
                // Laying the element out from the identity matrix leaves its advance in the
                // resulting TranslateX. The widest element sets the column width used for
                // centring.
                TextRenderer.LayoutResult layout = TextRenderer.LayoutTextString(
                    segment.TextString, textStyle, Matrix.Identity);
                width = Math.Max(width, layout.TextMatrix.TranslateX);
                segments.Add(segment);
                visibleCharacterCount++;
            }

            // Text made only of whitespace returns empty rather than a box of blank rows.
            if (visibleCharacterCount == 0)
            {
                return FormatResult.Empty;
            }

            // Rows are 1.2 times the leading apart, so leading 10 gives a pitch of 12. The same
            // factor goes to Format as the leading multiplier, so the leading written into each
            // emitted style matches the row spacing.
            const double stackedRowHeightMultiplier = 1.2;
            double stackedRowHeight = textStyle.Leading * stackedRowHeightMultiplier;
            // The box starts at position and is as tall as all rows, blank ones included: "A B"
            // gives three entries and, at pitch 12, a height of 36.
            PdfRectangle bounds = new Rectangle(position.X, position.Y,
                width, segments.Count * stackedRowHeight).ToUserBounds(pageSpace);
            var lines = new List<TextLine>(visibleCharacterCount);
            // The first baseline sits at the box's top-left, lowered by the font's ascent.
            Matrix textMatrix = CreateTextLineMatrix(bounds, textStyle);
            foreach (TextSegment segment in segments)
            {
                if (segment != null)
                {
                    lines.Add(new TextLine(new[] { segment }, textMatrix));
                }
                // The advance also runs for null placeholders, so blank rows keep their gap.
                textMatrix = TextRenderer.MoveToNextLine(textMatrix, stackedRowHeight);
            }

            // Centre alignment then shifts each row into the middle of the widest element's width.
            return Format(lines, bounds, ParagraphHorizontalAlignment.Center,
                stackedRowHeightMultiplier, pageSpace);
        }

        /// <summary>
        /// Appends text with specified <see cref="TextStyle" /> to the <see cref="TextFormatter" />.
        /// </summary>
        /// <param name="text">The text.</param>
        internal void Append(string text, TextStyle textStyle)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }
            // Empty strings are rejected because a text segment must hold at least one character.
            // Breaks come from AppendNewline or from break characters inside the text.
            if (text.Length <= 0)
            {
                throw new ArgumentException("The text must be non-empty.", nameof(text));
            }
            if (textStyle == null)
            {
                throw new ArgumentNullException(nameof(textStyle));
            }

            // Every segment must share the first segment's rotation angle, because layout builds
            // one rotated line matrix from a single segment's style.
            if (Segments.Count > 0 &&
                Segments[0].TextStyle.RotationAngle != textStyle.RotationAngle)
            {
                throw new ArgumentException(
                    "The text formatter may only format text with the same rotation angle.",
                    nameof(textStyle));
            }

            Segments.Add(new TextSegment(text, textStyle));
        }

        /// <summary>
        /// Adds a newline marker whose style supplies the leading used to step down to the next
        /// line. The same rotation rule as Append applies.
        /// </summary>
        internal void AppendNewline(TextStyle textStyle)
        {
            if (textStyle == null)
            {
                throw new ArgumentNullException(nameof(textStyle));
            }

            if (Segments.Count > 0 &&
                Segments[0].TextStyle.RotationAngle != textStyle.RotationAngle)
            {
                throw new ArgumentException(
                    "The text formatter may only format text with the same rotation angle.",
                    nameof(textStyle));
            }

            // The marker carries empty text, which only the private TextSegment constructor
            // allows.
            Segments.Add(TextSegment.Newline(textStyle));
        }

        /// <summary>
        /// Formats text held by the <see cref="TextFormatter" />.
        /// </summary>
        /// <param name="bounds">The bounds to fit the text into.</param>
        /// <param name="paragraphStyle">The paragraph style, which may override information in the text style.</param>
        /// <param name="newlineMode">A value indicating how line breaks in the text are handled.</param>
        /// <param name="textWrapping">A value indicating the text wrapping.</param>
        /// <param name="textOverflowX">A value indicating how to handle overflow beyond the target rectangle along the x-axis.</param>
        /// <param name="textOverflowY">A value indicating how to handle overflow beyond the target rectangle along the y-axis.</param>
        /// <param name="pageSpace">The destination page space.</param>
        /// <returns>The list of text objects.</returns>
        internal FormatResult Format(Rectangle bounds, ParagraphStyle paragraphStyle, NewlineMode newlineMode,
            TextWrapping textWrapping, TextOverflow textOverflowX, TextOverflow textOverflowY, IPageSpace pageSpace)
        {
            if (paragraphStyle == null)
            {
                throw new ArgumentNullException("paragraphStyle");
            }
            if (pageSpace == null)
            {
                throw new ArgumentNullException(nameof(pageSpace));
            }
            if (bounds.IsEmpty)
            {
                return FormatResult.Empty;
            }

            // Adjust bounds using paragraph style.
            Rectangle adjustedBounds = bounds.Inflate(
                -paragraphStyle.Indentation.Left,
                0.0,
                -paragraphStyle.Indentation.Right,
                0.0);

            // Left and right indentation narrow the box. When they use up its whole width, nothing
            // is laid out.
            if (adjustedBounds.IsEmpty)
            {
                return FormatResult.Empty;
            }

            // Layout and alignment work in user space; page space is used again only for the
            // bounds in the result.
            PdfRectangle adjustedUserBounds = adjustedBounds.ToUserBounds(pageSpace);
            // ApplyLineBreakPolicy is lazy, and the list is materialised because the wrapping code
            // indexes segments by position. The paragraph's LineSpacingValue is the leading
            // multiplier both while breaking lines and when the emitted styles are built.
            var textLines = ApplyTextWrapping(
                ApplyLineBreakPolicy(Segments, newlineMode).ToList(), adjustedUserBounds,
                textWrapping, textOverflowX, textOverflowY, paragraphStyle.LineSpacingValue);
            return Format(textLines, adjustedUserBounds, paragraphStyle.Alignment,
                paragraphStyle.LineSpacingValue, pageSpace);
        }

        /// <summary>
        /// Creates a snapshot of the currently-buffered segments for later
        /// continuation formatting.
        /// </summary>
        internal ParagraphContinuation CreateParagraphContinuation(
            bool useStyledBidi = false)
        {
            // The snapshot is taken from the current buffer. It is null when Create finds no
            // segment to lay out, as for an empty buffer.
            return ParagraphContinuation.Create(this, useStyledBidi);
        }

        /// <summary>
        /// Formats a list of text lines.
        /// </summary>
        /// <param name="textLines">The text line list.</param>
        /// <param name="textBounds">The text bounds.</param>
        /// <param name="horizontalAlignment">The horizontal alignment.</param>
        /// <param name="leadingMultiplier">The leading multiplier.</param>
        /// <param name="pageSpace">The destination page space.</param>
        /// <returns>The text objects produced from the lines.</returns>
        private static FormatResult Format(IList<TextLine> textLines, PdfRectangle textBounds,
            ParagraphHorizontalAlignment horizontalAlignment, double leadingMultiplier, IPageSpace pageSpace,
            bool hasRemainingText = false)
        {
            if (textLines.Count <= 0)
            {
                return FormatResult.Empty;
            }

            var textObjects = new List<TextObject>();
            var textSegments = new List<ITextItem>();
            var lineBounds = new List<Rectangle>();
            var bounds = Rectangle.Empty;

            // Each line is aligned on its own. Its segments join one list, its inner bounds are
            // kept per line, and its outer bounds are unioned into the overall bounds.
            for (int i = 0; i < textLines.Count; i++)
            {
                TextLine textLine = textLines[i];
                AlignTextResult alignResult;
                switch (horizontalAlignment)
                {
                    case ParagraphHorizontalAlignment.Left:
                        alignResult = AlignTextLineLeft(textLine, leadingMultiplier);
                        break;
                    case ParagraphHorizontalAlignment.Right:
                        alignResult = AlignTextLineRight(textLine, textBounds, leadingMultiplier);
                        break;
                    case ParagraphHorizontalAlignment.Center:
                        alignResult = AlignTextLineCenter(textLine, textBounds, leadingMultiplier);
                        break;
                    case ParagraphHorizontalAlignment.Justify:
                        // A line is left unstretched when it ends at a hard break, or when it is
                        // the final line and no text remains for a later box. When a continuation
                        // sets hasRemainingText, the last line in this box is still stretched
                        // because the paragraph goes on.
                        bool isLastLine = textLine.EndsWithHardBreak
                            || (i >= textLines.Count - 1 && !hasRemainingText);
                        alignResult = AlignTextLineJustify(
                            textLine, textBounds, leadingMultiplier, isLastLine);
                        break;
                    default:
                        throw new NotSupportedException();
                }

                textSegments.AddRange(alignResult.TextSegments);
                // Inner bounds are converted to page space and reported one per line; outer bounds
                // only widen the overall bounds.
                lineBounds.Add(alignResult.LineBounds.InnerBounds.ToPageSpace(pageSpace));
                bounds = bounds.Union(alignResult.LineBounds.OuterBounds.ToPageSpace(pageSpace));
            }

            // All segments of all lines share one text object under a page-space matrix; each
            // segment keeps its own line and text matrices from layout.
            if (textSegments.Count > 0)
            {
                Matrix pageMatrix = Matrix.Identity.ToPageSpace(pageSpace);
                ReadOnlyCollection<ITextItem> textItems = new ReadOnlyCollection<ITextItem>(textSegments);
                textObjects.Add(new TextObject(pageMatrix, null, null, textItems));
            }

            // No continuation data is set here; ParagraphContinuation.Format adds it through
            // WithParagraphState.
            return new FormatResult(textObjects, lineBounds, bounds);
        }

        /// <summary>
        /// Left alignment keeps the positions produced by layout, where each line already starts at
        /// the left edge of the bounds.
        /// </summary>
        private static AlignTextResult AlignTextLineLeft(TextLine textLine, double leadingMultiplier)
        {
            IEnumerable<TextSegmentObject> textSegments = CreateTextSegmentsFromTextLine(textLine, null, leadingMultiplier,
                out TextRenderer.TextBounds lineBounds);
            return new AlignTextResult(textSegments, lineBounds);
        }

        private static AlignTextResult AlignTextLineRight(TextLine textLine, PdfRectangle textBounds, double leadingMultiplier)
        {
            IEnumerable<TextSegmentObject> textSegments = CreateTextSegmentsFromTextLine(textLine, null, leadingMultiplier,
                out TextRenderer.TextBounds lineBounds, out Matrix textMatrix);
            // The text matrix returned after the last segment is the pen position at the line's
            // end, so the shift is the gap to the right edge. With the right edge at 300 and the
            // line ending at 220, the line moves 80 to the right.
            double offsetX = textBounds.Right - textMatrix.Multiply(new Point()).X;
            return AlignTextSegments(textSegments, lineBounds, new Point(offsetX, 0));
        }

        private static AlignTextResult AlignTextLineCenter(TextLine textLine, PdfRectangle textBounds, double leadingMultiplier)
        {
            IEnumerable<TextSegmentObject> textSegments = CreateTextSegmentsFromTextLine(textLine, null, leadingMultiplier,
                out TextRenderer.TextBounds lineBounds, out Matrix textMatrix);
            // The shift is half the gap to the right edge: a line that starts at the left edge and
            // ends at 220, in a box whose right edge is 300, moves 40, leaving 40 on each side.
            double offsetX = (textBounds.Right - textMatrix.Multiply(new Point()).X) / 2.0;
            return AlignTextSegments(textSegments, lineBounds, new Point(offsetX, 0));
        }

        /// <summary>
        /// Stretches a line to the right edge by adding horizontal adjustments after characters. It
        /// first lays the line out without them to measure the leftover width.
        /// </summary>
        private static AlignTextResult AlignTextLineJustify(
            TextLine textLine,
            PdfRectangle textBounds,
            double leadingMultiplier,
            bool isLastLine)
        {
            List<TextSegmentObject> textSegments = CreateTextSegmentsFromTextLine(
                textLine, null, leadingMultiplier,
                out TextRenderer.TextBounds lineBounds,
                out Matrix unalignedTextMatrix);

            if (isLastLine)
            {
                // The last line of a paragraph keeps its natural
                // horizontal advance.
                return new AlignTextResult(textSegments, lineBounds);
            }

            // Leftover width between the unadjusted line end and the right edge, for example 30
            // when the line ends at 270 in a box whose right edge is 300.
            double space = textBounds.Right -
                unalignedTextMatrix.Multiply(new Point()).X;

            // Whitespace characters take the space when the line has any; otherwise it is spread
            // over every character. When neither produces offsets, the unstretched segments from
            // the first pass are returned.
            if (TryDistributeSpaceToSelectedCharacters(textLine, space,
                    out IList<double> offsets) ||
                TryDistributeSpaceToAllCharacters(textLine, space, out offsets))
            {
                // Rebuilding with offsets also recomputes the line bounds, since the adjustments
                // move every later character.
                textSegments = CreateTextSegmentsFromTextLine(
                    textLine, offsets, leadingMultiplier,
                    out lineBounds);
            }

            return new AlignTextResult(textSegments, lineBounds);
        }

        /// <summary>
        /// Shifts an already laid-out line; a null offset returns the input unchanged.
        /// </summary>
        private static AlignTextResult AlignTextSegments(IEnumerable<TextSegmentObject> textSegments,
            TextRenderer.TextBounds textLineBounds, Point? offset)
        {
            if (!offset.HasValue)
            {
                return new AlignTextResult(textSegments, textLineBounds);
            }

            Matrix translateMatrix = Matrix.Translate(offset.Value.X, offset.Value.Y);
            // Select is lazy, so the translated segments are created only when Format enumerates
            // them with AddRange.
            IEnumerable<TextSegmentObject> updatedSegments = textSegments
                .Select(s => AlignTextSegment(s, translateMatrix));
            // Translating the two corners of each bounds rectangle is enough, because the change
            // is a pure translation.
            PdfRectangle alignedInnerBounds = new PdfRectangle(
                translateMatrix.Multiply(textLineBounds.InnerBounds.TopLeft),
                translateMatrix.Multiply(textLineBounds.InnerBounds.BottomRight));
            PdfRectangle alignedOuterBounds = new PdfRectangle(
                translateMatrix.Multiply(textLineBounds.OuterBounds.TopLeft),
                translateMatrix.Multiply(textLineBounds.OuterBounds.BottomRight));
            TextRenderer.TextBounds updatedLineBounds = new TextRenderer.TextBounds(
                alignedInnerBounds, alignedOuterBounds);
            return new AlignTextResult(updatedSegments, updatedLineBounds);
        }

        private static TextSegmentObject AlignTextSegment(TextSegmentObject textSegment, Matrix translateMatrix)
        {
            if (translateMatrix == null)
            {
                return textSegment;
            }
            // Only the text matrix moves; the text line matrix stays at the line start set by
            // layout.
            Matrix newTextMatrix = translateMatrix.Multiply(textSegment.TextMatrix);
            return new TextSegmentObject(
                textSegment.TextLineMatrix, newTextMatrix, textSegment.TextStyle,
                textSegment.MarkedContentScope, textSegment.TextStrings);
        }

        /// <summary>
        /// Turns a line into one segment object per text segment, each starting at the pen position
        /// where the previous one ended, and returns the pen position after the last one as
        /// textMatrix. When characterOffsets is given, it holds one value per character of the
        /// whole line, indexed across segment boundaries.
        /// </summary>
        private static List<TextSegmentObject> CreateTextSegmentsFromTextLine(TextLine textLine,
            IList<double> characterOffsets, double leadingMultiplier,
            out TextRenderer.TextBounds lineBounds, out Matrix textMatrix)
        {
            var textSegments = new List<TextSegmentObject>();
            int characterStartIndex = 0;
            PdfRectangle innerBounds = PdfRectangle.Empty;
            PdfRectangle outerBounds = PdfRectangle.Empty;

            Matrix textLineMatrix = textLine.TextLineMatrix;
            textMatrix = textLineMatrix;

            foreach (TextSegment segment in textLine.Segments)
            {
                string chars = segment.Text;
                // The emitted style carries the leading multiplied by the paragraph's line
                // spacing, so leading 12 with spacing 1.5 becomes 18.
                TextStyle textStyle = segment.TextStyle.SetLeading(
                    segment.TextStyle.Leading * leadingMultiplier);
                TextSegmentObject textSegment;
                // Without offsets, or past the last one, the segment keeps its cached text string
                // as one piece.
                if (characterOffsets == null || characterStartIndex >= characterOffsets.Count)
                {
                    // No offsets present - just use existing text string.
                    textSegment = new TextSegmentObject(textLineMatrix, textMatrix, textStyle,
                        null, new ReadOnlyCollection<TextStringObject>(new[] { segment.TextString }));
                }
                else
                {
                    var textStrings = new List<TextStringObject>();
                    int textRunStart = 0;
                    double? offset = null;

                    // Each character with a non-zero offset closes the current run, itself
                    // included, and its offset is held for the run that starts after it. The first
                    // run has no offset.
                    for (int i = 0; i < chars.Length; i++)
                    {
                        int index = characterStartIndex + i;
                        if (index >= characterOffsets.Count)
                        {
                            break;
                        }

                        if (characterOffsets[index] != 0.0)
                        {
                            // Flush any pending text, add offset, and move past the whitespace.
                            int length = i - textRunStart + 1;
                            textStrings.Add(TextStringObject.Create(textStyle.Font,
                                chars.Substring(textRunStart, length), offset));
                            textRunStart = i + 1;
                            // Offsets are scaled by 1000 here, so a share of -0.8333 text space
                            // units becomes -833.3.
                            offset = characterOffsets[index] * 1000.0;
                        }
                    }

                    // Characters after the last offset character form a final run. If no split
                    // happened, the segment's cached text string is reused unchanged.
                    int textEnd = chars.Length - textRunStart;
                    if (textEnd > 0)
                    {
                        TextStringObject textString = textEnd == chars.Length
                            ? segment.TextString
                            : TextStringObject.Create(textStyle.Font,
                                chars.Substring(textRunStart, textEnd), offset);

                        textStrings.Add(textString);
                    }
                    else if (offset != null && characterStartIndex + chars.Length < characterOffsets.Count)
                    {
                        // The segment ended on an offset character, so the pending offset
                        // is carried by an empty text string.
                        textStrings.Add(new TextStringObject(offset));
                    }

                    textSegment = new TextSegmentObject(textLineMatrix, textMatrix, textStyle,
                        null, new ReadOnlyCollection<TextStringObject>(textStrings));
                }

                textSegments.Add(textSegment);

                // Gather bounds and update text matrix.
                foreach (TextStringObject textString in textSegment.TextStrings)
                {
                    // Each string is laid out from the current pen position, so bounds accumulate
                    // across the line and the next segment starts where this one ended.
                    TextRenderer.LayoutResult layoutResult = TextRenderer.LayoutTextString(
                        textString, textStyle, textMatrix);
                    textMatrix = layoutResult.TextMatrix;
                    innerBounds = innerBounds.Union(layoutResult.Bounds.InnerBounds);
                    outerBounds = outerBounds.Union(layoutResult.Bounds.OuterBounds);
                }

                // Offsets are indexed by UTF-16 position in the line, the same count the space
                // distribution methods use when building them.
                characterStartIndex += chars.Length;
            }

            lineBounds = new TextRenderer.TextBounds(innerBounds, outerBounds);
            return textSegments;
        }

        /// <summary>
        /// Same as the main overload, for callers that do not need the pen position at the end of
        /// the line.
        /// </summary>
        private static List<TextSegmentObject> CreateTextSegmentsFromTextLine(TextLine textLine,
            IList<double> offsets, double leadingMultiplier,
            out TextRenderer.TextBounds lineBounds)
            => CreateTextSegmentsFromTextLine(
                textLine, offsets, leadingMultiplier,
                out lineBounds, out _);

        /// <summary>
        /// Gives each whitespace character an equal share of the leftover width. It returns false
        /// when no character on the line qualifies.
        /// </summary>
        private static bool TryDistributeSpaceToSelectedCharacters(
            TextLine textLine, double space, out IList<double> offsets)
        {
            int characterIndex = 0;

            var allowedCharacters = new List<CharacterOffsetScaleFactor>();
            var segments = textLine.Segments;
            for (int k = 0; k < segments.Count; k++)
            {
                TextSegment segment = segments[k];
                string text = segments[k].Text;
                var textStyle = segment.TextStyle;
                for (int i = 0; i < text.Length; i++)
                {
                    if (CanExpandWhenJustify(text[i]))
                    {
                        int index = characterIndex + i;
                        // Font size times the horizontal scaling percentage converts text space to
                        // user space horizontally, so 12 pt at 100 gives 12. A factor this close
                        // to zero would produce huge adjustments, so such characters are skipped.
                        double scaleFactor = textStyle.FontSize *
                            textStyle.HorizontalScaling / 100.0;
                        if (Math.Abs(scaleFactor) >= 0.001)
                        {
                            allowedCharacters.Add(new CharacterOffsetScaleFactor(index, scaleFactor));
                        }
                    }
                }
                characterIndex += text.Length;
            }

            if (allowedCharacters.Count > 0)
            {
                // One entry per character of the line. Characters that may not expand keep zero
                // and so do not split a run.
                offsets = new double[characterIndex];

                // The user-space share is divided by each character's scale factor and negated.
                // Spreading 30 units over three spaces in 12-pt text at 100% scaling gives 10
                // each, stored as -10 / 12 ≈ -0.8333.
                double offsetX = space / allowedCharacters.Count;
                foreach (CharacterOffsetScaleFactor allowedCharacter in allowedCharacters)
                {
                    offsets[allowedCharacter.CharacterIndex] = -offsetX / allowedCharacter.ScaleFactor;
                }
            }
            else
            {
                offsets = null;
            }

            return (offsets != null);
        }

        /// <summary>
        /// Fallback for lines without usable whitespace: every character of the line gets the same
        /// share.
        /// </summary>
        private static bool TryDistributeSpaceToAllCharacters(
            TextLine textLine, double space, out IList<double> offsets)
        {
            int count = textLine.Segments.Sum(s => s.Text.Length);
            if (count > 0)
            {
                var spacedSegments = textLine.Segments;
                int index = 0;

                // The share is the leftover width over all characters. For example, 20 units over
                // ten characters of 10-pt text at 100% scaling gives 2 each, stored as -2 / 10 =
                // -0.2.
                double offsetX = space / count;
                offsets = new double[count];

                for (int k = 0; k < spacedSegments.Count; k++)
                {
                    TextSegment segment = spacedSegments[k];
                    string chars = spacedSegments[k].Text;
                    var textStyle = segment.TextStyle;
                    double scaleFactor = textStyle.FontSize * textStyle.HorizontalScaling / 100.0;
                    if (Math.Abs(scaleFactor) >= 0.001)
                    {
                        for (int i = 0; i < chars.Length; i++)
                        {
                            offsets[index++] = -offsetX / scaleFactor;
                        }
                    }
                }
            }
            else
            {
                offsets = null;
            }

            return (offsets != null);
        }

        /// <summary>
        /// Both wrapping modes use the same routine, which checks the mode only when a character
        /// crosses the right edge before any soft-break point is known on that line. Any other mode
        /// throws.
        /// </summary>
        private static IList<TextLine> ApplyTextWrapping(IList<TextSegment> segments, PdfRectangle textBounds,
            TextWrapping textWrapping, TextOverflow textOverflowX, TextOverflow textOverflowY, double leadingMultiplier)
        {
            switch (textWrapping)
            {
                case TextWrapping.NoWrap:
                    return LayoutTextWithNoWrap(segments, textBounds,
                        textOverflowX, textOverflowY, leadingMultiplier);
                case TextWrapping.WrapOnSoftBreaks:
                    return LayoutTextWithWrap(segments, textBounds,
                        textOverflowX, textOverflowY, leadingMultiplier, textWrapping);
                case TextWrapping.Wrap:
                    return LayoutTextWithWrap(segments, textBounds, textOverflowX,
                        textOverflowY, leadingMultiplier, textWrapping);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Arranges text along the x- and/or y- axis such that no wrap occurs.
        /// </summary>
        /// <param name="segments">Text segments to render.</param>
        /// <param name="textBounds">Initial text bounds.</param>
        /// <param name="textOverflowX">The behavior of the text when it overflows the horizontal extent of its bounds</param>
        /// <param name="textOverflowY">The behavior of the text when it overflows the vertical extent of its bounds</param>
        /// <param name="leadingMultiplier">The leading multiplier.</param>
        /// <returns>The list of lines that makeup the text when fit within the text bounds.</returns>
        private static IList<TextLine> LayoutTextWithNoWrap(IList<TextSegment> segments, PdfRectangle textBounds,
            TextOverflow textOverflowX, TextOverflow textOverflowY, double leadingMultiplier)
        {
            var lines = new List<TextLine>();

            if (segments.Count <= 0)
            {
                return lines;
            }

            var line = new List<TextSegment>();
            // One line matrix is built from the first segment's style and then moved down line by
            // line.
            Matrix textLineMatrix = CreateTextLineMatrix(textBounds, segments[0].TextStyle);
            Matrix textMatrix = textLineMatrix;
            // Horizontal overflow is tracked per line and reset whenever a newline starts a new
            // line.
            bool isOutOfBoundsX = IsOutOfBoundX(textMatrix, textBounds);

            foreach (TextSegment segment in segments)
            {
                TextStyle textStyle = segment.TextStyle;
                // Under Clip, the first segment whose line lies outside the box vertically ends
                // the whole layout, and later text is dropped.
                if (!CanLayoutAlongYAxis(IsOutOfBoundY(textMatrix, textBounds, textStyle), textOverflowY))
                {
                    break;
                }

                // A newline closes the current line if it has content. The matrix steps down by
                // that newline's leading times the multiplier either way, so blank lines keep
                // their height.
                if (segment.IsNewline)
                {
                    if (line.Count > 0)
                    {
                        lines.Add(new TextLine(line, textLineMatrix, true));
                        line = new List<TextSegment>();
                    }

                    textLineMatrix = TextRenderer.MoveToNextLine(
                        textLineMatrix, textStyle.Leading * leadingMultiplier);
                    textMatrix = textLineMatrix;
                    isOutOfBoundsX = IsOutOfBoundX(textMatrix, textBounds);
                }
                else
                {
                    // Under Clip, once the line has passed the right edge, every further segment
                    // is skipped until the next newline.
                    if (!CanLayoutAlongXAxis(isOutOfBoundsX, textOverflowX))
                    {
                        continue;
                    }

                    TextStringObject textString = segment.TextString;

                    int lastCharacterByteIndex = 0;

                    // The string's offset is applied before its characters, and the position after
                    // it is tested against the edge.
                    var layoutTextSpaceResult = TextRenderer.LayoutSpace(textString.Offset, textStyle, textMatrix);
                    textMatrix = layoutTextSpaceResult.TextMatrix;
                    isOutOfBoundsX = IsOutOfBoundX(textMatrix, textBounds);

                    // Characters are laid out one by one. Under Clip, the first one whose end lies
                    // past the edge stops the segment, so only whole characters that fit are kept.
                    // lastCharacterByteIndex records the byte end of the last one kept.
                    foreach (TextRenderer.TextStringCharacterCodeLayoutResult layoutResult in TextRenderer.Iterator.LayoutCharacterCodes(
                        textString.CharacterCodes, 0, textStyle, textMatrix))
                    {
                        if (!layoutResult.IsCharacter(out _, out int characterByteIndex,
                            out int characterByteCount, out _, out Matrix nextTextMatrix))
                        {
                            throw new InvalidOperationException();
                        }

                        isOutOfBoundsX = IsOutOfBoundX(nextTextMatrix, textBounds);
                        if (!CanLayoutAlongXAxis(isOutOfBoundsX, textOverflowX))
                        {
                            break;
                        }

                        lastCharacterByteIndex = characterByteIndex + characterByteCount;
                        textMatrix = nextTextMatrix;
                    }

                    // The kept byte prefix is decoded back into Unicode through the font. Codes
                    // without a Unicode mapping are left out, and an empty result adds no segment.
                    string chars = BuildString(textString.CharacterCodes.Data,
                        textStyle.Font, 0, lastCharacterByteIndex);
                    if (chars.Length > 0)
                    {
                        line.Add(new TextSegment(chars, textStyle));
                    }
                }
            }

            // Add remainder of line.
            if (line.Count > 0)
            {
                lines.Add(new TextLine(line, textLineMatrix));
            }

            return lines;
        }

        /// <summary>
        /// Arranges text wrapping along the y-axis.
        /// </summary>
        /// <param name="segments">Text segments to render.</param>
        /// <param name="textBounds">Initial text bounds.</param>
        /// <param name="textOverflowY">The behavior of the text when it overflows the vertical extent of its bounds</param>
        /// <param name="leadingMultiplier">The leading multiplier.</param>
        /// <returns>The list of lines that makeup the text when fit within the text bounds.</returns>
        private static IList<TextLine> LayoutTextWithWrap(IList<TextSegment> segments, PdfRectangle textBounds,
            TextOverflow textOverflowX, TextOverflow textOverflowY, double leadingMultiplier,
            TextWrapping textWrapping)
        {
            // Starts at the first segment and ignores where layout stopped and how far down it
            // reached.
            return LayoutTextWithWrap(segments, textBounds,
                textOverflowX, textOverflowY, leadingMultiplier, textWrapping,
                new CharacterCodeLocation(0, 0), out _, out _);
        }

        /// <summary>
        /// Breaks segments into lines from initialStartAt until the text runs out or no further
        /// line fits. It reports where the rest begins and how far down the lines reached.
        /// </summary>
        private static IList<TextLine> LayoutTextWithWrap(IList<TextSegment> segments, PdfRectangle textBounds,
            TextOverflow textOverflowX, TextOverflow textOverflowY, double leadingMultiplier,
            TextWrapping textWrapping, CharacterCodeLocation initialStartAt,
            out CharacterCodeLocation remainingStartAt,
            out double consumedBottom,
            bool? isStyledRtlBase = null)
        {
            var lines = new List<TextLine>();
            // With nothing laid out, the remainder is the start and the consumed bottom is the top
            // of the box.
            remainingStartAt = initialStartAt;
            consumedBottom = textBounds.Top;

            if (initialStartAt.SegmentIndex >= segments.Count)
            {
                return lines;
            }

            // Use the first segment's style to establish the initial line matrix; the advance
            // to each following line is taken per segment inside LayoutTextLineWithWrap.
            TextStyle firstTextStyle = segments[initialStartAt.SegmentIndex].TextStyle;
            // The first baseline is placed from the style of the segment where layout starts.
            Matrix textLineMatrix = CreateTextLineMatrix(textBounds, firstTextStyle);
            double initialTranslateY = textLineMatrix.TranslateY;
            CharacterCodeLocation nextLineStartAt = initialStartAt;
            while (nextLineStartAt.SegmentIndex < segments.Count)
            {
                TextLineLayoutResult layoutResult = LayoutTextLineWithWrap(
                    segments, nextLineStartAt, textBounds,
                    textOverflowX, textOverflowY, textLineMatrix, leadingMultiplier, textWrapping,
                    isStyledRtlBase);

                // Done means a line made no progress. Either the input is used up, vertical
                // clipping stopped the line before it took anything, or, in Wrap mode, the line's
                // first character does not fit.
                if (layoutResult.IsDone())
                {
                    break;
                }

                if (!layoutResult.HasTextLine(out TextLine textLine,
                    out CharacterCodeLocation actualNextLineStartAt,
                    out Matrix nextLineTextMatrix))
                {
                    throw new NotSupportedException();
                }

                // A line with no segments, such as the gap between two newlines, is not emitted,
                // but the matrix still moves down past it.
                if (textLine.Segments.Count > 0)
                {
                    lines.Add(textLine);
                }

                double lineBottom = textBounds.Top +
                    (nextLineTextMatrix.TranslateY - initialTranslateY);
                consumedBottom = Math.Min(consumedBottom, lineBottom);
                textLineMatrix = nextLineTextMatrix;
                nextLineStartAt = actualNextLineStartAt;
            }

            // This is either past the last segment or the start of the first line that did not
            // fit.
            remainingStartAt = nextLineStartAt;
            return lines;
        }

        /// <summary>
        /// Lays out wrapped lines whose styles differ, spacing baselines from each line's own font
        /// metrics instead of a fixed leading. It stops at the first line whose descent would cross
        /// the bottom of the box. Only ParagraphContinuation uses it, and only for unrotated text.
        /// </summary>
        private static IList<TextLine> LayoutParagraphWithMixedLineMetrics(
            IList<TextSegment> segments,
            PdfRectangle textBounds,
            double leadingMultiplier,
            CharacterCodeLocation startAt,
            out CharacterCodeLocation remainingStartAt,
            out double consumedBottom,
            bool? isStyledRtlBase = null)
        {
            if (segments == null)
            {
                throw new ArgumentNullException(nameof(segments));
            }

            var lines = new List<TextLine>();
            // The matrix stays at the box's top-left for every line. It only supplies the
            // horizontal start for breaking, since vertical overflow is Visible below and each
            // baseline is computed separately.
            var matrix = Matrix.Translate(textBounds.Left, textBounds.Top);
            var lineTop = textBounds.Top;
            var previousDescent = 0.0;
            var previousSmallerAscent = 0.0;
            var previousLeading = 0.0;
            consumedBottom = textBounds.Top;

            while (startAt.SegmentIndex < segments.Count)
            {
                // Horizontal clipping with wrapping decides where lines break; vertical fit is
                // tested by the metrics check further down instead.
                TextLineLayoutResult layoutResult = LayoutTextLineWithWrap(
                    segments,
                    startAt,
                    textBounds,
                    TextOverflow.Clip,
                    TextOverflow.Visible,
                    matrix,
                    leadingMultiplier,
                    TextWrapping.Wrap,
                    isStyledRtlBase);

                // No result means the remaining segments are used up or a line made no progress.
                if (!layoutResult.HasTextLine(out TextLine line, out var nextStartAt, out _))
                {
                    break;
                }

                // A blank line takes its metrics from the segment at its start, usually the
                // newline marker, so it still takes up height.
                IEnumerable<TextStyle> textStyles = line.Segments.Count == 0
                    ? new[] { segments[startAt.SegmentIndex].TextStyle }
                    : line.Segments.Select(segment => segment.TextStyle);

                double ascent = 0.0;
                double descent = 0.0;
                double glyphSize = 0.0;
                double configuredLeading = 0.0;
                // Each style's ascent and descent factors are scaled by its font size. Max and Min
                // put the higher extent on top whichever sign the font gives its factors, and text
                // rise shifts both. With factors 0.8 and -0.2 at 10 pt and no rise, ascent is 8
                // and descent 2.
                foreach (TextStyle textStyle in textStyles)
                {
                    TextRenderer.GetNormalizedFontMetrics(
                        textStyle.Font,
                        out double ascentFactor,
                        out double descentFactor);
                    double currentAscent = ascentFactor * textStyle.FontSize;
                    double currentDescent = descentFactor * textStyle.FontSize;
                    double currentAscentExtent = Math.Max(currentAscent, currentDescent) + textStyle.TextRise;
                    double currentDescentExtent = Math.Min(currentAscent, currentDescent) + textStyle.TextRise;
                    ascent = Math.Max(ascent, currentAscentExtent);
                    descent = Math.Max(descent, -currentDescentExtent);
                    glyphSize = Math.Max(glyphSize, Math.Abs(textStyle.FontSize));
                    // Only a leading that is set explicitly and above zero acts as a minimum pitch
                    // for the line after this one.
                    if (textStyle.HasExplicitLeading && textStyle.Leading > 0.0)
                    {
                        configuredLeading = Math.Max(configuredLeading, textStyle.Leading);
                    }
                }

                // The line pitch is the previous descent plus this line's
                // ascent and extra spacing, but at least the configured
                // leading of the previous line.
                double requiredLeading = Math.Min(
                        previousSmallerAscent,
                        glyphSize)
                    * Math.Max(0.0, leadingMultiplier - 1.0);
                // The baseline sits below the previous baseline by the previous descent plus this
                // ascent plus the extra spacing. For a first line the previous values are zero, so
                // the baseline is one ascent below the top. After a 10-pt line with descent 2, a
                // line with ascent 8 at spacing 1.5 adds 10 × 0.5 = 5, giving 2 + 8 + 5 = 15. An
                // explicit leading of 12 on the previous line would raise this to 12 × 1.5 = 18.
                double baseline = previousDescent
                    + ascent
                    + requiredLeading;
                double nextTop = lineTop - Math.Max(
                    baseline,
                    previousLeading);
                // A line is placed only if its descenders stay inside the box; otherwise layout
                // stops and the line is left for the next box.
                if (nextTop - descent < textBounds.Bottom)
                {
                    break;
                }

                // The lowest descender edge so far becomes the consumed bottom.
                consumedBottom = Math.Min(consumedBottom, nextTop - descent);
                if (line.Segments.Count > 0)
                {
                    // The line matrix is reset to the computed baseline at the left edge. No
                    // rotation is added because this path is only chosen for unrotated text.
                    lines.Add(line.WithMatrix(
                        Matrix.Translate(textBounds.Left, nextTop)));
                }

                // lineTop now holds this line's baseline, and the next line is measured from it.
                lineTop = nextTop;
                previousDescent = descent;
                previousSmallerAscent = glyphSize;
                // The stored minimum pitch is the explicit leading scaled by the line spacing.
                previousLeading = configuredLeading * leadingMultiplier;
                startAt = nextStartAt;
            }

            remainingStartAt = startAt;
            return lines;
        }

        /// <summary>
        /// Finds where one line ends by walking segments and characters from startAt until a
        /// newline, the right edge or the end of the text. It returns the line's segments, where
        /// the next line starts and the matrix for that line, or Done when nothing was taken.
        /// </summary>
        private static TextLineLayoutResult LayoutTextLineWithWrap(IList<TextSegment> segments,
            CharacterCodeLocation startAt, PdfRectangle textBounds,
            TextOverflow textOverflowX, TextOverflow textOverflowY,
            Matrix textLineMatrix, double leadingMultiplier, TextWrapping textWrapping,
            bool? isStyledRtlBase = null)
        {
            // The end point begins at the start, so a line that takes nothing is detected as no
            // progress below.
            TextLineEndPoint endPoint = new TextLineEndPoint(startAt, startAt, textLineMatrix);
            if (endPoint.NextLineStartAt.SegmentIndex >= segments.Count)
            {
                return TextLineLayoutResult.Done();
            }

            Matrix textMatrix = textLineMatrix;

            TextLineEndPoint? lineBreakAtPoint = null;
            var crossedHardBreak = false;
            bool isOutOfBoundsX = false;

            // Each later segment is entered at byte 0; only the first may resume part-way through.
            for (; endPoint.NextLineStartAt.SegmentIndex < segments.Count; endPoint = endPoint.SetNextLineStartAt(
                new CharacterCodeLocation(endPoint.NextLineStartAt.SegmentIndex + 1, 0)))
            {
                int segmentIndex = endPoint.NextLineStartAt.SegmentIndex;
                int byteIndex = endPoint.NextLineStartAt.ByteIndex;

                TextSegment segment = segments[segmentIndex];
                TextStyle textStyle = segment.TextStyle;

                // Under Clip, a line whose position with this segment's style lies outside the box
                // vertically ends here, before anything is taken.
                if (!CanLayoutAlongYAxis(IsOutOfBoundY(textLineMatrix, textBounds, textStyle), textOverflowY))
                {
                    break;
                }

                // The next line's matrix follows the leading of the latest segment reached, which
                // is the newline marker when the line ends at one.
                endPoint = endPoint.SetNextLineTextMatrix(
                        TextRenderer.MoveToNextLine(textLineMatrix, textStyle.Leading * leadingMultiplier));

                // A newline ends the line before the marker and starts the next line after it. The
                // hard-break flag keeps justification off for this line.
                if (segment.IsNewline)
                {
                    if (CanLayoutAlongXAxis(isOutOfBoundsX, textOverflowX))
                    {
                        endPoint = endPoint.SetCutAt(new CharacterCodeLocation(segmentIndex, 0));
                    }
                    endPoint = endPoint.SetNextLineStartAt(
                        new CharacterCodeLocation(segmentIndex + 1, 0));
                    crossedHardBreak = true;
                    break;
                }
                else
                {
                    FontCharacterCodes characterCodes = segment.TextString.CharacterCodes;

                    // A segment resumed part-way is laid out from its character codes at the byte
                    // index; otherwise the whole text string is laid out.
                    IEnumerable<TextRenderer.TextStringCharacterCodeLayoutResult> layoutResults = byteIndex > 0
                        ? TextRenderer.Iterator.LayoutCharacterCodes(characterCodes, byteIndex, textStyle, textMatrix)
                        : TextRenderer.Iterator.LayoutTextString(segment.TextString, textStyle, textMatrix);

                    // The pen position is tracked here and written back to textMatrix at the end
                    // of the segment, so the next segment continues from it.
                    Matrix frozenTextMatrix = textMatrix;

                    foreach (TextRenderer.TextStringCharacterCodeLayoutResult characterCodeLayoutResult in layoutResults)
                    {
                        // Results reported as blank space only move the pen. They are neither
                        // break points nor tested against the edge.
                        if (characterCodeLayoutResult.IsBlankSpace(out _, out Matrix nextTextMatrix))
                        {
                            frozenTextMatrix = nextTextMatrix;
                            continue;
                        }

                        if (!characterCodeLayoutResult.IsCharacter(
                                out int characterCode,
                                out int characterCodeStartIndex,
                                out int characterCodeByteCount,
                                out _,
                                out nextTextMatrix))
                        {
                            throw new NotSupportedException();
                        }

                        frozenTextMatrix = nextTextMatrix;

                        // Once a character has crossed the right edge, the line stays out of
                        // bounds for the rest of this call.
                        if (!isOutOfBoundsX)
                        {
                            isOutOfBoundsX = IsOutOfBoundX(nextTextMatrix, textBounds);
                        }

                        // Break points are recorded while the line still fits. After overflow, one
                        // more is recorded only if none was found before.
                        if (!isOutOfBoundsX || !lineBreakAtPoint.HasValue)
                        {
                            // Track possible break points within this segment if they do not otherwise occur at the end.
                            if (textStyle.Font.TryGetUnicode(characterCode, out string testCharacter)
                                && testCharacter.Length == 1
                                && IsSoftBreakingCharacter(testCharacter[0], out bool preserve))
                            {
                                int cutAt = characterCodeStartIndex;
                                // The line always ends before the break character. Whitespace
                                // (preserve false) is skipped by the next line, while a hyphen,
                                // soft hyphen, zero-width space or em dash starts it, so
                                // "well-known" broken at the hyphen gives "well" and "-known".
                                int nextLineStartAt = !preserve
                                    ? characterCodeStartIndex + characterCodeByteCount
                                    : characterCodeStartIndex;
                                var lineBreakAt = endPoint.SetCutAt(new CharacterCodeLocation(segmentIndex, cutAt));
                                lineBreakAtPoint = lineBreakAt.SetNextLineStartAt(
                                    new CharacterCodeLocation(segmentIndex, nextLineStartAt));
                            }
                        }

                        if (isOutOfBoundsX)
                        {
                            if (lineBreakAtPoint.HasValue)
                            {
                                // Break to fit.
                                break;
                            }
                            else if (textWrapping == TextWrapping.Wrap)
                            {
                                // Break at the last fitting character - we can't overflow.
                                int cutAt = characterCodeStartIndex;
                                int nextLineStartAt = characterCodeStartIndex;
                                var lineBreakAt = endPoint.SetCutAt(new CharacterCodeLocation(segmentIndex, cutAt));
                                lineBreakAtPoint = lineBreakAt.SetNextLineStartAt(
                                    new CharacterCodeLocation(segmentIndex, nextLineStartAt));
                            }
                        }

                        // While characters may be laid out, the end point advances past each one;
                        // under Visible overflow this includes characters beyond the edge.
                        if (CanLayoutAlongXAxis(isOutOfBoundsX, textOverflowX))
                        {
                            int cutAt = characterCodeStartIndex + characterCodeByteCount;
                            var nextLineStartAt = new CharacterCodeLocation(segmentIndex, cutAt);
                            endPoint = endPoint.SetCutAt(nextLineStartAt);
                            endPoint = endPoint.SetNextLineStartAt(nextLineStartAt);
                        }
                    }

                    // On overflow with a break point, the line ends at the most recent break point
                    // recorded, and anything taken after it goes to the next line.
                    if (isOutOfBoundsX && lineBreakAtPoint.HasValue)
                    {
                        endPoint = lineBreakAtPoint.Value;
                        break;
                    }

                    // The pen position reached in this segment becomes the start for the next
                    // segment.
                    textMatrix = frozenTextMatrix;
                }
            }

            // If the next start equals the start, nothing was consumed, for example when the first
            // character on a line is wider than the box in Wrap mode. Done is returned, so callers
            // stop.
            var startsAtEnd = startAt.SegmentIndex == endPoint.NextLineStartAt.SegmentIndex
                && startAt.ByteIndex == endPoint.NextLineStartAt.ByteIndex;

            if (startsAtEnd)
            {
                return TextLineLayoutResult.Done();
            }

            // Content runs from the start to the cut, and newline markers are removed so the line
            // holds only text.
            IEnumerable<TextSegment> segmentsInLine = ExtractSegments(segments, startAt, endPoint.CutAt)
                .Where(s => !s.IsNewline);

            // The TextLine constructor reorders right-to-left text, using the paragraph base
            // direction when one is given.
            return TextLineLayoutResult.SingleLine(new TextLine(
                    segmentsInLine.ToList(), textLineMatrix, crossedHardBreak, isStyledRtlBase),
                endPoint.NextLineStartAt, endPoint.NextLineTextMatrix);
        }

        /// <summary>
        /// Decodes a byte range of font character codes into Unicode. The length is clamped to the
        /// end of the array, and an empty range returns an empty string.
        /// </summary>
        private static string BuildString(byte[] characterBytes, Font font, int startAt, int? length = null)
        {
            int byteIndex = startAt;
            int endAt = length.HasValue ? Math.Min(startAt + length.Value, characterBytes.Length) : characterBytes.Length;

            if (byteIndex >= endAt)
            {
                return string.Empty;
            }

            var stringBuilder = new StringBuilder();
            while (byteIndex < endAt)
            {
                int character = font.GetCharacterFromBytes(characterBytes, byteIndex, out int characterBytesConsumed);
                byteIndex += characterBytesConsumed;

                // A multi-byte code that runs past the end of the range throws rather than being
                // cut.
                if (byteIndex > endAt)
                {
                    throw new InvalidOperationException();
                }

                // Codes the font cannot map to Unicode are dropped, so the result can be shorter
                // than the number of codes.
                if (font.TryGetUnicode(character, out string unicode))
                {
                    stringBuilder.Append(unicode);
                }
            }

            return stringBuilder.ToString();
        }

        private static Matrix MoveBaseline(TextStyle textStyle)
        {
            if (textStyle == null)
            {
                throw new ArgumentNullException(nameof(textStyle));
            }

            TextRenderer.GetNormalizedFontMetrics(textStyle.Font,
                out double ascentFactor, out double descentFactor);
            // The baseline is lowered by the ascent, so the top of the ascenders meets the top of
            // the box. An ascent factor of 0.75 at 12 pt moves it down 9.
            return Matrix.Translate(0.0, -ascentFactor * textStyle.FontSize);
        }

        private static bool IsOutOfBoundX(Matrix textMatrix, PdfRectangle bounds)
        {
            Matrix boundsToPageMatrix = new Matrix(1.0, 1.0, 0.0, 0.0,
                bounds.Left, bounds.Bottom);
            // The text matrix's origin is mapped into coordinates relative to the box's left and
            // bottom, and only its X is compared with 0 and the width. Callers therefore pass the
            // position after a character's advance to test that character.
            Point point = boundsToPageMatrix.Invert().Multiply(textMatrix).Multiply(new Point());
            return (point.X < 0.0) || (point.X > bounds.Width);
        }

        private static bool IsOutOfBoundY(Matrix textMatrix, PdfRectangle bounds, TextStyle textStyle)
        {
            Matrix boundsToPageMatrix = new Matrix(1.0, 1.0, 0.0, 0.0, bounds.Left, bounds.Bottom);
            // Undoing the baseline drop puts the origin at the top of the line in box coordinates.
            // The line is outside when that top is above the box, or when the top minus the line
            // height is below its bottom.
            Matrix textLineToPageLineMatrix = MoveBaseline(textStyle).Multiply(boundsToPageMatrix).Invert()
                .Multiply(textMatrix);

            // Leading serves as the line height, or the font size when the leading is zero. With
            // leading 14, a line whose top is 10 above the bottom fails, since 10 - 14 < 0.
            double lineHeight = (textStyle.Leading != 0) ? textStyle.Leading : textStyle.FontSize;
            if ((textLineToPageLineMatrix.Multiply(new Point()).Y > bounds.Height) ||
                (textLineToPageLineMatrix.Multiply(new Point(0.0, -lineHeight)).Y < 0.0))
            {
                return true;
            }

            return false;
        }

        private static bool CanLayoutAlongXAxis(bool isOutOfBoundX, TextOverflow overflowX)
        {
            // Visible allows any position and Clip only positions inside the box; any other
            // overflow value throws. CanLayoutAlongYAxis follows the same rule.
            switch (overflowX)
            {
                case TextOverflow.Visible:
                    return true;
                case TextOverflow.Clip:
                    return !isOutOfBoundX;
                default:
                    throw new NotSupportedException();
            }
        }

        private static bool CanLayoutAlongYAxis(bool isOutOfBoundY, TextOverflow overflowY)
        {
            switch (overflowY)
            {
                case TextOverflow.Visible:
                    return true;
                case TextOverflow.Clip:
                    return !isOutOfBoundY;
                default:
                    throw new NotSupportedException();
            }
        }

        private static bool IsHardBreakingCharacter(char character)
        {
            // Line feed, carriage return, line separator and paragraph separator all force a
            // break.
            return (character == '\n') || (character == '\r') ||
                (character == '\u2028') || (character == '\u2029');
        }

        private static bool IsSoftBreakingCharacter(char character, out bool preserve)
        {
            preserve = false;

            // There are three groups. Whitespace controls and space break and are consumed.
            // Hyphen, soft hyphen, zero-width space and em dash break but stay with the next line.
            // No-break space, non-breaking hyphen, the two separators and narrow no-break space
            // never break. Any other whitespace breaks and is consumed.
            switch (character)
            {
                case '\t':
                case '\n':
                case '\v':
                case '\f':
                case '\r':
                case ' ':
                case '\u0085':
                    return true;
                case '-':
                case '\u00ad':
                case '\u200b':
                case '—':
                    preserve = true;
                    return true;
                case '\u00a0':
                case '‑':
                case '\u2028':
                case '\u2029':
                case '\u202f':
                    preserve = true;
                    return false;
                default:
                    return char.IsWhiteSpace(character);
            }
        }

        /// <summary>
        /// Gets a value indicating whether a character may be expanded as
        /// part of justification space distribution.
        /// </summary>
        private static bool CanExpandWhenJustify(char character)
        {
            // char.IsWhiteSpace also counts tabs and no-break spaces, so these stretch as well.
            return char.IsWhiteSpace(character);
        }

        private static Matrix CreateTextLineMatrix(PdfRectangle textBounds, TextStyle textStyle)
        {
            if (textStyle == null)
            {
                throw new ArgumentNullException(nameof(textStyle));
            }

            // The line origin is the box's top-left lowered by the ascent, combined with the
            // style's rotation.
            Matrix baseLineTransform = Matrix.Translate(textBounds.Left, textBounds.Top).Multiply(
                MoveBaseline(textStyle));
            return Matrix.Rotate(textStyle.RotationAngle).Multiply(baseLineTransform);
        }

        /// <summary>
        /// Reorders segment layout using the provided directional base.
        ///
        /// Character identity and per-character styles are preserved
        /// through the Bidi mapping. Adjacent characters with the same
        /// style are merged back into segments, avoiding a new segment
        /// for every individual character.
        /// </summary>
        /// <param name="segments">The original logical line.</param>
        /// <param name="rtlBase">Paragraph directional base.</param>
        private static IList<TextSegment> ReorderStyledLine(
            IList<TextSegment> segments, bool rtlBase)
        {
            if (segments == null)
            {
                throw new ArgumentNullException(nameof(segments));
            }

            // A left-to-right line without right-to-left characters
            // needs no reordering.
            if (segments.Count == 0 || (!rtlBase && !segments.Any(
                segment => Bidi.HasRtlCharacters(segment.Text))))
            {
                // An empty line, or one with a left-to-right base and no right-to-left characters,
                // is returned as is.
                return segments;
            }

            string text = string.Concat(
                segments.Select(segment => segment.Text));

            // Reorder by text elements, not individual code
            // points, so a base character and its combining
            // marks stay together.
            int[] clusterBoundaries = StringInfo.ParseCombiningCharacters(text);
            // Each cluster runs from its boundary to the next one, or to the end of the text.
            var clusters = new List<string>(clusterBoundaries.Length);
            for (int i = 0; i < clusterBoundaries.Length; i++)
            {
                int endIndex = i + 1 < clusterBoundaries.Length
                    ? clusterBoundaries[i + 1] : text.Length;
                clusters.Add(text.Substring(
                    clusterBoundaries[i],
                    endIndex - clusterBoundaries[i]));
            }

            // Styles are recorded per UTF-16 position of the concatenated text, so each character
            // keeps its style after reordering.
            var styles = new TextStyle[text.Length];
            int styleIndex = 0;
            foreach (TextSegment segment in segments)
            {
                for (int i = 0; i < segment.Text.Length; i++)
                {
                    styles[styleIndex++] = segment.TextStyle;
                }
            }

            var reordered = new List<TextSegment>();
            var run = new StringBuilder();
            TextStyle runStyle = null;
            // Clusters arrive in visual order, while the characters inside a cluster stay in
            // logical order.
            foreach (int clusterIndex in
                     Bidi.GetStyledVisualOrder(clusters, rtlBase))
            {
                int textStart = clusterBoundaries[clusterIndex];
                int textEnd = textStart + clusters[clusterIndex].Length;
                for (int textIndex = textStart;
                     textIndex < textEnd;
                     textIndex++)
                {
                    TextStyle style = styles[textIndex];
                    // A new run starts when the style instance changes. Equal but distinct style
                    // objects still split runs, since the test is by reference.
                    if (run.Length > 0 &&
                        !ReferenceEquals(runStyle, style))
                    {
                        reordered.Add(
                            new TextSegment(run.ToString(), runStyle));
                        run.Clear();
                    }

                    runStyle = style;
                    run.Append(text[textIndex]);
                }
            }

            if (run.Length > 0)
            {
                reordered.Add(new TextSegment(run.ToString(), runStyle));
            }

            return reordered;
        }

        /// <summary>
        /// Immutable line holding its segments in display order, the matrix where it starts, and
        /// whether it ended at a hard break.
        /// </summary>
        private readonly struct TextLine
        {
            internal TextLine(IList<TextSegment> segments, Matrix textLineMatrix,
                bool endsWithHardBreak = false, bool? isStyledRtlBase = null)
            {
                if (segments == null)
                {
                    throw new ArgumentNullException(nameof(segments));
                }
                if (textLineMatrix == null)
                {
                    throw new ArgumentNullException(nameof(textLineMatrix));
                }

                EndsWithHardBreak = endsWithHardBreak;

                // With a paragraph base direction, the whole line is reordered across segments and
                // runs are rebuilt by style.
                if (isStyledRtlBase.HasValue)
                {
                    Segments = ReorderStyledLine(segments, isStyledRtlBase.Value);
                }
                else if (segments.Any(seg => Bidi.HasRtlCharacters(seg.Text)))
                {
                    // Without a base direction, only segments containing right-to-left characters
                    // are reordered, each within itself, and the order of segments is kept.
                    var reordered = new List<TextSegment>();
                    foreach (TextSegment segment in segments)
                    {
                        if (Bidi.HasRtlCharacters(segment.Text))
                        {
                            string visual =
                                Bidi.LogicalToVisualForRendering(segment.Text);
                            reordered.Add(new TextSegment(visual,
                                segment.TextStyle));
                        }
                        else
                        {
                            reordered.Add(segment);
                        }
                    }
                    Segments = reordered;
                }
                else
                {
                    Segments = segments;
                }

                TextLineMatrix = textLineMatrix;
            }

            internal TextLine WithMatrix(Matrix textLineMatrix)
                => new TextLine(this, textLineMatrix);

            /// <summary>
            /// Copies the already reordered segments, so WithMatrix moves a line without reordering
            /// it a second time.
            /// </summary>
            private TextLine(TextLine line, Matrix textLineMatrix)
            {
                Segments = line.Segments;
                TextLineMatrix = textLineMatrix;
                EndsWithHardBreak = line.EndsWithHardBreak;
            }

            internal bool EndsWithHardBreak { get; }
            internal IList<TextSegment> Segments { get; }
            internal Matrix TextLineMatrix { get; }
        }

        /// <summary>
        /// Text with one style, or a newline marker with empty text. Layout cuts and rebuilds these
        /// when lines are broken.
        /// </summary>
        private sealed class TextSegment
        {
            /// <summary>
            /// Cached encoded form of Text, created on first use by TextString.
            /// </summary>
            private TextStringObject m_textString;

            internal TextSegment(string text, TextStyle textStyle)
                : this(text, isNewline: false, textStyle)
            {
                // The chained constructor runs first, so null text throws ArgumentNullException
                // before this length check; only newline markers may be empty.
                if (text.Length <= 0)
                {
                    throw new ArgumentException("The text must be non-empty.", nameof(text));
                }
            }

            private TextSegment(TextStyle textStyle) : this(string.Empty, isNewline: true, textStyle)
            {
            }

            private TextSegment(string text, bool isNewline, TextStyle textStyle)
            {
                if (text == null)
                {
                    throw new ArgumentNullException(nameof(text));
                }
                if (textStyle == null)
                {
                    throw new ArgumentNullException(nameof(textStyle));
                }
                IsNewline = isNewline;
                Text = text;
                TextStyle = textStyle;
            }

            internal bool IsNewline { get; }
            internal string Text { get; }
            internal TextStyle TextStyle { get; }
            internal TextStringObject TextString
            {
                get
                {
                    // Encoding happens once per segment, and the result is reused by layout,
                    // extraction and SkipConsumedSegments.
                    if (m_textString == null)
                    {
                        m_textString = TextStringObject.Create(TextStyle.Font, Text, null);
                    }

                    return m_textString;
                }
            }

            internal static TextSegment Newline(TextStyle textStyle)
            {
                return new TextSegment(textStyle);
            }
        }

        /// <summary>
        /// A position in the segment list: the segment index plus a byte offset into that segment's
        /// encoded character codes, not a UTF-16 index. The default value points at the first byte
        /// of the first segment.
        /// </summary>
        private readonly struct CharacterCodeLocation
        {
            internal CharacterCodeLocation(int segmentIndex, int byteIndex)
            {
                SegmentIndex = segmentIndex;
                ByteIndex = byteIndex;
            }

            internal int SegmentIndex { get; }
            internal int ByteIndex { get; }
        }

        /// <summary>
        /// CutAt is the exclusive end of the current line's content. NextLineStartAt is where the
        /// next line begins, past consumed whitespace or at a kept break character.
        /// NextLineTextMatrix is where that line is placed. The Set methods return modified copies.
        /// </summary>
        private readonly struct TextLineEndPoint
        {
            internal TextLineEndPoint(CharacterCodeLocation cutAt,
                CharacterCodeLocation nextLineStartAt, Matrix nextLineTextMatrix)
            {
                CutAt = cutAt;
                NextLineStartAt = nextLineStartAt;
                NextLineTextMatrix = nextLineTextMatrix;
            }

            internal CharacterCodeLocation CutAt { get; }
            internal CharacterCodeLocation NextLineStartAt { get; }
            internal Matrix NextLineTextMatrix { get; }

            internal TextLineEndPoint SetCutAt(CharacterCodeLocation value)
            {
                return new TextLineEndPoint(value, NextLineStartAt, NextLineTextMatrix);
            }

            internal TextLineEndPoint SetNextLineStartAt(CharacterCodeLocation value)
            {
                return new TextLineEndPoint(CutAt, value, NextLineTextMatrix);
            }

            internal TextLineEndPoint SetNextLineTextMatrix(Matrix value)
            {
                return new TextLineEndPoint(CutAt, NextLineStartAt, value);
            }
        }

        /// <summary>
        /// Done is the default value and holds no line; SingleLine carries a line with the next
        /// line's start and matrix.
        /// </summary>
        private readonly struct TextLineLayoutResult
        {
            internal static TextLineLayoutResult Done()
            {
                return default(TextLineLayoutResult);
            }

            internal static TextLineLayoutResult SingleLine(TextLine textLine,
                CharacterCodeLocation nextLineStartAt, Matrix nextLineTextMatrix)
            {
                return new TextLineLayoutResult(textLine, nextLineStartAt, nextLineTextMatrix);
            }

            private TextLineLayoutResult(TextLine textLine, CharacterCodeLocation nextLineStartAt,
                Matrix nextLineTextMatrix)
            {
                TextLine = textLine;
                NextLineStartAt = nextLineStartAt;
                NextLineTextMatrix = nextLineTextMatrix;
            }

            private TextLine? TextLine { get; }
            private CharacterCodeLocation NextLineStartAt { get; }
            private Matrix NextLineTextMatrix { get; }

            internal bool IsDone()
            {
                return !TextLine.HasValue;
            }

            internal bool HasTextLine(out TextLine textLine, out CharacterCodeLocation nextLineStartAt, out Matrix nextLineTextMatrix)
            {
                if (TextLine.HasValue)
                {
                    textLine = TextLine.Value;
                    nextLineStartAt = NextLineStartAt;
                    nextLineTextMatrix = NextLineTextMatrix;
                    return true;
                }
                else
                {
                    textLine = default(TextLine);
                    nextLineStartAt = default(CharacterCodeLocation);
                    nextLineTextMatrix = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// Index of an expandable character in the line, with the factor that turns its user-space
        /// share into text space.
        /// </summary>
        private readonly struct CharacterOffsetScaleFactor
        {
            internal CharacterOffsetScaleFactor(int characterIndex, double scaleFactor)
            {
                CharacterIndex = characterIndex;
                ScaleFactor = scaleFactor;
            }

            internal int CharacterIndex { get; }
            internal double ScaleFactor { get; }
        }

        /// <summary>
        /// Segments of an aligned line with its inner and outer bounds.
        /// </summary>
        private readonly struct AlignTextResult
        {
            internal AlignTextResult(IEnumerable<TextSegmentObject> textSegments, TextRenderer.TextBounds lineBounds)
            {
                TextSegments = textSegments;
                LineBounds = lineBounds;
            }

            internal TextRenderer.TextBounds LineBounds { get; }
            internal IEnumerable<TextSegmentObject> TextSegments { get; }
        }

        /// <summary>
        /// Output of formatting: text objects, one inner bounds per line and the union of their
        /// outer bounds, all in page space. It also carries continuation state when
        /// ParagraphContinuation produces it.
        /// </summary>
        internal readonly struct FormatResult
        {
            /// <summary>
            /// Shared empty result with no objects, no lines, empty bounds, no remaining text, no
            /// progress and zero height.
            /// </summary>
            internal static readonly FormatResult Empty =
                new FormatResult(new TextObject[0], new Rectangle[0],
                    Rectangle.Empty, null);

            internal FormatResult(IList<TextObject> textObjects,
                IList<Rectangle> lineBounds, Rectangle textBounds,
                ParagraphContinuation remainingText = null,
                bool madeProgress = false, double consumedHeight = 0.0)
            {
                LineBounds = lineBounds;
                TextBounds = textBounds;
                TextObjects = textObjects;
                RemainingText = remainingText;
                MadeProgress = madeProgress;
                ConsumedHeight = consumedHeight;
            }

            internal IList<Rectangle> LineBounds { get; }
            internal Rectangle TextBounds { get; }
            internal IList<TextObject> TextObjects { get; }
            internal ParagraphContinuation RemainingText { get; }
            internal bool MadeProgress { get; }
            internal double ConsumedHeight { get; }

            /// <summary>
            /// Returns a copy with continuation state, leaving the text and bounds as they are.
            /// </summary>
            internal FormatResult WithParagraphState(
                ParagraphContinuation remainingText,
                bool madeProgress,
                double consumedHeight)
            {
                return new FormatResult(
                    TextObjects, LineBounds, TextBounds,
                    remainingText, madeProgress, consumedHeight);
            }
        }

        /// <summary>
        /// Paragraph snapshot plus the position to resume from. Each Format call lays out what fits
        /// in one box and returns a new continuation for the rest. The instance itself never
        /// changes, so a call can be repeated with another box.
        /// </summary>
        internal sealed class ParagraphContinuation
        {
            /// <summary>
            /// Chosen once in Create and passed to every later continuation, so all boxes use the
            /// same line spacing method.
            /// </summary>
            private readonly bool m_useMixedLineMetrics;
            private readonly IList<TextSegment> m_segments;
            private readonly CharacterCodeLocation m_startAt;
            /// <summary>
            /// Paragraph base direction for styled reordering. It is null when styled reordering is
            /// off or no right-to-left text exists.
            /// </summary>
            private readonly bool? m_isStyledRtlBase;

            private ParagraphContinuation(
                IList<TextSegment> segments,
                CharacterCodeLocation startAt,
                bool useMixedLineMetrics,
                bool? isStyledRtlBase)
            {
                m_segments = segments;
                m_startAt = startAt;
                m_useMixedLineMetrics = useMixedLineMetrics;
                m_isStyledRtlBase = isStyledRtlBase;
            }

            /// <summary>
            /// Builds the snapshot: splits hard breaks, optionally shapes right-to-left text and
            /// sets its base direction, picks the line spacing method and finds the first position
            /// with content.
            /// </summary>
            internal static ParagraphContinuation Create(
                TextFormatter formatter,
                bool useStyledBidi)
            {
                if (formatter == null)
                {
                    throw new ArgumentNullException(nameof(formatter));
                }

                // Hard breaks become newline markers, because continuation layout needs them as
                // line boundaries.
                var segments = ApplyLineBreakPolicy(
                        formatter.Segments, NewlineMode.Preserve)
                    .ToList();
                bool? isStyledRtlBase = null;

                if (useStyledBidi && segments.Any(
                    segment => Bidi.HasRtlCharacters(segment.Text)))
                {
                    // Each newline marker stands for one "\n" in the paragraph string, matching
                    // the single step textStart takes for it below.
                    string paragraph = string.Concat(
                        segments.Select(segment =>
                            segment.IsNewline ? "\n" : segment.Text));
                    // The base direction is decided once from the whole paragraph and shared by
                    // every line and box.
                    isStyledRtlBase = Bidi.IsStyledParagraphRtl(paragraph);
                    string shaped =
                        Bidi.ShapeArabicInLogicalOrder(paragraph);
                    // The shaped text is sliced back into segments by their original lengths, so
                    // Substring needs shaping to keep the string's length. Styles stay with the
                    // same positions.
                    if (shaped != paragraph)
                    {
                        int textStart = 0;
                        for (int i = 0; i < segments.Count; i++)
                        {
                            TextSegment segment = segments[i];
                            if (segment.IsNewline)
                            {
                                textStart++;
                                continue;
                            }

                            int length = segment.Text.Length;
                            string shapedText = shaped.Substring(
                                textStart, length);
                            segments[i] = new TextSegment(
                                shapedText, segment.TextStyle);
                            textStart += length;
                        }
                    }
                }

                var readOnlySegments =
                    new ReadOnlyCollection<TextSegment>(segments);
                // A starting position at the end of a segment is moved forward. When nothing is
                // left, there is no continuation.
                CharacterCodeLocation firstStartAt =
                    SkipConsumedSegments(
                        readOnlySegments, new CharacterCodeLocation(0, 0));
                if (firstStartAt.SegmentIndex >=
                    readOnlySegments.Count)
                {
                    return null;
                }

                TextStyle firstStyle =
                    readOnlySegments[
                        firstStartAt.SegmentIndex].TextStyle;
                // Mixed metrics are used for unrotated text when any segment differs from the
                // first in font, size, leading, rise or the explicit-leading flag. For instance,
                // one larger word switches the whole paragraph to this path.
                bool useMixedLineMetrics = firstStyle.RotationAngle == 0.0 &&
                    readOnlySegments.Any(segment =>
                    {
                        TextStyle textStyle = segment.TextStyle;
                        return textStyle.Font != firstStyle.Font ||
                            textStyle.FontSize != firstStyle.FontSize ||
                            textStyle.Leading != firstStyle.Leading ||
                            textStyle.TextRise != firstStyle.TextRise ||
                            textStyle.HasExplicitLeading !=
                                firstStyle.HasExplicitLeading;
                    });

                return new ParagraphContinuation(
                    readOnlySegments,
                    firstStartAt,
                    useMixedLineMetrics,
                    isStyledRtlBase);
            }

            /// <summary>
            /// Lays the remaining text into one box, using the metric-based or fixed-leading path
            /// chosen in Create.
            /// </summary>
            internal FormatResult Format(
                Rectangle bounds,
                ParagraphStyle paragraphStyle,
                IPageSpace pageSpace)
            {
                if (paragraphStyle == null)
                {
                    throw new ArgumentNullException(nameof(paragraphStyle));
                }
                if (pageSpace == null)
                {
                    throw new ArgumentNullException(nameof(pageSpace));
                }

                // An empty box returns this same continuation with no progress, so the caller can
                // offer a different box.
                if (bounds.IsEmpty)
                {
                    return FormatResult.Empty.WithParagraphState(
                        this, false, 0.0);
                }

                Rectangle adjustedBounds = bounds.Inflate(
                    -paragraphStyle.Indentation.Left,
                    0.0,
                    -paragraphStyle.Indentation.Right,
                    0.0);
                if (adjustedBounds.IsEmpty)
                {
                    return FormatResult.Empty.WithParagraphState(
                        this, false, 0.0);
                }

                PdfRectangle adjustedUserBounds =
                    adjustedBounds.ToUserBounds(pageSpace);
                double leadingMultiplier = paragraphStyle.LineSpacingValue;
                // The fixed-leading path clips on both axes, so it stops at the first line that
                // does not fit vertically.
                IList<TextLine> textLines = m_useMixedLineMetrics
                    ? LayoutParagraphWithMixedLineMetrics(
                        m_segments,
                        adjustedUserBounds,
                        leadingMultiplier,
                        m_startAt,
                        out CharacterCodeLocation remainingText,
                        out double consumedBottom,
                        m_isStyledRtlBase)
                    : LayoutTextWithWrap(
                        m_segments,
                        adjustedUserBounds,
                        TextOverflow.Clip,
                        TextOverflow.Clip,
                        leadingMultiplier,
                        TextWrapping.Wrap,
                        m_startAt,
                        out remainingText,
                        out consumedBottom,
                        m_isStyledRtlBase);
                // Moving past fully consumed segments lets a paragraph that ended exactly at a
                // segment's end count as finished below.
                remainingText = SkipConsumedSegments(m_segments,
                    remainingText);
                // Progress means the resume point moved. A box too small for even one line gives
                // false and hands back an equivalent continuation.
                bool madeProgress =
                    remainingText.SegmentIndex != m_startAt.SegmentIndex ||
                    remainingText.ByteIndex != m_startAt.ByteIndex;
                // A continuation is created only while segments remain.
                var continuation = remainingText.SegmentIndex <
                    m_segments.Count
                        ? new ParagraphContinuation(
                            m_segments,
                            remainingText,
                            m_useMixedLineMetrics,
                            m_isStyledRtlBase)
                        : null;
                // Passing whether text remains lets justification stretch this box's last line
                // when the paragraph continues.
                FormatResult result = TextFormatter.Format(
                    textLines,
                    adjustedUserBounds,
                    paragraphStyle.Alignment,
                    leadingMultiplier,
                    pageSpace,
                    continuation != null);

                // The height stays zero when nothing was laid out.
                double consumedHeight = 0.0;
                if (madeProgress)
                {
                    // The consumed height covers the laid out lines
                    // and the rendered line geometry.
                    double renderedBottom = new Point(
                        adjustedUserBounds.Left, consumedBottom)
                        .ToPageSpace(pageSpace).Y;
                    // The consumed height runs from the box's top to the largest page-space bottom
                    // among the layout bottom, the overall text bounds and each line's bounds, and
                    // is never negative. A top of 100, a layout bottom of 160 and a line bottom of
                    // 163 give 63.
                    if (!result.TextBounds.IsEmpty)
                    {
                        renderedBottom = Math.Max(
                            renderedBottom,
                            result.TextBounds.Bottom);
                    }
                    foreach (Rectangle lineBounds in result.LineBounds)
                    {
                        if (!lineBounds.IsEmpty)
                        {
                            renderedBottom = Math.Max(
                                renderedBottom,
                                lineBounds.Bottom);
                        }
                    }
                    consumedHeight = Math.Max(
                        0.0, renderedBottom - bounds.Top);
                }

                return result.WithParagraphState(
                    continuation, madeProgress, consumedHeight);
            }

            private static CharacterCodeLocation SkipConsumedSegments(
                IList<TextSegment> segments,
                CharacterCodeLocation startAt)
            {
                // Moves past segments whose encoded bytes are all consumed, so (2, 5) becomes (3,
                // 0) when segment 2 has 5 bytes. It stops at a newline marker, which layout
                // consumes itself, or at a segment with bytes left.
                while (startAt.SegmentIndex < segments.Count)
                {
                    TextSegment segment = segments[startAt.SegmentIndex];
                    if (segment.IsNewline)
                    {
                        break;
                    }

                    int characterByteCount =
                        segment.TextString.CharacterCodes.Data.Length;
                    if (startAt.ByteIndex < characterByteCount)
                    {
                        break;
                    }

                    startAt = new CharacterCodeLocation(
                        startAt.SegmentIndex + 1, 0);
                }

                return startAt;
            }
        }

        /// <summary>
        /// Splits segments at hard line breaks and applies the newline mode to them.
        /// </summary>
        private static IEnumerable<TextSegment> ApplyLineBreakPolicy(
            IEnumerable<TextSegment> segments, NewlineMode newlineMode)
        {
            // Lazily yields segments with hard breaks handled. Preserve splits around newline
            // markers, Space puts one space per break, and Drop removes the break. "a\r\nb" gives
            // "a", a marker and "b" under Preserve, "a b" under Space and "ab" under Drop.
            bool previousEndedWithCarriageReturn = false;

            foreach (TextSegment segment in segments)
            {
                TextStyle textStyle = segment.TextStyle;
                string text = segment.Text;
                int length = text.Length;

                // A carriage return and line feed split across two segments form a single break.
                int runStart = previousEndedWithCarriageReturn && length > 0 && text[0] == '\n' ? 1 : 0;
                // Remembered for the next segment, so a CR at the end of one segment and an LF at
                // the start of the next count as one break.
                previousEndedWithCarriageReturn = length > 0 && text[length - 1] == '\r';
                // A segment that is only the LF of such a pair adds nothing.
                if (runStart == 1 && length == 1)
                {
                    continue;
                }

                int index = runStart;
                StringBuilder builder = null;
                while (index < length)
                {
                    char character = text[index];
                    if (!IsHardBreakingCharacter(character))
                    {
                        index++;
                        continue;
                    }

                    // The builder is created at the first break; a segment without breaks never
                    // creates it and is yielded unchanged below.
                    builder = builder ?? new StringBuilder();
                    builder.Append(text, runStart, index - runStart);
                    // A CR followed by LF inside the segment is one break.
                    if (character == '\r' && index + 1 < length && text[index + 1] == '\n')
                    {
                        index += 2;
                    }
                    else
                    {
                        index++;
                    }

                    switch (newlineMode)
                    {
                        case NewlineMode.Preserve:
                            if (builder.Length > 0)
                            {
                                yield return new TextSegment(builder.ToString(), textStyle);
                                builder.Clear();
                            }
                            yield return TextSegment.Newline(textStyle);
                            break;
                        case NewlineMode.Space:
                            builder.Append(' ');
                            break;
                        case NewlineMode.Drop:
                            break;
                        default:
                            throw new NotSupportedException();
                    }

                    runStart = index;
                }

                // The text after the last break is flushed. Under Space, a trailing break leaves a
                // trailing space, so "a\n" becomes "a ".
                if (builder != null)
                {
                    builder.Append(text, runStart, index - runStart);
                    if (builder.Length > 0)
                    {
                        yield return new TextSegment(builder.ToString(), textStyle);
                    }
                }
                else
                {
                    // A leading LF that completed a previous CR is cut off here.
                    yield return runStart == 0
                        ? segment
                        : new TextSegment(text.Substring(runStart), textStyle);
                }
            }
        }

        /// <summary>
        /// Returns the segments, or parts of segments, between two character code locations.
        /// </summary>
        private static IEnumerable<TextSegment> ExtractSegments(IList<TextSegment> segments,
            CharacterCodeLocation startAt, CharacterCodeLocation endAt)
        {
            // Returns content from startAt up to endAt, where endAt is exclusive and both are
            // segment and byte positions. An inverted range or a start past the list yields
            // nothing.
            if (startAt.SegmentIndex > endAt.SegmentIndex || startAt.SegmentIndex >= segments.Count)
            {
                yield break;
            }

            if (startAt.SegmentIndex == endAt.SegmentIndex)
            {
                if (startAt.ByteIndex > endAt.ByteIndex)
                {
                    yield break;
                }

                TextSegment onlySegment = segments[startAt.SegmentIndex];
                byte[] onlyData = onlySegment.TextString.CharacterCodes.Data;
                // Whole segments are returned as they are, keeping their cached encoding; newline
                // markers are always whole.
                if (onlySegment.IsNewline || (startAt.ByteIndex <= 0 && endAt.ByteIndex >= onlyData.Length))
                {
                    yield return onlySegment;
                    yield break;
                }

                TextStyle onlyStyle = onlySegment.TextStyle;
                // A partial range is decoded back to text. If no code in it maps to Unicode,
                // nothing is yielded.
                string onlyText = BuildString(onlyData, onlyStyle.Font,
                    startAt.ByteIndex, endAt.ByteIndex - startAt.ByteIndex);
                if (!string.IsNullOrEmpty(onlyText))
                {
                    yield return new TextSegment(onlyText, onlyStyle);
                }
                yield break;
            }

            // First, possibly partial, segment.
            TextSegment firstSegment = segments[startAt.SegmentIndex];
            byte[] firstData = firstSegment.TextString.CharacterCodes.Data;
            // The first segment is whole when the range starts at its byte 0; a start at or past
            // its end contributes nothing.
            if (firstSegment.IsNewline || startAt.ByteIndex <= 0)
            {
                yield return firstSegment;
            }
            else if (startAt.ByteIndex < firstData.Length)
            {
                TextStyle firstStyle = firstSegment.TextStyle;
                string firstText = BuildString(firstData, firstStyle.Font, startAt.ByteIndex);
                if (!string.IsNullOrEmpty(firstText))
                {
                    yield return new TextSegment(firstText, firstStyle);
                }
            }

            // Whole segments in between.
            for (int i = startAt.SegmentIndex + 1; i < endAt.SegmentIndex && i < segments.Count; i++)
            {
                // Segments strictly between the two ends are always whole.
                yield return segments[i];
            }

            // An end past the list means the middle loop has already returned everything through
            // the last segment.
            if (endAt.SegmentIndex >= segments.Count)
            {
                yield break;
            }

            // Last, possibly partial, segment.
            TextSegment lastSegment = segments[endAt.SegmentIndex];
            byte[] lastData = lastSegment.TextString.CharacterCodes.Data;
            // A newline marker at the end is included only if the cut lies past its start.
            // LayoutTextLineWithWrap cuts at byte 0, so there it is left out.
            if (lastSegment.IsNewline)
            {
                if (endAt.ByteIndex > 0)
                {
                    yield return lastSegment;
                }
            }
            else if (endAt.ByteIndex >= lastData.Length)
            {
                yield return lastSegment;
            }
            else if (endAt.ByteIndex > 0)
            {
                // A partial last segment contributes its bytes before the cut, decoded back to
                // text.
                TextStyle lastStyle = lastSegment.TextStyle;
                string lastText = BuildString(lastData, lastStyle.Font, 0, endAt.ByteIndex);
                if (!string.IsNullOrEmpty(lastText))
                {
                    yield return new TextSegment(lastText, lastStyle);
                }
            }
        }
    }
}
