/*
 * Reads text-markup annotations (highlight, underline, squiggly and strike-out) from a page and
 * recovers the text they cover. ExtractTextMarkupsFromPage enumerates the page's annotations
 * through AnnotationReader and keeps those whose subtype TextMarkup recognises and whose bounds
 * can be read. For each one it converts the QuadPoints into page-space rectangles and builds a
 * TextMarkup with its metadata and popup. ExtractMarkedTextFromQuadBounds picks the page
 * characters whose centres fall inside any of these rectangles. It hands them to TextExtractor
 * with X-order line breaking turned on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal class TextMarkupExtractor
    {
        /// <summary>
        /// An annotation is skipped without error if it cannot be read, is not a text markup, or
        /// has no readable bounds. The result is a read-only list, which is empty when nothing
        /// qualifies.
        /// </summary>
        internal static ReadOnlyCollection<TextMarkup> ExtractTextMarkupsFromPage( Page page )
        {
            var textMarkups = new List<TextMarkup>();

            foreach( IToken annotationToken in AnnotationReader.EnumerateAnnotations( page ) )
            {
                if( AnnotationReader.TryReadAnnotation( page, annotationToken, out Dictionary<NameToken, IToken> annotationDictionary, out IndirectObjectReference pdfReference ) )
                {
                    var nameToken = AnnotationReader.ReadToken<NameToken>( annotationDictionary, NameToken.Subtype );
                    if( TextMarkup.IsTextMarkup( nameToken ) )
                    {
                        if( AnnotationReader.TryReadBounds( annotationDictionary, page.PageSpace, out Rectangle annotationBounds ) )
                        {
                            var title = AnnotationReader.ReadToken<StringToken>( annotationDictionary, NameToken.AnnotationTitle )?.Data;
                            var subject = AnnotationReader.ReadToken<StringToken>( annotationDictionary, NameToken.AnnotationSubject )?.Data;
                            var modifiedDate = AnnotationReader.ReadModifiedDate( annotationDictionary );
                            var color = AnnotationReader.ReadColor( annotationDictionary, TextMarkup.DefaultColor );
                            // A missing opacity entry defaults to 1, which is fully opaque.
                            var fillOpacity = AnnotationReader.ReadToken<NumberToken>( annotationDictionary, NameToken.AnnotationOpacity )?.Data ?? 1;
                            var content = AnnotationReader.ReadToken<StringToken>( annotationDictionary, NameToken.Contents )?.Data;
                            var quadBounds = ExtractQuadPoints( annotationDictionary, page.PageSpace );
                            // When QuadPoints is absent or yields no usable quad, the annotation
                            // rectangle becomes the single marked area, so quadBounds is never
                            // empty.
                            if( quadBounds.Count == 0 )
                                quadBounds.Add( annotationBounds );

                            // GetTypeFromNameToken throws for any subtype other than the four it
                            // maps.
                            var textMarkup = new TextMarkup(
                                GetTypeFromNameToken( nameToken ),
                                title,
                                color,
                                fillOpacity,
                                annotationBounds,
                                quadBounds,
                                subject,
                                content,
                                modifiedDate,
                                pdfReference,
                                page )
                            {
                                LoadedInReplyToReference = AnnotationReader.ReadToken<IndirectObjectReferenceToken>( annotationDictionary, NameToken.InReplyTo )?.Data,
                                LoadedReplyType = AnnotationReader.ReadToken<NameToken>( annotationDictionary, NameToken.ReplyType ),
                                Flags = AnnotationReader.ReadFlags( annotationDictionary )
                            };

                            // The popup is read from the same annotation dictionary after the
                            // markup has been built.
                            textMarkup.LoadPopup( annotationDictionary );
                            textMarkups.Add( textMarkup );
                        }
                    }
                }
            }

            return textMarkups.AsReadOnly();
        }

        /// <summary>
        /// Returns null if the page or the bounds are null. Characters are gathered quad by quad,
        /// each in page order, and the groups are concatenated. Distinct keeps only the first
        /// occurrence of a character covered by overlapping quads. Passing true means a leftward
        /// jump in X, such as from the end of one quad's line to the start of the next, begins a
        /// new line.
        /// </summary>
        internal static string ExtractMarkedTextFromQuadBounds( Page page, IEnumerable<Rectangle> quadBounds )
        {
            if( page == null || quadBounds == null )
                return null;

            var markedChars = new List<PageCharacter>();

            var pageCharacters = page.PageOrderedCharacters;

            foreach( var quadBound in quadBounds )
            {
                markedChars.AddRange( pageCharacters.Where( pageCharacter => IsCharacterInBounds( pageCharacter, quadBound ) ) );
            }

            return TextExtractor.GetTextWithSpacings( markedChars.Distinct(), true );
        }

        private static TextMarkupType GetTypeFromNameToken( NameToken nameToken )
        {
            if( nameToken.Equals( NameToken.Highlight ) )
                return TextMarkupType.Highlight;

            if( nameToken.Equals( NameToken.Underline ) )
                return TextMarkupType.Underline;

            if( nameToken.Equals( NameToken.Squiggly ) )
                return TextMarkupType.Squiggly;

            if( nameToken.Equals( NameToken.StrikeOut ) )
                return TextMarkupType.Strikethrough;

            throw new NotImplementedException( "TextMarkup Type is not supported." );
        }

        /// <summary>
        /// Expects QuadPoints to be a non-empty array whose length is a multiple of 8; anything
        /// else yields an empty list. Each group of 8 numbers becomes the axis-aligned box around
        /// its four points, converted to page space. A group containing any non-number entry is
        /// skipped. For example, the values 10,20,50,20,10,8,50,8 give minX 10, maxX 50, minY 8 and
        /// maxY 20, which makes the rectangle (10, 8, 40, 12).
        /// </summary>
        private static List<Rectangle> ExtractQuadPoints( Dictionary<NameToken, IToken> quadBoundsDict, IPageSpace pageSpace )
        {
            var results = new List<Rectangle>();

            if( quadBoundsDict == null )
                return results;

            if( quadBoundsDict.TryGetValue( NameToken.QuadPoints, out IToken value ) )
            {
                if( value is ArrayToken arrayToken )
                {
                    if( arrayToken.Data.Count >= 8 && arrayToken.Data.Count % 8 == 0 )
                    {
                        // Step by 8 values (4 pairs of x,y coordinates forming a quad box)
                        for( int i = 0; i < arrayToken.Data.Count; i += 8 )
                        {
                            // PDF coordinate system starts at bottom left corner
                            if( arrayToken.Data[i] is NumberToken tlx && arrayToken.Data[i + 1] is NumberToken tly &&
                                arrayToken.Data[i + 2] is NumberToken trx && arrayToken.Data[i + 3] is NumberToken @try &&
                                arrayToken.Data[i + 4] is NumberToken blx && arrayToken.Data[i + 5] is NumberToken bly &&
                                arrayToken.Data[i + 6] is NumberToken brx && arrayToken.Data[i + 7] is NumberToken bry )
                            {
                                // Taking the min and max over all four points makes the order of
                                // points within a quad irrelevant.
                                var minX = Math.Min( Math.Min( tlx.Data, trx.Data ), Math.Min( blx.Data, brx.Data ) );
                                var maxX = Math.Max( Math.Max( tlx.Data, trx.Data ), Math.Max( blx.Data, brx.Data ) );
                                var minY = Math.Min( Math.Min( tly.Data, @try.Data ), Math.Min( bly.Data, bry.Data ) );
                                var maxY = Math.Max( Math.Max( tly.Data, @try.Data ), Math.Max( bly.Data, bry.Data ) );

                                // All text markups are horizontal
                                var pdfLocation = new PdfRectangle( minX, minY, maxX - minX, maxY - minY );
                                var convertedLocation = pdfLocation.ToPageSpace( pageSpace );
                                results.Add( convertedLocation );
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Tests only the character's centre, with a 0.5 margin on every side. This compares
        /// against Top and Bottom as the smaller and larger Y respectively.
        /// </summary>
        private static bool IsCharacterInBounds( PageCharacter pageCharacter, Rectangle bounds )
        {
            if( pageCharacter == null )
                return false;

            var charLocation = new Point( pageCharacter.Bounds.Left + ( pageCharacter.Bounds.Width / 2 ), pageCharacter.Bounds.Top + ( pageCharacter.Bounds.Height / 2 ) );
            return charLocation.X >= bounds.Left - 0.5 && charLocation.X <= bounds.Right + 0.5
                   && charLocation.Y >= bounds.Top - 0.5 && charLocation.Y <= bounds.Bottom + 0.5;
        }
    }
}
