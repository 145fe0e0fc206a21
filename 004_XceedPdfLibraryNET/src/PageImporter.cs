/*
 * Copies a page's dictionary from a source document into a target document, duplicating every
 * indirect object it reaches and giving each copy a fresh reference in the target. ImportPage
 * drops the page-tree links and rewrites the annotations. It also fills in the media box,
 * rotation, resources and page boxes that the source page only inherits or keeps in its settings,
 * then returns the new dictionary for the caller to store. CopyToken and CopyObject call each
 * other through one shared source-to-target reference map, so an object reached twice, or through
 * a cycle, is copied once. That map and the ImportedObjects list persist across calls on the same
 * instance.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal class PageImporter
    {
        /// <summary>
        /// Document that hands out the new object references and whose ObjectFinder cache receives
        /// each copied object.
        /// </summary>
        private readonly PdfDocument m_targetDoc;
        /// <summary>
        /// Maps source references to target references. An entry is stored before the object's
        /// contents are copied, so cycles resolve to the reserved reference. Entries are kept
        /// across ImportPage calls, so objects shared between imported pages are copied once.
        /// </summary>
        private readonly Dictionary<IndirectObjectReference, IndirectObjectReference> m_objectMap;
        /// <summary>
        /// Every object written by CopyObject, in creation order; nothing in this class removes
        /// entries.
        /// </summary>
        private readonly List<ObjectToken> m_importedObjects;

        internal PageImporter( PdfDocument targetDoc )
        {
            m_targetDoc = targetDoc ?? throw new ArgumentNullException( nameof( targetDoc ) );
            m_objectMap = new Dictionary<IndirectObjectReference, IndirectObjectReference>();
            m_importedObjects = new List<ObjectToken>();
        }

        /// <summary>
        /// Holds the copies the caller must persist in the target; the page dictionary returned by
        /// ImportPage is not added here.
        /// </summary>
        internal List<ObjectToken> ImportedObjects
        {
            get { return m_importedObjects; }
        }

        /// <summary>
        /// Builds a new page dictionary meant to be stored under targetPageReference; both
        /// arguments must be non-null.
        /// </summary>
        internal Dictionary<NameToken, IToken> ImportPage( Page sourcePage, IndirectObjectReference targetPageReference )
        {
            if( sourcePage == null )
            {
                throw new ArgumentNullException( nameof( sourcePage ) );
            }

            if( targetPageReference == null )
            {
                throw new ArgumentNullException( nameof( targetPageReference ) );
            }

            PdfDocument sourceDoc = sourcePage.Document;
            // Mapped first so that any reference back to the source page met while copying
            // resolves to the target page. Without it, CopyObject would allocate a new reference
            // and copy the page dictionary again as an ordinary object.
            RegisterPageReference( sourcePage.ObjectReference, targetPageReference );

            Dictionary<NameToken, IToken> pageDict = new Dictionary<NameToken, IToken>();
            PageSettings sourcePageSettings;
            Rectangle sourceMediaBox;
            double sourcePageHeight;

            foreach( KeyValuePair<NameToken, IToken> kvp in sourcePage.PageTreeNode.Dictionary )
            {
                // Parent, Kids and Count tie the node into the source page tree. Copying Parent
                // would pull that tree, and through its Kids every other page, into the target.
                if( kvp.Key.Equals( NameToken.Parent ) || kvp.Key.Equals( NameToken.Kids ) || kvp.Key.Equals( NameToken.Count ) )
                    continue;

                // Annotations are rebuilt one by one rather than copied as a whole, so some links
                // can be dropped.
                if( kvp.Key.Equals( NameToken.Annots ) )
                {
                    pageDict[ kvp.Key ] = CopyPageAnnotations( sourcePage );
                    continue;
                }

                pageDict[ kvp.Key ] = CopyToken( kvp.Value, sourceDoc );
            }

            // Set unconditionally so the result is a page dictionary whatever the source Type
            // entry held.
            pageDict[ NameToken.Type ] = NameToken.Page;

            // A page without its own MediaBox takes the resolved sourcePage.MediaBox, written as
            // Left, Bottom, Right, Top as in a PDF rectangle.
            if( !pageDict.ContainsKey( NameToken.MediaBox ) )
            {
                Rectangle mediaBox = sourcePage.MediaBox;
                pageDict[ NameToken.MediaBox ] = new ArrayToken( new List<IToken>
                {
                    new NumberToken( mediaBox.Left ),
                    new NumberToken( mediaBox.Bottom ),
                    new NumberToken( mediaBox.Right ),
                    new NumberToken( mediaBox.Top )
                } );
            }

            // Written only when the source dictionary has no Rotate and the resolved value is
            // nonzero, since zero is the PDF default.
            if( !pageDict.ContainsKey( NameToken.Rotate ) )
            {
                int rotate = (int)sourcePage.Rotation;
                if( rotate != 0 )
                {
                    pageDict[ NameToken.Rotate ] = new NumberToken( rotate );
                }
            }

            // Resources may sit on an ancestor page-tree node. Because Parent is not copied, the
            // nearest inherited one is copied onto the page itself.
            if( !pageDict.ContainsKey( NameToken.Resources ) )
            {
                IToken inheritedResources = GetInheritedResourcesToken( sourcePage );
                if( inheritedResources != null )
                {
                    pageDict[ NameToken.Resources ] = CopyToken( inheritedResources, sourceDoc );
                }
            }

            sourcePageSettings = sourcePage.PageSettings;
            sourceMediaBox = sourcePage.MediaBox;
            // The Rotation value, cast to int, is used as degrees, as for Rotate above. At 0 or
            // 180 the box height is used, at 90 or 270 the width. For example, a 612 x 792 media
            // box rotated 90 gives 612. The value feeds the box conversions below.
            sourcePageHeight = ( (int)sourcePage.Rotation % 180 == 0 ) ? sourceMediaBox.Height : sourceMediaBox.Width;

            // The settings boxes are added only when the source dictionary lacks that entry. The
            // same rule applies to BleedBox, TrimBox and ArtBox below.
            if( !pageDict.ContainsKey( NameToken.CropBox ) )
            {
                if( sourcePageSettings.CropBox != null )
                {
                    pageDict[ NameToken.CropBox ] = CreateBoxArrayToken( sourcePageSettings.CropBox.Value, sourcePageHeight );
                }
            }

            if( !pageDict.ContainsKey( NameToken.BleedBox ) )
            {
                if( sourcePageSettings.BleedBox != null )
                {
                    pageDict[ NameToken.BleedBox ] = CreateBoxArrayToken( sourcePageSettings.BleedBox.Value, sourcePageHeight );
                }
            }

            if( !pageDict.ContainsKey( NameToken.TrimBox ) )
            {
                if( sourcePageSettings.TrimBox != null )
                {
                    pageDict[ NameToken.TrimBox ] = CreateBoxArrayToken( sourcePageSettings.TrimBox.Value, sourcePageHeight );
                }
            }

            if( !pageDict.ContainsKey( NameToken.ArtBox ) )
            {
                if( sourcePageSettings.ArtBox != null )
                {
                    pageDict[ NameToken.ArtBox ] = CreateBoxArrayToken( sourcePageSettings.ArtBox.Value, sourcePageHeight );
                }
            }

            return pageDict;
        }

        /// <summary>
        /// Repeating the same pair does nothing, while a different target for an already mapped
        /// source throws. The throw also happens if an earlier import already copied that source as
        /// an ordinary object, because CopyObject fills the same map.
        /// </summary>
        internal void RegisterPageReference( IndirectObjectReference sourceReference, IndirectObjectReference targetReference )
        {
            if( sourceReference == null )
            {
                throw new ArgumentNullException( nameof( sourceReference ) );
            }

            if( targetReference == null )
            {
                throw new ArgumentNullException( nameof( targetReference ) );
            }

            if( m_objectMap.TryGetValue( sourceReference, out IndirectObjectReference mappedReference ) )
            {
                if( mappedReference != targetReference )
                {
                    throw new InvalidOperationException( "The source page already has a different target reference." );
                }

                return;
            }

            m_objectMap[ sourceReference ] = targetReference;
        }

        /// <summary>
        /// Link annotations whose target HyperlinkExtractor can read are left out, and an internal
        /// link it cannot read throws NotSupportedException. Everything else, including entries
        /// TryReadAnnotation cannot read, is copied through CopyToken. No source annotations gives
        /// an empty array.
        /// </summary>
        private ArrayToken CopyPageAnnotations( Page sourcePage )
        {
            List<IToken> annotations = new List<IToken>();
            foreach( IToken annotationToken in AnnotationReader.EnumerateAnnotations( sourcePage ) )
            {
                if( AnnotationReader.TryReadAnnotation( sourcePage, annotationToken, out Dictionary<NameToken, IToken> annotation, out _ ) )
                {
                    NameToken subType = AnnotationReader.ReadToken<NameToken>( annotation, NameToken.Subtype );
                    if( NameToken.Link.Equals( subType ) )
                    {
                        if( HyperlinkExtractor.TryReadTarget( sourcePage, annotation, out _, out _ ) )
                        {
                            continue;
                        }

                        if( HyperlinkExtractor.IsInternalLink( sourcePage, annotation ) )
                        {
                            throw new NotSupportedException( "Importing this internal hyperlink destination is not supported." );
                        }
                    }
                }

                annotations.Add( CopyToken( annotationToken, sourcePage.Document ) );
            }

            return new ArrayToken( annotations );
        }

        /// <summary>
        /// Makes a deep copy of a token. References are redirected through CopyObject, and
        /// dictionaries, arrays and stream dictionaries are rebuilt with copied children. Any other
        /// token is returned as the same instance, and null in gives null out.
        /// </summary>
        private IToken CopyToken( IToken token, PdfDocument sourceDoc )
        {
            if( token == null )
            {
                return null;
            }

            if( token is IndirectObjectReferenceToken refToken )
            {
                return new IndirectObjectReferenceToken( CopyObject( refToken.Data, sourceDoc ) );
            }

            if( token is DictionaryToken dictToken )
            {
                Dictionary<NameToken, IToken> newDict = new Dictionary<NameToken, IToken>();
                foreach( KeyValuePair<NameToken, IToken> kvp in dictToken.Data )
                {
                    newDict[ kvp.Key ] = CopyToken( kvp.Value, sourceDoc );
                }
                return new DictionaryToken( newDict );
            }

            if( token is ArrayToken arrayToken )
            {
                List<IToken> newList = new List<IToken>();
                foreach( IToken child in arrayToken.Data )
                {
                    newList.Add( CopyToken( child, sourceDoc ) );
                }
                return new ArrayToken( newList );
            }

            if( token is StreamToken streamToken )
            {
                Dictionary<NameToken, IToken> newDict = new Dictionary<NameToken, IToken>();
                foreach( KeyValuePair<NameToken, IToken> kvp in streamToken.StreamDictionary )
                {
                    newDict[ kvp.Key ] = CopyToken( kvp.Value, sourceDoc );
                }
                // Only the stream dictionary is rebuilt; the stream's Data is handed to the new
                // token without going through CopyToken.
                return new StreamToken( newDict, streamToken.Data );
            }

            // Numbers, Booleans, Strings, Nulls can be copied as-is
            return token;
        }

        /// <summary>
        /// Returns the target reference for sourceRef, allocating one and copying the object the
        /// first time that reference is seen.
        /// </summary>
        private IndirectObjectReference CopyObject( IndirectObjectReference sourceRef, PdfDocument sourceDoc )
        {
            if( m_objectMap.TryGetValue( sourceRef, out IndirectObjectReference mappedRef ) )
            {
                return mappedRef;
            }

            mappedRef = m_targetDoc.GetNewIndirectObjectReference();
            // Stored before the contents are copied, so a nested reference back to sourceRef
            // returns mappedRef instead of recursing without end.
            m_objectMap[ sourceRef ] = mappedRef;

            // If the source has no such object, the new reference is still mapped and returned,
            // but no object is created for it.
            if( sourceDoc.ObjectFinder.IsIndirectObjectExists( sourceRef ) )
            {
                ObjectToken sourceObj = sourceDoc.ObjectFinder.GetIndirectObject( sourceRef );
                IToken copiedData = CopyToken( sourceObj.Data, sourceDoc );
                ObjectToken copiedToken = new ObjectToken( mappedRef, copiedData );
                m_importedObjects.Add( copiedToken );
                // The copy is registered with the target's ObjectFinder as well as recorded in
                // ImportedObjects.
                m_targetDoc.ObjectFinder.AddToCache( copiedToken );
            }

            return mappedRef;
        }

        /// <summary>
        /// Walks from the page's own node up the Parent chain and returns the first Resources entry
        /// found, or null if there is none. An indirect Resources entry is replaced by the
        /// referenced object's data when it resolves, so the caller copies the dictionary inline.
        /// If it does not resolve, the reference token itself is returned.
        /// </summary>
        private IToken GetInheritedResourcesToken( Page page )
        {
            PageTreeNode node = page.PageTreeNode;
            while( node != null )
            {
                if( node.Dictionary.TryGetValue( NameToken.Resources, out IToken token ) )
                {
                    if( token is IndirectObjectReferenceToken refToken )
                    {
                        ObjectToken obj = page.Document.ObjectFinder.GetIndirectObject( refToken.Data );
                        if( obj != null )
                        {
                            return obj.Data;
                        }
                    }
                    return token;
                }
                node = node.Parent;
            }
            return null;
        }

        /// <summary>
        /// Treats the settings box's Top as measured down from the page top and converts it to a
        /// PDF rectangle measured up from the bottom. For pageHeight 792 and Left 10, Top 20, Width
        /// 100, Height 50: bottom = 792 - 70 = 722, right = 110, top = 772, giving [10 722 110
        /// 772].
        /// </summary>
        private ArrayToken CreateBoxArrayToken( PdfRectangle rect, double pageHeight )
        {
            double left = rect.Left;
            double bottom = pageHeight - ( rect.Top + rect.Height );
            double right = rect.Left + rect.Width;
            double top = pageHeight - rect.Top;

            return new ArrayToken( new List<IToken>
            {
                new NumberToken( left ),
                new NumberToken( bottom ),
                new NumberToken( right ),
                new NumberToken( top )
            } );
        }
    }
}
