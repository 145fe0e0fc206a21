/*
 * Turns an image external object into an Image placed on the page. Create checks that the object's
 * stream dictionary describes an image. Build then reuses or loads the document's shared
 * ImageDefinition and reads position, size and rotation from the current transformation matrix. It
 * adds clipping, fill alpha and any tagged alternate text, then passes the result to AddImage.
 * Build clears the stored XObject, so each builder places its image at most once.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal sealed class ImageBuilder : ExternalObjectBuilder
    {
        private ImageBuilder( IResourceProvider resourceProvider, IPageSpace pageSpace, IndirectObjectReference context, IGraphicsState state,
            MarkedContentScope markedContentScope, XObject xObject, Page page )
            : base( xObject.Document, resourceProvider, pageSpace, context, state, markedContentScope, page )
        {
            this.XObject = xObject;
        }

        private XObject XObject { get; set; }

        /// <summary>
        /// Returns false instead of throwing when the stream has no dictionary, so callers can
        /// probe any XObject before calling Create.
        /// </summary>
        internal static bool IsImageObject( XObject xObject )
        {
            if( xObject == null )
                throw new ArgumentNullException( "xObject" );

            Dictionary<NameToken, IToken> dictionary = xObject.StreamToken.StreamDictionary;
            return ( dictionary != null && ImageObjectDictionary.IsImageObjectDictionary( dictionary ) );
        }

        internal static ImageBuilder Create( IResourceProvider resourceProvider, IPageSpace pageSpace, IGraphicsState state,
            MarkedContentScope markedContentScope, XObject xObject, Page page )
        {
            if( xObject == null )
                throw new ArgumentNullException( "xObject" );

            if( page == null )
                throw new ArgumentNullException( "page" );

            if( !IsImageObject( xObject ) )
                throw new ArgumentException( "The external object is not an image object.", "xObject" );

            return new ImageBuilder( resourceProvider, pageSpace, page.ObjectReference, state, markedContentScope, xObject, page );
        }

        internal override void Build()
        {
            XObject xObject = this.XObject;
            // The XObject is null after an earlier Build, so a repeated call does nothing.
            if( xObject == null )
                return;

            try
            {
                ImageDefinition imageDefinition;
                // Definitions are cached per document and keyed by the XObject, so a picture drawn
                // several times shares one definition.
                if( !this.Page.Document.Images.TryGetLoadedImageDefinition( xObject, out imageDefinition ) )
                {
                    imageDefinition = new ImageDefinition( xObject );
                    this.Page.Document.Images.AddLoadedImageDefinition( xObject, imageDefinition );
                }

                Matrix currentTransformationMatrix = this.State.CurrentTransformationMatrix;
                // An image fills the unit square mapped by the matrix, so the translation and
                // scale components give its placement; the matrix [200 0 0 100 50 60] yields 50,
                // 60, 200 and 100.
                PdfRectangle rectangle = new PdfRectangle( currentTransformationMatrix.TranslateX, currentTransformationMatrix.TranslateY,
                    currentTransformationMatrix.ScaleX, currentTransformationMatrix.ScaleY );

                double rotation = MathUtils.GetRotationAngle( currentTransformationMatrix );

                string alternateText = null;
                // When there is no document, alternateText stays null.
                this.Document?.TryGetTaggedPdfAlternateDescription( this.Context, this.InitialScope, out alternateText );
                Image image = new Image( imageDefinition, rectangle.ToPageSpace( this.PageSpace ), currentTransformationMatrix.ToPageSpace( this.PageSpace ),
                    this.InitialScope, this.State.CurrentClippingPath, this.State.FillAlpha, rotation, alternateText );

                this.AddImage( image );
            }
            finally
            {
                // Make sure we always reset the XObject.
                this.XObject = null;
            }
        }
    }
}
