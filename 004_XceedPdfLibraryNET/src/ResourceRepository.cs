/*
 * Stores every resource read from, or added to, the document's resource dictionaries in five maps.
 * Each map is keyed by a ResourceKey that joins the resource name to the object number of the
 * owning page or other context object, so one name can mean different resources in different
 * contexts. AddResources fills the maps while a document is read, and the Get/TryGet methods
 * resolve a name within a context. The Map and Get...PdfMappingName methods find an existing name
 * or propose the next free one, which the Add...Resource methods then record. At save time the
 * Write methods serialize the map contents, and on an incremental update they write only dirty
 * fonts and XObjects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// All provider interfaces share the same maps. Lookups use only the context's ObjectNumber, so
  /// two references that differ only in generation number resolve to the same resources.
  /// </summary>
  internal sealed class ResourceRepository : IResourceProvider, IColorSpaceProvider, IFontProvider, IXObjectProvider, IExternalGraphicsStateProvider, IMarkedContentPropertiesProvider, IDisposable
  {
    #region Constructors

    /// <summary>
    /// The maps start empty and are filled later by AddResources or the Add...Resource methods. The
    /// document is kept so that referenced objects can be resolved and new indirect references can
    /// be allocated.
    /// </summary>
    internal ResourceRepository( PdfDocument pdfDoc )
    {
      m_pdfDocument = pdfDoc;
      m_fontMap = new Dictionary<ResourceKey, Font>();
      m_xObjectMap = new Dictionary<ResourceKey, XObject>();
      m_colorSpaceMap = new Dictionary<ResourceKey, ColorSpace>();
      m_externalGraphicsStateMap = new Dictionary<ResourceKey, ExternalGraphicsState>();
      m_markedContentPropertiesMap = new Dictionary<ResourceKey, MarkedContentPropertiesDictionary>();
    }


    #endregion

    #region Internal Properties
    /// <summary>
    /// Lazily builds a read-only snapshot of the distinct fonts across all contexts. One font
    /// registered on several pages appears once, according to Font's equality. AddToFontMap and
    /// Dispose reset the cache, so the next read rebuilds it.
    /// </summary>
    internal ReadOnlyCollection<Font> Fonts
    {
      get
      {
        if( m_fonts == null )
        {
          m_fonts = new ReadOnlyCollection<Font>( m_fontMap.Values.Distinct().ToList() );
        }

        return m_fonts;
      }
    }

    /// <summary>
    /// Returns the dictionary's live value view rather than a copy. The same XObject appears once
    /// per name and context it is registered under, and later map changes show through.
    /// </summary>
    internal ICollection<XObject> XObjects
    {
      get
      {
        return m_xObjectMap.Values;
      }
    }

    /// <summary>
    /// This is a live view of all color spaces in every context, including duplicates.
    /// WriteColorSpaces iterates it on a full rewrite.
    /// </summary>
    internal ICollection<ColorSpace> ColorSpaces
    {
      get
      {
        return m_colorSpaceMap.Values;
      }
    }

    #endregion

    #region IResourceProvider Members

    /// <summary>
    /// Throws KeyNotFoundException where TryGetColorSpace would return false. A standard color
    /// space name never throws, because TryGetColorSpace builds it without consulting the map.
    /// </summary>
    public ColorSpace GetColorSpace( string mappingName, IndirectObjectReference context )
    {
      ColorSpace colorSpace;

      if( !this.TryGetColorSpace( mappingName, context, out colorSpace ) )
        throw new KeyNotFoundException( "The color space named '" + mappingName + "' was not found in the resource repository." );

      return colorSpace;
    }

    /// <summary>
    /// Wraps TryGetFont, turning a miss into KeyNotFoundException. The same null and empty checks
    /// on the name and context still apply.
    /// </summary>
    public Font GetFont( string mappingName, IndirectObjectReference context )
    {
      Font font;

      if( !this.TryGetFont( mappingName, context, out font ) )
        throw new KeyNotFoundException( "The font named '" + mappingName + "' was not found in the resource repository." );

      return font;
    }

    public XObject GetXObject( string mappingName, IndirectObjectReference context )
    {
      XObject xObject;

      if( !this.TryGetXObject( mappingName, context, out xObject ) )
        throw new KeyNotFoundException( "The XObject named '" + mappingName + "' was not found in the resource repository." );

      return xObject;
    }

    public ExternalGraphicsState GetExternalGraphicsState( string mappingName, IndirectObjectReference context )
    {
      ExternalGraphicsState externalGraphicsState;

      if( !this.TryGetExternalGraphicsState( mappingName, context, out externalGraphicsState ) )
        throw new KeyNotFoundException( "The external graphics state named '" + mappingName + "' was not found in the resource repository." );

      return externalGraphicsState;
    }

    /// <summary>
    /// This is the reverse lookup, from a font object back to its resource name in one context. It
    /// throws when the font has no name there, rather than proposing one as MapFont does.
    /// </summary>
    public string GetFontMappingName( Font font, IndirectObjectReference context )
    {
      string mappingName;

      if( !this.TryGetFontMappingName( font, context, out mappingName ) )
        throw new KeyNotFoundException( "The Font is not linked to a key name in the resource repository." );

      return mappingName;
    }

    /// <summary>
    /// Returns the font's existing name in this context if it has one. Otherwise it returns a fresh
    /// "F" name from GetFontPdfMappingName. The font is not registered here, so the caller must
    /// pass the returned name to AddFontResource. Until then, repeated calls propose the same new
    /// name.
    /// </summary>
    public string MapFont( Font font, IndirectObjectReference context )
    {
      string fontPdfMappingName;

      if( this.TryGetFontMappingName( font, context, out fontPdfMappingName ) )
        return fontPdfMappingName;

      this.GetFontPdfMappingName( context, font, out fontPdfMappingName );

      return fontPdfMappingName;
    }

    /// <summary>
    /// Returns the state's existing name in this context or the next free "GS" name. Nothing is
    /// added to the map, so the name is only reserved once AddExternalGraphicsStateResource records
    /// it.
    /// </summary>
    public string MapExternalGraphicsState( ExternalGraphicsState externalGraphicsState, IndirectObjectReference context )
    {
      string mappingName;

      if( this.TryGetExternalGraphicsStateMappingName( externalGraphicsState, context, out mappingName ) )
        return mappingName;

      return GetNewExternalGraphicsStatePdfMappingName( m_externalGraphicsStateMap.Where( ( KeyValuePair<ResourceKey, ExternalGraphicsState> item ) => item.Key.ContextObjectNumber == context.ObjectNumber ) );
    }

    /// <summary>
    /// A null or empty name is reported as ArgumentNullException. A name that exists only under
    /// another context's object number returns false.
    /// </summary>
    public bool TryGetFont( string mappingName, IndirectObjectReference context, out Font font )
    {
      if( string.IsNullOrEmpty( mappingName ) )
        throw new ArgumentNullException( "mappingName" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      ResourceKey key = new ResourceKey( mappingName, context.ObjectNumber );
      return m_fontMap.TryGetValue( key, out font );
    }

    /// <summary>
    /// The mapping name is not checked for null before it is tested as a standard color space name.
    /// </summary>
    public bool TryGetColorSpace( string mappingName, IndirectObjectReference context, out ColorSpace colorSpace )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      // A standard color space name resolves to a newly built ColorSpace in any context, without a
      // map lookup and without a reference or array parameters. Every call returns a new instance.
      if( ColorSpace.IsValidColorSpaceName( mappingName ) )
      {
        colorSpace = ColorSpace.GetNewColorSpace( m_pdfDocument.ObjectFinder, mappingName, null, null );
        return true;
      }

      ResourceKey key = new ResourceKey( mappingName, context.ObjectNumber );
      return m_colorSpaceMap.TryGetValue( key, out colorSpace );
    }

    /// <summary>
    /// Unlike the font and graphics state lookups, the mapping name is not validated here. Only the
    /// context is checked before the key is built.
    /// </summary>
    public bool TryGetXObject( string mappingName, IndirectObjectReference context, out XObject xObject )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      ResourceKey key = new ResourceKey( mappingName, context.ObjectNumber );
      return m_xObjectMap.TryGetValue( key, out xObject );
    }

    /// <summary>
    /// Looks up a graphics state by name within the context's object number. A null or empty name
    /// throws.
    /// </summary>
    public bool TryGetExternalGraphicsState( string mappingName, IndirectObjectReference context, out ExternalGraphicsState externalGraphicsState )
    {
      if( string.IsNullOrEmpty( mappingName ) )
        throw new ArgumentNullException( "mappingName" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      ResourceKey key = new ResourceKey( mappingName, context.ObjectNumber );
      return m_externalGraphicsStateMap.TryGetValue( key, out externalGraphicsState );
    }

    /// <summary>
    /// Looks up marked-content properties by name within the context. Only entries that
    /// AddResources could resolve to a dictionary exist in this map.
    /// </summary>
    public bool TryGetMarkedContentProperties( string mappingName, IndirectObjectReference context, out MarkedContentPropertiesDictionary properties )
    {
      if( string.IsNullOrEmpty( mappingName ) )
        throw new ArgumentNullException( "mappingName" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      ResourceKey key = new ResourceKey( mappingName, context.ObjectNumber );
      return m_markedContentPropertiesMap.TryGetValue( key, out properties );
    }

    /// <summary>
    /// Scans all font entries, so the cost grows with the total number of fonts in the document,
    /// not just this page.
    /// </summary>
    public bool TryGetFontMappingName( Font font, IndirectObjectReference context, out string mappingName )
    {
      if( font == null )
        throw new ArgumentNullException( "font" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      // If the same font is registered under several names in one context, the first match in
      // dictionary enumeration order is returned.
      mappingName = m_fontMap.Where( ( KeyValuePair<ResourceKey, Font> item ) => item.Key.ContextObjectNumber == context.ObjectNumber && Font.Equals( item.Value, font ) ).Select( ( KeyValuePair<ResourceKey, Font> item ) => item.Key.Name ).FirstOrDefault();

      // An empty result is treated like no match, so callers never receive an empty name with a
      // true result.
      if( string.IsNullOrEmpty( mappingName ) )
      {
        mappingName = null;
        return false;
      }

      return true;
    }

    /// <summary>
    /// Works like TryGetFontMappingName, but compares states with object.Equals. Whether two
    /// distinct instances match therefore depends on ExternalGraphicsState's equality.
    /// </summary>
    public bool TryGetExternalGraphicsStateMappingName( ExternalGraphicsState externalGraphicsState, IndirectObjectReference context, out string mappingName )
    {
      if( externalGraphicsState == null )
        throw new ArgumentNullException( "externalGraphicsState" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      mappingName = m_externalGraphicsStateMap.Where( ( KeyValuePair<ResourceKey, ExternalGraphicsState> item ) => item.Key.ContextObjectNumber == context.ObjectNumber && object.Equals( item.Value, externalGraphicsState ) ).Select( ( KeyValuePair<ResourceKey, ExternalGraphicsState> item ) => item.Key.Name ).FirstOrDefault();

      if( string.IsNullOrEmpty( mappingName ) )
      {
        mappingName = null;
        return false;
      }

      return true;
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Empties every map and drops the font cache but keeps the document reference. A later call
    /// therefore sees an empty repository rather than an exception.
    /// </summary>
    public void Dispose()
    {
      // Clean up maps.
      m_fontMap.Clear();
      m_xObjectMap.Clear();
      m_colorSpaceMap.Clear();
      m_externalGraphicsStateMap.Clear();
      m_markedContentPropertiesMap.Clear();

      m_fonts = null;
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Reads one resource dictionary on behalf of one context object, such as a page. Each of the
    /// Font, XObject, ColorSpace, ExtGState and Properties sub-dictionaries is optional. A null
    /// dictionary is ignored, but a sub-dictionary that is present and cannot be resolved to a
    /// dictionary throws.
    /// </summary>
    internal void AddResources( IDictionary<NameToken, IToken> resourceDictionary, IndirectObjectReference contextObjectReference )
    {
      // A context without resources adds nothing. This return comes before the context check, so a
      // null context is accepted here.
      if( resourceDictionary == null )
        return;

      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      IToken token;
      // Each sub-dictionary may be inline or an indirect reference. GetDictionaryFromToken handles
      // both, and returns null for any other token type.
      if( resourceDictionary.TryGetValue( NameToken.Font, out token ) )
      {
        IDictionary<NameToken, IToken> fonts = this.GetDictionaryFromToken( token );

        if( fonts == null )
          throw new InvalidDataException( "Dictionary for Font was not found in ResourceDictionary." );
        else
        {
          foreach( KeyValuePair<NameToken, IToken> pair in fonts )
          {
            // The key pairs the resource name with the owning context's number. For example, /F1
            // on page object 12 and /F1 on page object 15 become two separate entries.
            ResourceKey key = new ResourceKey( pair.Key.Data, contextObjectReference.ObjectNumber );

            // Existing keys are skipped. Calling AddResources again for the same context keeps the
            // first resource under each name and does not throw on Dictionary.Add.
            if( !m_fontMap.ContainsKey( key ) )
            {
              IndirectObjectReferenceToken indirectReference = pair.Value as IndirectObjectReferenceToken;
              if( indirectReference != null )
              {
                // This is an InDirectObjectReferenceToken
                ObjectToken fontObject = m_pdfDocument.ObjectFinder.GetIndirectObject( indirectReference.Data );

                // A reference that resolves to no object is skipped without error. Only a resolved
                // object that is not a dictionary, or that lacks BaseFont or Subtype, throws.
                if( fontObject != null )
                {
                  DictionaryToken dictionaryToken = fontObject.Data as DictionaryToken;

                  if( dictionaryToken == null )
                    throw new InvalidDataException( "FontObject.Data should be a DictionaryToken." );

                  // BaseFont and Subtype are only checked here. Font.GetNewFont receives the whole
                  // dictionary and reads what it needs itself.
                  IToken baseFont;
                  if( !dictionaryToken.Data.TryGetValue( NameToken.BaseFont, out baseFont ) )
                    throw new InvalidDataException( "Can't find base Font for object " + fontObject.IndirectObjectReference );

                  {
                    // BaseFont may itself be stored indirectly, so it is resolved to its target
                    // token before the NameToken check.
                    IndirectObjectReferenceToken _indirectBaseFont = baseFont as IndirectObjectReferenceToken;
                    if( _indirectBaseFont != null )
                      baseFont = m_pdfDocument.ObjectFinder.GetIndirectObject( _indirectBaseFont.Data ).Data;
                  }

                  if( !( baseFont is NameToken ) )
                    throw new InvalidDataException( "Can't find font name for object " + fontObject.IndirectObjectReference );

                  // Subtype must be present and be a name. Otherwise the font is rejected before
                  // any Font object is created.
                  IToken subType;
                  if( !dictionaryToken.Data.TryGetValue( NameToken.Subtype, out subType ) || !( subType is NameToken ) )
                    throw new InvalidDataException( "Can't find font SubType for object " + fontObject.IndirectObjectReference );

                  // Fonts read through a reference keep that reference, so saving can write them
                  // back to the same object number.
                  this.AddToFontMap( key, Font.GetNewFont( dictionaryToken.Data, m_pdfDocument.ObjectFinder, indirectReference.Data ) );
                }
              }
              else
              {
                // This is a DictionaryToken
                DictionaryToken fontDictionary = pair.Value as DictionaryToken;
                // Any value that is neither a reference nor a dictionary is skipped without error.
                if( fontDictionary != null )
                {
                  IToken baseFont;
                  if( !fontDictionary.Data.TryGetValue( NameToken.BaseFont, out baseFont ) )
                    throw new InvalidDataException( "Can't find base Font for dictionary " + fontDictionary.Data );

                  {
                    IndirectObjectReferenceToken _indirectBaseFont = baseFont as IndirectObjectReferenceToken;
                    if( _indirectBaseFont != null )
                      baseFont = m_pdfDocument.ObjectFinder.GetIndirectObject( _indirectBaseFont.Data ).Data;
                  }

                  if( !( baseFont is NameToken ) )
                    throw new InvalidDataException( "Can't find font name for dictionary " + fontDictionary.Data );

                  IToken subType;
                  if( !fontDictionary.Data.TryGetValue( NameToken.Subtype, out subType ) || !( subType is NameToken ) )
                    throw new InvalidDataException( "Can't find font SubType for object " + fontDictionary.Data );

                  // An inline font dictionary has no object of its own, so a null reference is
                  // passed. AddFontResource assigns one only when a font is added through it.
                  this.AddToFontMap( key, Font.GetNewFont( fontDictionary.Data, m_pdfDocument.ObjectFinder, null ) );
                }
              }
            }
          }
        }
      }

      if( resourceDictionary.TryGetValue( NameToken.XObject, out token ) )
      {
        IDictionary<NameToken, IToken> xObjects = this.GetDictionaryFromToken( token );

        if( xObjects == null )
          throw new InvalidDataException( "Dictionary for xObject was not found in ResourceDictionary." );
        else
        {
          foreach( KeyValuePair<NameToken, IToken> pair in xObjects )
          {
            ResourceKey key = new ResourceKey( pair.Key.Data, contextObjectReference.ObjectNumber );

            if( !m_xObjectMap.ContainsKey( key ) )
            {
              // XObjects are streams, and streams can only exist as indirect objects, so an inline
              // value throws.
              IndirectObjectReferenceToken indirectReference = pair.Value as IndirectObjectReferenceToken;
              if( indirectReference == null )
                throw new InvalidDataException( "XObject Value should be in an IndirectObjectReferenceToken." );

              ObjectToken xObjectObjectToken = m_pdfDocument.ObjectFinder.GetIndirectObject( indirectReference.Data );

              // A missing object and a non-stream object both throw, unlike fonts, where a missing
              // object is skipped.
              if( xObjectObjectToken == null || !( xObjectObjectToken.Data is StreamToken ) )
                throw new InvalidDataException( "xObject is null or xObject.Data should be a StreamToken." );
              else
              {
                // The XObject keeps its original reference, so AddToXObjectMap does not allocate a
                // new one for it.
                this.AddToXObjectMap( key, new XObject( m_pdfDocument, ( StreamToken )xObjectObjectToken.Data, indirectReference.Data ) );
              }
            }
          }
        }
      }

      if( resourceDictionary.TryGetValue( NameToken.ColorSpace, out token ) )
      {
        IDictionary<NameToken, IToken> colorSpaces = GetDictionaryFromToken( token );

        if( colorSpaces == null )
          throw new InvalidDataException( "Dictionary for colorSpace was not found in ResourceDictionary." );
        else
        {
          foreach( KeyValuePair<NameToken, IToken> pair in colorSpaces )
          {
            ResourceKey key = new ResourceKey( pair.Key.Data, contextObjectReference.ObjectNumber );

            if( !m_colorSpaceMap.ContainsKey( key ) )
            {
              // The color space is stored either as a plain name or as an array whose first
              // element names the family. Either form may be reached through an indirect
              // reference.
              IToken colorSpaceToken = pair.Value;
              IndirectObjectReference colorSpaceReference = null;

              // When the value is indirect, its resolved object's reference is passed along.
              // Direct values get a null reference.
              IndirectObjectReferenceToken indirectReference = pair.Value as IndirectObjectReferenceToken;
              if( indirectReference != null )
              {
                // This is an InDirectObjectReferenceToken
                ObjectToken colorSpaceObject = m_pdfDocument.ObjectFinder.GetIndirectObject( indirectReference.Data );
                if( colorSpaceObject == null )
                  continue;

                colorSpaceToken = colorSpaceObject.Data;
                colorSpaceReference = colorSpaceObject.IndirectObjectReference;
              }

              // A bare name, for example /DeviceRGB, carries no parameters, so the array argument
              // is null.
              NameToken colorSpaceToken1 = colorSpaceToken as NameToken;
              if( colorSpaceToken1 != null )
                m_colorSpaceMap.Add( key, ColorSpace.GetNewColorSpace( m_pdfDocument.ObjectFinder, colorSpaceToken1.Data, colorSpaceReference, null ) );
              else
              {
                // Array color spaces, such as [/ICCBased ...] or [/Indexed ...], pass the whole
                // array so that the family-specific parameters can be read.
                ArrayToken colorSpacearray = colorSpaceToken as ArrayToken;
                if( colorSpacearray != null )
                {
                  // An empty array has no family name to dispatch on, so it throws before element
                  // 0 is accessed.
                  if( colorSpacearray.Length == 0 )
                    throw new InvalidDataException( "ColorSpace ArrayToken must not be empty." );

                  NameToken colorSpaceName = colorSpacearray[0] as NameToken;
                  if( colorSpaceName == null )
                    throw new InvalidDataException( "ColorSpace ArrayToken's first parameter must be a NameToken." );

                  // The whole array, including its leading family name, is handed to
                  // GetNewColorSpace.
                  m_colorSpaceMap.Add( key, ColorSpace.GetNewColorSpace( m_pdfDocument.ObjectFinder, colorSpaceName.Data, colorSpaceReference, colorSpacearray.Data ) );
                }
                else
                {
                  throw new InvalidDataException( "ColorSpace in ResourceDictionary should be a NameToken or ArrayToken." );
                }
              }
            }
          }
        }
      }

      if( resourceDictionary.TryGetValue( NameToken.ExtGState, out token ) )
      {
        IDictionary<NameToken, IToken> extGStates = this.GetDictionaryFromToken( token );

        if( extGStates == null )
          throw new InvalidDataException( "Dictionary for ExtGState was not found in ResourceDictionary." );
        else
        {
          foreach( KeyValuePair<NameToken, IToken> extGState in extGStates )
          {
            ResourceKey key = new ResourceKey( extGState.Key.Data, contextObjectReference.ObjectNumber );

            if( !m_externalGraphicsStateMap.ContainsKey( key ) )
            {
              // A graphics state given as a reference to a non-dictionary throws inside
              // GetDictionaryFromToken. Any token type it does not handle yields null and is
              // skipped.
              var graphicsStateDictionary = GetDictionaryFromToken( extGState.Value );
              if( graphicsStateDictionary != null )
                m_externalGraphicsStateMap.Add( key, new ExternalGraphicsState( graphicsStateDictionary ) );
            }
          }
        }
      }

      if( resourceDictionary.TryGetValue( NameToken.Properties, out token ) )
      {
        var propertyListDictionary = this.GetDictionaryFromToken( token );

        if( propertyListDictionary == null )
          throw new InvalidDataException( "Dictionary for Properties was not found in ResourceDictionary." );
        else
        {
          foreach( var propertyListEntry in propertyListDictionary )
          {
            ResourceKey key = new ResourceKey( propertyListEntry.Key.Data, contextObjectReference.ObjectNumber );

            if( !m_markedContentPropertiesMap.ContainsKey( key ) )
            {
              // Property lists are resolved tolerantly. A missing referenced object or a
              // non-dictionary yields null, and the entry is simply left out.
              var properties = GetMarkedContentPropertyList( propertyListEntry.Value );
              if( properties != null )
                m_markedContentPropertiesMap.Add( key, MarkedContentPropertiesDictionary.Create( properties ) );
            }
          }
        }
      }

    }

    /// <summary>
    /// Returns true with the existing name when the font is already used in this context. Otherwise
    /// it returns false with a new "F" name, so callers can tell whether AddFontResource is still
    /// needed.
    /// </summary>
    internal bool GetFontPdfMappingName( IndirectObjectReference contextObjectReference, Font font, out string fontPdfMappingName )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      if( font == null )
        throw new ArgumentNullException( "font" );

      // fonts of the current page
      var currentPageFonts = m_fontMap.Where( ( KeyValuePair<ResourceKey, Font> f ) => f.Key.ContextObjectNumber == contextObjectReference.ObjectNumber );

      // Uses the font's own Equals, so whether two instances count as the same font depends on
      // Font.
      var fontPair = currentPageFonts.FirstOrDefault( ( KeyValuePair<ResourceKey, Font> f ) => f.Value.Equals( font ) );
      // FirstOrDefault yields a default pair when nothing matches. Comparing against a default
      // pair is how the miss is detected.
      if( fontPair.Equals( new KeyValuePair<ResourceKey, Font>() ) )
      {
        // font is new to the page
        fontPdfMappingName = GetNewFontPdfMappingName( currentPageFonts );
        return false;
      }
      else
      {
        // font is already used
        fontPdfMappingName = fontPair.Key.Name;
        return true;
      }
    }

    /// <summary>
    /// Same contract as GetFontPdfMappingName, for XObjects and "X" names.
    /// </summary>
    internal bool GetXObjectPdfMappingName( IndirectObjectReference contextObjectReference, XObject xObject, out string xObjectPdfMappingName )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      // xobject of the current page
      IEnumerable<KeyValuePair<ResourceKey, XObject>> currentPageXObjects = m_xObjectMap.Where( ( KeyValuePair<ResourceKey, XObject> f ) => f.Key.ContextObjectNumber == contextObjectReference.ObjectNumber );

      // XObjects are matched by their ObjectReference rather than by XObject equality. Two XObject
      // instances that share a reference count as the same resource.
      KeyValuePair<ResourceKey, XObject> xObjectPair = currentPageXObjects.FirstOrDefault( ( KeyValuePair<ResourceKey, XObject> f ) => f.Value.ObjectReference == xObject.ObjectReference );

      // Detects a miss the same way, by comparing against the default pair that FirstOrDefault
      // returns.
      if( xObjectPair.Equals( new KeyValuePair<ResourceKey, XObject>() ) )
      {
        // xobject is new to the page
        xObjectPdfMappingName = GetNewXObjectPdfMappingName( currentPageXObjects );
        return false;
      }
      else
      {
        // xobject is already used
        xObjectPdfMappingName = xObjectPair.Key.Name;
        return true;
      }
    }

    /// <summary>
    /// Same contract for graphics states, proposing "GS" names when the state is new to the
    /// context.
    /// </summary>
    internal bool GetExternalGraphicsStatePdfMappingName( IndirectObjectReference contextObjectReference, ExternalGraphicsState externalGraphicsState, out string externalGraphicsStatePdfMappingName )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      if( externalGraphicsState == null )
        throw new ArgumentNullException( "externalGraphicsState" );

      // ExternalGraphicsStatess of the current page
      var currentPageExternalGraphicsStates = m_externalGraphicsStateMap.Where( ( KeyValuePair<ResourceKey, ExternalGraphicsState> f ) => f.Key.ContextObjectNumber == contextObjectReference.ObjectNumber );

      // Matches with ExternalGraphicsState.Equals, as MapExternalGraphicsState does through
      // object.Equals.
      KeyValuePair<ResourceKey, ExternalGraphicsState> graphicsStatePair = currentPageExternalGraphicsStates.FirstOrDefault( ( KeyValuePair<ResourceKey, ExternalGraphicsState> item ) => item.Value.Equals( externalGraphicsState ) );

      if( graphicsStatePair.Equals( new KeyValuePair<ResourceKey, ExternalGraphicsState>() ) )
      {
        // ExternalGraphicsState is new to the page
        externalGraphicsStatePdfMappingName = GetNewExternalGraphicsStatePdfMappingName( currentPageExternalGraphicsStates );
        return false;
      }
      else
      {
        // ExternalGraphicsState is already used
        externalGraphicsStatePdfMappingName = graphicsStatePair.Key.Name;
        return true;
      }
    }

    /// <summary>
    /// Lists this context's fonts that are flagged dirty. AddFontResource sets that flag whenever
    /// it registers a font under a new key. The query is lazy, so it reflects the map at
    /// enumeration time.
    /// </summary>
    internal IEnumerable<KeyValuePair<ResourceKey, Font>> GetNewFonts( IndirectObjectReference contextObjectReference )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      return
        ( from item in m_fontMap
          where item.Key.ContextObjectNumber == contextObjectReference.ObjectNumber
          && item.Value.IsDirty
          select item ).Distinct();
    }

    /// <summary>
    /// This is a lazy query over the live map, so the maps must not be changed while its result is
    /// being enumerated.
    /// </summary>
    internal IEnumerable<KeyValuePair<ResourceKey, Font>> GetFonts( IndirectObjectReference contextObjectReference )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      return
        ( from item in m_fontMap
          where item.Key.ContextObjectNumber == contextObjectReference.ObjectNumber
          select item ).Distinct();
    }

    internal IEnumerable<KeyValuePair<ResourceKey, ColorSpace>> GetColorSpaces( IndirectObjectReference contextObjectReference )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      return
        ( from item in m_colorSpaceMap
          where item.Key.ContextObjectNumber == contextObjectReference.ObjectNumber
          select item ).Distinct();
    }

    internal IEnumerable<KeyValuePair<ResourceKey, MarkedContentPropertiesDictionary>> GetMarkedContentProperties( IndirectObjectReference contextObjectReference )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      return
        ( from item in m_markedContentPropertiesMap
          where item.Key.ContextObjectNumber == contextObjectReference.ObjectNumber
          select item ).Distinct();
    }

    internal IEnumerable<KeyValuePair<ResourceKey, XObject>> GetNewXObjects( IndirectObjectReference contextObjectReference )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      return
        ( from item in m_xObjectMap
          where item.Key.ContextObjectNumber == contextObjectReference.ObjectNumber
          && item.Value.IsDirty
          select item ).Distinct();
    }

    internal IEnumerable<KeyValuePair<ResourceKey, ExternalGraphicsState>> GetExternalGraphicsStates( IndirectObjectReference contextObjectReference )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      return
          ( from item in m_externalGraphicsStateMap
            where item.Key.ContextObjectNumber == contextObjectReference.ObjectNumber
            select item ).Distinct();
    }

    internal IEnumerable<KeyValuePair<ResourceKey, XObject>> GetXObjects( IndirectObjectReference contextObjectReference )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      return
        ( from item in m_xObjectMap
          where item.Key.ContextObjectNumber == contextObjectReference.ObjectNumber
          select item ).Distinct();
    }

    /// <summary>
    /// Unlike GetXObjects, this yields bare values without Distinct. An XObject registered under
    /// two names in the same context is returned twice.
    /// </summary>
    internal IEnumerable<XObject> GetXObjectsForPage( IndirectObjectReference contextObjectReference )
    {
      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      return
        from item in m_xObjectMap
        where item.Key.ContextObjectNumber == contextObjectReference.ObjectNumber
        select item.Value;
    }

    /// <summary>
    /// Registers a font under a name, usually one from MapFont or GetFontPdfMappingName. If the key
    /// already exists, nothing is replaced, even when it holds a different font.
    /// </summary>
    internal void AddFontResource( string fontPdfMappingName, IndirectObjectReference contextObjectReference, Font font, PdfDocument pdfDoc )
    {
      if( string.IsNullOrEmpty( fontPdfMappingName ) )
        throw new ArgumentNullException( "fontPdfMappingName" );

      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      if( font == null )
        throw new ArgumentNullException( "font" );

      if( pdfDoc == null )
        throw new ArgumentNullException( "pdfDoc" );

      // A font without an indirect reference gets one allocated from pdfDoc and is marked dirty,
      // so WriteFonts will emit it.
      if( font.ObjectReference == null )
      {
        font.ObjectReference = pdfDoc.GetNewIndirectObjectReference();
        font.IsDirty = true;
      }

      ResourceKey resourceKey = new ResourceKey( fontPdfMappingName, contextObjectReference.ObjectNumber );

      // Marking the font dirty here makes GetNewFonts and incremental saves include it for this
      // context, even if it was loaded from the file.
      if( !m_fontMap.ContainsKey( resourceKey ) )
      {
        font.IsDirty = true;
        this.AddToFontMap( resourceKey, font );
      }

    }

    /// <summary>
    /// Unlike fonts and XObjects, no dirty flag is set and no reference is allocated for the state.
    /// An existing key leaves the map unchanged.
    /// </summary>
    internal void AddExternalGraphicsStateResource( string externalGraphicsStatePdfMappingName, IndirectObjectReference contextObjectReference, ExternalGraphicsState externalGraphicsState )
    {
      if( string.IsNullOrEmpty( externalGraphicsStatePdfMappingName ) )
        throw new ArgumentNullException( "externalGraphicsStatePdfMappingName" );

      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      if( externalGraphicsState == null )
        throw new ArgumentNullException( "externalGraphicsState" );

      ResourceKey resourceKey = new ResourceKey( externalGraphicsStatePdfMappingName, contextObjectReference.ObjectNumber );

      if( !m_externalGraphicsStateMap.ContainsKey( resourceKey ) )
      {
        m_externalGraphicsStateMap.Add( resourceKey, externalGraphicsState );
      }
    }

    /// <summary>
    /// pdfDoc is only checked for null. Reference allocation in AddToXObjectMap uses the
    /// repository's own document.
    /// </summary>
    internal void AddXObjectResource( string xObjectPdfMappingName, IndirectObjectReference contextObjectReference, XObject xObject, PdfDocument pdfDoc )
    {
      if( string.IsNullOrEmpty( xObjectPdfMappingName ) )
        throw new ArgumentNullException( "xObjectPdfMappingName" );

      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      if( pdfDoc == null )
        throw new ArgumentNullException( "pdfDoc" );

      ResourceKey resourceKey = new ResourceKey( xObjectPdfMappingName, contextObjectReference.ObjectNumber );

      // Registration under a new key marks the XObject dirty, so it is written even on an
      // incremental save.
      if( !m_xObjectMap.ContainsKey( resourceKey ) )
      {
        xObject.IsDirty = true;
        this.AddToXObjectMap( resourceKey, xObject );
      }
    }

    /// <summary>
    /// Removes one name from one context only. Other names or contexts that use the same XObject
    /// keep it, and a missing key is a silent no-op.
    /// </summary>
    internal void RemoveXObjectResource( string xObjectPdfMappingName, IndirectObjectReference contextObjectReference )
    {
      if( string.IsNullOrEmpty( xObjectPdfMappingName ) )
        throw new ArgumentNullException( "xObjectPdfMappingName" );

      if( contextObjectReference == null )
        throw new ArgumentNullException( "contextObjectReference" );

      ResourceKey resourceKey = new ResourceKey( xObjectPdfMappingName, contextObjectReference.ObjectNumber );

      this.RemoveFromXObjectMap( resourceKey );
    }

    /// <summary>
    /// A full rewrite writes every registered font, and an incremental update writes only dirty
    /// ones. Each font is then replaced by its effective form from the save options and filtered by
    /// the cleanup options before writing.
    /// </summary>
    internal IList<ObjectToken> WriteFonts( Stream stream, SaveOptions saveOptions )
    {
      List<ObjectToken> fontObjectTokens = new List<ObjectToken>();

      // The map values include each font once per name and context. Duplicates are handled below
      // by object reference.
      var fonts = m_fontMap.Values.AsEnumerable();

      // Write further only dirty fonts in case of incremental update
      if( !saveOptions.FullRewrite() )
        fonts = fonts.Where( f => f.IsDirty );

      var effectiveFontsToWrite = fonts.Select( saveOptions.GetEffectiveFont ).Where( saveOptions.PdfWriteCleanupOptions.ShouldWriteFont ).ToList();

      // Tracks the references already written. One font shared by, say, five pages is emitted
      // once, not five times.
      var alreadyWrittenFonts = new HashSet<IndirectObjectReference>();

      foreach( var font in effectiveFontsToWrite )
      {
        var fontObjectReference = font.ObjectReference;

        // Do not write fonts with equal ObjectReference several times
        if( fontObjectReference != null && !alreadyWrittenFonts.Add( fontObjectReference ) )
          continue;

        // Each Write receives the tokens produced so far in this call, so later fonts can see
        // objects that earlier ones have already emitted.
        fontObjectTokens.AddRange( font.Write( stream, m_pdfDocument, fontObjectTokens, saveOptions ) );
      }

      return fontObjectTokens;
    }

    /// <summary>
    /// Writes registered XObjects and returns the object tokens created. existingObjectTokens holds
    /// tokens already produced by earlier save steps.
    /// </summary>
    internal IList<ObjectToken> WriteXObjects( Stream stream, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions )
    {
      if( existingObjectTokens == null )
        throw new ArgumentNullException( "existingObjectTokens" );

      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      List<ObjectToken> xObjectTokens = new List<ObjectToken>();

      // Entries are filtered as pairs, so the context number stays available to the color space
      // check below.
      IEnumerable<KeyValuePair<ResourceKey, XObject>> pairs = m_xObjectMap;

      // Write further only dirty objects in case of incremental update
      if( !saveOptions.FullRewrite() )
        pairs = pairs.Where( item => item.Value.IsDirty );

      if( saveOptions.PdfWriteCleanupOptions.NormalizeColorSpaces )
      {
        // To fix PDF/A-1b certification check we should exclude from the file those images which alternate colorspace won't be used at all
        pairs = pairs.Where(
          item =>
          {
            // The context reference is rebuilt from the key's object number with generation 0,
            // because keys store only the object number.
            IndirectObjectReference contextReference = new IndirectObjectReference( item.Key.ContextObjectNumber, 0 );
            return !PdfAColorSpaceCleaner.ShouldRemoveImageXObject( m_pdfDocument, contextReference, item.Value );
          } );
      }

      // Distinct ensures that an XObject registered under several names or pages is written once,
      // by XObject equality.
      var effectiveXObjectsToWrite = pairs.Select( item => item.Value ).Distinct();

      foreach(var xObject in effectiveXObjectsToWrite )
      {
        // Each Write sees both the earlier tokens and those written so far in this call. A new
        // combined list is built for every XObject.
        xObjectTokens.AddRange( xObject.Write( stream, existingObjectTokens.Concat( xObjectTokens ).ToList(), saveOptions ) );
      }

      return xObjectTokens;
    }

    /// <summary>
    /// Color spaces are only written on a full rewrite. An incremental update returns an empty list
    /// and leaves the existing objects as they are.
    /// </summary>
    internal IList<ObjectToken> WriteColorSpaces( Stream stream, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions )
    {
      List<ObjectToken> colorSpaceTokens = new List<ObjectToken>();

      // Iterates the document's repository rather than this instance's map directly, and passes
      // the tokens accumulated so far to each Write.
      if( saveOptions.FullRewrite() )
      {
        foreach( ColorSpace colorSpace in m_pdfDocument.ResourceRepository.ColorSpaces )
        {
          colorSpaceTokens.AddRange(
            colorSpace.Write(
              stream,
              m_pdfDocument,
              existingObjectTokens.Concat( colorSpaceTokens ).ToList(),
              saveOptions ) );
        }
      }

      return colorSpaceTokens;
    }

    #endregion
    #region Private Methods   

    /// <summary>
    /// Accepts an inline dictionary or a reference to one. A reference to a non-dictionary throws,
    /// and any other token type returns null, which callers treat as absent or as an error.
    /// </summary>
    private IDictionary<NameToken, IToken> GetDictionaryFromToken( IToken token )
    {
      IDictionary<NameToken, IToken> result = null;
      DictionaryToken dictionaryToken = token as DictionaryToken;

      if( dictionaryToken != null )
        result = dictionaryToken.Data;
      else
      {
        IndirectObjectReferenceToken indirectReferenceToken = token as IndirectObjectReferenceToken;
        if( indirectReferenceToken != null )
        {
          // The resolved object is dereferenced directly, so the reference is expected to resolve.
          // The exception message mentions Font, but this helper is used for every resource type.
          DictionaryToken dict = m_pdfDocument.ObjectFinder.GetIndirectObject( indirectReferenceToken.Data ).Data as DictionaryToken;
          if( dict == null )
            throw new InvalidDataException( "Indirect object data in a Font must be a DictionaryToken." );
          result = dict.Data;
        }
      }

      return result;
    }

    /// <summary>
    /// A tolerant counterpart of GetDictionaryFromToken. It never throws for an unresolved
    /// reference or a wrong type, and returns null instead.
    /// </summary>
    private Dictionary<NameToken, IToken> GetMarkedContentPropertyList( IToken token )
    {
      var indirectReferenceToken = token as IndirectObjectReferenceToken;
      if( indirectReferenceToken != null )
        token = m_pdfDocument.ObjectFinder.GetIndirectObject( indirectReferenceToken.Data )?.Data;

      // After resolution, anything that is not a dictionary yields null.
      var dictionaryToken = token as DictionaryToken;

      return dictionaryToken?.Data;
    }

    /// <summary>
    /// Proposes a name one higher than the largest positive number found after the first character
    /// of the context's existing names. For example, F1, F3 and TT2 give F4, because "T2" does not
    /// parse. An empty context gives F1.
    /// </summary>
    private static string GetNewFontPdfMappingName( IEnumerable<KeyValuePair<ResourceKey, Font>> currentPageFonts )
    {
      if( currentPageFonts == null )
        throw new ArgumentNullException( "currentPageFonts" );

      int index = 0;

      foreach( var item in currentPageFonts )
      {
        int i;

        // The first character is not checked, so a name such as R7 also counts and would lead to
        // F8.
        if( item.Key.Name.Length > 1 ) //"F"
        {
          if( int.TryParse( item.Key.Name.Substring( 1 ), out i ) )
          {
            if( i > 0 )
              index = Math.Max( index, i );
          }
        }
      }

      // Pre-increments the maximum, so the returned name is always numbered at least 1.
      return "F" + ( ++index ).ToString();
    }

    /// <summary>
    /// Same scheme as the font names, with an X prefix. For example, X1 and X2 give X3, and a
    /// context with no XObjects gives X1.
    /// </summary>
    private static string GetNewXObjectPdfMappingName( IEnumerable<KeyValuePair<ResourceKey, XObject>> currentPageXObjects )
    {
      if( currentPageXObjects == null )
        throw new ArgumentNullException( "currentPageXObjects" );

      int index = 0;

      foreach( var item in currentPageXObjects )
      {
        int i;

        if( item.Key.Name.Length > 1 ) //"X"
        {
          if( int.TryParse( item.Key.Name.Substring( 1 ), out i ) )
          {
            if( i > 0 )
              index = Math.Max( index, i );
          }
        }
      }

      return "X" + ( ++index ).ToString();
    }

    /// <summary>
    /// Only names that start with GS and have a number after it are counted. For example, GS1, GS5
    /// and G12 give GS6, because G12 lacks the GS prefix.
    /// </summary>
    private static string GetNewExternalGraphicsStatePdfMappingName( IEnumerable<KeyValuePair<ResourceKey, ExternalGraphicsState>> currentPageExternalGraphicsStates )
    {
      if( currentPageExternalGraphicsStates == null )
        throw new ArgumentNullException( "currentPageExternalGraphicsStates" );

      int index = 0;

      foreach( var item in currentPageExternalGraphicsStates )
      {
        int i;

        // A name must be longer than the prefix, so a bare GS is ignored, as are zero and negative
        // suffixes below.
        if( item.Key.Name.Length > 2 ) //"GS"
        {
          if( item.Key.Name.StartsWith( "GS", StringComparison.Ordinal ) )
          {
            if( int.TryParse( item.Key.Name.Substring( 2 ), out i ) )
            {
              if( i > 0 )
                index = Math.Max( index, i );
            }
          }
        }
      }

      return "GS" + ( ++index ).ToString();
    }

    /// <summary>
    /// Every font insertion goes through here so that the cached Fonts snapshot is invalidated.
    /// Dictionary.Add throws if the key already exists, which is why callers check ContainsKey
    /// first.
    /// </summary>
    private void AddToFontMap( ResourceKey resourceKey, Font font )
    {
      // A key equal to a default-constructed ResourceKey is rejected as missing.
      if( resourceKey.Equals( new ResourceKey() ) )
        throw new ArgumentNullException( "resourceKey" );

      if( font == null )
        throw new ArgumentNullException( "font" );

      m_fontMap.Add( resourceKey, font );
      // Clears the cache so that the next Fonts read includes the new font.
      m_fonts = null;
    }

    /// <summary>
    /// Gives every stored XObject an indirect reference. This is needed because
    /// GetXObjectPdfMappingName matches XObjects by ObjectReference.
    /// </summary>
    private void AddToXObjectMap( ResourceKey resourceKey, XObject xObject )
    {
      if( resourceKey.Equals( new ResourceKey() ) )
        throw new ArgumentNullException( "resourceKey" );

      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      // A reference is allocated only when missing. XObjects read from the file keep theirs.
      if( xObject.ObjectReference == null )
        xObject.ObjectReference = m_pdfDocument.GetNewIndirectObjectReference();

      m_xObjectMap.Add( resourceKey, xObject );

    }

    /// <summary>
    /// Returns whether an entry was actually removed. A default-constructed key is rejected.
    /// </summary>
    private bool RemoveFromXObjectMap( ResourceKey resourceKey )
    {
      if( resourceKey.Equals( new ResourceKey() ) )
        throw new ArgumentNullException( "resourceKey" );

      return m_xObjectMap.Remove( resourceKey );
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Keyed by resource name and context object number. A font shared by several pages is held
    /// under several keys.
    /// </summary>
    private readonly Dictionary<ResourceKey, Font> m_fontMap;
    private readonly Dictionary<ResourceKey, XObject> m_xObjectMap;
    private readonly Dictionary<ResourceKey, ColorSpace> m_colorSpaceMap;
    private readonly Dictionary<ResourceKey, ExternalGraphicsState> m_externalGraphicsStateMap;
    private readonly Dictionary<ResourceKey, MarkedContentPropertiesDictionary> m_markedContentPropertiesMap;
    /// <summary>
    /// Provides the ObjectFinder used to resolve indirect objects, and allocates new indirect
    /// references.
    /// </summary>
    private readonly PdfDocument m_pdfDocument;
    /// <summary>
    /// Cache for the Fonts property. Null means it must be rebuilt on the next read.
    /// </summary>
    private ReadOnlyCollection<Font> m_fonts;

    #endregion
  }
}
