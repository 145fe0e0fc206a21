/*
 * Models a push-button form field. It reads its highlight mode, caption, label/icon layout and
 * icon fit from a field dictionary, and writes them back together with a generated normal
 * appearance stream. Both constructors call Init for defaults, and Initialize may then overwrite
 * them from the loaded dictionary. Setters only store the value and mark the field dirty. Write
 * decides whether to emit anything based on newness, dirtiness (including a dirty IconFit) or a
 * full rewrite. It then builds the field dictionary and calls WritePreRenderAppearance, which
 * draws fill, border and a centred label into a form XObject and links it as the normal
 * appearance.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  public class PushButtonFormField : FormField
  {
    #region Constructors

    /// <summary>
    /// Init does not touch m_label, so the label passed in survives.
    /// </summary>
    internal PushButtonFormField( string label, Rectangle bounds )
      : base( bounds )
    {
      m_label = label;
      this.Init();
    }

    internal PushButtonFormField( Page parentPage )
      : base( parentPage )
    {
      this.Init();
    }
    #endregion //Constructors

    #region Public Properties

    public HighlightStyle Behavior
    {
      get
      {
        return m_behavior;
      }
      set
      {
        m_behavior = value;
        SetIsDirty( true );
      }
    }

    public IconFit IconFit
    {
      get
      {
        return m_iconFit;
      }
      set
      {
        m_iconFit = value;
        SetIsDirty( true );
      }
    }

    public string Label
    {
      get
      {
        return m_label;
      }
      set
      {
        m_label = value;
        SetIsDirty( true );
      }
    }

    public PushButtonFormFieldLayout Layout
    {
      get
      {
        return m_layout;
      }
      set
      {
        m_layout = value;
        SetIsDirty( true );
      }
    }

    #endregion // Public Properties

    #region Internal Methods

    /// <summary>
    /// Decodes the single-letter highlight code; both "P" and "T" mean Push. Because Push is always
    /// written back as NameToken.Push, a loaded "T" is not preserved as "T". Unknown codes throw.
    /// </summary>
    internal static HighlightStyle GetHighlightStyle( string highlightStyle )
    {
      switch( highlightStyle )
      {
        case "N":
          return HighlightStyle.None;
        case "I":
          return HighlightStyle.Invert;
        case "O":
          return HighlightStyle.Outline;
        case "P":
        case "T":
          return HighlightStyle.Push;
        default:
          throw new InvalidDataException( "HighlightStyle " + highlightStyle + " is not valid." );
      }
    }

    internal static NameToken GetNameTokenFromHighlightStyle( HighlightStyle highlightStyle )
    {
      switch( highlightStyle )
      {
        case HighlightStyle.None:
          return NameToken.None;
        case HighlightStyle.Invert:
          return NameToken.Invert;
        case HighlightStyle.Outline:
          return NameToken.Outline;
        case HighlightStyle.Push:
          return NameToken.Push;
        default:
          throw new InvalidDataException( "HighlightStyle " + highlightStyle.ToString() + " is not valid." );
      }
    }

    #endregion // Internal Methods

    #region Internal Override Methods

    /// <summary>
    /// Only the ReadOnly and Required bits are read. GetNumberFromGenericFlags rebuilds the flags
    /// from these two and always adds PushButton.
    /// </summary>
    internal override void LoadFormFieldFlags( IDictionary<NameToken, IToken> dict )
    {
      var flags = ( ButtonFormFieldFlags )GetGenericFlags( dict );
      SetIsReadonly( flags.HasFlag( ButtonFormFieldFlags.ReadOnly ) );
      SetIsRequired( flags.HasFlag( ButtonFormFieldFlags.Required ) );
    }

    /// <summary>
    /// Every entry is optional. An entry with an unexpected token type is skipped silently and the
    /// Init default is kept.
    /// </summary>
    internal override void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
    {
      base.Initialize( objectReference, dict );

      IToken highlightToken;
      if( dict.TryGetValue( NameToken.Highlighting, out highlightToken ) )
      {
        var nameToken = highlightToken as NameToken;
        if( nameToken != null )
        {
          m_behavior = GetHighlightStyle( nameToken.Data );
        }
      }

      IToken appearanceToken;
      if( dict.TryGetValue( NameToken.AppearanceCharacteristicsDict, out appearanceToken ) )
      {
        var appearanceDict = appearanceToken as DictionaryToken;
        if( appearanceDict != null )
        {
          IToken captionToken;
          if( appearanceDict.Data.TryGetValue( NameToken.Caption, out captionToken ) )
          {
            var stringToken = captionToken as StringToken;
            if( stringToken != null )
            {
              m_label = stringToken.Data;
            }
          }

          IToken tpToken;
          if( appearanceDict.Data.TryGetValue( NameToken.TP, out tpToken ) )
          {
            var numberToken = tpToken as NumberToken;
            if( numberToken != null )
            {
              // The layout number must be an integer from 0 to 6, otherwise GetLayout throws.
              m_layout = GetLayout( numberToken.Data );
            }
          }

          IToken iconFitToken;
          if( appearanceDict.Data.TryGetValue( NameToken.IconFit, out iconFitToken ) )
          {
            var iconFitDict = iconFitToken as DictionaryToken;
            if( iconFitDict != null )
            {
              m_iconFit = IconFit.GetIconFit( iconFitDict.Data );
            }
          }
        }
      }
    }

    /// <summary>
    /// The default style must be assigned before base.Initialize runs so that base sees a text
    /// style: Helvetica Bold, 12 points, black fill, no pen.
    /// </summary>
    internal override void Initialize( Page page )
    {
      if( this.TextStyle == null )
      {
        m_textStyle = GetDefaultPushButtonTextStyle( page.Document );
      }

      base.Initialize( page );
    }

    internal override bool IsDirty()
    {
      // A null IconFit counts as not dirty.
      return base.IsDirty() || ( this.IconFit?.IsDirty() ?? false );
    }

    /// <summary>
    /// Returns an empty list when the field is neither new nor dirty and no full rewrite is
    /// requested. Permissions are checked only for new or changed fields, so a full rewrite of an
    /// unchanged field skips the checks.
    /// </summary>
    internal override IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      var objectTokens = new List<ObjectToken>();
      var isNew = GetParentPage().Document.IsNewObject( this.ObjectReference );
      var isDirty = this.IsDirty();
      var doWrite = isNew || isDirty || saveOptions.FullRewrite();

      if( isNew || isDirty )
      {
        GetParentPage().Document.EnsurePermission( Permissions.ModifyAnnotations, "Add or modify form fields" );
        GetParentPage().Document.EnsurePermission( Permissions.FillFormFields, "Fill form fields" );
      }

      if( doWrite )
      {
        var dict = GetBaseFormFieldDict();
        dict[ NameToken.FieldType ] = NameToken.ButtonType;
        dict[ NameToken.Highlighting ] = PushButtonFormField.GetNameTokenFromHighlightStyle( this.Behavior );

        var appearanceDict = GetOrCreateAppearanceDict( dict );
        // The IconFit dictionary is written only for layouts that show an icon. If none exists,
        // one is created through the setter, which also marks the field dirty.
        if( this.Layout != PushButtonFormFieldLayout.LabelOnly )
        {
          if( this.IconFit == null )
          {
            this.IconFit = new IconFit();
          }

          var iconTokenDict = new Dictionary<NameToken, IToken>();
          this.IconFit.WriteDictionary( iconTokenDict );
          appearanceDict.Data[ NameToken.IconFit ] = new DictionaryToken( iconTokenDict );
        }

        // A null or empty label writes no caption entry, and WritePreRenderAppearance draws no
        // text.
        if( !string.IsNullOrEmpty( this.Label ) )
        {
          appearanceDict.Data[ NameToken.Caption ] = new StringToken( this.Label );
        }

        appearanceDict.Data[ NameToken.TP ] = GetNumberTokenFromLayout( Layout );

        // Must run before the field object is written, because it stores the appearance reference
        // in dict.
        objectTokens.AddRange( WritePreRenderAppearance( stream, dict, saveOptions ) );

        AddTaggedPdfObjectReference( dict, saveOptions );

        var objectToken = WriterHelper.WriteCleanObjectToken(
          stream,
          GetParentPage().Document,
          this.ObjectReference,
          new DictionaryToken( dict ), saveOptions );
        objectTokens.Add( objectToken );
      }

      return objectTokens;
    }

    internal override uint GetNumberFromGenericFlags()
    {
      // PushButton is always set, whatever flags were loaded.
      ButtonFormFieldFlags flags = 0;
      if( IsReadOnly )
      {
        flags |= ButtonFormFieldFlags.ReadOnly;
      }

      if( IsRequired )
      {
        flags |= ButtonFormFieldFlags.Required;
      }

      flags |= ButtonFormFieldFlags.PushButton;

      return (uint)flags;
    }

    #endregion // Internal Override Methods

    #region Internal Static Methods

    internal static TextStyle GetDefaultPushButtonTextStyle( PdfDocument document )
    {
      // Null document throws ArgumentNullException before any font lookup.
      if( document == null )
        throw new System.ArgumentNullException( "document" );

      return TextStyle.WithFontAndBrush(
        document.Fonts.GetStandardFont( StandardFontType.HelveticaBold ),
        12,// font size
        null,// pen color
        Brushes.Black );
    }

    #endregion // Internal Static Methods

    #region Private Static Methods

    /// <summary>
    /// Uses exact comparison, so a non-integer or out-of-range TP value such as 2.5 or 7 throws.
    /// </summary>
    private static PushButtonFormFieldLayout GetLayout( double layoutValue )
    {
      if( layoutValue == 0 )
      {
        return PushButtonFormFieldLayout.LabelOnly;
      }

      if( layoutValue == 1 )
      {
        return PushButtonFormFieldLayout.IconOnly;
      }

      if( layoutValue == 2 )
      {
        return PushButtonFormFieldLayout.LabelBelowIcon;
      }

      if( layoutValue == 3 )
      {
        return PushButtonFormFieldLayout.LabelAboveIcon;
      }

      if( layoutValue == 4 )
      {
        return PushButtonFormFieldLayout.LabelRightOfIcon;
      }

      if( layoutValue == 5 )
      {
        return PushButtonFormFieldLayout.LabelLeftOfIcon;
      }

      if( layoutValue == 6 )
      {
        return PushButtonFormFieldLayout.LabelOnIcon;
      }

      throw new InvalidDataException( "Layout " + layoutValue.ToString() + " for PushButton is not valid." );
    }

    /// <summary>
    /// Inverse of GetLayout; the two tables must keep the same numbering.
    /// </summary>
    private static NumberToken GetNumberTokenFromLayout( PushButtonFormFieldLayout layout )
    {
      var layoutInt = 0;
      switch( layout )
      {
        case PushButtonFormFieldLayout.LabelOnly:
          layoutInt = 0;
          break;
        case PushButtonFormFieldLayout.IconOnly:
          layoutInt = 1;
          break;
        case PushButtonFormFieldLayout.LabelBelowIcon:
          layoutInt = 2;
          break;
        case PushButtonFormFieldLayout.LabelAboveIcon:
          layoutInt = 3;
          break;
        case PushButtonFormFieldLayout.LabelRightOfIcon:
          layoutInt = 4;
          break;
        case PushButtonFormFieldLayout.LabelLeftOfIcon:
          layoutInt = 5;
          break;
        case PushButtonFormFieldLayout.LabelOnIcon:
          layoutInt = 6;
          break;
        default:
          throw new InvalidDataException( "Layout " + layout.ToString() + " for PushButton is not valid." );
      }

      return new NumberToken( layoutInt, null );
    }
    #endregion // Private Static Methods

    #region Private Methods

    /// <summary>
    /// Defaults shared by both constructors: Invert highlight, label-only layout and a grey fill of
    /// 192, 192, 192.
    /// </summary>
    private void Init()
    {
      m_behavior = HighlightStyle.Invert;
      m_layout = PushButtonFormFieldLayout.LabelOnly;
      m_fillColor = new Color( 192, 192, 192 );
    }

    /// <summary>
    /// Content is wrapped in save/restore state so that orientation, fill and border settings do
    /// not leak out. Text is added only when both a text style and a label exist.
    /// </summary>
    private List<ObjectToken> WritePreRenderAppearance( Stream stream, IDictionary<NameToken, IToken> dict, SaveOptions saveOptions )
    {
      if( dict == null )
        throw new System.ArgumentNullException( "dict" );

      var objectTokens = new List<ObjectToken>();

      var operatorsList = new List<PageContentOperator>();

      // Save state
      operatorsList.Add( SaveGraphicStateOperator.Instance );

      this.AddOrientationOperators( operatorsList );
      this.AddFillOperators( operatorsList, false );
      this.AddBorderOperators( operatorsList, false );

      var parentPage = GetParentPage();
      var fontPdfMappingName = string.Empty;
      Font font = null;

      if( this.TextStyle != null && !string.IsNullOrEmpty( Label ) )
      {
        // Begin writing text
        font =  saveOptions.GetEffectiveFont( this.TextStyle.Font );
        saveOptions.PdfWriteCleanupOptions.AddUsedFont( font );
        TextStyle effectiveTextStyle = this.TextStyle.SetFont( font );

        operatorsList.Add( BeginTextOperator.Instance );

        fontPdfMappingName = parentPage.GetFontPdfMappingName( font );
        operatorsList.Add( new TextFontAndSizeOperator( fontPdfMappingName, effectiveTextStyle.FontSize ) );

        if( effectiveTextStyle.Brush != null )
        {
          PaintHelper.AppendFillOperators( operatorsList, effectiveTextStyle.Brush.Paint );
        }

        var dispLine = Label.ToList();

        double width = Page.CalculateTextWidth( dispLine, effectiveTextStyle );//The width of a single line.
                                                                               //Root point is bottom left corner of the bounding box.
        operatorsList.Add( new MoveTextPositionOperator(
          new Point(
            this.Bounds.Width / 2 - width / 2,
            this.Bounds.Height / 2 - font.Ascent / font.GetUnitsPerEm() * effectiveTextStyle.FontSize / 2
          ) ) );

        operatorsList.Add( ShowTextOperator.Create( font, Label ) );

        // End Writing text
        operatorsList.Add( EndTextOperator.Instance );
      }

      // Restore state
      operatorsList.Add( RestoreGraphicStateOperator.Instance );

      // Build content of pre-render stream
      using( var operatorsListBytesStream = new MemoryStream() )
      {
        // Serialises the operators with version 1.7 passed to the writer.
        PageContentOperatorWriter.WriteAll( operatorsList, operatorsListBytesStream, 1.7 );

        // The bounding box runs from 0,0 to the field's width and height, so drawing coordinates
        // are local to the field.
        var xObjectDict = new Dictionary<NameToken, IToken>()
        {
          { NameToken.Subtype, NameToken.Form },
          {
            NameToken.BBox,
            new ArrayToken( new List<IToken>()
            {
              new NumberToken( 0, null ),
              new NumberToken( 0, null ),
              new NumberToken( this.Bounds.Width, null ),
              new NumberToken( this.Bounds.Height, null )
            } )
          },
        };

        // Font resources are added only when text was drawn, mapping the page's font name to the
        // font object.
        if( !string.IsNullOrEmpty( fontPdfMappingName ) )
        {
          xObjectDict[ NameToken.Resources ] = new DictionaryToken( new Dictionary<NameToken, IToken>()
          {
            { NameToken.Font, new DictionaryToken( new Dictionary<NameToken, IToken>()
              {
                { new NameToken( fontPdfMappingName ), new IndirectObjectReferenceToken( font.ObjectReference ) },
              })
            }
          });
        }

        // Each write gets a new indirect reference for the appearance stream.
        var appearencePrerenderStreamToken = WriterHelper.WriteXObjectToken(
          stream,
          parentPage.Document.GetNewIndirectObjectReference(),
          operatorsListBytesStream.ToArray(),
          xObjectDict,
          saveOptions.WriteContext );
        objectTokens.Add( appearencePrerenderStreamToken );

        // Replaces any existing appearance entry with only a normal appearance.
        dict[ NameToken.Appearance ] = new DictionaryToken( new Dictionary<NameToken, IToken>() {
          { NameToken.Normal, new IndirectObjectReferenceToken( appearencePrerenderStreamToken.IndirectObjectReference ) },
        } );
      }

      return objectTokens;
    }
    #endregion // Private Methods

    #region Private Members

    private HighlightStyle m_behavior;
    /// <summary>
    /// May stay null until Write needs it for a layout that shows an icon.
    /// </summary>
    private IconFit m_iconFit;
    private string m_label;
    private PushButtonFormFieldLayout m_layout;

    #endregion // Private Members
  }
}
