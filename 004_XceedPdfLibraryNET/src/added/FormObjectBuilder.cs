/*
 * Turns a form external object that is neither a watermark, a header, a footer nor an image into
 * the content it draws. Build runs the form's own content operators through this processor, with
 * the form's Matrix entry concatenated to the current transformation matrix, so the text, paths
 * and images inside the form are collected like page content. Drawing a form behaves like a
 * save/restore pair, so the state after Build is the state before it. Build clears the stored
 * XObject, so each builder reads its form at most once.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class FormObjectBuilder : ExternalObjectBuilder
  {
    private XObject m_xObject;

    private FormObjectBuilder( IResourceProvider resourceProvider, IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope, XObject xObject, Page page )
      : base( xObject.Document, resourceProvider, pageSpace, xObject.ObjectReference, state, markedContentScope, page )
    {
      m_xObject = xObject;
    }

    internal static bool IsFormObject( XObject xObject )
    {
      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      Dictionary<NameToken, IToken> dictionary = xObject.StreamToken.StreamDictionary;
      return ( dictionary != null && FormObjectDictionary.IsFormObjectDictionary( dictionary ) );
    }

    internal static FormObjectBuilder Create( IResourceProvider resourceProvider, IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope, XObject xObject, Page page )
    {
      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      if( !IsFormObject( xObject ) )
        throw new ArgumentException( "The external object is not a form object.", "xObject" );

      return new FormObjectBuilder( resourceProvider, pageSpace, state, markedContentScope, xObject, page );
    }

    internal override void Build()
    {
      XObject xObject = m_xObject;
      if( xObject == null )
        return;

      IGraphicsState initialState = this.State;

      try
      {
        // The form's Matrix maps form space into the space in force where the form is drawn; a
        // missing or malformed entry means the identity.
        IList<double> values = FormObjectDictionary.Create( xObject.StreamToken.StreamDictionary ).Matrix;
        if( ( values != null ) && ( values.Count == 6 ) )
        {
          var formMatrix = new Matrix( values[ 0 ], values[ 3 ], values[ 2 ], values[ 1 ], values[ 4 ], values[ 5 ] );
          this.State = initialState.SetCurrentTransformationMatrix( formMatrix.Multiply( initialState.CurrentTransformationMatrix ) );
        }

        PdfDocument document = this.Document ?? this.Page?.Document;
        foreach( PageContentOperator op in Page.ExtractPageContentOperators( document, xObject.StreamToken ) )
        {
          this.Process( op );
        }

        this.EndContentStream();
      }
      finally
      {
        m_xObject = null;
        this.State = initialState;
      }
    }
  }
}
