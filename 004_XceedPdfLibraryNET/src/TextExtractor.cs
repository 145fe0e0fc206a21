/*
 * Turns an ordered sequence of page characters into text, inferring spaces and line breaks from
 * glyph positions and sizes. GetTextWithSpacings compares each character with the one before it.
 * When neither is rotated it calls AdjustHorizontalSpacing, when both are rotated it calls
 * AdjustVerticalSpacing, and when rotation changes between them it ends the line outright.
 * Characters build up in a line buffer, and CompleteLine moves that buffer into the result,
 * reordering right-to-left text through Bidi. The highest coordinate reached on the current line
 * is shared by ref between these methods and is what reveals a move to a new line; it is Y for
 * horizontal text and X for rotated text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
    internal static class TextExtractor
    {
        /// <summary>
        /// A character starts a new line when its distance from the line's highest coordinate
        /// exceeds this fraction of the smaller text size; for size 12 the limit is 10.8.
        /// </summary>
        internal const double EndOfLineTrigger = 0.9;
        /// <summary>
        /// A space is inserted when the gap after the previous glyph reaches this fraction of the
        /// larger glyph extent; widths 6 and 8 give round(8 × 0.265, 2) = 2.12.
        /// </summary>
        private const double HorizontalTextSpacingTrigger = 0.265;
        /// <summary>
        /// When the jump from the previous character exceeds this multiple of the smaller text
        /// size, an extra blank line is added; for size 12 the limit is 20.4.
        /// </summary>
        private const double EndOfDoubleLineTrigger = 1.7;

        /// <summary>
        /// When isLocationX_InOrder is true, any character lying left of its predecessor forces a
        /// new line. A null or empty input yields an empty string.
        /// </summary>
        internal static string GetTextWithSpacings( IEnumerable<PageCharacter> characters, bool isLocationX_InOrder = false )
        {
            if( characters == null )
                return string.Empty;

            // Count and ElementAt enumerate the sequence repeatedly, so it must yield the same
            // characters in the same order on every pass.
            int charCount = characters.Count();

            if( charCount == 0 )
                return string.Empty;

            var stringBuilder = new StringBuilder( charCount );
            var lineBuilder = new StringBuilder();
            // Zero means no reference yet. Both Adjust methods treat a value of zero or less as
            // distance 0, so the first character of a line never triggers a break.
            double currentLineHighestPdfLocation = 0;

            for( int pos = 0; pos < charCount; pos++ )
            {
                var currentChar = characters.ElementAt( pos );

                // The first character has no predecessor and is appended directly.
                if( pos > 0 )
                {
                    var precChar = characters.ElementAt( pos - 1 );
                    if( currentChar.IsRotated )
                    {
                        if( precChar.IsRotated )
                        {
                            // Vertical text
                            AdjustVerticalSpacing(
                                currentChar, precChar,
                                ref currentLineHighestPdfLocation,
                                ref lineBuilder, ref stringBuilder );
                        }
                        else
                        {
                            // End of horizontal line
                            CompleteLine( ref stringBuilder, ref lineBuilder, ref currentLineHighestPdfLocation );
                            // CompleteLine already ends the flushed line with a newline, so this
                            // second newline leaves a blank line between horizontal and rotated
                            // text.
                            stringBuilder.AppendLine();
                        }
                    }
                    else
                    {
                        if( precChar.IsRotated )
                        {
                            // End of vertical line
                            CompleteLine( ref stringBuilder, ref lineBuilder, ref currentLineHighestPdfLocation );
                            stringBuilder.AppendLine();
                        }
                        else
                        {
                            // Horizontal text
                            AdjustHorizontalSpacing(
                                currentChar, precChar, isLocationX_InOrder,
                                ref currentLineHighestPdfLocation,
                                ref lineBuilder, ref stringBuilder );
                        }
                    }
                }
                // The character is appended after the spacing decision, so an inserted space comes
                // before it. If a line was just completed, this character becomes the first of the
                // new line.
                lineBuilder.Append( currentChar.Value );
                // The maximum is tracked per line, because CompleteLine resets it to 0.
                currentLineHighestPdfLocation =
                    Math.Max( currentChar.IsRotated ? currentChar.PdfLocation.X : currentChar.PdfLocation.Y,
                        currentLineHighestPdfLocation );
            }

            // Finalizing processed line
            if( lineBuilder.Length > 0 )
            {
                // The final line is appended without a trailing newline.
                string line = lineBuilder.ToString();
                // Process RTL text
                stringBuilder.Append( Bidi.HasRtlCharacters( line ) ? Bidi.LogicalToVisualForExtraction( line ) : line );
            }

            return stringBuilder.ToString();
        }

        #region Private methods

        /// <summary>
        /// Works out the spacing between two unrotated characters. A space is added when the
        /// previous character is not a space, both sit within the previous glyph's height
        /// vertically, and the gap reaches the spacing trigger. For example, X 100 then 108 with
        /// width 6 gives a gap of 2, which passes the threshold of 1.59. The line ends when Y moves
        /// more than 0.9 × the smaller point size from the line's highest Y, or when X goes
        /// backward and isLocationX_InOrder is set.
        /// </summary>
        private static void AdjustHorizontalSpacing(
            PageCharacter currentCharacter, PageCharacter previousCharacter,
            bool isLocationX_InOrder,
            ref double currentLineHighestPdfLocation,
            ref StringBuilder lineBuilder,
            ref StringBuilder stringBuilder )
        {
            if( currentCharacter == null )
                throw new ArgumentNullException( "currentCharacter" );

            if( previousCharacter == null )
                throw new ArgumentNullException( "previousCharacter" );

            if( lineBuilder == null )
                throw new ArgumentNullException( "lineBuilder" );

            if( stringBuilder == null )
                throw new ArgumentNullException( "stringBuilder" );

            var vertSpacing = Math.Abs( currentCharacter.PdfLocation.Y - previousCharacter.PdfLocation.Y );
            // The distance is measured from the highest Y on the line, not from the previous
            // character. With highest Y 700, current Y 686 and size 12, 14 exceeds 10.8 and the
            // line ends.
            var currentLeftDiff = currentLineHighestPdfLocation <= 0
                ? 0 : Math.Abs( currentLineHighestPdfLocation - currentCharacter.PdfLocation.Y );
            var minTextSize = Math.Min( currentCharacter.PointSize, previousCharacter.PointSize );
            var textSpacing = Math.Abs( currentCharacter.PdfLocation.X - previousCharacter.PdfLocation.X );

            // The gap is the distance between the two origins minus the previous glyph's width.
            // Overlapping or kerned glyphs give 0.
            textSpacing = previousCharacter.Bounds.Width <= textSpacing
                ? Math.Round( textSpacing - previousCharacter.Bounds.Width, 2 )
                : 0;

            var isNewLine = currentLeftDiff > minTextSize * TextExtractor.EndOfLineTrigger
                || ( isLocationX_InOrder && currentCharacter.PdfLocation.X < previousCharacter.PdfLocation.X );

            // Skipping this when the previous character is a space prevents doubled spaces. The
            // height check stops a space being added across lines.
            if( !isNewLine && previousCharacter.Value != " " && vertSpacing < previousCharacter.Bounds.Height )
            {
                if( textSpacing
                    >= Math.Round( Math.Max( previousCharacter.Bounds.Width, currentCharacter.Bounds.Width )
                    * TextExtractor.HorizontalTextSpacingTrigger, 2 ) )
                {
                    lineBuilder.Append( " " );
                }
            }

            if( isNewLine ) //Different paragraph detected 
            {
                CompleteLine( ref stringBuilder, ref lineBuilder, ref currentLineHighestPdfLocation );

                // For example, a vertical jump of 25 at size 12 exceeds 20.4, so the previous line
                // is followed by an empty line.
                if( vertSpacing > minTextSize * TextExtractor.EndOfDoubleLineTrigger )
                {
                    stringBuilder.AppendLine();
                }
            }
        }

        /// <summary>
        /// Mirrors AdjustHorizontalSpacing for rotated text with the axes swapped. The Y gap,
        /// measured against glyph heights, decides on a space, and the X distance from the line's
        /// highest X decides on a line break. The smaller text size here is the narrower bounds
        /// width rather than the point size. A line also ends when Y moves against the rotation
        /// direction: increasing for text rotated down, or decreasing for text rotated up.
        /// </summary>
        private static void AdjustVerticalSpacing(
            PageCharacter currentCharacter, PageCharacter previousCharacter,
            ref double currentLineHighestPdfLocation,
            ref StringBuilder lineBuilder,
            ref StringBuilder stringBuilder )
        {
            if( currentCharacter == null )
                throw new ArgumentNullException( "currentCharacter" );

            if( previousCharacter == null )
                throw new ArgumentNullException( "previousCharacter" );

            if( lineBuilder == null )
                throw new ArgumentNullException( "lineBuilder" );

            if( stringBuilder == null )
                throw new ArgumentNullException( "stringBuilder" );

            var horizSpacing = Math.Abs( currentCharacter.PdfLocation.X - previousCharacter.PdfLocation.X );
            var currentTopDiff = currentLineHighestPdfLocation <= 0
                ? 0 : Math.Abs( currentLineHighestPdfLocation - currentCharacter.PdfLocation.X );
            var minTextSize = Math.Min( currentCharacter.Bounds.Width, previousCharacter.Bounds.Width );
            var textSpacing = Math.Abs( currentCharacter.PdfLocation.Y - previousCharacter.PdfLocation.Y );

            // The gap along the rotated line is the Y distance minus the previous glyph's height;
            // overlapping glyphs give 0.
            textSpacing = previousCharacter.Bounds.Height <= textSpacing
                ? Math.Round( textSpacing - previousCharacter.Bounds.Height, 2 )
                : 0;

            if( previousCharacter.Value != " " && horizSpacing < previousCharacter.Bounds.Width )
            {
                if( textSpacing
                    >= Math.Round( Math.Max( previousCharacter.Bounds.Height, currentCharacter.Bounds.Height )
                    * TextExtractor.HorizontalTextSpacingTrigger, 2 ) )
                {
                    lineBuilder.Append( " " );
                }
            }

            if( ( currentTopDiff > minTextSize * TextExtractor.EndOfLineTrigger
                  || ( ( currentCharacter.IsRotatedDown && currentCharacter.PdfLocation.Y > previousCharacter.PdfLocation.Y ) ) ||
                      ( currentCharacter.IsRotatedUp
                        && currentCharacter.PdfLocation.Y < previousCharacter.PdfLocation.Y ) ) ) // Different paragraph detected 
            {
                CompleteLine( ref stringBuilder, ref lineBuilder, ref currentLineHighestPdfLocation );

                if( horizSpacing > minTextSize * TextExtractor.EndOfDoubleLineTrigger )
                {
                    stringBuilder.AppendLine();
                }
            }
        }

        /// <summary>
        /// Appends the buffered line followed by a newline, reordering it visually if it contains
        /// right-to-left characters. It then clears the buffer and resets the highest coordinate to
        /// 0, so the next character is not measured against the old line. An empty buffer still
        /// produces a newline.
        /// </summary>
        private static void CompleteLine( ref StringBuilder stringBuilder, ref StringBuilder lineBuilder, ref double currentLineHighestPdfLocation )
        {
            // If either builder is null, nothing is flushed and the reference coordinate is left
            // unchanged.
            if( stringBuilder == null || lineBuilder == null )
                return;

            //Finalizing processed line
            string line = lineBuilder.ToString();
            // Process RTL text
            stringBuilder.AppendLine( Bidi.HasRtlCharacters( line ) ? Bidi.LogicalToVisualForExtraction( line ) : line );
            lineBuilder.Clear();
            currentLineHighestPdfLocation = 0;
        }

        #endregion
    }
}
