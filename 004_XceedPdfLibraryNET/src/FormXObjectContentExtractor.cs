/*
 * Turns text drawn inside form content into positioned PageCharacter objects and splits them
 * around an area being removed. GetCharacters builds a one-segment text object and a matching
 * graphics state from a text style and matrices, then runs the page character extractor on it.
 * GetRemainingCharacterRuns cuts a character list into the runs that survive a removal test.
 * ReadTextSegments extracts characters segment by segment from already parsed text objects,
 * passing the form's object reference to the extractor.
 */
namespace Xceed.PdfLibrary.NET
{
    internal static class FormXObjectContentExtractor
    {
        /// <summary>
        /// Rejects null or empty text and any null argument. The same text matrix serves as both
        /// the line matrix and the text matrix, in the segment and in the graphics state. The
        /// style's horizontal scaling is a percentage and is divided by 100, e.g. 100 becomes 1.0.
        /// </summary>
        internal static System.Collections.Generic.List<PageCharacter> GetCharacters( string text, TextStyle textStyle, Matrix textMatrix, Matrix contentToPage, IPageSpace pageSpace )
        {
            if( string.IsNullOrEmpty( text ) )
                throw new System.ArgumentException( "Text cannot be null or empty.", "text" );
            if( textStyle == null )
                throw new System.ArgumentNullException( "textStyle" );
            if( textMatrix == null )
                throw new System.ArgumentNullException( "textMatrix" );
            if( contentToPage == null )
                throw new System.ArgumentNullException( "contentToPage" );
            if( pageSpace == null )
                throw new System.ArgumentNullException( "pageSpace" );

            TextStringObject textStringObject = TextStringObject.Create( textStyle.Font, text, null );
            TextSegmentObject textSegment = new TextSegmentObject(
                textMatrix,
                textMatrix,
                textStyle,
                null,
                new System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject>( new System.Collections.Generic.List<TextStringObject>() { textStringObject } ) );

            // The page transform is the content-to-page matrix converted for this page space, with
            // no marked-content scope and an empty clipping path.
            TextObject textObject = new TextObject(
                contentToPage.ToPageSpace( pageSpace ),
                null,
                ClippingPath.Empty,
                new System.Collections.ObjectModel.ReadOnlyCollection<ITextItem>( new System.Collections.Generic.List<ITextItem>() { textSegment } ) );

            IGraphicsState currentGraphicsState = GraphicsState.Default
                .SetCurrentTransformationMatrix( contentToPage )
                .SetTextLineMatrix( textMatrix )
                .SetTextMatrix( textMatrix )
                .SetTextFontSize( textStyle.FontSize )
                .SetTextHorizontalScaling( textStyle.HorizontalScaling / 100d )
                .SetTextCharacterSpacing( textStyle.CharacterSpacing )
                .SetTextWordSpacing( textStyle.WordSpacing )
                .SetTextRise( textStyle.TextRise );

            // The graphics state is passed by ref so the extractor can update it while walking the
            // string. The result is materialised into a list before returning.
            return System.Linq.Enumerable.ToList<PageCharacter>( PageCharacterExtractor.ExtractCharacters( textObject, textSegment, textStringObject, textStyle, pageSpace, ref currentGraphicsState ) );
        }

        /// <summary>
        /// Returns null when no character would be removed, signalling no change. Otherwise returns
        /// the runs of consecutive kept characters in order. For example, keep, keep, remove, keep
        /// gives two runs of 2 and 1. If every character is removed, the result is an empty list,
        /// not null.
        /// </summary>
        internal static System.Collections.Generic.List<System.Collections.Generic.List<PageCharacter>> GetRemainingCharacterRuns( System.Collections.Generic.List<PageCharacter> characters, Rectangle area, PartialElementHandling partialElementHandling )
        {
            if( characters == null )
                throw new System.ArgumentNullException( "characters" );


            if( !characters.Exists( c => Page.ShouldRemoveElement( c.Bounds, area, partialElementHandling ) ) )
                return null;

            var result = new System.Collections.Generic.List<System.Collections.Generic.List<PageCharacter>>();
            System.Collections.Generic.List<PageCharacter> currentRun = null;

            foreach( var character in characters )
            {
                if( Page.ShouldRemoveElement( character.Bounds, area, partialElementHandling ) )
                {
                    // A removed character closes the current run, so the next kept character
                    // starts a new list.
                    currentRun = null;
                    continue;
                }

                if( currentRun == null )
                {
                    currentRun = new System.Collections.Generic.List<PageCharacter>();
                    result.Add( currentRun );
                }

                currentRun.Add( character );
            }

            return result;
        }

        /// <summary>
        /// Lazily yields one character list per TextSegmentObject, skipping other item types and
        /// segments that yield no characters. Each segment is wrapped alone in a copy of its text
        /// object that keeps the transform, marked-content scope and clipping path. Because the
        /// method is an iterator, its argument checks run only when enumeration begins.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<System.Collections.Generic.List<PageCharacter>> ReadTextSegments( Page page, XObject xObject, System.Collections.Generic.IEnumerable<TextObject> textObjects )
        {
            if( page == null )
                throw new System.ArgumentNullException( "page" );
            if( xObject == null )
                throw new System.ArgumentNullException( "xObject" );
            if( textObjects == null )
                throw new System.ArgumentNullException( "textObjects" );

            foreach( var textObject in textObjects )
            {
                foreach( var item in textObject.Segments )
                {
                    TextSegmentObject textSegment = item as TextSegmentObject;
                    if( textSegment == null )
                        continue;

                    var textObjectForSegment = new TextObject(
                        textObject.PageTransform,
                        textObject.MarkedContentScope,
                        textObject.ClippingPath,
                        new System.Collections.ObjectModel.ReadOnlyCollection<ITextItem>( new System.Collections.Generic.List<ITextItem>() { textSegment } ) );

                    var textObjectReadOnlyCollection = new System.Collections.ObjectModel.ReadOnlyCollection<TextObject>( new System.Collections.Generic.List<TextObject>() { textObjectForSegment } );

                    // The extractor gets a Lazy that returns the single prepared text object, plus
                    // the document's resources, the page's spaces and the form's object reference.
                    var charExtractor = new PageCharacterExtractor(
                        new System.Lazy<System.Collections.ObjectModel.ReadOnlyCollection<TextObject>>( () => textObjectReadOnlyCollection ),
                        page.Document.ResourceRepository,
                        page.PageSpace,
                        page.UserSpace,
                        xObject.ObjectReference );

                    var chars = charExtractor.GetCharacters();

                    if( chars.Count > 0 )
                        yield return chars;
                }
            }
        }
    }
}
