/*
 * Base class for text form fields. It keeps alignment, spell-check, scrolling, comb spacing and
 * maximum length. Initialize reads these from a loaded field dictionary, and
 * GetNumberFromGenericFlags encodes them back into flag bits. Public setters mark the field dirty.
 * Write rebuilds the whole field object only when it is new, dirty or a full rewrite is requested.
 * In that case it checks document permissions, fills Q and MaxLen, and writes an appearance Form
 * XObject first, so that its reference can go into the field's AP entry. Subclasses supply the
 * drawn text through GetTextToDisplay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public abstract class TextBoxBaseFormField : FormField
  {
    #region Constructor

    /// <summary>
    /// New fields start with spell checking and scrolling on and text centered.
    /// </summary>
    public TextBoxBaseFormField( Rectangle bounds, TextStyle textStyle ) : base( bounds )
    {
      this.TextStyle = textStyle;
      m_isCheckSpelling = true;
      m_isScrollingLongText = true;
      m_horizontalTextAlignment = HorizontalAlignment.Centered;
    }

    /// <summary>
    /// The loading path leaves the settings at their field defaults until Initialize fills them
    /// from the dictionary.
    /// </summary>
    internal TextBoxBaseFormField( Page parentPage ) : base( parentPage )
    {
    }

    #endregion

    #region Public Properties

    public HorizontalAlignment HorizontalTextAlignment
    {
      get { return m_horizontalTextAlignment; }
      set
      {
        m_horizontalTextAlignment = value;
        SetIsDirty( true );
      }
    }

    public bool IsCheckSpelling
    {
      get { return m_isCheckSpelling; }
      set
      {
        m_isCheckSpelling = value;
        SetIsDirty( true );
      }
    }

    public bool IsCharacterSpaced
    {
      get { return m_isCharacterSpace; }
      set
      {
        m_isCharacterSpace = value;
        SetIsDirty( true );
      }
    }

    public bool IsScrollingLongText
    {
      get { return m_isScrollingLongText; }
      set
      {
        m_isScrollingLongText = value;
        SetIsDirty( true );
      }
    }

    /// <summary>
    /// Null passes the check, because lifted comparisons with null are false, and it clears the
    /// limit. 0 or 1001 throw, while 1 and 1000 are accepted.
    /// </summary>
    public int? MaxLength
    {
      get { return m_maxLength; }
      set
      {
        if( ( value < 1 ) || ( value > 1000 ) )
          throw new ArgumentOutOfRangeException( "MaxLength must be between 1 and 1000." );

        m_maxLength = value;
        SetIsDirty( true );
      }
    }

    /// <summary>
    /// The internal setter does not mark the field dirty.
    /// </summary>
    public string Text
    {
      get
      {
        return m_text;
      }
      internal set
      {
        m_text = value;
      }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Accepts a literal or hexadecimal string token; any other token type throws
    /// InvalidDataException.
    /// </summary>
    internal static string GetValueText( IToken valueToken )
    {
      StringToken valueStringToken = valueToken as StringToken;
      if( valueStringToken != null )
        return valueStringToken.Data;

      HexadecimalToken valueHexadecimalToken = valueToken as HexadecimalToken;
      if( valueHexadecimalToken != null )
        return valueHexadecimalToken.Data;

      throw new InvalidDataException( "FormField value must be a String of Hexadecimal value." );
    }
    /// <summary>
    /// Only ReadOnly and Required are taken from the generic flags here; the text-specific bits are
    /// read in Initialize.
    /// </summary>
    internal override void LoadFormFieldFlags( IDictionary<NameToken, IToken> dict )
    {
      uint value = FormField.GetGenericFlags( dict );
      var flags = ( TextBoxFormFieldFlags )value;

      SetIsReadonly( flags.HasFlag( TextBoxFormFieldFlags.ReadOnly ) );
      SetIsRequired( flags.HasFlag( TextBoxFormFieldFlags.Required ) );
    }
    /// <summary>
    /// A Q entry that is not a number is ignored, while an unknown number throws. MaxLen is cast to
    /// int without the 1–1000 check the property setter applies. A missing Ff entry gives flags 0,
    /// which means spell check and scrolling on and comb off.
    /// </summary>
    internal override void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
    {
      base.Initialize( objectReference, dict );

      IToken quadToken;
      if( dict.TryGetValue( NameToken.Quadding, out quadToken ) )
      {
        NumberToken numberToken = quadToken as NumberToken;
        if( numberToken != null )
          m_horizontalTextAlignment = GetHorizontalTextAlignment( numberToken.Data ); // 0: left, 1: center, 2: right
      }

      IToken maxLenToken;
      if( dict.TryGetValue( NameToken.MaxLen, out maxLenToken ) )
      {
        NumberToken numberToken = maxLenToken as NumberToken;
        if( numberToken != null )
          m_maxLength = ( int )numberToken.Data;
      }

      uint flags = 0;
      IToken funcFlagToken;
      if( dict.TryGetValue( NameToken.FieldFlag, out funcFlagToken ) )
      {
        NumberToken numberToken = funcFlagToken as NumberToken;
        if( numberToken != null )
          flags = ( uint )numberToken.Data;
      }

      TextBoxFormFieldFlags textBoxFlags = ( TextBoxFormFieldFlags )flags;
      m_isCheckSpelling = !textBoxFlags.HasFlag( TextBoxFormFieldFlags.DoNotSpellCheck );
      m_isScrollingLongText = !textBoxFlags.HasFlag( TextBoxFormFieldFlags.DoNotScroll );
      m_isCharacterSpace = textBoxFlags.HasFlag( TextBoxFormFieldFlags.Comb );
    }
    /// <summary>
    /// The inverse of Initialize. Spell check and scrolling are stored as negative bits, so they
    /// add a flag only when turned off.
    /// </summary>
    internal override uint GetNumberFromGenericFlags()
    {
      TextBoxFormFieldFlags flags = 0;

      if( this.IsReadOnly )
        flags |= TextBoxFormFieldFlags.ReadOnly;

      if( this.IsRequired )
        flags |= TextBoxFormFieldFlags.Required;

      if( !this.IsCheckSpelling )
        flags |= TextBoxFormFieldFlags.DoNotSpellCheck;

      if( this.IsCharacterSpaced )
        flags |= TextBoxFormFieldFlags.Comb;

      if( !this.IsScrollingLongText )
        flags |= TextBoxFormFieldFlags.DoNotScroll;

      return ( uint )flags;
    }
    /// <summary>
    /// A loaded, unchanged field returns an empty list unless saveOptions requests a full rewrite.
    /// </summary>
    internal override IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      List<ObjectToken> objectTokens = new List<ObjectToken>();

      bool isNewObject = GetParentPage().Document.IsNewObject( this.ObjectReference );
      bool isDirty = this.IsDirty();

      bool IsWriteCompleteObject = isNewObject || isDirty || saveOptions.FullRewrite();

      // Permissions are checked only for new or changed fields; a full rewrite of an untouched
      // field skips the checks.
      if( isNewObject || isDirty )
      {
        GetParentPage().Document.EnsurePermission( Permissions.ModifyAnnotations, "Add or modify form fields" );
        GetParentPage().Document.EnsurePermission( Permissions.FillFormFields, "Fill form fields" );
      }

      if( IsWriteCompleteObject )
      {
        var formFieldDict = this.GetBaseFormFieldDict();
        formFieldDict[ NameToken.FieldType ] = NameToken.TextType;
        formFieldDict[ NameToken.Quadding ] = new NumberToken( GetValueFromHorizontalTextAlignment( this.HorizontalTextAlignment ), null );

        // For char spacing, we need to make sure MaxLen is set, if not apply default 10
        if( this.IsCharacterSpaced )
        {
          // The value is stored on the instance, so MaxLength reads 10 afterwards, and
          // WritePreRenderAppearance can divide by it.
          if( !this.MaxLength.HasValue )
            m_maxLength = 10; // different pdf reader have different default value set for form fields with comb (e.g. Sumatra U+75 = 3, Acrobat U+75 = 5 e.g.)
        }

        if( this.MaxLength.HasValue )
          formFieldDict[ NameToken.MaxLen ] = new NumberToken( this.MaxLength.Value, null );

        // Must run before the field dictionary is written, because it adds the AP entry to
        // formFieldDict.
        objectTokens.AddRange( this.WritePreRenderAppearance( stream, formFieldDict, saveOptions ) );

        AddTaggedPdfObjectReference( formFieldDict, saveOptions );
        ObjectToken textFormFieldToken = WriterHelper.WriteCleanObjectToken( stream, GetParentPage().Document, this.ObjectReference, new DictionaryToken( formFieldDict ), saveOptions );

        objectTokens.Add( textFormFieldToken );

        // Clearing the flag makes the next save skip this field unless a full rewrite is
        // requested.
        this.SetIsDirty( false );
      }

      return objectTokens;
    }

    /// <summary>
    /// The y value centres the font ascent vertically. For example, height 20, ascent 800, 1000
    /// units per em and size 10 give an ascent of 8, so y = 10 - 4 = 6. For x with width 100 and
    /// text width 40: Left falls through to 0, Centered gives 30 and Right gives 60.
    /// </summary>
    internal static Point GetPositionFromAlignment( HorizontalAlignment horizontalTextAlignment, double totalTextWidth, Rectangle bounds, TextStyle textStyle )
    {
      double x = 0;
      double y = bounds.Height / 2 - ( textStyle.Font.Ascent / textStyle.Font.GetUnitsPerEm() * textStyle.FontSize / 2 );

      switch( horizontalTextAlignment )
      {
        case HorizontalAlignment.Centered: x = bounds.Width / 2 - totalTextWidth / 2; break;
        case HorizontalAlignment.Right: x = bounds.Width - totalTextWidth; break;
      }

      return new Point( x, y );
    }
    internal abstract string GetTextToDisplay();

    #endregion

    #region Private Methods

    /// <summary>
    /// Only the exact values 0, 1 and 2 are recognised; for example 3 or 1.5 throws.
    /// </summary>
    private static HorizontalAlignment GetHorizontalTextAlignment( double alignmentValue )
    {
      // 0: left, 1: center, 2: right

      if( alignmentValue == 0 )
        return HorizontalAlignment.Left;
      if( alignmentValue == 1 )
        return HorizontalAlignment.Centered;

      if( alignmentValue == 2 )
        return HorizontalAlignment.Right;

      throw new InvalidDataException( "Unknown Horizontal Alignment for text in TextFormField." );
    }

    private static int GetValueFromHorizontalTextAlignment( HorizontalAlignment alignment )
    {
      switch( alignment )
      {
        case HorizontalAlignment.Left: return 0;
        case HorizontalAlignment.Centered: return 1;
        case HorizontalAlignment.Right: return 2;
        default: throw new InvalidDataException( "Unknown Horizontal Alignment for text in TextFormField." );
      }
    }

    /// <summary>
    /// Builds the operator list in order: save state, orientation, fill, border, the optional text
    /// block, then restore state. The result is written as the content of a Form XObject whose BBox
    /// is 0 0 width height.
    /// </summary>
    private List<ObjectToken> WritePreRenderAppearance( Stream stream, IDictionary<NameToken, IToken> dict, SaveOptions saveOptions )
    {
      if( dict == null )
        throw new ArgumentNullException( "dict" );

      List<ObjectToken> objectTokens = new List<ObjectToken>();
      List<PageContentOperator> contentOperators = new List<PageContentOperator>();
      contentOperators.Add( SaveGraphicStateOperator.Instance );

      this.AddOrientationOperators( contentOperators );
      this.AddFillOperators( contentOperators, false );
      this.AddBorderOperators( contentOperators, false );

      Page parentPage = this.GetParentPage();
      string xObjectFontEntryName = string.Empty;
      Font usedFont = null;

      // With no style or empty text, no text block is drawn and no font resource is added.
      if( this.TextStyle != null && !string.IsNullOrEmpty( this.Text ) )
      {
        // The effective font is registered with the cleanup options, and its page mapping name is
        // reused as the XObject resource key.
        usedFont = saveOptions.GetEffectiveFont( this.TextStyle.Font );
        saveOptions.PdfWriteCleanupOptions.AddUsedFont( usedFont );

        var textStyle = this.TextStyle.SetFont( usedFont );
        contentOperators.Add( BeginTextOperator.Instance );
        xObjectFontEntryName = parentPage.GetFontPdfMappingName( usedFont );
        contentOperators.Add( new TextFontAndSizeOperator( xObjectFontEntryName, textStyle.FontSize ) );

        if( textStyle.Brush != null )
          PaintHelper.AppendFillOperators( contentOperators, textStyle.Brush.Paint );

        string textToDisplay = GetTextToDisplay();
        double totalTextWidth = Page.CalculateTextWidth( textToDisplay.ToList(), textStyle );

        if( this.IsCharacterSpaced )
        {
          // Each comb cell is the box width divided by MaxLength. For example, width 100 and
          // MaxLength 5 give 20. For "abc" with width 24 at size 10, the average is 8 and the
          // extra space is 12. The TJ adjustment is -1200, and the total width becomes 24 + 12 × 2
          // = 48.
          double totalControlWidth = this.Bounds.Width / this.MaxLength.Value;
          double averageTextWidthPerChar = totalTextWidth / textToDisplay.Length;

          // This space is the necessary space, that will need to be inserted after each character to make it look as if the text was comb.
          double combSpaceNecessary = totalControlWidth - averageTextWidthPerChar;

          // The settings you need to provide to the TJ instruction is the number (in thousands of unit (hence the -1000 *) of font size) to move after each character.
          double spaceNumberInPdfTextUnit = -1000 * combSpaceNecessary / textStyle.FontSize;

          // We need to completly update totalTextWidth, with this new information, to move the text block, with comb taken account for the align type.
          totalTextWidth += combSpaceNecessary * ( textToDisplay.Length - 1 ); // We need to remove 1, since it's the number of space between character, not total character in the string

          Point startTextPosition = GetPositionFromAlignment( this.HorizontalTextAlignment, totalTextWidth, this.Bounds, textStyle );
          contentOperators.Add( new MoveTextPositionOperator( startTextPosition ) );

          List<TextStringObject> textObjects = new List<TextStringObject>();
          // Characters alternate with positioning numbers, and no adjustment follows the last
          // character.
          for( int i = 0; i < textToDisplay.Length; i++ )
          {
            textObjects.Add( TextStringObject.Create( usedFont, textToDisplay[ i ].ToString(), null ) );
            if( i < textToDisplay.Length - 1 )
              textObjects.Add( new TextStringObject( spaceNumberInPdfTextUnit ) );
          }

          contentOperators.Add( new ShowTextWithPositioningOperator( new System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject>( textObjects ) ) );
        }
        else
        {
          // Not CharacterSpace, simple version
          Point startTextPosition = GetPositionFromAlignment( this.HorizontalTextAlignment, totalTextWidth, this.Bounds, textStyle );

          contentOperators.Add( new MoveTextPositionOperator( startTextPosition ) );
          contentOperators.Add( ShowTextOperator.Create( usedFont, textToDisplay ) );
        }

        contentOperators.Add( EndTextOperator.Instance );
      }

      contentOperators.Add( RestoreGraphicStateOperator.Instance );

      using( MemoryStream data = new MemoryStream() )
      {
        PageContentOperatorWriter.WriteAll( contentOperators, data, 1.7 );
        var xObjectDict = new Dictionary<NameToken, IToken>
        {
          { NameToken.Subtype, NameToken.Form },
          {
            NameToken.BBox,
            new ArrayToken( new List<IToken>
            {
              new NumberToken( 0, null ),
              new NumberToken( 0, null ),
              new NumberToken( this.Bounds.Width, null ),
              new NumberToken( this.Bounds.Height, null )
            } )
          }
        };

        // The Resources font entry is written only when text was drawn, pointing the mapping name
        // at the font's object.
        if( !string.IsNullOrEmpty( xObjectFontEntryName ) )
        {
          xObjectDict[ NameToken.Resources ] = new DictionaryToken( new Dictionary<NameToken, IToken>
          {
            { NameToken.Font, new DictionaryToken( new Dictionary<NameToken, IToken>
            {
              { new NameToken( xObjectFontEntryName ), new IndirectObjectReferenceToken( usedFont.ObjectReference ) }
            } )
            }
          } );
        }

        // Each write allocates a new indirect reference for the appearance stream.
        ObjectToken appearanceXObjectToken = WriterHelper.WriteXObjectToken( stream, parentPage.Document.GetNewIndirectObjectReference(), data.ToArray(), xObjectDict, saveOptions.WriteContext );

        objectTokens.Add( appearanceXObjectToken );

        // The AP dictionary's N entry points at the appearance stream just written.
        dict[ NameToken.Appearance ] = new DictionaryToken( new Dictionary<NameToken, IToken>
        {
          { NameToken.Normal, new IndirectObjectReferenceToken( appearanceXObjectToken.IndirectObjectReference ) }
        } );
      }

      return objectTokens;
    }

    #endregion

    #region Private fields

    /// <summary>
    /// Internal, so code in the same assembly can set the text directly without marking the field
    /// dirty.
    /// </summary>
    internal string m_text;

    private HorizontalAlignment m_horizontalTextAlignment;
    private bool m_isCheckSpelling;
    private bool m_isCharacterSpace;
    private bool m_isScrollingLongText;
    private int? m_maxLength;

    #endregion
  }

}
