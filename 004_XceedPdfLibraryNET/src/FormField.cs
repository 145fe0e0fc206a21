/*
 * Holds the settings shared by widget form fields and converts them between a PDF field dictionary
 * and properties. A loaded field is built with its page and then filled by the dictionary overload
 * of Initialize; a new field is built with bounds and completed by the page overload, which
 * supplies a name, text style, fill color, object reference and print flag. Public setters mark
 * the field dirty; loading and defaults write the fields directly, so they leave the flag alone.
 * Subclasses call GetBaseFormFieldDict from their Write and use the Add*Operators helpers to draw
 * fill, border and rotation in the field's own coordinates, with the origin at a corner of Bounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents a processed form field (non-theoretical). 
  /// </summary>
  public abstract class FormField
  {
    /// <summary>
    /// Fill used by the page overload of Initialize when no fill color is set.
    /// </summary>
    internal static Color DefaultFillColor = new Color( 0xDD, 0xE4, 0xFF );

    /// <summary>
    /// Written directly by LoadStyle and Initialize, which bypasses the dirty flag that FillColor's
    /// setter raises.
    /// </summary>
    internal Color? m_fillColor;
    internal TextStyle m_textStyle;
    private Page m_parentPage;
    private string m_alternateName;
    private AnnotationFlags m_annotationFlags;
    private Rectangle m_bounds;
    private Border m_border;
    private bool m_isReadOnly;
    private bool m_isRequired;
    private string m_mappingName;
    private Orientation m_orientation;
    private string m_name;
    /// <summary>
    /// Only part of the dirty state; IsDirty also reports a dirty Border.
    /// </summary>
    private bool m_isDirty;

    /// <summary>
    /// Subclasses read their own field flags here; LoadFlags calls it before reading the annotation
    /// flags.
    /// </summary>
    internal abstract void LoadFormFieldFlags( IDictionary<NameToken, IToken> dict );
    /// <summary>
    /// Subclasses return the field flags written as the Ff-style entry in GetBaseFormFieldDict.
    /// </summary>
    internal abstract uint GetNumberFromGenericFlags();
    internal abstract IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions );

    #region constructors

    /// <summary>
    /// Used for fields read from a document; bounds come later from LoadPosition, which needs this
    /// page.
    /// </summary>
    internal FormField( Page parentPage )
    {
      this.SetParentPage( parentPage );
      m_border = new Border();
    }

    /// <summary>
    /// Used for new fields; the parent page stays null until the page overload of Initialize sets
    /// it.
    /// </summary>
    internal FormField( Rectangle bounds )
    {
      m_bounds = bounds;
      m_border = new Border();
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised only by the Name setter; SetNameInternal and loading change the name without raising
    /// it.
    /// </summary>
    internal event EventHandler<NameChangedEventArgs> NameChanged;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the alternate name of the FormField.
    /// </summary>
    public string AlternateName
    {
      get
      {
        return m_alternateName;
      }
      set
      {
        m_alternateName = value;
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets or sets the specified annotation flags that this page object must have.
    /// </summary>
    public AnnotationFlags AnnotationFlags
    {
      get
      {
        return m_annotationFlags;
      }
      set
      {
        m_annotationFlags = value;
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets or sets the Border of this FormField.
    /// </summary>
    public Border Border
    {
      get
      {
        return m_border;
      }
      set
      {
        m_border = value;
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets or sets the outer bounds of the FormField (in page space).
    /// </summary>
    public Rectangle Bounds
    {
      get
      {
        return m_bounds;
      }
      set
      {
        m_bounds = value;
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets or sets the background color.
    /// </summary>
    public Color? FillColor
    {
      get
      {
        return m_fillColor;
      }
      set
      {
        m_fillColor = value;
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this FormField cannot be changed by the user. 
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        return m_isReadOnly;
      }
      set
      {
        m_isReadOnly = value;
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this FormField must have a value at the time the document is submitted. 
    /// </summary>
    public bool IsRequired
    {
      get
      {
        return m_isRequired;
      }
      set
      {
        m_isRequired = value;
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets or sets the mapping name of the FormField. PDF 1.5. Not to be confused with Alternative Name and Export Value.
    /// </summary>
    public string MappingName
    {
      get
      {
        return m_mappingName;
      }
      set
      {
        m_mappingName = value;
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets or sets the name of the FormField.
    /// </summary>
    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        // The old name is captured first so handlers receive both values; the event fires before
        // the field is marked dirty.
        string oldName = m_name;
        m_name = value;
        OnNameChanged( oldName, value );
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets or sets the orientation of the FormField.
    /// </summary>
    public Orientation Orientation
    {
      get
      {
        return m_orientation;
      }
      set
      {
        m_orientation = value;
        SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets the page number of the Page containing this FormField.
    /// </summary>
    public int PageNumber
    {
      get
      {
        // Reads the parent page's Id, so it needs a parent page to be set.
        return GetParentPage().Id;
      }
    }

    /// <summary>
    /// Gets a reference to the parent FormField.
    /// </summary>
    public FormField Parent
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets or sets the text style to use during rendering.
    /// </summary>
    public TextStyle TextStyle
    {
      get
      {
        return m_textStyle;
      }
      set
      {
        m_textStyle = value;
        Page parentPage = GetParentPage();
        // When the style's font is not yet among the document's repository fonts, the page is
        // asked for a mapping name for it and HasNewResources is raised; a null style or a missing
        // page skips this.
        if( m_textStyle != null && parentPage != null && ( !parentPage.Document.ResourceRepository.Fonts.Any( font => font == m_textStyle.Font ) ) )
        {
          string pdfMappingName = parentPage.GetFontPdfMappingName( m_textStyle.Font );
          HasNewResources = true;
        }
        SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets a value indicating whether this has new resources.
    /// </summary>
    internal bool HasNewResources
    {
      get;
      set;
    }

    /// <summary>
    /// Gets the object reference of the FormField.
    /// </summary>
    internal IndirectObjectReference ObjectReference
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the location parsed from the dictionary when a PdfDocument is opened.
    /// </summary>
    internal Point PdfLocation
    {
      get;
      private set;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Returns a System.String that represents the current PageObject.
    /// </summary>
    /// <returns>A String that represents the current PageObject.</returns>
    public override string ToString()
    {
      return this.Name + " : " + this.GetType().Name;
    }

    internal static TextStyle GetDefaultTextStyle( PdfDocument document )
    {
      if( document == null )
      {
        throw new ArgumentNullException( "document" );
      }

      // Standard Helvetica at size 12 with a black brush.
      return TextStyle.WithFontAndBrush( document.Fonts.GetStandardFont( StandardFontType.Helvetica ), 12.0, null, Brushes.Black );
    }

    /// <summary>
    /// Returns the field-name string, or null when the entry is missing or is not a string token.
    /// </summary>
    internal static string GetName( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      IToken formFieldNameToken;
      if( dict.TryGetValue( NameToken.FieldName, out formFieldNameToken ) )
      {
        StringToken formFieldNameStringToken = formFieldNameToken as StringToken;
        if( formFieldNameStringToken != null )
        {
          return formFieldNameStringToken.Data;
        }
      }
      return null;
    }

    /// <summary>
    /// The number of components picks the color space: 1 gives DeviceGray, 3 DeviceRGB, 4
    /// DeviceCMYK; for example [0 0 1] is read as an RGB color. A null list or any non-number item
    /// throws; an empty list passes the check and then throws as count 0.
    /// </summary>
    internal static Color GetColor( IList<IToken> tokens )
    {
      if( tokens == null || ( !tokens.All( item => item is NumberToken ) ) )
      {
        throw new InvalidDataException( "All Color tokens must be NumberTokens." );
      }

      switch( tokens.Count )
      {
        case 1:
          return DeviceGrayColorSpace.ColorFromParameters( new List<double>() { ( (NumberToken)tokens[0] ).Data } );

        case 3:
          return DeviceRGBColorSpace.ColorFromParameters( new List<double>() { ( (NumberToken)tokens[0] ).Data, ( (NumberToken)tokens[1] ).Data, ( (NumberToken)tokens[2] ).Data } );

        case 4:
          return DeviceCMYKColorSpace.ColorFromParameters( new List<double>() { ( (NumberToken)tokens[0] ).Data, ( (NumberToken)tokens[1] ).Data, ( (NumberToken)tokens[2] ).Data, ( (NumberToken)tokens[3] ).Data } );
      }

      throw new InvalidDataException( "Unknown Color element count. It must be 1, 3 or 4, not " + tokens.Count );
    }

    /// <summary>
    /// Returns 0 when the flags entry is missing or is not a number token.
    /// </summary>
    internal static uint GetGenericFlags( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      uint flag = 0;
      IToken flagToken;
      if( dict.TryGetValue( NameToken.FieldFlag, out flagToken ) )
      {
        NumberToken numberToken = flagToken as NumberToken;
        if( numberToken != null )
        {
          flag = (uint)numberToken.Data;
        }
      }
      return flag;
    }

    /// <summary>
    /// Returns the existing appearance characteristics dictionary, or stores a new empty one under
    /// that key first, so callers can always write into the result and have it appear in dict. An
    /// entry of another token type is replaced.
    /// </summary>
    internal static DictionaryToken GetOrCreateAppearanceDict( IDictionary<NameToken, IToken> dict )
    {
      DictionaryToken appearanceCharacteristicsDict;
      IToken appearanceToken;
      if( dict.TryGetValue( NameToken.AppearanceCharacteristicsDict, out appearanceToken ) )
      {
        appearanceCharacteristicsDict = appearanceToken as DictionaryToken;
        if( appearanceCharacteristicsDict != null )
        {
          return appearanceCharacteristicsDict;
        }
      }

      appearanceCharacteristicsDict = new DictionaryToken( new Dictionary<NameToken, IToken>() );
      dict[NameToken.AppearanceCharacteristicsDict] = appearanceCharacteristicsDict;
      return appearanceCharacteristicsDict;
    }

    /// <summary>
    /// Steps run in a set order: name, reference, alternate and mapping names, flags, position,
    /// style, text style. LoadPosition and LoadTextStyle read the parent page, so it has to be set
    /// beforehand, as the page constructor does. Fields are assigned directly, leaving the dirty
    /// flag unchanged.
    /// </summary>
    internal virtual void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }
      if( objectReference == null )
      {
        throw new ArgumentNullException( "objectReference" );
      }

      this.SetNameInternal( GetName( dict ) );
      this.SetObjectReference( objectReference );
      m_alternateName = GetAlternateName( dict );
      m_mappingName = GetMappingName( dict );
      this.LoadFlags( dict );
      this.LoadPosition( dict );
      this.LoadStyle( dict );
      this.LoadTextStyle( dict );
    }

    internal virtual void Initialize( Page page )
    {
      if( page == null )
      {
        throw new ArgumentNullException( "page" );
      }

      // A default name is the type name plus one more than the count of fields of the same type in
      // the document; with two CheckBoxFormField fields already present, the new one becomes
      // "CheckBoxFormField3".
      if( string.IsNullOrEmpty( this.Name ) )
      {
        var currentFormFieldName = this.GetType().Name;
        this.SetNameInternal( currentFormFieldName + ( page.Document.FormFields.Count( formField => formField.GetType().Name.Equals( currentFormFieldName ) ) + 1 ).ToString() );
      }

      // The page is set before the text style and mapping name steps below, which use it.
      this.SetParentPage( page );

      if( this.TextStyle == null )
      {
        m_textStyle = GetDefaultTextStyle( page.Document );
      }

      if( !this.FillColor.HasValue )
      {
        m_fillColor = DefaultFillColor;
      }

      // A reference already set, as for a loaded field, is kept; otherwise the document allocates
      // a new one.
      if( this.ObjectReference == null )
      {
        this.ObjectReference = page.Document.GetNewIndirectObjectReference();
      }

      // A field with no annotation flags gets Print, so it appears in printed output.
      if( this.AnnotationFlags == 0 )
      {
        m_annotationFlags = AnnotationFlags.Print;
      }

      // m_textStyle is non-null here because the earlier step fills in the default; the page is
      // asked for the font's mapping name.
      string fontPdfMappingName = page.GetFontPdfMappingName( m_textStyle.Font );
    }

    /// <summary>
    /// Virtual so a subclass can return more than the single reference to this field.
    /// </summary>
    internal virtual List<IndirectObjectReferenceToken> GetObjectReferenceTokens()
    {
      return new List<IndirectObjectReferenceToken>() { new IndirectObjectReferenceToken( this.ObjectReference ) };
    }

    internal void SetNameInternal( string name )
    {
      m_name = name;
    }

    /// <summary>
    /// Rotation is applied about the center of Bounds: for 90 and 270, a shift to the center, a
    /// quarter-turn matrix, and a shift back. For 180 a single matrix negates both axes and shifts
    /// by the full size, so with Bounds 20 by 10 the point (0,0) maps to (20,10). Orientation.None
    /// adds nothing.
    /// </summary>
    internal void AddOrientationOperators( IList<PageContentOperator> pageContentOperatorList )
    {
      switch( this.Orientation )
      {
        case Orientation.On90:
          {
            pageContentOperatorList.Add( new ConcatenateMatrixOperator( 1, 1, 0, 0, this.Bounds.Width / 2.0, this.Bounds.Height / 2.0 ) );
            pageContentOperatorList.Add( new ConcatenateMatrixOperator( 0, 0, -1, 1, 0, 0 ) );
            pageContentOperatorList.Add( new ConcatenateMatrixOperator( 1, 1, 0, 0, ( -this.Bounds.Width / 2.0 ), ( -this.Bounds.Height / 2.0 ) ) );
            break;
          }
        case Orientation.On180:
          {
            pageContentOperatorList.Add( new ConcatenateMatrixOperator( -1, -1, 0, 0, this.Bounds.Width, this.Bounds.Height ) );
            break;
          }
        case Orientation.On270:
          {
            pageContentOperatorList.Add( new ConcatenateMatrixOperator( 1, 1, 0, 0, this.Bounds.Width / 2.0, this.Bounds.Height / 2.0 ) );
            pageContentOperatorList.Add( new ConcatenateMatrixOperator( 0, 0, 1, -1, 0, 0 ) );
            pageContentOperatorList.Add( new ConcatenateMatrixOperator( 1, 1, 0, 0, ( -this.Bounds.Width / 2.0 ), ( -this.Bounds.Height / 2.0 ) ) );
            break;
          }
      }
    }

    /// <summary>
    /// Only fields with a fill color get fill operators: set the RGB fill, build a rectangle of
    /// Bounds.Size at the origin (or the circle path), then fill it with the nonzero winding rule.
    /// </summary>
    internal void AddFillOperators( IList<PageContentOperator> pageContentOperatorList, bool isCircle = false )
    {
      if( this.FillColor.HasValue )
      {
        pageContentOperatorList.Add( new ColorFillRGB( this.FillColor.Value ) );

        if( isCircle == true )
        {
          AddCircleOperators( pageContentOperatorList );
        }
        else
        {
          pageContentOperatorList.Add( new PathRectOperator( this.Bounds.Size ) );
        }
        pageContentOperatorList.Add( PathFillOperator.NonZeroWindingNumber );
      }
    }

    /// <summary>
    /// Only runs when a border with a color exists: line width, an optional dash pattern with phase
    /// 0 for dashed borders, stroke color, then the same rectangle or circle path as the fill,
    /// stroked.
    /// </summary>
    internal void AddBorderOperators( IList<PageContentOperator> pageContentOperatorList, bool isCircle = false )
    {
      if( this.Border != null && this.Border.Color.HasValue )
      {
        pageContentOperatorList.Add( new PathStrokeWidthOperator( this.Border.Width ) );
        if( this.Border.Style == BorderStyle.Dashed )
        {
          pageContentOperatorList.Add(
            new PathLineDashPatternOperator(
              new List<IToken>()
              {
                Border.GetArrayTokenFromDash( this.Border.Dash ),
                new NumberToken( 0 )
              } ) );
        }

        if( this.Border.Color.HasValue )
        {
          pageContentOperatorList.Add( new ColorStrokeRGB( this.Border.Color.Value ) );
        }

        if( isCircle == true )
        {
          AddCircleOperators( pageContentOperatorList );
        }
        else
        {
          pageContentOperatorList.Add( new PathRectOperator( this.Bounds.Size ) );
        }
        pageContentOperatorList.Add( PathStrokeOperator.Instance );
      }
    }

    /// <summary>
    /// Builds the widget annotation dictionary shared by all field types; subclasses add entries
    /// such as the field type and value. The appearance characteristics entry is added only when
    /// there is a rotation or fill color. The Rect entry needs a parent page whenever Bounds is not
    /// empty, because GetArrayTokenFromBounds throws ArgumentNullException without one. The parent
    /// link uses the parent field's ObjectReference.
    /// </summary>
    internal virtual Dictionary<NameToken, IToken> GetBaseFormFieldDict()
    {
      Dictionary<NameToken, IToken> characterDict = new Dictionary<NameToken, IToken>();
      if( this.Orientation != Orientation.None )
        characterDict[NameToken.Rotation] = GetNumberTokenFromOrientation( this.Orientation );

      if( this.FillColor.HasValue )
        characterDict[NameToken.BackGroundColor] = new ArrayToken( WriterHelper.GetTokensFromColor( this.FillColor ) );

      Dictionary<NameToken, IToken> formFieldDict = new Dictionary<NameToken, IToken>()
      {
        { NameToken.Type, NameToken.Annot },
        { NameToken.Subtype, NameToken.Widget }
      };

      Page parentPage = this.GetParentPage();
      if( parentPage?.ObjectReference != null )
        formFieldDict[NameToken.PageFormField] = new IndirectObjectReferenceToken( parentPage.ObjectReference );

      if( characterDict.Count > 0 )
        formFieldDict[NameToken.AppearanceCharacteristicsDict] = new DictionaryToken( characterDict );

      if( !string.IsNullOrEmpty( this.AlternateName ) )
        formFieldDict[NameToken.AlternateFieldName] = new StringToken( this.AlternateName );

      formFieldDict[NameToken.AnnotationFlags] = new NumberToken( (int)this.AnnotationFlags );

      // Border writes its own entries into the same dictionary.
      this.Border?.Write( formFieldDict );

      if( !this.Bounds.IsEmpty )
        formFieldDict[NameToken.Rect] = GetArrayTokenFromBounds( this.Bounds, this.GetParentPage() );

      formFieldDict[NameToken.FieldFlag] = new NumberToken( this.GetNumberFromGenericFlags() );

      if( !string.IsNullOrEmpty( this.MappingName ) )
        formFieldDict[NameToken.MappingFieldName] = new StringToken( this.MappingName );

      formFieldDict[NameToken.FieldName] = new StringToken( this.Name );

      if( this.Parent != null )
        formFieldDict[NameToken.Parent] = new IndirectObjectReferenceToken( this.Parent.ObjectReference );

      if( this.TextStyle != null )
        formFieldDict[NameToken.DefaultAppearance] = GetDefaultAppearanceFromTextStyle( this.TextStyle, this.GetParentPage() );

      return formFieldDict;
    }

    /// <summary>
    /// A field is dirty when its own flag is set or when its Border reports changes.
    /// </summary>
    internal virtual bool IsDirty()
    {
      return m_isDirty || ( this.Border != null && this.Border.IsDirty() );
    }

    internal void SetParent( FormField parentForm )
    {
      this.Parent = parentForm;
    }

    internal void SetParentPage( Page parentPage )
    {
      m_parentPage = parentPage;
    }

    internal Page GetParentPage()
    {
      return m_parentPage;
    }

    /// <summary>
    /// Sets the value without marking the field dirty, unlike the IsReadOnly setter.
    /// </summary>
    internal void SetIsReadonly( bool isReadOnly )
    {
      m_isReadOnly = isReadOnly;
    }

    /// <summary>
    /// Sets the value without marking the field dirty, unlike the IsRequired setter.
    /// </summary>
    internal void SetIsRequired( bool isRequired )
    {
      m_isRequired = isRequired;
    }

    internal void SetIsDirty( bool isDirty )
    {
      m_isDirty = isDirty;
    }

    internal void SetObjectReference( IndirectObjectReference objectReference )
    {
      this.ObjectReference = objectReference;
    }

    /// <summary>
    /// Does nothing unless the save options carry a write context with a tagged PDF writer; it then
    /// links this field's reference and its page's reference with the "Form" tag.
    /// </summary>
    internal void AddTaggedPdfObjectReference( IDictionary<NameToken, IToken> dictionary, SaveOptions saveOptions )
    {
      var taggedPdfWriter = saveOptions?.WriteContext?.TaggedPdfWriter;
      taggedPdfWriter?.AddObjectReferenceToDictionary( dictionary, GetParentPage().ObjectReference, this.ObjectReference, "Form" );
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Returns the alternate-name string, or null when the entry is missing or is not a string
    /// token.
    /// </summary>
    private static string GetAlternateName( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      IToken alternateNameToken;
      if( dict.TryGetValue( NameToken.AlternateFieldName, out alternateNameToken ) )
      {
        StringToken alternateNameStringToken = alternateNameToken as StringToken;
        if( alternateNameStringToken != null )
        {
          return alternateNameStringToken.Data;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the mapping-name string, or null when the entry is missing or is not a string token.
    /// </summary>
    private static string GetMappingName( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      IToken mappingNameToken;
      if( dict.TryGetValue( NameToken.MappingFieldName, out mappingNameToken ) )
      {
        StringToken mappingNameStringToken = mappingNameToken as StringToken;
        if( mappingNameStringToken != null )
        {
          return mappingNameStringToken.Data;
        }
      }
      return null;
    }

    /// <summary>
    /// Only exact multiples 0, 90, 180 and 270 are accepted; any other angle, such as 45 or -90,
    /// throws InvalidDataException.
    /// </summary>
    private static Orientation GetOrientation( double value )
    {
      switch( value )
      {
        case 0: return Orientation.None;
        case 90: return Orientation.On90;
        case 180: return Orientation.On180;
        case 270: return Orientation.On270;
      }

      throw new InvalidDataException( "value " + value + " is invalid for formField orientation." );
    }

    /// <summary>
    /// Inverse of GetOrientation, used when writing the rotation entry.
    /// </summary>
    private static NumberToken GetNumberTokenFromOrientation( Orientation orientation )
    {
      switch( orientation )
      {
        case Orientation.None: return new NumberToken( 0 );
        case Orientation.On90: return new NumberToken( 90 );
        case Orientation.On180: return new NumberToken( 180 );
        case Orientation.On270: return new NumberToken( 270 );
      }

      throw new InvalidDataException( "value " + orientation + " is invalid for formField orientation." );
    }

    /// <summary>
    /// Bounds are in page space and are converted to the page's user space, then written as [left
    /// bottom right top].
    /// </summary>
    private static ArrayToken GetArrayTokenFromBounds( Rectangle bounds, Page parentPage )
    {
      if( parentPage == null )
      {
        throw new ArgumentNullException( "parentPage" );
      }

      var bboxUserSpace = bounds.ToUserSpace( parentPage.UserSpace );

      return new ArrayToken( new List<IToken>( 4 )
      {
        new NumberToken(bboxUserSpace.Left),
        new NumberToken(bboxUserSpace.Bottom),
        new NumberToken(bboxUserSpace.Right),
        new NumberToken(bboxUserSpace.Top)
      } );
    }

    /// <summary>
    /// Builds the default appearance string: a font-and-size operator naming the font's resource on
    /// this page, followed by fill color operators from the brush when one is set.
    /// </summary>
    private static StringToken GetDefaultAppearanceFromTextStyle( TextStyle textStyle, Page page )
    {
      if( textStyle == null )
      {
        throw new ArgumentNullException( "textStyle" );
      }
      if( page == null )
      {
        throw new ArgumentNullException( "page" );
      }

      string fontPdfMappingName;
      page.Document.ResourceRepository.GetFontPdfMappingName( page.ObjectReference, textStyle.Font, out fontPdfMappingName );

      PageContentOperatorStringWriter daWriter = new PageContentOperatorStringWriter();
      daWriter.Write( new TextFontAndSizeOperator( fontPdfMappingName, textStyle.FontSize ) );
      if( textStyle.Brush != null )
      {
        PaintHelper.WriteDefaultAppearanceFillOperators( daWriter, textStyle.Brush.Paint );
      }

      return new StringToken( daWriter.ToString() );
    }

    /// <summary>
    /// Subclass field flags are read first; the annotation flags default to 0 when missing or not a
    /// number.
    /// </summary>
    private void LoadFlags( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      this.LoadFormFieldFlags( dict );

      // Load Annotation Flags from dict
      uint flag = 0;
      IToken flagToken;
      if( dict.TryGetValue( NameToken.AnnotationFlags, out flagToken ) )
      {
        NumberToken numberToken = flagToken as NumberToken;
        if( numberToken != null )
        {
          flag = (uint)numberToken.Data;
        }
      }
      m_annotationFlags = (AnnotationFlags)flag;
    }

    /// <summary>
    /// Reads Rect as [left bottom right top]; for example [100 200 150 220] gives PdfLocation (100,
    /// 200) and a 50 by 20 rectangle converted to page space. Arrays that are not exactly four
    /// numbers leave Bounds unchanged.
    /// </summary>
    private void LoadPosition( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      IToken rectToken;
      if( dict.TryGetValue( NameToken.Rect, out rectToken ) )
      {
        ArrayToken rectArrayToken = rectToken as ArrayToken;
        if( rectArrayToken != null && rectArrayToken.Length == 4 )
        {
          if( rectArrayToken.Data.All( item => item is NumberToken ) )
          {
            double left = ( (NumberToken)rectArrayToken.Data[0] ).Data;
            double bottom = ( (NumberToken)rectArrayToken.Data[1] ).Data;
            double right = ( (NumberToken)rectArrayToken.Data[2] ).Data;
            double top = ( (NumberToken)rectArrayToken.Data[3] ).Data;

            this.PdfLocation = new Point( left, bottom );
            m_bounds = new PdfRectangle( left, bottom, right - left, top - bottom ).ToPageSpace( this.GetParentPage().PageSpace );
          }
        }
      }
    }

    /// <summary>
    /// Fill color becomes null unless the appearance characteristics dictionary has a background
    /// array; orientation keeps its current value when no rotation number is present. The border is
    /// replaced in every case by what Border.GetBorder reads from dict.
    /// </summary>
    private void LoadStyle( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      IToken characterToken;
      if( dict.TryGetValue( NameToken.AppearanceCharacteristicsDict, out characterToken ) )
      {
        DictionaryToken characterDict = characterToken as DictionaryToken;
        if( characterDict != null )
        {
          IToken backgroundColorToken;
          if( characterDict.Data.TryGetValue( NameToken.BackGroundColor, out backgroundColorToken ) )
          {
            ArrayToken backgroundColorArrayToken = backgroundColorToken as ArrayToken;
            if( backgroundColorArrayToken != null )
            {
              m_fillColor = GetColor( backgroundColorArrayToken.Data );
            }
            else
            {
              m_fillColor = null;
            }
          }
          else
          {
            m_fillColor = null;
          }

          IToken orientationToken;
          if( characterDict.Data.TryGetValue( NameToken.Rotation, out orientationToken ) )
          {
            NumberToken orientationNumberToken = orientationToken as NumberToken;
            if( orientationNumberToken != null )
            {
              m_orientation = GetOrientation( orientationNumberToken.Data );
            }
          }
        }
        else
        {
          m_fillColor = null;
        }
      }
      else
      {
        m_fillColor = null;
      }

      m_border = Border.GetBorder<Border>( dict );
    }

    /// <summary>
    /// The default appearance string is parsed as content operators and run through a processor for
    /// the parent page; the text style is replaced only when the resulting state yields one. A
    /// non-string entry, or one without a usable state, leaves the current style.
    /// </summary>
    private void LoadTextStyle( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      IToken defaultAppearanceToken;
      if( dict.TryGetValue( NameToken.DefaultAppearance, out defaultAppearanceToken ) )
      {
        StringToken defaultAppearanceStringToken = defaultAppearanceToken as StringToken;
        if( defaultAppearanceStringToken != null )
        {
          Page parentPage = this.GetParentPage();
          ResourceRepository resourceRepository = parentPage.Document.ResourceRepository;
          IEnumerable<PageContentOperator> operatorList = PageContentOperatorExtractor.FromBytes( Encoding.UTF8.GetBytes( defaultAppearanceStringToken.Data ) );
          PageContentOperatorProcessor processor = new PageContentOperatorProcessor( resourceRepository, parentPage.PageSpace, parentPage.ObjectReference, null, null );
          processor.ProcessAll( operatorList );
          TextStyle textStyle;
          if( processor.State.TryGetTextStyle( resourceRepository, parentPage.ObjectReference, out textStyle ) )
            m_textStyle = textStyle;
        }
      }
    }

    private void OnNameChanged( string oldName, string newName )
    {
      this.NameChanged?.Invoke( this, new NameChangedEventArgs( oldName, newName ) );
    }

    /// <summary>
    /// Approximates an ellipse inset by the border width (1 when there is no border), starting at
    /// the left middle; each call adds a curve through a corner point to the next side's midpoint.
    /// With Bounds 20 by 10 and width 1 it runs (1,5), (10,1), (19,5), (10,9), back to (1,5).
    /// </summary>
    private void AddCircleOperators( IList<PageContentOperator> pageContentOperatorList )
    {
      var borderWidth = this.Border != null ? this.Border.Width : 1;

      pageContentOperatorList.Add( new PathMoveToOperator( new Point( borderWidth, this.Bounds.Height / 2 ) ) );
      pageContentOperatorList.Add( new PathBezierCurveWithEndControlPointOperator( new Point( borderWidth, borderWidth ), new Point( this.Bounds.Width / 2, borderWidth ) ) );
      pageContentOperatorList.Add( new PathBezierCurveWithEndControlPointOperator( new Point( this.Bounds.Width - borderWidth, borderWidth ), new Point( this.Bounds.Width - borderWidth, this.Bounds.Height / 2 ) ) );
      pageContentOperatorList.Add( new PathBezierCurveWithEndControlPointOperator( new Point( this.Bounds.Width - borderWidth, this.Bounds.Height - borderWidth ), new Point( this.Bounds.Width / 2, this.Bounds.Height - borderWidth ) ) );
      pageContentOperatorList.Add( new PathBezierCurveWithEndControlPointOperator( new Point( borderWidth, this.Bounds.Height - borderWidth ), new Point( borderWidth, this.Bounds.Height / 2 ) ) );
    }
    #endregion
  }
  #region ClassesTakenFromFormField/FormControl

  /// <summary>
  /// Carries the name before and after a change made through the Name setter.
  /// </summary>
  internal class NameChangedEventArgs : EventArgs
  {
    public string OldName
    {
      get;
    }

    public string NewName
    {
      get;
    }

    public NameChangedEventArgs( string oldName, string newName )
    {
      this.OldName = oldName;
      this.NewName = newName;
    }
  }
  #endregion

}
