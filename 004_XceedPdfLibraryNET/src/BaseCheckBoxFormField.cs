/*
 * Base for checkbox form fields: holds the checked state, the default checked state and the mark
 * style, and each public setter flags the field dirty. Loading reads Value and DefaultValue (any
 * name but Off counts as checked), the read-only and required bits, and the mark style from the
 * Caption character in the appearance characteristics. Saving builds two form XObjects, an Off
 * appearance with fill and border and an on appearance that adds the mark, and stores them under
 * the Normal appearance of the field dictionary. The mark is drawn as a ZapfDingbats character, or
 * as a stroked path when the save options carry a standard profile.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  public abstract class BaseCheckBoxFormField : FormField
  {
    /// <summary>
    /// Only the bounds-based constructor applies this colour to Border.
    /// </summary>
    internal static Color DefaultBorderColor = Color.Black;

    /// <summary>
    /// Initialize writes this field directly, so loading a style does not mark the field dirty.
    /// </summary>
    internal CheckBoxFormFieldStyle m_checkedStyle;
    bool m_isChecked;
    bool m_isCheckedByDefault;

    /// <summary>
    /// Used when loading from a page; the state fields keep their defaults until Initialize reads
    /// them from the dictionary.
    /// </summary>
    internal BaseCheckBoxFormField( Page parentPage )
      : base( parentPage )
    {
    }

    /// <summary>
    /// Creates a new field with an explicit checked state; IsCheckedByDefault starts false and
    /// CheckedStyle starts at the enum's default value.
    /// </summary>
    internal BaseCheckBoxFormField( bool isChecked, Rectangle bounds )
      : base( bounds )
    {
      m_isChecked = isChecked;

      Border.Color = DefaultBorderColor;
    }

    public CheckBoxFormFieldStyle CheckedStyle
    {
      get
      {
        return m_checkedStyle;
      }
      set
      {
        m_checkedStyle = value;
        SetIsDirty( true );
      }
    }

    public bool IsChecked
    {
      get
      {
        return m_isChecked;
      }
      set
      {
        m_isChecked = value;
        SetIsDirty( true );
      }
    }

    public bool IsCheckedByDefault
    {
      get
      {
        return m_isCheckedByDefault;
      }
      set
      {
        m_isCheckedByDefault = value;
        SetIsDirty( true );
      }
    }

    /// <summary>
    /// Only the ReadOnly and Required bits of the generic flags are read; no other bit is kept on
    /// this object.
    /// </summary>
    internal override void LoadFormFieldFlags( IDictionary<NameToken, IToken> dict )
    {
      ButtonFormFieldFlags flags = (ButtonFormFieldFlags)FormField.GetGenericFlags( dict );
      SetIsReadonly( flags.HasFlag( ButtonFormFieldFlags.ReadOnly ) );
      SetIsRequired( flags.HasFlag( ButtonFormFieldFlags.Required ) );
    }

    /// <summary>
    /// The backing fields are assigned directly here, so loading does not raise the dirty flag the
    /// way the public setters do.
    /// </summary>
    internal override void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
    {
      base.Initialize( objectReference, dict );

      m_isChecked = GetInitialIsChecked( dict );
      m_isCheckedByDefault = GetIsCheckedByDefault( dict );

      IToken appCharacteristicsToken;
      if( dict.TryGetValue( NameToken.AppearanceCharacteristicsDict, out appCharacteristicsToken ) )
      {
        DictionaryToken appCharacteristicsDict = appCharacteristicsToken as DictionaryToken;
        IToken caption;
        // The style is read only when the appearance characteristics entry is a dictionary holding
        // a string Caption; otherwise CheckedStyle keeps its default.
        if( appCharacteristicsDict != null && appCharacteristicsDict.Data.TryGetValue( NameToken.Caption, out caption ) )
        {
          StringToken captionStringToken = caption as StringToken;
          if( captionStringToken != null )
          {
            m_checkedStyle = GetCheckedStyle( captionStringToken.Data );
          }
        }
      }
    }

    /// <summary>
    /// Inverse of LoadFormFieldFlags: rebuilds the number from the two supported bits, giving 0
    /// when neither is set.
    /// </summary>
    internal override uint GetNumberFromGenericFlags()
    {
      ButtonFormFieldFlags flags = 0;
      if( IsReadOnly )
        flags |= ButtonFormFieldFlags.ReadOnly;
      if( IsRequired )
        flags |= ButtonFormFieldFlags.Required;

      return (uint)flags;
    }

    /// <summary>
    /// Any name other than Off counts as checked, such as Yes or a custom export name; a missing or
    /// non-name value means unchecked. Virtual, so a subclass may override the rule.
    /// </summary>
    internal virtual bool GetInitialIsChecked( IDictionary<NameToken, IToken> dict )
    {
      IToken valueIToken;
      if( dict.TryGetValue( NameToken.Value, out valueIToken ) )
      {
        NameToken valueNameToken = valueIToken as NameToken;
        if( valueNameToken != null )
        {
          return !valueNameToken.Equals( NameToken.Off );
        }
      }
      return false;
    }

    /// <summary>
    /// Same rule as GetInitialIsChecked, applied to DefaultValue.
    /// </summary>
    internal virtual bool GetIsCheckedByDefault( IDictionary<NameToken, IToken> dict )
    {
      IToken valueIToken;
      if( dict.TryGetValue( NameToken.DefaultValue, out valueIToken ) )
      {
        NameToken valueNameToken = valueIToken as NameToken;
        if( valueNameToken != null )
        {
          return !valueNameToken.Equals( NameToken.Off );
        }
      }
      return false;
    }

    /// <summary>
    /// Maps a style to the one-character string drawn in ZapfDingbats for the mark; an unlisted
    /// value falls back to the Check character, mirroring GetCheckedStyle.
    /// </summary>
    internal static string GetStringFromCheckedStyle( CheckBoxFormFieldStyle style )
    {
      switch( style )
      {
        case CheckBoxFormFieldStyle.Circle:
          return "l";
        case CheckBoxFormFieldStyle.Check:
          return "4";
        case CheckBoxFormFieldStyle.Cross:
          return "8";
        case CheckBoxFormFieldStyle.Diamond:
          return "u";
        case CheckBoxFormFieldStyle.Square:
          return "n";
        case CheckBoxFormFieldStyle.Star:
          return "H";
      }

      return "4";
    }

    /// <summary>
    /// Writes the Off and on appearance XObjects and sets the Appearance entry of dict to a Normal
    /// dictionary that maps Off and onStateNameToken to them. Returns both written tokens, Off
    /// first. Both streams use the same BBox, from 0,0 to the field's width and height.
    /// </summary>
    internal List<ObjectToken> WritePreRenderAppearance( Stream stream, IDictionary<NameToken, IToken> dict, NameToken onStateNameToken, SaveOptions saveOptions, bool isCircle = false )
    {
      if( dict == null )
        throw new ArgumentNullException( nameof(dict) );
      if( onStateNameToken == null )
        throw new ArgumentNullException( nameof(onStateNameToken) );

      var objectTokenList = new List<ObjectToken>();

      // Off appearance
      ObjectToken offObjectReference;
      {
        List<PageContentOperator> opList = new List<PageContentOperator>();
        opList.Add( SaveGraphicStateOperator.Instance ); // start checkboxAppearance
        // The Off state is only background fill and border, inside a saved graphics state.
        AddFillOperators( opList, isCircle );
        AddBorderOperators( opList, isCircle );
        opList.Add( RestoreGraphicStateOperator.Instance ); // end checkboxAppearance

        using( MemoryStream checkBoxStream = new MemoryStream() )
        {
          PageContentOperatorWriter.WriteAll( opList, checkBoxStream, 1.7 );

          var document = GetParentPage().Document;
          var pdfDictionary = new Dictionary<NameToken, IToken>()
          {
            { NameToken.Subtype, NameToken.Form },
            { NameToken.BBox, new ArrayToken( new List<IToken>() { new NumberToken( 0 ), new NumberToken( 0 ), new NumberToken( Bounds.Width ), new NumberToken( Bounds.Height ) } ) }
          };
          offObjectReference = WriterHelper.WriteXObjectToken( stream, document.GetNewIndirectObjectReference(), checkBoxStream.ToArray(), pdfDictionary, saveOptions.WriteContext );
          objectTokenList.Add( offObjectReference );
        }
      }

      // On appearance
      ObjectToken onObjectToken;
      {
        var pageContentOperatorList = new List<PageContentOperator>();
        pageContentOperatorList.Add( SaveGraphicStateOperator.Instance );
        // Only the on state adds orientation operators before drawing.
        AddOrientationOperators( pageContentOperatorList );
        AddFillOperators( pageContentOperatorList, isCircle );
        AddBorderOperators( pageContentOperatorList, isCircle );

        string fontPdfMappingName;
        Font utilisedFont;
        // Both out values stay null when the mark is drawn as a path, which leaves the Resources
        // entry out below.
        AddCheckmarkOperators( pageContentOperatorList, saveOptions, out fontPdfMappingName, out utilisedFont );
        pageContentOperatorList.Add( RestoreGraphicStateOperator.Instance );

        using( MemoryStream checkBoxStream = new MemoryStream() )
        {
          PageContentOperatorWriter.WriteAll( pageContentOperatorList, checkBoxStream, 1.7 );

          PdfDocument document = GetParentPage().Document;
          var pdfDictionary = new Dictionary<NameToken, IToken>()
          {
            { NameToken.Subtype, NameToken.Form },
            { NameToken.BBox, new ArrayToken( new List<IToken>() { new NumberToken( 0 ), new NumberToken( 0 ), new NumberToken( Bounds.Width ), new NumberToken( Bounds.Height ) } ) }
          };

          // A font resource is added only when a text mark was drawn and its font has an object
          // reference; the key is the same mapping name the font-and-size operator refers to.
          if( !string.IsNullOrEmpty( fontPdfMappingName ) )
          {
            if( utilisedFont?.ObjectReference != null )
            {
              pdfDictionary[ NameToken.Resources ] = new DictionaryToken( new System.Collections.Generic.Dictionary<NameToken, IToken>()
                  {
                    {
                      NameToken.Font, new DictionaryToken(new System.Collections.Generic.Dictionary<NameToken, IToken>()
                      {
                        { new NameToken(fontPdfMappingName), new IndirectObjectReferenceToken(utilisedFont.ObjectReference) }
                      })
                    }
                  } );
            }
          }

          onObjectToken = WriterHelper.WriteXObjectToken( stream, document.GetNewIndirectObjectReference(), checkBoxStream.ToArray(), pdfDictionary, saveOptions.WriteContext );
          objectTokenList.Add( onObjectToken );
        }
      }

      // http://www.adobe.com/content/dam/Adobe/en/devnet/pdf/pdfs/PDF32000_2008.pdf 12.5.6.19
      DictionaryToken apDictionary = new DictionaryToken( new System.Collections.Generic.Dictionary<NameToken, IToken>()
      {
        {
          NameToken.Normal,
          new DictionaryToken( new System.Collections.Generic.Dictionary<NameToken, IToken>()
          {
            { NameToken.Off, new IndirectObjectReferenceToken( offObjectReference.IndirectObjectReference ) },
            { onStateNameToken, new IndirectObjectReferenceToken( onObjectToken.IndirectObjectReference ) },
          })
        },
      } );

      // Replaces any appearance already present in dict.
      dict[ NameToken.Appearance ] = apDictionary;

      return objectTokenList;
    }

    /// <summary>
    /// Chooses between a text mark and a path mark. Without a standard profile, the ZapfDingbats
    /// standard font, or whatever font SaveOptions substitutes for it, draws the style character
    /// inside one text object.
    /// </summary>
    internal void AddCheckmarkOperators( IList<PageContentOperator> pageContentOperatorList, SaveOptions saveOptions, out string fontPdfMappingName, out Font fontToWrite )
    {
      if( pageContentOperatorList == null )
        throw new ArgumentNullException( nameof(pageContentOperatorList) );
      if( saveOptions == null )
        throw new ArgumentNullException( nameof(saveOptions) );

      fontPdfMappingName = null;
      fontToWrite = null;

      // For PdfA and PdfE , we should not write the Type1Standard font
      var shouldUsePath = saveOptions.HasStandardProfile();
      if( shouldUsePath )
      {
        AddCheckmarkPathOperators( pageContentOperatorList );
        return;
      }

      Page page = GetParentPage(); 
      Font chosenFont = page.Document.Fonts.GetStandardFont( StandardFontType.ZapfDingbats );
      fontToWrite = saveOptions.GetEffectiveFont( chosenFont );
      // The font size is half the field width, so a box 20 wide uses size 10; the brush is taken
      // from TextStyle when one is set.
      var textStyle = TextStyle.WithFontAndBrush( fontToWrite, Bounds.Width / 2, null, TextStyle?.Brush );

      pageContentOperatorList.Add( BeginTextOperator.Instance );

      fontPdfMappingName = page.GetFontPdfMappingName( fontToWrite );
      pageContentOperatorList.Add( new TextFontAndSizeOperator( fontPdfMappingName, textStyle.FontSize ) );
      if( textStyle.Brush != null )
        PaintHelper.AppendFillOperators( pageContentOperatorList, textStyle.Brush.Paint );

      string checkedStyleAsString = GetStringFromCheckedStyle( CheckedStyle );
      double checkmarkWidth = Page.CalculateTextWidth( new System.Collections.Generic.List<char>() { checkedStyleAsString[ 0 ] }, textStyle );

      // Centres the glyph by subtracting half its width on both axes, so the vertical offset also
      // uses the width. For a 20 by 20 box and a glyph 8 wide, the text origin is (6, 6).
      pageContentOperatorList.Add( new MoveTextPositionOperator( new Point( Bounds.Width / 2 - checkmarkWidth / 2, Bounds.Height / 2 - checkmarkWidth / 2 ) ) );
      pageContentOperatorList.Add( ShowTextOperator.Create( fontToWrite, checkedStyleAsString ) );
      pageContentOperatorList.Add( EndTextOperator.Instance );
    }

    /// <summary>
    /// Inverse of GetStringFromCheckedStyle; any caption outside the six known characters,
    /// including an empty one, gives Check.
    /// </summary>
    static CheckBoxFormFieldStyle GetCheckedStyle( string style )
    {
      switch( style )
      {
        case "l":
          return CheckBoxFormFieldStyle.Circle;
        case "4":
          return CheckBoxFormFieldStyle.Check;
        case "8":
          return CheckBoxFormFieldStyle.Cross;
        case "u":
          return CheckBoxFormFieldStyle.Diamond;
        case "n":
          return CheckBoxFormFieldStyle.Square;
        case "H":
          return CheckBoxFormFieldStyle.Star;
      }

      return CheckBoxFormFieldStyle.Check;
    }

    /// <summary>
    /// Path mark used under standard profiles: a two-segment tick with round caps and joins. The
    /// stroke width is a tenth of the smaller side but at least 1, so a 30 by 20 box gets 2 and an
    /// 8 by 8 box gets 1.
    /// </summary>
    void AddCheckmarkPathOperators( IList<PageContentOperator> pageContentOperatorList )
    {
      if( pageContentOperatorList == null )
        throw new ArgumentNullException( nameof(pageContentOperatorList) );

      var minSize = Math.Min( Bounds.Width, Bounds.Height );
      var strokeWidth = Math.Max( 1, minSize / 10 );
      pageContentOperatorList.Add( new PathStrokeWidthOperator( strokeWidth ) );
      pageContentOperatorList.Add( new PathLineCapStyleOperator( LineCapStyle.Round ) );
      pageContentOperatorList.Add( new PathLineJoinStyleOperator( LineJoinStyle.Round ) );

      if( TextStyle?.Brush != null )
        PaintHelper.AppendStrokeOperators( pageContentOperatorList, TextStyle.Brush.Paint );

      // The points are fixed fractions of the bounds; for a 20 by 20 box the tick runs from (5,
      // 10) to (8.6, 6) to (15.6, 14.4).
      pageContentOperatorList.Add( new PathMoveToOperator( new Point( Bounds.Width * 0.25, Bounds.Height * 0.5 ) ) );
      pageContentOperatorList.Add( new PathLineToOperator( new Point( Bounds.Width * 0.43, Bounds.Height * 0.3 ) ) );
      pageContentOperatorList.Add( new PathLineToOperator( new Point( Bounds.Width * 0.78, Bounds.Height * 0.72 ) ) );
      pageContentOperatorList.Add( PathStrokeOperator.Instance );
    }
  }
}
