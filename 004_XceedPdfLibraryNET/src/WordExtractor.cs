/*
 * Groups a page's positioned characters into lines and then into words, handling right-to-left
 * lines and text rotated up or down. GetWords first calls GetLines, which splits the input
 * sequence in its given order wherever IsNewLine sees a change of rotation, a baseline jump or a
 * step back in reading order. GetWords then walks each line in reading direction. Whitespace and
 * IsWordSpace gaps close the current word. Every word stays inside one line, and no whitespace
 * character is ever stored in a word.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal static class WordExtractor
    {
        /// <summary>
        /// Fraction of the wider of two neighbouring characters that the gap between them must
        /// reach to split words; with widths 10 and 8 the threshold is round(10 * 0.2, 2) = 2.
        /// </summary>
        private const double HorizontalWordSpacingTrigger = 0.2d;

        /// <summary>
        /// Returns an empty collection for null or empty input; otherwise lines come from GetLines,
        /// and each line is scanned from its last character to its first when it contains any RTL
        /// text, so that the right-to-left reading order is followed.
        /// </summary>
        internal static ReadOnlyCollection<Word> GetWords( IEnumerable<PageCharacter> characters )
        {
            var words = new List<Word>();
            // Exit condition 1.
            if( characters == null )
            {
                return new ReadOnlyCollection<Word>( words );
            }

            // Exit condition 2.
            if( characters.Count() == 0 )
            {
                return new ReadOnlyCollection<Word>( words );
            }

            List<List<PageCharacter>> characterLines = WordExtractor.GetLines( characters );
            // A single buffer is cleared after each Word is built from it, so one word is
            // collected at a time and none carries over to the next line.
            List<PageCharacter> wordCharacters = new List<PageCharacter>();
            // The value is ignored if the word contains a single character or is empty.
            bool areWordCharactersRTL = false;
            // Each line is scanned independently, and its RTL test is made once over the
            // concatenated character values of the whole line.
            foreach( List<PageCharacter> lineCharacters in characterLines )
            {
                // Are there RTL characters in this line?
                bool lineHasRtlCharacters = Bidi.HasRtlCharacters( String.Join( "", lineCharacters.Select( c => c.Value ) ) );

                // Start val.
                int currentIndex = lineHasRtlCharacters ? lineCharacters.Count - 1 : 0;
                // End val.
                int greatestIndex = lineHasRtlCharacters ? -1 : lineCharacters.Count;
                // Direction.
                Action updateCurrentConsumedCharIndex = lineHasRtlCharacters ? (Action) ( () => --currentIndex ) : ( () => ++currentIndex );

                // The end value is one step past the last index in the scan direction; for a
                // four-character RTL line the indices are 3, 2, 1, 0, and the loop stops at -1.
                while( currentIndex != greatestIndex )
                {
                    // Non-space characters either start a word, close the current word and start a
                    // new one, or extend the current one; in an RTL line a word that began with an
                    // LTR character is met back to front, so later characters are inserted at
                    // index 0 to restore left-to-right order.
                    PageCharacter currentCharacter = lineCharacters[ currentIndex ];

                    // if the character is a space, add current word (if any) and discard character.
                    if( String.IsNullOrWhiteSpace( currentCharacter.Value ) )
                    {
                        if( wordCharacters.Count != 0 )
                        {
                            words.Add( new Word( wordCharacters ) );
                            wordCharacters.Clear();
                        }      
                    }
                    // If the word is empty, add the character.
                    else if( wordCharacters.Count == 0 )
                    {
                        // The first character of a word is never tested by IsWordSpace, because
                        // there is nothing to measure a gap from.
                        wordCharacters.Add( currentCharacter );
                        // The value is ignored if the word contains a single character or is empty.
                        areWordCharactersRTL = Bidi.HasRtlCharacters( currentCharacter.ToString() );
                    }
                    // Is this character part of a new word?
                    else if( IsWordSpace( currentCharacter, lineHasRtlCharacters, areWordCharactersRTL, wordCharacters ) )
                    {
                        // A detected boundary ends the buffered word and makes the current
                        // character the first of the next word, recomputing the RTL flag from it.
                        words.Add( new Word( wordCharacters ) );
                        wordCharacters.Clear();
                        wordCharacters.Add( currentCharacter );
                        // The value is ignored if the word contains a single character or is empty.
                        areWordCharactersRTL = Bidi.HasRtlCharacters( currentCharacter.ToString() );
                    }
                    // Not a space, not a new word.
                    else
                    {
                        // If line has RTL Chars.
                        if( lineHasRtlCharacters )
                        {
                            // but is characters RTL,
                            if( areWordCharactersRTL )
                            {
                                // Append to end.
                                wordCharacters.Add( currentCharacter );
                            }
                            // and is character LTR.
                            else
                            {
                                // Insert at the beginning.
                                wordCharacters.Insert( 0, currentCharacter );
                            }
                        }
                        else
                        {
                            // Append to end.
                            wordCharacters.Add( currentCharacter );
                        }
                    }

                    // prepare for next loop.
                    updateCurrentConsumedCharIndex();
                }

                // Last char.
                if( wordCharacters.Count() > 0 )
                {
                    // Flushes the word still buffered at the end of the line, so a word never
                    // continues into the next line.
                    words.Add( new Word( wordCharacters ) );
                    wordCharacters.Clear();
                }
            }

            return new ReadOnlyCollection<Word>( words );
        }

        /// <summary>
        /// Returns true when the current character starts a new word relative to the last character
        /// taken into the buffer; a rotation difference of more than 0.001 always splits, otherwise
        /// both a cross-line offset test and a minimum gap test must pass.
        /// </summary>
        private static bool IsWordSpace( PageCharacter currentCharacter, bool lineHasRtlCharacters, bool areWordCharactersRTL, List<PageCharacter> wordCharacters )
        {
            // Exit condition 1: Current character is null.
            if( currentCharacter == null )
            {
                return false;
            }
            // Exit condition 2: the word being extracted is the first word.
            if( wordCharacters == null || wordCharacters.Count == 0 )
            {
                return false;
            }

            // Previous character in the same line.
            PageCharacter previousCharacter = ( lineHasRtlCharacters && areWordCharactersRTL == false ) ? wordCharacters.First() : wordCharacters.Last();

            // Exit condition 3: different effective rotation angles.
            if( AreSameEffectiveRotationAngle( currentCharacter.TextStyle, previousCharacter.TextStyle ) == false )
            {
                return true;
            }

            // For text rotated up or down the roles of the axes swap: the X difference measures
            // drift across the line and the Y difference measures advance along it.
            if( currentCharacter.IsRotatedDown || currentCharacter.IsRotatedUp )
            {
                // The gap along the line is the distance between origins minus the previous width
                // for LTR text not rotated up, or plus the current width otherwise; a distance not
                // larger than the relevant width gives a gap of 0.
                double horizontalSpacing = Math.Abs( currentCharacter.PdfLocation.X - previousCharacter.PdfLocation.X );
                double verticalSpacing = Math.Round( Math.Abs( currentCharacter.PdfLocation.Y - previousCharacter.PdfLocation.Y ), 3 );
                verticalSpacing = ( lineHasRtlCharacters == false && currentCharacter.IsRotatedUp == false ) ?
                                  ( ( Math.Round( previousCharacter.Bounds.Width, 3 ) < verticalSpacing ) ? Math.Round( verticalSpacing - previousCharacter.Bounds.Width, 2 ) : 0d ) :
                                  ( ( Math.Round( currentCharacter.Bounds.Width, 3 ) < verticalSpacing ) ? Math.Round( verticalSpacing + currentCharacter.Bounds.Width, 2 ) : 0d );

                return ( horizontalSpacing < previousCharacter.Bounds.Width ) &&
                       ( verticalSpacing >= Math.Round( Math.Max( previousCharacter.Bounds.Width, currentCharacter.Bounds.Width ) * WordExtractor.HorizontalWordSpacingTrigger, 2 ) );
            }
            else
            {
                // Here horizontalSpacing is the baseline (Y) offset and verticalSpacing the
                // advance along X. For example, with previous X 100 and width 6 and current X 108
                // and width 5 in an LTR line, the gap is 8 - 6 = 2 against a threshold of round(6
                // * 0.2, 2) = 1.2, so a new word starts; at X 106.5 the gap of 0.5 keeps the same
                // word.
                double horizontalSpacing = Math.Abs( currentCharacter.PdfLocation.Y - previousCharacter.PdfLocation.Y );
                double verticalSpacing = Math.Round( Math.Abs( currentCharacter.PdfLocation.X - previousCharacter.PdfLocation.X ), 3 );
                verticalSpacing = ( lineHasRtlCharacters == false ) ?
                                  ( ( Math.Round( previousCharacter.Bounds.Width, 3 ) < verticalSpacing ) ? Math.Round( verticalSpacing - previousCharacter.Bounds.Width, 2 ) : 0d ) :
                                  ( ( Math.Round( currentCharacter.Bounds.Width, 3 ) < verticalSpacing ) ? Math.Round( verticalSpacing - currentCharacter.Bounds.Width, 2 ) : 0d );

                // A boundary also needs the baseline offset to be smaller than the previous
                // character's height; otherwise the result is false and the character joins the
                // current word.
                return ( horizontalSpacing < previousCharacter.Bounds.Height ) &&
                       ( verticalSpacing >= Math.Round( Math.Max( previousCharacter.Bounds.Width, currentCharacter.Bounds.Width ) * WordExtractor.HorizontalWordSpacingTrigger, 2 ) );
            }
        }

        /// <summary>
        /// Treats two styles as sharing a rotation when their angles differ by at most 0.001; a
        /// null style throws ArgumentNullException.
        /// </summary>
        private static bool AreSameEffectiveRotationAngle( TextStyle textStyle1, TextStyle textStyle2 )
        {
            // PageCharacter1 text style.
            if( textStyle1 == null )
            {
                throw new ArgumentNullException( "textStyle1" );
            }

            //  PageCharacter2 text style
            if( textStyle2 == null )
            {
                throw new ArgumentNullException( "textStyle2" );
            }

            double angle1 = textStyle1.RotationAngle;
            double angle2 = textStyle2.RotationAngle;

            return Math.Abs( angle1 - angle2 ) <= 0.001;
        }

        /// <summary>
        /// Cuts the characters into lines in input order without sorting; the tracked value is the
        /// largest baseline coordinate seen so far in the current line (X for rotated characters, Y
        /// otherwise), and null input yields no lines.
        /// </summary>
        internal static List<List<PageCharacter>> GetLines( IEnumerable<PageCharacter> characters )
        {
            var lines = new List<List<PageCharacter>>();
            if( characters == null )
            {
                return lines;
            }

            List<PageCharacter> currentLineCharacters = new List<PageCharacter>();
            Double currentLineHighestPdfLocation = 0;
            PageCharacter previousCharacter = null;

            foreach( PageCharacter character in characters )
            {
                if( previousCharacter != null )
                {
                    if( IsNewLine( character, previousCharacter, currentLineHighestPdfLocation ) )
                    {
                        lines.Add( currentLineCharacters );
                        currentLineCharacters = new List<PageCharacter>();
                        // Resetting to 0 makes the next character's coordinate become the new
                        // line's maximum through Math.Max; while the maximum stays at 0 or below,
                        // IsNewLine skips its offset test.
                        currentLineHighestPdfLocation = 0;
                    }
                }

                currentLineCharacters.Add( character );

                // Rotated characters lay their lines along X, so X is the line coordinate for
                // them.
                currentLineHighestPdfLocation = Math.Max( character.IsRotated ? character.PdfLocation.X : character.PdfLocation.Y, currentLineHighestPdfLocation );

                previousCharacter = character;
            }

            // Last line.
            if( currentLineCharacters.Count > 0 )
            {
                lines.Add( currentLineCharacters );
            }

            return lines;
        }

        /// <summary>
        /// Reports a new line when exactly one of the two characters is rotated, or when the
        /// current baseline is more than 90% of the smaller character size away from the line's
        /// highest baseline, or when the reading direction reverses; both characters must be
        /// non-null.
        /// </summary>
        internal static bool IsNewLine( PageCharacter currentCharacter, PageCharacter previousCharacter, double currentLineHighestPdfLocation )
        {
            if( currentCharacter == null )
                throw new ArgumentNullException( "currentCharacter" );
            if( previousCharacter == null )
                throw new ArgumentNullException( "previousCharacter" );

            // Cannot be when rotation.
            if( currentCharacter.IsRotated != previousCharacter.IsRotated )
            {
                return true;
            }

            if( currentCharacter.IsRotated )
            {
                double currentLinepdfLocationOffset = ( currentLineHighestPdfLocation > 0 ) ? Math.Abs( currentLineHighestPdfLocation - currentCharacter.PdfLocation.X ) : 0;
                // Cannot use Max since one might be for example, a whole row of '-'.
                double minimumSize = Math.Min( currentCharacter.Bounds.Width, previousCharacter.Bounds.Width );

                // For example, with a highest X of 300, a current X of 288 and widths 10 and 12,
                // the offset of 12 exceeds 9, so a new line starts; text rotated down also breaks
                // when Y grows, and text rotated up breaks when Y shrinks.
                return ( currentLinepdfLocationOffset > ( minimumSize * 0.9 ) ) ||
                       ( ( currentCharacter.IsRotatedDown ) && ( currentCharacter.PdfLocation.Y > previousCharacter.PdfLocation.Y ) ) ||
                       ( ( currentCharacter.IsRotatedUp ) && ( currentCharacter.PdfLocation.Y < previousCharacter.PdfLocation.Y ) );
            }
            else
            {
                double currentLinepdfLocationOffset = ( currentLineHighestPdfLocation > 0 ) ? Math.Abs( currentLineHighestPdfLocation - currentCharacter.PdfLocation.Y ) : 0;
                // Cannot use Max since one might be for example, a whole row of '-'.
                double minimumSize = Math.Min( currentCharacter.Bounds.Height, previousCharacter.Bounds.Height );

                // With a highest Y of 700 and a current Y of 688, heights 10 and 12 give an offset
                // of 12 that exceeds 9, so a new line starts; an X lower than the previous
                // character's also starts one.
                return ( currentLinepdfLocationOffset > ( minimumSize * 0.9 ) ) || ( currentCharacter.PdfLocation.X < previousCharacter.PdfLocation.X );
            }
        }
    }
}
