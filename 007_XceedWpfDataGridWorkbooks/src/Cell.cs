/*
 * Represents one worksheet cell: its value, formula and style, how it is inferred and serialized,
 * and how its text is measured for column and row sizing. Assigning Value picks a DataType through
 * HelperFunctions.GetValueType and may merge the row and column styles into the cell's style. It
 * then either applies a date format or turns text into a FormattedTextList stored in the
 * workbook's shared-string pool, keeping the pool index in SharedStringId. Read and Write map the
 * cell to a "c" element with "r", "s" and "t" attributes and "f" and "v" children, and WriteValue
 * relies on SharedStringId being current for text. The measuring methods share static default-font
 * widths that are filled in lazily on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Xceed.SystemDrawingCommon.Fonts;
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class Cell : StyledWorksheetElement
  {
    #region Static

    internal static int MaxCharacterCount = 32767;

    private const int DefaultFontDPI = 96;
    /// <summary>
    /// Set together with Character0WidthInt and Character0Width by MeasureCharacter0Width; all
    /// three stay zero until the first measurement, and the measuring methods test Character0Width
    /// against zero to decide whether to measure.
    /// </summary>
    private static float Character0WidthRounded;
    internal static ushort Character0WidthInt;
    internal static float Character0Width; //128 is Characters default positive padding value (NOT unit precision)

    #endregion Static

    #region Private Fields

    /// <summary>
    /// Holds the value exactly as assigned (string, FormattedText, list of runs, number, DateTime
    /// and so on); the Value getter may present it differently for text.
    /// </summary>
    private object m_value;
    private string m_formula;
    /// <summary>
    /// Raised by changes to Formula, Value, RowId or ColumnId through their setters; only
    /// SetIsDirty lowers it again.
    /// </summary>
    private bool m_isDirty;
    /// <summary>
    /// Created lazily by ParentRanges; HasParentRanges tests this field directly so range queries
    /// on a cell that never joined a range allocate nothing.
    /// </summary>
    private List<CellRange> m_parentRanges;
    /// <summary>
    /// Lowered only for the duration of SetValueInternal so that assignment skips merging row and
    /// column styles into the cell.
    /// </summary>
    private bool m_updateStyleFromParent = true;
    private ushort m_columnId;

    #endregion Private Fields

    #region Constructors

    internal Cell( Worksheet worksheet, int rowId, int columnId ) : base( worksheet )
    {
      this.RowId = rowId;
      this.ColumnId = columnId;
    }

    #endregion Constructors

    #region Public Properties

    public string Address
    {
      get
      {
        return HelperFunctions.CreateCellAddress( this.RowId, this.ColumnId );
      }
    }

    /// <summary>
    /// The column index is narrowed to ushort when stored and widened back to int by the getter.
    /// </summary>
    public int ColumnId
    {
      get
      {
        return m_columnId;
      }
      private set
      {
        if( m_columnId != value )
        {
          m_columnId = (ushort)value;
        }
      }
    }

    /// <summary>
    /// Assigned by the Value setter, by ReadType from the "t" attribute or number format, and by
    /// ReadValue when a number fails to parse; WriteType and WriteValue both switch on it.
    /// </summary>
    public DataType DataType
    {
      get;
      private set;
    }

    public string Formula
    {
      get
      {
        return m_formula;
      }
      set
      {
        // ValidateCanModify runs before the field changes, so a rejected edit leaves the old
        // formula in place.
        if( m_formula != value )
        {
          this.ValidateCanModify();

          m_formula = value;
          m_isDirty = true;
        }
      }
    }

    public int RowId
    {
      get;
      private set;
    }

    /// <summary>
    /// For Text cells holding a single run (a FormattedText or a one-element FormattedTextList) the
    /// getter returns a plain string when the run and the cell font are both default, otherwise it
    /// copies the cell style's font onto the stored run and returns that run. Multi-run lists and
    /// List&lt;FormattedText&gt; come back unchanged, as does every non-text value. Example: a
    /// one-run list "abc" with default styling on a default-font cell reads back as "abc".
    /// </summary>
    public object Value
    {
      get
      {
        if( this.DataType == DataType.Text )
        {
          if( m_value is FormattedText || m_value is FormattedTextList || m_value is List<FormattedText> )
          {
            FormattedText formattedText;
            if( m_value is FormattedTextList )
            {
              var formattedTextList = m_value as FormattedTextList;
              if( formattedTextList.Count == 1 )
              {
                formattedText = formattedTextList[ 0 ];
              }
              else
              {
                return m_value;
              }
            }
            else if( m_value is List<FormattedText> )
            {
              return m_value;
            }
            else
            {
              formattedText = m_value as FormattedText;
            }

            var style = this.GetStyle();
            if( formattedText.IsDefaultStyle() && object.Equals( style.Font, Style.DefaultFont ) )
            {
              return formattedText.Text;
            }

            formattedText.Font = style.Font;
            return formattedText;
          }
        }

        return m_value;
      }
      set
      {
        // Comparison is by reference on object, so a freshly boxed number counts as a change even
        // when numerically equal.
        if( m_value != value )
        {
          ValidateCanModify();

          if( value is Hyperlink )
          {
            throw new InvalidDataException( "Cell.Value at " + this.Address + " must be a Number, Text, DateTime or TimeSpan. To set an hyperlink, use the Worksheet.Hyperlinks.Add methods." );
          }

          m_value = value;
          m_isDirty = true;

          // Row and column styles are merged in before the type-specific formatting below, so a
          // date format or the text reset is applied on top of the inherited style rather than
          // being overwritten by it.
          if( m_updateStyleFromParent )
          {
            this.SetStyleFromParent();
          }

          DataType newDataType = HelperFunctions.GetValueType( value, this.RowId, this.ColumnId );
          // Text is reprocessed even when the type is unchanged because new text needs its own
          // shared-string entry; SharedStringId is reset so non-text types never carry a stale
          // pool index.
          if( newDataType != this.DataType || this.DataType == DataType.Text )
          {
            this.DataType = newDataType;
            this.SharedStringId = 0;

            switch( this.DataType )
            {
              case DataType.DateTime:
                this.SetDateTimeFormat( (DateTime)m_value );
                break;
              case DataType.TimeSpan:
                this.SetDateTimeFormat( (TimeSpan)m_value );
                break;
              case DataType.Text:
                var style = this.GetReadonlyStyle();
                // A text cell drops any custom or non-general predefined number format and falls
                // back to the general format.
                if( ( style.PredefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat ) ||
                  ( !string.IsNullOrEmpty( style.CustomFormat ) ) )
                {
                  var newStyle = this.GetStyle();
                  newStyle.PredefinedNumberFormatId = Style.DefaultGeneralPredefinedFormat;
                  newStyle.CustomFormat = string.Empty;
                  this.SetStyle( newStyle );
                }

                // Every supported text form is normalized into a FormattedTextList before it is
                // looked up in the pool; any other value reaching the final branch is taken with
                // "as string".
                FormattedTextList formattedTextList;
                if( m_value is FormattedTextList )
                {
                  formattedTextList = m_value as FormattedTextList;
                }
                else if( m_value is List<FormattedText> )
                {
                  var newFormattedTextList = new FormattedTextList();
                  foreach( var item in value as List<FormattedText> )
                  {
                    newFormattedTextList.Add( item );
                  }
                  formattedTextList = newFormattedTextList;
                }
                else if( m_value is FormattedText )
                {
                  var formattedText = m_value as FormattedText;
                  // The run is cloned so the caller's object keeps its font; the font moves onto
                  // the cell style and the pooled run is left without a font of its own.
                  formattedText = formattedText.Clone();

                  var cellStyle = this.GetStyle();
                  cellStyle.Font = formattedText.Font;
                  this.SetStyle( cellStyle );

                  formattedText.Font = null;
                  formattedTextList = new FormattedTextList { formattedText };
                }
                else if( m_value is char )
                {
                  formattedTextList = new FormattedTextList() { new FormattedText( ( m_value as char? ).Value.ToString(), null ) };
                }
                else if( m_value is Enum )
                {
                  formattedTextList = new FormattedTextList() { new FormattedText( ( m_value as Enum ).ToString(), null ) };
                }
                else if( m_value is Guid )
                {
                  formattedTextList = new FormattedTextList() { new FormattedText( ( m_value as Guid? ).Value.ToString(), null ) };
                }
                else
                {
                  formattedTextList = new FormattedTextList() { new FormattedText( m_value as string, null ) };
                }

                // An existing pool entry found by IndexOf is reused; otherwise the list is
                // appended and its index is the new last position. Example: with three entries in
                // the pool, a new text gets index 3. The index is narrowed to ushort.
                var sharedStringsPool = this.Workbook.SharedStrings;
                var indexOfSharedString = sharedStringsPool.IndexOf( formattedTextList );
                if( indexOfSharedString >= 0 )
                {
                  this.SharedStringId = (ushort)indexOfSharedString;
                }
                else
                {
                  sharedStringsPool.Add( formattedTextList );
                  this.SharedStringId = (ushort)( sharedStringsPool.Count() - 1 );
                }
                break;
            }
          }
        }
      }
    }

    #endregion Public Properties

    #region Internal Properties

    /// <summary>
    /// A non-null annotation makes HasAnnotation true and blocks CanRemove, and Clear with
    /// ClearOptions.Annotations removes it from the worksheet.
    /// </summary>
    internal Annotation ParentAnnotation
    {
      get;
      set;
    }

    /// <summary>
    /// First access creates the list, so Reset and Clone always have one to work with.
    /// </summary>
    internal List<CellRange> ParentRanges
    {
      get
      {
        if( m_parentRanges == null )
        {
          m_parentRanges = new List<CellRange>();
        }

        return m_parentRanges;
      }
    }

    /// <summary>
    /// Index into Workbook.SharedStrings; WriteValue writes it as the "v" content of text cells and
    /// ReadValue restores it from that content.
    /// </summary>
    internal ushort SharedStringId
    {
      get;
      set;
    }

    #endregion Internal Properties

    #region Public Methods

    /// <summary>
    /// Normalizes the current value into a FormattedTextList much as the Value setter does, asks
    /// that list to apply newTextFont to the given span, and assigns the result back through Value
    /// so the DataType and shared-string entry are recomputed. An existing FormattedTextList is
    /// used as is and a single FormattedText is wrapped without cloning. A null value throws.
    /// </summary>
    public FormattedTextList FormatText( Font newTextFont, int startingIndex, int length = 0 )
    {
      FormattedTextList valueFormattedText = null;
      if( m_value is FormattedTextList )
      {
        valueFormattedText = m_value as FormattedTextList;
      }
      else if( m_value is FormattedText )
      {
        valueFormattedText = new FormattedTextList { m_value as FormattedText };
      }
      else if( m_value is List<FormattedText> )
      {
        valueFormattedText = new FormattedTextList( m_value as List<FormattedText> );
      }
      else if( m_value is char )
      {
        valueFormattedText = new FormattedTextList() { new FormattedText( ( m_value as char? ).Value.ToString(), null ) };
      }
      else if( m_value is Enum )
      {
        valueFormattedText = new FormattedTextList() { new FormattedText( ( m_value as Enum ).ToString(), null ) };
      }
      else if( m_value is Guid )
      {
        valueFormattedText = new FormattedTextList() { new FormattedText( ( m_value as Guid? ).Value.ToString(), null ) };
      }
      else if( m_value is string )
      {
        valueFormattedText = new FormattedTextList() { new FormattedText( m_value as string, null ) };
      }
      else
      {
        throw new Exception( "The given value in the cell " + this.Address + " must be of type Text to use this method." );
      }

      this.Value = valueFormattedText.FormatText( newTextFont, startingIndex, length );
      return this.Value as FormattedTextList;
    }

    #endregion Public Methods

    #region Internal Methods

    /// <summary>
    /// The "s" attribute holds a style index; only a parsed index above zero is applied, so a
    /// missing attribute or "0" leaves the current style untouched. Example: s="3" calls
    /// UpdateStyle(3).
    /// </summary>
    protected internal override void ReadStyle( XmlReader xmlReader )
    {
      var styleId = xmlReader.GetAttribute( "s" );
      var styleIndex = !string.IsNullOrEmpty( styleId ) ? int.Parse( styleId ) : -1;
      if( styleIndex > 0 )
      {
        this.UpdateStyle( styleIndex );
      }
    }

    protected internal override void WriteStyle( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      // A negative id from GetStyleIdForWritingXml means no "s" attribute is written.
      int styleId = this.GetStyleIdForWritingXml();
      if( styleId >= 0 )
        xmlWriter.WriteAttributeString( "s", styleId.ToString() );
    }

    /// <summary>
    /// Removes the Horizontal and Vertical entries from the passed collection in place; a null or
    /// empty collection is left alone.
    /// </summary>
    protected internal override void UpdateStyleBorders( BorderCollection borders )
    {
      if( ( borders == null ) || ( borders.Count == 0 ) )
        return;

      borders.Remove( BorderType.Horizontal );
      borders.Remove( BorderType.Vertical );
    }

    /// <summary>
    /// Puts the cell back into an unplaced, empty state. Ids become -1 before the value is cleared,
    /// and SetValueInternal is used, so clearing does not merge any row or column style into the
    /// cell.
    /// </summary>
    protected internal override void Reset()
    {
      base.Reset();

      this.RowId = -1;
      this.ColumnId = -1;
      this.Formula = null;
      this.SetValueInternal( null );
      this.ParentRanges.Clear();
    }

    protected internal override Style GetNewStyle()
    {
      // Merges row and column styles in first, so a style about to be edited starts from the
      // inherited formatting.
      this.SetStyleFromParent();
      return base.GetNewStyle();
    }

    /// <summary>
    /// Assigns through the Value setter, with its typing and shared-string handling, while skipping
    /// SetStyleFromParent; Reset and Clear use it.
    /// </summary>
    internal void SetValueInternal( object newValue )
    {
      m_updateStyleFromParent = false;
      try
      {
        this.Value = newValue;
      }
      finally
      {
        m_updateStyleFromParent = true;
      }
    }

    #endregion Internal Methods

    #region Save/Load methods

    /// <summary>
    /// Expects the reader positioned on a "c" element. Style is read before type because ReadType's
    /// fallback inspects the number format that ReadStyle has just applied, and ReadValue depends
    /// on the resulting DataType.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      if( xmlReader == null )
        return;

      ReadStyle( xmlReader );
      ReadType( xmlReader );

      if( xmlReader.IsEmptyElement )
        return;

      while( xmlReader.Read() )
      {
        if( xmlReader.NodeType == XmlNodeType.Element )
        {
          // The two tests are separate ifs: ReadElementContentAsString leaves the reader on the
          // node after </f>, which may already be the "v" element, and that element must be
          // handled in the same pass rather than skipped by the next Read.
          if( xmlReader.Name == "f" )
          {
            ReadFormula( xmlReader );
          }

          if( xmlReader.Name == "v" )
          {
            ReadValue( xmlReader );
          }
        }

        // After ReadValue the reader can sit directly on </c>, so the end check runs in the same
        // iteration; stopping at </row> keeps a malformed cell from consuming the next row.
        if( xmlReader.NodeType == XmlNodeType.EndElement )
        {
          if( ( xmlReader.Name == "c" ) || ( xmlReader.Name == "row" ) )
            break;
        }
      }
    }

    internal void Write( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      // Attributes must be written before any child element, hence address, style and type precede
      // the formula and value.
      xmlWriter.WriteStartElement( "c" );
      xmlWriter.WriteAttributeString( "r", this.Address );
      WriteStyle( xmlWriter );

      WriteType( xmlWriter );

      if( IsFormula() )
      {
        WriteFormula( xmlWriter );
      }

      WriteValue( xmlWriter );

      xmlWriter.WriteEndElement();
    }

    #endregion Save/Load methods

    internal bool CanWrite()
    {
      // A cell is serialized when it has a value, a non-default style or a formula; otherwise it
      // can be left out of the sheet.
      return ( this.Value != null ) || ( !this.IsUsingDefaultStyle() ) || ( IsFormula() );
    }

    internal bool CanRemove()
    {
      // Removable only when there is nothing to write, no annotation or picture is attached and
      // the cell still has a non-negative position.
      return !CanWrite() && this.ParentAnnotation == null && !this.IsPictureBound() && ( RowId >= 0 ) && ( ColumnId >= 0 );
    }

    internal bool IsFormula()
    {
      return !string.IsNullOrEmpty( Formula );
    }

    internal bool HasParentRanges()
    {
      return m_parentRanges != null;
    }

    internal bool IsInMergedCell()
    {
      if( HasParentRanges() )
      {
        // The "as X is X" pattern is a plain type test on the range's owner; the "Bound" variants
        // below additionally require range.IsBoundElement(this).
        return ParentRanges.Any( range => ( range.ParentWorksheetElement as MergedCellCollection ) is MergedCellCollection );
      }

      return false;
    }

    internal bool IsMergedCellBound()
    {
      return HasParentRanges() && ParentRanges.Any( range =>
        ( range.ParentWorksheetElement as MergedCellCollection ) is MergedCellCollection && range.IsBoundElement( this ) );
    }

    internal bool IsHyperlinkBound()
    {
      return HasParentRanges() && ParentRanges.Any( range =>
               ( range.ParentWorksheetElement as Hyperlink ) is Hyperlink && range.IsBoundElement( this ) );
    }

    internal bool IsInHyperlink()
    {
      if( HasParentRanges() )
      {
        return ParentRanges.Any( range => ( range.ParentWorksheetElement as Hyperlink ) is Hyperlink );
      }

      return false;
    }

    internal bool IsPictureBound()
    {
      return HasParentRanges() && this.ParentRanges.Any( range =>
                ( range.ParentWorksheetElement as Picture ) is Picture && range.IsBoundElement( this ) );
    }

    internal bool IsTableBound()
    {
      return HasParentRanges() && ParentRanges.Any( range =>
      ( range.ParentWorksheetElement as Table ) is Table && range.IsBoundElement( this ) );
    }

    internal bool HasAnnotation()
    {
      return ParentAnnotation != null;
    }

    internal bool IsInTable()
    {
      if( HasParentRanges() )
      {
        return ParentRanges.Any( range => ( range.ParentWorksheetElement as Table ) is Table );
      }

      return false;
    }

    /// <summary>
    /// The initializer assigns Value through its setter, which retypes the cell and may add text to
    /// the target workbook's pool and merge the target row and column styles. DataType and
    /// SharedStringId are then overwritten with the source's values, and the style pool index
    /// copied last replaces whatever style the setter produced.
    /// </summary>
    internal Cell Clone( Worksheet worksheet )
    {
      var cell = new Cell( worksheet, RowId, ColumnId )
        {
          Value = this.Value,
          DataType = this.DataType,
          Formula = this.Formula,
          ParentAnnotation = this.ParentAnnotation,
          SharedStringId = this.SharedStringId
        };

      foreach( var range in this.ParentRanges )
      {
        var clone = range.Clone( worksheet );
        // Each cloned range keeps pointing at the source range's owning element instead of one in
        // the target worksheet.
        clone.ParentWorksheetElement = range.ParentWorksheetElement;
        cell.ParentRanges.Add( clone );
      }

      cell.SetStylePoolIndex( this.GetStylePoolIndex() );

      return cell;
    }

    internal void SetRowId( int rowId )
    {
      // Only an actual change marks the cell dirty.
      if( rowId != RowId )
      {
        this.RowId = rowId;
        m_isDirty = true;
      }
    }

    internal void SetColumnId( int columnId )
    {
      if( columnId != ColumnId )
      {
        this.ColumnId = columnId;
        m_isDirty = true;
      }
    }

    internal void CopyStyleFrom( Cell sourceCell )
    {
      if( sourceCell == null )
        return;

      this.SetStylePoolIndex( sourceCell.GetStylePoolIndex() );
    }

    /// <summary>
    /// Delegates to the workbook's FormulaEngine to rewrite references after rows or columns shift
    /// from the given start positions; cells without a formula are skipped.
    /// </summary>
    internal void UpdateFormula( int startRowId, int rowIncrement, int startColumnId, int columnIncrement )
    {
      if( !IsFormula() )
        return;

      this.Formula = this.Workbook.FormulaEngine.UpdateFormula( Formula, startRowId, rowIncrement,
        startColumnId, columnIncrement );
    }

    /// <summary>
    /// Converts the measured pixel width into column-width character units. Example with a rounded
    /// "0" width of 7: 128 / 7 is integer division giving 18. Text measuring 68 px becomes 70 after
    /// the +2, and 70 / 7 * 256 = 2560. Then 2560 - 18 = 2542, 2542 / 256 is about 9.93, +0.2 gives
    /// 10.13 after rounding, and +1 gives 11.13.
    /// </summary>
    internal double GetCharactersWidthFromContent()
    {
      if( this.Value == null )
        return 0;

      if( Character0Width == 0 )
        MeasureCharacter0Width();

      if( Value is List<FormattedText> )
      {
        // Rich-text lists use the widest line from MeasureMaxWidth with the same conversion but no
        // +2 or +0.2 padding; here the +1 is added before rounding.
        return Math.Round( ( ( ( MeasureMaxWidth() / Character0WidthRounded * 256 - ( 128 / Character0WidthInt ) ) / 256 ) ) + 1, 2 );
      }
      var cellFont = this.GetReadonlyStyle().Font;
      var font = (FontFamily)GetTextFont( cellFont );
      var textToMeasure = GetValueToMeasure();
      var textOptions = new TextOptions( new Xceed.SystemDrawingCommon.Fonts.Font( font, Convert.ToSingle( cellFont.Size ) ) ) { Dpi = DefaultFontDPI };

      float totalWidth = TextMeasurer.Measure( textToMeasure, textOptions ).Width + 2; //For some reason too small so account for it with + 2
      return Math.Round( ( ( ( totalWidth / Character0WidthRounded * 256 ) - ( 128 / Character0WidthInt ) ) / 256 ) + 0.2, 2 ) + 1;
    }

    /// <summary>
    /// Returns a row height from the text; the rich-text branch multiplies by 0.75, which is 72/96,
    /// the ratio of points to pixels at 96 DPI.
    /// </summary>
    internal double GetCharactersHeightFromContent()
    {
      if( this.Value == null )
        return 0;

      if( Value is List<FormattedText> )
      {
        return ( this.MeasureMaxHeight() * HelperFunctions.PixelToPointFactor );
      }

      if( Character0Width == 0 )
        MeasureCharacter0Width();

      var cellStyle = this.GetReadonlyStyle();
      var cellFont = cellStyle.Font;
      var font = (FontFamily)GetTextFont( cellFont );
      // Unwrapped text is one line whose height depends only on the font, so a single "X" stands
      // in for the content.
      string textToMeasure = cellStyle.Alignment.IsTextWrapped ? this.GetValueToMeasure() : "X";
      // The wrap width in pixels is the column width in characters times the "0" width, less 4.
      // Example: a width of 10 with a "0" of 7 px gives Convert.ToUInt16(70) - 4 = 66.
      int wrappingLength = cellStyle.Alignment.IsTextWrapped ? Convert.ToUInt16( ( this.Worksheet.Columns[this.ColumnId].Width * Cell.Character0Width ) ) - 4 : int.MaxValue;
      var textOptions = new TextOptions( new Xceed.SystemDrawingCommon.Fonts.Font( font, Convert.ToSingle( cellFont.Size ) ) ) { Dpi = DefaultFontDPI };

      if( cellStyle.Alignment.IsTextWrapped )
      {
        textOptions.WrappingLength = wrappingLength; // This also calculate with wordBreaking
        textOptions.WordBreaking = WordBreaking.BreakAll;
      }

      return TextMeasurer.Measure( textToMeasure, textOptions ).Height * 0.805f; //Must be reduced by 0.805 to match Excel since Excel measures wider.
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal void SetIsDirty( bool newValue )
    {
      m_isDirty = newValue;
    }

    internal void SetBuiltInStyle( BuiltinStyleType builtinStyle )
    {
      var style = this.GetStyle();
      style.BuiltinType = builtinStyle;
      this.SetStyle( style );
    }

    /// <summary>
    /// Cells inside a table throw before anything is cleared. Clearing contents also removes a
    /// hyperlink bound to this cell, as does the Hyperlinks option on its own.
    /// </summary>
    internal void Clear( ClearOptions clearOptions )
    {
      if( this.IsInTable() )
        throw new InvalidOperationException( "Can't remove cell " + this.Address + " from a Table." );

      if( ( clearOptions & ClearOptions.Contents ) != 0 )
      {
        SetValueInternal( null );
        this.Formula = null;
      }

      if( ( clearOptions & ClearOptions.Styles ) != 0 )
      {
        // Style.Reset is only called when the cell already has its own style.
        if( !this.IsUsingDefaultStyle() )
          this.Style.Reset();
      }

      if( ( clearOptions & ClearOptions.Hyperlinks ) != 0 || ( clearOptions & ClearOptions.Contents ) != 0 )
      {
        if( this.IsHyperlinkBound() )
        {
          var range = this.ParentRanges.FirstOrDefault( ( parentRange ) =>
          ( ( parentRange.ParentWorksheetElement as Hyperlink ) is Hyperlink && parentRange.IsBoundElement( this ) ) );
          if( range != null )
          {
            var hyperlink = ( range.ParentWorksheetElement as Hyperlink );
            if( hyperlink != null )
            {
              this.Worksheet.Hyperlinks.Remove( hyperlink );
            }
          }
        }
      }

      if( ( clearOptions & ClearOptions.Annotations ) != 0 )
      {
        if( HasAnnotation() )
        {
          this.Worksheet.Annotations.Remove( this.ParentAnnotation );
        }
      }
    }

    #region Private Methods

    /// <summary>
    /// Measures "0" in the default font at 96 DPI; the result is static and shared by every cell.
    /// Example: a measured 7.03 px gives a rounded width of 7 and an integer width of 7.
    /// </summary>
    internal static void MeasureCharacter0Width()
    {
      var font = SystemFonts.Get( Style.DefaultFont.Name );
      var TextOptions = new TextOptions( new Xceed.SystemDrawingCommon.Fonts.Font( font, Convert.ToSingle( Style.DefaultFont.Size ) ) ) { Dpi = DefaultFontDPI };
      Character0Width = TextMeasurer.Measure( "0", TextOptions ).Width;
      Character0WidthRounded = (float)Math.Round( (Single)Character0Width );
      Character0WidthInt = Convert.ToUInt16( Character0WidthRounded ); // ToUInt16 to be the same type as Column.Width 
    }

    /// <summary>
    /// Finds the widest visual line across rich-text runs: run widths add up along a line, and a
    /// newline inside a run can close it. When a non-final piece closes a line, a running total past
    /// the widest so far becomes the maximum, and the count restarts. Example: "ab" (10 px)
    /// then "c\nde" with "c" 5 px and "de" 12 px gives 15 at the break, 12 left over, result 15.
    /// </summary>
    internal double MeasureMaxWidth()
    {
      double maxLineMeasure = 0;
      double totalLineMeasure = 0;
      foreach( FormattedText formattedText in m_value as List<FormattedText> )
      {
        var textFont = formattedText.Font;
        // Bold and italic are rebuilt from the run font so measurement uses the styled glyphs.
        var fontStyle = (FontStyle)( FontStyle.Regular | ( textFont.Bold ? FontStyle.Bold : 0 ) | ( textFont.Italic ? FontStyle.Italic : 0 ) );
        var fontFamily = (FontFamily)GetTextFont( formattedText.Font );

        if( formattedText.Text.Contains( '\n' ) ) // Manage each lines
        {
          var splittedLines = formattedText.Text.Split( '\n' ).ToList();
          foreach( var line in splittedLines )
          {
            var newTextOptions = new TextOptions( new Xceed.SystemDrawingCommon.Fonts.Font( fontFamily, Convert.ToSingle( textFont.Size ), fontStyle ) ) { Dpi = DefaultFontDPI };
            totalLineMeasure += TextMeasurer.Measure( line, newTextOptions ).Width;
            if( ( formattedText.Text.Length ) == ( formattedText.Text.IndexOf( line ) ) + line.Length ||
                  ( ( formattedText.Text.IndexOf( line ) ) + line.Length < formattedText.Text.Length ) )
            {
              if( splittedLines.IndexOf( line ) < ( splittedLines.Count() - 1 ) )
              {
                if( totalLineMeasure > maxLineMeasure )
                  maxLineMeasure = totalLineMeasure;
                totalLineMeasure = 0;
              }
            }
          }
        }
        else
        {
          var newTextOptions = new TextOptions( new Xceed.SystemDrawingCommon.Fonts.Font( fontFamily, Convert.ToSingle( textFont.Size ), fontStyle ) ) { Dpi = DefaultFontDPI };
          totalLineMeasure += TextMeasurer.Measure( formattedText.Text, newTextOptions ).Width;
        }
      }

      if( totalLineMeasure != 0 && totalLineMeasure > maxLineMeasure )
        maxLineMeasure = totalLineMeasure;

      return maxLineMeasure;
    }

    /// <summary>
    /// Stacks line heights across rich-text runs: runs without a newline raise the current line's
    /// height to their tallest, and each non-final piece of a split run closes a line, adding that
    /// height to the sum. Example: runs "A" (20 px) and "B" (15 px) on one line give 20, which the
    /// caller turns into 15.
    /// </summary>
    internal double MeasureMaxHeight()
    {
      double maxLineMeasure = 0;
      double totalLineMeasure = 0;
      foreach( FormattedText formattedText in m_value as List<FormattedText> )
      {
        var textFont = formattedText.Font;
        var fontStyle = (FontStyle)( FontStyle.Regular | ( textFont.Bold ? FontStyle.Bold : 0 ) | ( textFont.Italic ? FontStyle.Italic : 0 ) );
        // Runs with empty text take their family from the cell font, while size and style still
        // come from the run font.
        var fontFamily = (FontFamily)GetTextFont( formattedText.Text.Any() ? formattedText.Font : this.GetReadonlyStyle().Font );

        if( formattedText.Text.Contains( '\n' ) ) // Manage each lines
        {
          var splittedLines = formattedText.Text.Split( '\n' ).ToList();
          foreach( var line in splittedLines )
          {
            var newTextOptions = new TextOptions( new Xceed.SystemDrawingCommon.Fonts.Font( fontFamily, Convert.ToSingle( textFont.Size ), fontStyle ) ) { Dpi = DefaultFontDPI };
            var fontRectangle = TextMeasurer.Measure( line, newTextOptions );
            var totalHeightLine = fontRectangle.Height;
            if( totalHeightLine > totalLineMeasure )
            {
              totalLineMeasure = totalHeightLine;
            }
            if( splittedLines.IndexOf( line ) < splittedLines.Count() - 1 ) // Manage if the line is the last or not 
            {
              maxLineMeasure += totalLineMeasure;
              totalLineMeasure = 0;
            }
          }
        }
        else
        {
          var newTextOptions = new TextOptions( new Xceed.SystemDrawingCommon.Fonts.Font( fontFamily, Convert.ToSingle( textFont.Size ), fontStyle ) ) { Dpi = DefaultFontDPI };
          var fontRectangle = TextMeasurer.Measure( formattedText.Text, newTextOptions );
          var totalHeightLine = fontRectangle.Height;

          if( totalHeightLine > totalLineMeasure )
          {
            totalLineMeasure = totalHeightLine;
          }
        }
      }

      if( totalLineMeasure != 0 )
      {
        maxLineMeasure += totalLineMeasure;
      }

      return maxLineMeasure;
    }

    /// <summary>
    /// Builds the string that numbers, dates and times would display. A non-general predefined
    /// format id replaces any custom format with its format string, and an id not in the table
    /// throws. Example: 1234.5 with custom format "0.00" measures "1234.50"; with no format at all,
    /// ToString("") gives "1234.5".
    /// </summary>
    private string GetValueToMeasure()
    {
      var textToMeasure = string.Empty;
      switch( this.DataType )
      {
        case DataType.Boolean:
          textToMeasure = ( ( Value.ToString().ToLower() == "true" ) ? "TRUE" : "FALSE" );
          break;

        case DataType.Number:
        case DataType.DateTime:
        case DataType.TimeSpan:
          var customFormat = GetCustomFormat();
          var predefinedNumberFormatId = GetPredefinedNumberFormatId();

          if( ( predefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat ) && ( !Style.DefaultPredefinedNumberFormat.TryGetValue( predefinedNumberFormatId, out customFormat ) ) )
          {
            throw new InvalidDataException( "Cell " + this.Address + " contains an invalid PredefinedNumberFormatId." );
          }

          if( this.DataType == DataType.Number )
          {
            textToMeasure = Convert.ToDouble( this.Value ).ToString( customFormat );
          }
          else if( this.DataType == DataType.DateTime )
          {
            // The spreadsheet AM/PM token becomes the .NET "tt" designator before DateTime
            // formatting.
            customFormat = customFormat.Replace( "AM/PM", "tt", StringComparison.OrdinalIgnoreCase );
            textToMeasure = ( (DateTime)this.Value ).ToString( customFormat );
          }
          else if( this.DataType == DataType.TimeSpan )
          {
            textToMeasure = ( (TimeSpan)this.Value ).ToString( customFormat );
          }

          // Remove Colors that are included in numberFormat 
          textToMeasure = textToMeasure.Replace( "[Black]", "", StringComparison.OrdinalIgnoreCase );
          textToMeasure = textToMeasure.Replace( "[Blue]", "", StringComparison.OrdinalIgnoreCase );
          textToMeasure = textToMeasure.Replace( "[Cyan]", "", StringComparison.OrdinalIgnoreCase );
          textToMeasure = textToMeasure.Replace( "[Green]", "", StringComparison.OrdinalIgnoreCase );
          textToMeasure = textToMeasure.Replace( "[Magenta]", "", StringComparison.OrdinalIgnoreCase );
          textToMeasure = textToMeasure.Replace( "[Red]", "", StringComparison.OrdinalIgnoreCase );
          textToMeasure = textToMeasure.Replace( "[White]", "", StringComparison.OrdinalIgnoreCase );
          textToMeasure = textToMeasure.Replace( "[Yellow]", "", StringComparison.OrdinalIgnoreCase );
          textToMeasure = textToMeasure.Replace( "[Colour]", "", StringComparison.OrdinalIgnoreCase );
          break;

        default:
          textToMeasure = Value.ToString();
          break;
      }
      return textToMeasure;
    }

    /// <summary>
    /// The "b", "s", "e" and "str" types return at once. "n" or a missing attribute falls through
    /// to the style check, which can refine a number into a date or time type from its format,
    /// while an unknown type throws. Without "t" and with a general format, DataType keeps its
    /// prior value.
    /// </summary>
    private void ReadType( XmlReader xmlReader )
    {
      var type = xmlReader.GetAttribute( "t" );
      if( !string.IsNullOrEmpty( type ) )
      {
        switch( type )
        {
          case "b":
            this.DataType = DataType.Boolean;
            return;
          case "s":
            this.DataType = DataType.Text;
            return;
          case "e":
            this.DataType = DataType.Error;
            return;
          case "str":
            this.DataType = DataType.FormulaString;
            return;
          case "n":
            this.DataType = DataType.Number;
            break;
          default:
            throw new InvalidOperationException( "Cell " + this.Address + " contains an unknown cell type." );
        }
      }

      var cellStyle = this.GetReadonlyStyle();
      if( ( cellStyle.PredefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat ) ||
            ( !string.IsNullOrEmpty( cellStyle.CustomFormat ) ) )
      {
        this.DataType = Style.GetDataTypeFromFormat( cellStyle );
      }
    }

    // no mandatory element on read 
    private void ReadFormula( XmlReader xmlReader )
    {
      this.Formula = xmlReader.ReadElementContentAsString();
    }

    /// <summary>
    /// Writes m_value directly instead of through the Value setter, so loading neither marks the
    /// cell dirty nor touches styles or the shared-string pool.
    /// </summary>
    private void ReadValue( XmlReader xmlReader )
    {
      switch( this.DataType )
      {
        case DataType.Boolean:
          m_value = xmlReader.ReadElementContentAsBoolean();
          break;
        case DataType.Text:
          var sharedStringsPool = this.Workbook.SharedStrings;
          this.SharedStringId = (ushort)xmlReader.ReadElementContentAsInt();
          var formattedTextList = sharedStringsPool[ this.SharedStringId ];
          // A multi-run entry is kept as the list; a single run is reduced to its text.
          if( formattedTextList.Count > 1 )
          {
            m_value = formattedTextList;
          }
          else
          {
            m_value = formattedTextList[ 0 ].Text;
          }
          break;
        case DataType.DateTime:
          var dateAsDouble = xmlReader.ReadElementContentAsDouble();
          m_value = DateTime.FromOADate( dateAsDouble );
          break;
        case DataType.TimeSpan:
          // Time spans are stored as an OLE date offset from Style.DefaultOLEDate; WriteValue adds
          // the same base, so the two round-trip.
          var timeSpan = DateTime.FromOADate( xmlReader.ReadElementContentAsDouble() ) - Style.DefaultOLEDate;
          m_value = new TimeSpan( timeSpan.Ticks );
          break;
        case DataType.Error:
        case DataType.FormulaString:
          m_value = xmlReader.ReadElementContentAsString();
          break;
        default:
          var stringValue = xmlReader.ReadElementContentAsString();
          double doubleValue;
          // Untyped values are parsed with the invariant culture; text that is not a number is
          // kept as a string and the cell becomes Text.
          if( double.TryParse( stringValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out doubleValue ) )
          {
            m_value = doubleValue;
          }
          else
          {
            m_value = stringValue;
            this.DataType = DataType.Text;
          }
          break;
      }
    }

    private void WriteType( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      switch( this.DataType )
      {
        // No "t" attribute is written for numeric kinds, since "n" is the SpreadsheetML default.
        case DataType.Number:
        case DataType.DateTime:
        case DataType.TimeSpan:
          //Nothing to write
          break;
        case DataType.Boolean:
          xmlWriter.WriteAttributeString( "t", "b" );
          break;
        case DataType.Text:
          xmlWriter.WriteAttributeString( "t", "s" );
          break;
        case DataType.Error:
          xmlWriter.WriteAttributeString( "t", "e" );
          break;
        case DataType.FormulaString:
          xmlWriter.WriteAttributeString( "t", "str" );
          break;
      }
    }

    private void WriteFormula( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "f" );
      xmlWriter.WriteString( this.Formula );
      xmlWriter.WriteEndElement();
    }

    private void WriteValue( XmlWriter xmlWriter )
    {
      if( ( xmlWriter == null ) || ( this.Value == null ) )
        return;

      string valueString = "";
      switch( this.DataType )
      {
        case DataType.Number:
          // The invariant culture keeps "." as the decimal separator whatever the thread culture
          // is.
          valueString = Convert.ToDouble( Value ).ToString( System.Globalization.CultureInfo.InvariantCulture );
          break;
        case DataType.Boolean:
          valueString = ( ( bool )Value ) ? "1" : "0";
          break;
        case DataType.DateTime:
          var dateTime = (DateTime)this.Value;
          valueString = dateTime.ToOADate().ToString( System.Globalization.CultureInfo.InvariantCulture );
          break;
        case DataType.TimeSpan:
          valueString = ( Style.DefaultOLEDate + ( TimeSpan )Value ).ToOADate().ToString( System.Globalization.CultureInfo.InvariantCulture );
          break;
        case DataType.Text:
          // Text cells write the pool index, not the text, so SharedStringId must match the pool
          // entry.
          valueString = this.SharedStringId.ToString();
          break;
        default:
          valueString = Value.ToString();
          break;
      }

      xmlWriter.WriteStartElement( "v" );
      xmlWriter.WriteString( valueString );
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Takes the first non-empty custom format from the cell, then the row, then the column, and
    /// returns empty if none has one.
    /// </summary>
    private string GetCustomFormat()
    {
      var cellStyle = this.GetReadonlyStyle();
      if( !string.IsNullOrEmpty( cellStyle.CustomFormat ) )
      {
        return cellStyle.CustomFormat;
      }

      var rowStyle = this.Worksheet.Rows[RowId].GetReadonlyStyle();
      if( !string.IsNullOrEmpty( rowStyle.CustomFormat ) )
      {
        return rowStyle.CustomFormat;
      }

      var columnStyle = this.Worksheet.Columns[ColumnId].GetReadonlyStyle();
      if( !string.IsNullOrEmpty( columnStyle.CustomFormat ) )
      {
        return columnStyle.CustomFormat;
      }

      return string.Empty;
    }

    /// <summary>
    /// Same cell, row, column order as GetCustomFormat, returning the general format when none
    /// overrides it.
    /// </summary>
    private int GetPredefinedNumberFormatId()
    {
      var cellStyle = this.GetReadonlyStyle();
      if( cellStyle.PredefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat )
      {
        return cellStyle.PredefinedNumberFormatId;
      }

      var rowStyle = this.Worksheet.Rows[RowId].GetReadonlyStyle();
      if( rowStyle.PredefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat )
      {
        return rowStyle.PredefinedNumberFormatId;
      }

      var columnStyle = this.Worksheet.Columns[ColumnId].GetReadonlyStyle();
      if( columnStyle.PredefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat )
      {
        return columnStyle.PredefinedNumberFormatId;
      }

      return Style.DefaultGeneralPredefinedFormat;
    }

    /// <summary>
    /// Acts only when the cell has neither a custom format nor a predefined date format. An
    /// inherited custom format is used as is; failing that, an inherited predefined date id is
    /// kept. Otherwise a DateTime exactly at midnight gets the default date format, one with a time
    /// part gets the date-time format, and a TimeSpan gets hh:mm:ss.
    /// </summary>
    private void SetDateTimeFormat( object newValue )
    {
      var cellStyle = this.GetReadonlyStyle();
      if( ( string.IsNullOrEmpty( cellStyle.CustomFormat ) ) && ( !Style.IsPredefinedFormatDateId( cellStyle.PredefinedNumberFormatId ) ) )
      {
        var newCellStyle = this.GetStyle();
        newCellStyle.CustomFormat = this.GetCustomFormat();
        if( string.IsNullOrEmpty( newCellStyle.CustomFormat ) )
        {
          newCellStyle.PredefinedNumberFormatId = this.GetPredefinedNumberFormatId();
          if( !Style.IsPredefinedFormatDateId( newCellStyle.PredefinedNumberFormatId ) )
          {
            if( newValue is DateTime )
            {
              var dateTimeValue = (DateTime)newValue;
              newCellStyle.PredefinedNumberFormatId = ( ( dateTimeValue.Date == dateTimeValue ) ? Style.DefaultDatePredefinedFormat : Style.DefaultDateTimePredefinedFormat );
            }
            else if( newValue is TimeSpan )
            {
              newCellStyle.CustomFormat = "hh\\:mm\\:ss";
            }
            else
            {
              throw new InvalidDataException( "Cell " + this.Address + " can't set format for value of type " + newValue.GetType()?.ToString() + "." );
            }
          }
        }
        this.SetStyle( newCellStyle );
      }
    }

    /// <summary>
    /// Unplaced cells (negative ids) are skipped, as is the case where both row and column use the
    /// default style. A default-styled cell shares a lone styled parent's pool index directly or
    /// takes the merge of both parents; a cell with its own style is merged with whichever parents
    /// are styled.
    /// </summary>
    private void SetStyleFromParent()
    {
      if( ( this.RowId < 0 ) || ( this.ColumnId < 0 ) )
        return;

      var row = this.Worksheet.Rows[RowId];
      var column = this.Worksheet.Columns[ColumnId];

      if( this.IsUsingDefaultStyle() )
      {
        if( !row.IsUsingDefaultStyle() && !column.IsUsingDefaultStyle() )
        {
          Style style = Style.MergeStyles( row.GetReadonlyStyle(), column.GetReadonlyStyle() );
          this.SetStyle( style );
        }
        else if( !row.IsUsingDefaultStyle() )
        {
          this.SetStylePoolIndex( row.GetStylePoolIndex() );
        }
        else if( !column.IsUsingDefaultStyle() )
        {
          this.SetStylePoolIndex( column.GetStylePoolIndex() );
        }
      }
      else
      {
        if( ( !row.IsUsingDefaultStyle() ) && ( !column.IsUsingDefaultStyle() ) )
        {
          Style rowColumnStyle = Style.MergeStyles( row.GetReadonlyStyle(), column.GetReadonlyStyle() );
          Style style = Style.MergeStyles( this.GetReadonlyStyle(), rowColumnStyle );
          this.SetStyle( style );
        }
        else if( !row.IsUsingDefaultStyle() )
        {
          Style style = Style.MergeStyles( this.GetReadonlyStyle(), row.GetReadonlyStyle() );
          this.SetStyle( style );
        }
        else if( !column.IsUsingDefaultStyle() )
        {
          Style style = Style.MergeStyles( this.GetReadonlyStyle(), column.GetReadonlyStyle() );
          this.SetStyle( style );
        }
      }
    }

    /// <summary>
    /// Resolves a system font family by the font's name; callers cast the result to FontFamily.
    /// </summary>
    private object GetTextFont( Font formattedTextFont )
    {
      return SystemFonts.Get( formattedTextFont.Name );
    }
    #endregion Private Methods
  }
}
