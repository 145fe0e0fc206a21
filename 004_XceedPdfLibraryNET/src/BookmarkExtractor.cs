/*
 * Reads a document's outline into a tree of Bookmark objects and resolves where a bookmark points
 * and what its title says. ExtractBookmarksFromDocument walks the top-level items through their
 * First and Next links and maps each page's object reference to its Page. It hands each item to
 * ParseBookmarkStructured, which recurses into First/Next child chains. A shared set of visited
 * object numbers keeps an item reached a second time from being added again. TryReadDestination
 * and ResolveTitleToken follow a direct destination, a GoTo action, or a title given directly, by
 * reference or in an array.
 */
namespace Xceed.PdfLibrary.NET
{
    internal class BookmarkExtractor
    {
        /// <summary>
        /// A Dest entry is read directly, unless the item also has an Action_Dict entry, which
        /// makes the method return false. Without Dest, only a GoTo action's Action_Dest entry is
        /// read. Any other action type, or a missing entry, returns false with destination null.
        /// </summary>
        internal static bool TryReadDestination( PdfDocument pdfDoc, System.Collections.Generic.IDictionary<NameToken, IToken> bookmarkDict, System.Collections.Generic.IDictionary<IndirectObjectReference, Page> pagesByReference, out PdfDestination destination )
        {
            IToken actionToken;

            if( pdfDoc == null )
                throw new System.ArgumentNullException( "pdfDoc" );
            if( bookmarkDict == null )
                throw new System.ArgumentNullException( "bookmarkDict" );

            destination = null;

            if( bookmarkDict.TryGetValue( NameToken.Dest, out actionToken ) )
            {
                // Having both a destination and an action is treated as unreadable rather than
                // picking one.
                if( bookmarkDict.ContainsKey( NameToken.Action_Dict ) )
                    return false;

                return PdfDestination.TryRead( pdfDoc, actionToken, pagesByReference, out destination );
            }

            if( !bookmarkDict.TryGetValue( NameToken.Action_Dict, out actionToken ) )
                return false;

            IndirectObjectReferenceToken actionReference = actionToken as IndirectObjectReferenceToken;
            // A referenced action is replaced by the object it points to before its type is
            // checked.
            if( actionReference != null )
                actionToken = pdfDoc.ObjectFinder.GetIndirectObject( actionReference.Data ).Data;

            DictionaryToken actionDictionaryToken = actionToken as DictionaryToken;
            if( actionDictionaryToken == null )
                return false;

            IToken actionSubtypeToken;
            if( !actionDictionaryToken.Data.TryGetValue( NameToken.Action_Subtype, out actionSubtypeToken ) ||
                !NameToken.GoTo.Equals( actionSubtypeToken ) )
            {
                return false;
            }

            IToken actionDestinationToken;
            if( !actionDictionaryToken.Data.TryGetValue( NameToken.Action_Dest, out actionDestinationToken ) )
                return false;

            return PdfDestination.TryRead( pdfDoc, actionDestinationToken, pagesByReference, out destination );
        }

        /// <summary>
        /// For a direct string, returns its text. For a reference, returns the referenced string,
        /// or resolves the Title entry of a referenced dictionary recursively. For a non-empty
        /// array, resolves its first element recursively. Anything else, including a null token or
        /// an empty array, returns null.
        /// </summary>
        internal static string ResolveTitleToken( PdfDocument pdfDoc, IToken titleToken )
        {
            StringToken directTitleToken;

            if( pdfDoc == null )
                throw new System.ArgumentNullException( "pdfDoc" );

            directTitleToken = titleToken as StringToken;
            if( directTitleToken != null )
                return directTitleToken.Data;

            {
                IndirectObjectReferenceToken referenceToken = titleToken as IndirectObjectReferenceToken;
                ArrayToken titleArrayToken;
                DictionaryToken titleObjectDictionary;
                IToken titleObjectToken;

                if( referenceToken != null )
                {
                    ObjectToken titleObjectToken2 = pdfDoc.ObjectFinder.GetIndirectObject( referenceToken.Data );

                    StringToken titleText = titleObjectToken2?.Data as StringToken;
                    if( titleText != null )
                        return titleText.Data;

                    titleObjectDictionary = titleObjectToken2?.Data as DictionaryToken;
                    if( titleObjectDictionary != null && titleObjectDictionary.Data.TryGetValue( NameToken.Title, out titleObjectToken ) )
                        return ResolveTitleToken( pdfDoc, titleObjectToken );
                }

                titleArrayToken = titleToken as ArrayToken;
                if( titleArrayToken != null && titleArrayToken.Length > 0 )
                {
                    IToken firstElement = titleArrayToken[ 0 ];
                    return ResolveTitleToken( pdfDoc, firstElement );
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an empty list when the outline dictionary is null, has no First entry, First is
        /// not a reference, or it does not resolve to a dictionary.
        /// </summary>
        internal static System.Collections.Generic.List<Bookmark> ExtractBookmarksFromDocument( PdfDocument pdfDoc, System.Collections.Generic.IDictionary<NameToken, IToken> outlinesDict )
        {
            System.Collections.Generic.List<Bookmark> bookmarks = new System.Collections.Generic.List<Bookmark>();
            if( outlinesDict == null )
                return bookmarks;

            IToken firstToken;
            if( !outlinesDict.TryGetValue( NameToken.First, out firstToken ) )
                return bookmarks;

            IndirectObjectReferenceToken firstReference = firstToken as IndirectObjectReferenceToken;
            if( firstReference == null )
                return bookmarks;

            DictionaryToken firstBookmarkToken = pdfDoc.ObjectFinder.GetIndirectObject( firstReference.Data )?.Data as DictionaryToken;
            if( firstBookmarkToken == null )
                return bookmarks;

            System.Collections.Generic.HashSet<long> visited = new System.Collections.Generic.HashSet<long>();
            System.Collections.Generic.Dictionary<IndirectObjectReference, Page> pagesByReference =
                new System.Collections.Generic.Dictionary<IndirectObjectReference, Page>();
            // The map lets destinations find their Page by object reference; Dictionary.Add throws
            // if two pages share a reference.
            foreach( Page page in pdfDoc.Pages )
            {
                pagesByReference.Add( page.ObjectReference, page );
            }

            DictionaryToken rootBookmarkToken = firstBookmarkToken;
            IndirectObjectReference rootBookmarkReference = firstReference.Data;
            while( rootBookmarkToken != null )
            {
                // The item's own reference is passed so it is recorded in visited. A null result
                // ends the Next chain there.
                Bookmark rootBookmark = ParseBookmarkStructured( pdfDoc, rootBookmarkToken.Data, visited, rootBookmarkReference, pagesByReference );
                if( rootBookmark == null )
                    break;
                bookmarks.Add( rootBookmark );

                IToken nextToken;
                // The loop ends when Next is missing, is not a reference, or does not resolve to a
                // dictionary.
                if( rootBookmarkToken.Data.TryGetValue( NameToken.Next, out nextToken ) &&
                    nextToken is IndirectObjectReferenceToken nextReference )
                {
                    rootBookmarkToken = pdfDoc.ObjectFinder.GetIndirectObject( nextReference.Data )?.Data as DictionaryToken;
                    rootBookmarkReference = nextReference.Data;
                    continue;
                }

                rootBookmarkToken = null;
                rootBookmarkReference = null;
            }

            return bookmarks;
        }

        /// <summary>
        /// Returns null for a null dictionary or an object number already in visited. Otherwise it
        /// builds the Bookmark and appends each child found by following First, then Next from
        /// child to child. Items with a null reference are never recorded in visited.
        /// </summary>
        private static Bookmark ParseBookmarkStructured( PdfDocument pdfDoc, System.Collections.Generic.IDictionary<NameToken, IToken> dict, System.Collections.Generic.HashSet<long> visited,
            IndirectObjectReference objectReference,
            System.Collections.Generic.Dictionary<IndirectObjectReference, Page> pagesByReference )
        {
            if( pdfDoc == null )
                throw new System.ArgumentNullException( "pdfDoc" );
            if( dict == null )
                return null;

            // HashSet.Add returns false when the number is already present. Only the object number
            // is used, not the generation.
            if( objectReference != null && !visited.Add( objectReference.ObjectNumber ) )
                return null;

            Bookmark bookmark = new Bookmark( pdfDoc, dict, objectReference, pagesByReference );

            {
                IToken firstToken;
                if( dict.TryGetValue( NameToken.First, out firstToken ) &&
                    firstToken is IndirectObjectReferenceToken firstReference )
                {
                    ObjectToken childObjectToken = pdfDoc.ObjectFinder.GetIndirectObject( firstReference.Data );
                    DictionaryToken childBookmarkToken = childObjectToken?.Data as DictionaryToken;

                    while( childBookmarkToken != null )
                    {
                        // Each child is parsed with its own object token's reference, so
                        // grandchildren are reached depth-first before the next sibling.
                        Bookmark child = ParseBookmarkStructured( pdfDoc, childBookmarkToken.Data, visited, childObjectToken.IndirectObjectReference, pagesByReference );
                        if( child == null )
                            break;
                        bookmark.Children.AddCore( child );

                        IToken nextSiblingToken;
                        if( childBookmarkToken.Data.TryGetValue( NameToken.Next, out nextSiblingToken ) &&
                            nextSiblingToken is IndirectObjectReferenceToken nextSiblingReference )
                        {
                            childObjectToken = pdfDoc.ObjectFinder.GetIndirectObject( nextSiblingReference.Data );
                            childBookmarkToken = childObjectToken?.Data as DictionaryToken;
                            continue;
                        }

                        childBookmarkToken = null;
                    }
                }
            }

            return bookmark;
        }
    }
}
