/*
 * Implements a drop-down choice field whose selection is kept as the IsSelected flag on its items.
 * Each selection setter first clears every flag and then sets at most one. Loading runs the base
 * item parsing, then selects the first item whose export value equals the dictionary's Value
 * entry. Saving writes the field dictionary with the Combo flag and the selected value, plus an
 * appearance stream that draws the background, the selected item's name and the border. It then
 * clears the dirty flags on the field and its items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class ComboBoxFormField : BaseListFormField
  {
    #region Private Fields

    /// <summary>
    /// Stored as the inverse of the DoNotSpellCheck flag bit.
    /// </summary>
    private bool m_isCheckSpelling;
    private bool m_isEditable;

    #endregion Private Fields

    #region Public Constructors

    public ComboBoxFormField( IList<ListItem> items, Rectangle bounds )
      : base( items, bounds )
    {
    }

    public ComboBoxFormField( Rectangle bounds )
      : base( new ObservableCollection<ListItem>(), bounds )
    {
    }

    #endregion Public Constructors

    #region Internal Constructors

    internal ComboBoxFormField( Page parentPage )
      : base( parentPage )
    {
    }

    #endregion Internal Constructors

    #region Public Properties

    public bool IsCheckSpelling
    {
      get
      {
        return m_isCheckSpelling;
      }
      set
      {
        m_isCheckSpelling = value;
        this.SetIsDirty( true );
      }
    }

    public bool IsEditable
    {
      get
      {
        return m_isEditable;
      }
      set
      {
        m_isEditable = value;
        this.SetIsDirty( true );
      }
    }

    public int? SelectedIndex
    {
      // Position of the first item with IsSelected set, or null when none is selected.
      get
      {
        var toBeLocated = this.Items.FirstOrDefault( item => item.IsSelected );
        if( toBeLocated != null )
        {
          return this.Items.IndexOf( toBeLocated );
        }

        return null;
      }

      set
      {
        // All items are cleared before the range check, so an out-of-range value throws with no
        // item selected. The valid range is 0 to Count - 1; with three items, 3 throws.
        foreach( var item in this.Items )
        {
          item.IsSelected = false;
        }

        if( value != null )
        {
          if( value < 0 || value >= this.Items.Count )
          {
            throw new ArgumentOutOfRangeException( "ComboBoxFormField's SelectedIndex must be between 1 and Items.Count." );
          }

          this.Items[ value.Value ].IsSelected = true;
        }

        SetIsDirty( true );
      }
    }

    public ListItem SelectedItem
    {
      get
      {
        return this.Items.FirstOrDefault( item => item.IsSelected );
      }

      set
      {
        foreach( var item in this.Items )
        {
          item.IsSelected = false;
        }

        if( value != null )
        {
          // Matches by Equals. A value not found in Items, like null, leaves no item selected.
          var toBeLocated = this.Items.FirstOrDefault( item => item.Equals( value ) );
          if( toBeLocated != null )
          {
            toBeLocated.IsSelected = true;
          }
        }

        this.SetIsDirty( true );
      }
    }

    public string SelectedValue
    {
      // Returns the selected item's export Value rather than its display Name.
      get
      {
        var selectedItem = this.Items.FirstOrDefault( item => item.IsSelected );
        return ( selectedItem != null ) ? selectedItem.Value : null;
      }
      set
      {
        SetSelectedValue( value );
        SetIsDirty( true );
      }
    }

    #endregion Public Properties

    #region Internal Methods

    /// <summary>
    /// When no item is selected after a list change, the search below finds nothing and
    /// SetSelectedValue(null) runs, which clears the IsSelected flag on every item now in the list.
    /// </summary>
    internal override void OnItemsCollectionChange( NotifyCollectionChangedEventArgs e )
    {
      if( this.SelectedIndex == null )
      {
        // no selected items, the field does not have a value
        var selectedItem = this.Items.FirstOrDefault( item => item.IsSelected );
        this.SetSelectedValue( ( selectedItem != null ) ? selectedItem.Value : null );
      }
    }

    /// <summary>
    /// Reads the base bits first, then the two combo-specific bits from the same flag number. Both
    /// are assigned directly, so loading does not mark the field dirty through them.
    /// </summary>
    internal override void LoadFormFieldFlags( IDictionary<NameToken, IToken> dict )
    {
      base.LoadFormFieldFlags( dict );
      ListFormFieldFlags flags = ( ListFormFieldFlags )FormField.GetGenericFlags( dict );
      m_isCheckSpelling = !flags.HasFlag( ListFormFieldFlags.DoNotSpellCheck );
      m_isEditable = flags.HasFlag( ListFormFieldFlags.Edit );
    }

    /// <summary>
    /// Must run after base initialization, which has already replaced Items. The Value entry is
    /// then matched against the loaded items, and a value matching none leaves nothing selected.
    /// </summary>
    internal override void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
    {
      base.Initialize( objectReference, dict );
      SetSelectedValue( ComboBoxFormField.GetSelectedValue( dict ) );
    }

    /// <summary>
    /// Combo is always set so the field reads back as a drop-down. DoNotSpellCheck is set whenever
    /// spell checking is off.
    /// </summary>
    internal override uint GetNumberFromGenericFlags()
    {
      ListFormFieldFlags flags = ( ListFormFieldFlags )base.GetNumberFromGenericFlags();
      flags |= ListFormFieldFlags.Combo;

      if( !IsCheckSpelling )
      {
        flags |= ListFormFieldFlags.DoNotSpellCheck;
      }

      if( IsEditable )
      {
        flags |= ListFormFieldFlags.Edit;
      }

      return ( uint )flags;
    }

    /// <summary>
    /// Writes the field when it is new, dirty, or a full rewrite is requested; the permission
    /// checks run only for new or dirty fields. The dirty flags on the items and the field are
    /// cleared even when nothing was written.
    /// </summary>
    internal override IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      var writtenDependencies = new List<ObjectToken>();

      bool isNewButtonField = this.GetParentPage().Document.IsNewObject( this.ObjectReference );
      bool isDirty = this.IsDirty();
      bool forceWriteField = isNewButtonField || isDirty || saveOptions.FullRewrite();

      if( isNewButtonField || isDirty )
      {
        this.GetParentPage().Document.EnsurePermission( Permissions.ModifyAnnotations, "Add or modify form fields" );
        this.GetParentPage().Document.EnsurePermission( Permissions.FillFormFields, "Fill form fields" );
      }

      if( forceWriteField )
      {
        var dict = this.GetBaseFormFieldDict();


        // Value is omitted when nothing is selected or the selected export value is empty.
        if( !string.IsNullOrEmpty( this.SelectedValue ) )
        {
          dict[ NameToken.Value ] = new StringToken( this.SelectedValue );
        }

        // The appearance objects are written first so their references are stored in dict before
        // dict itself is written.
        writtenDependencies.AddRange( this.WritePreRenderAppearance( stream, dict, saveOptions ) );

        AddTaggedPdfObjectReference( dict, saveOptions );

        var objectToken = WriterHelper.WriteCleanObjectToken( stream, this.GetParentPage().Document, this.ObjectReference, new DictionaryToken( dict ), saveOptions );
        writtenDependencies.Add( objectToken );
      }

      foreach( var item in this.Items )
      {
        item.SetIsDirty( false );
      }

      this.SetIsDirty( false );

      return writtenDependencies;
    }

    #endregion Internal Methods

    #region Private Static Methods

    /// <summary>
    /// Returns null when there is no Value entry. A Value of any other token type throws through
    /// GetTokenItem.
    /// </summary>
    private static string GetSelectedValue( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      IToken valueToken;
      if( dict.TryGetValue( NameToken.Value, out valueToken ) )
      {
        return BaseListFormField.GetTokenItem( valueToken );
      }

      return null;
    }

    #endregion Private Static Methods

    #region Private Methods

    /// <summary>
    /// Clears every flag, then selects the first item whose Value equals selectedValue by ordinal
    /// string comparison. A null or unmatched value leaves none selected.
    /// </summary>
    private void SetSelectedValue( string selectedValue )
    {
      foreach( var item in this.Items )
      {
        item.IsSelected = false;
      }

      if( selectedValue != null )
      {
        var itemToBeSelected = this.Items.FirstOrDefault( item => item.Value == selectedValue );
        if( itemToBeSelected != null )
        {
          itemToBeSelected.IsSelected = true;
        }
      }
    }

    /// <summary>
    /// Builds the content inside one saved-and-restored graphics state: orientation, fill, selected
    /// text and border, in that order, so the border is drawn after the text and background. The
    /// stream becomes a form XObject under a new indirect reference. Its bounding box starts at the
    /// origin and is sized to the field, and the Normal entry of dict's appearance dictionary
    /// points to it.
    /// </summary>
    private List<ObjectToken> WritePreRenderAppearance( Stream stream, IDictionary<NameToken, IToken> dict, SaveOptions saveOptions )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      if( saveOptions == null )
      {
        throw new ArgumentNullException( "saveOptions" );
      }

      var writtenObjects = new List<ObjectToken>();
      var pageContentOperatorList = new List<PageContentOperator>();

      // q
      pageContentOperatorList.Add( SaveGraphicStateOperator.Instance );

      // orientation & background color
      this.AddOrientationOperators( pageContentOperatorList );
      this.AddFillOperators( pageContentOperatorList, false );

      // selected item
      string fontPdfMappingName;
      Font fontToWrite;
      this.AddSelectedItemOperators( pageContentOperatorList, saveOptions, out fontPdfMappingName, out fontToWrite );

      // border
      this.AddBorderOperators( pageContentOperatorList, false );

      // Q
      pageContentOperatorList.Add( RestoreGraphicStateOperator.Instance );

      // create form Xobject token
      using( var memoryStream = new MemoryStream() )
      {
        PageContentOperatorWriter.WriteAll( pageContentOperatorList, memoryStream, 1.7 );

        var formDict = new Dictionary<NameToken, IToken>()
        {
          { NameToken.Subtype, NameToken.Form },
          {
            NameToken.BBox,
            new ArrayToken( new List<IToken>()
            {
              new NumberToken( 0d ),
              new NumberToken( 0d ),
              new NumberToken( this.Bounds.Width ),
              new NumberToken( this.Bounds.Height ),
            } )
          }
        };

        // A font resource is added only when AddSelectedItemOperators drew text and so filled both
        // out values.
        if( !string.IsNullOrEmpty( fontPdfMappingName ) && ( fontToWrite != null ) )
        {
          formDict[ NameToken.Resources ] = new DictionaryToken( new Dictionary<NameToken, IToken>()
          {
            {
              NameToken.Font,
              new DictionaryToken( new Dictionary<NameToken, IToken>()
              { {
                   new NameToken( fontPdfMappingName ),
                   new IndirectObjectReferenceToken(fontToWrite.ObjectReference)
                } } )
            }
          } );
        }

        var xObjectToken = WriterHelper.WriteXObjectToken( stream, this.GetParentPage().Document.GetNewIndirectObjectReference(), memoryStream.ToArray(), formDict, saveOptions.WriteContext );
        writtenObjects.Add( xObjectToken );

        dict[ NameToken.Appearance ] = new DictionaryToken( new Dictionary<NameToken, IToken>()
        {
          { NameToken.Normal, new IndirectObjectReferenceToken(xObjectToken.IndirectObjectReference) }
        } );
      }

      return writtenObjects;
    }

    /// <summary>
    /// Leaves the out values empty and draws nothing when there is no text style or the selected
    /// item has no name. Otherwise it swaps in the effective font from saveOptions, records that
    /// font as used, and looks up its resource name on the page.
    /// </summary>
    private void AddSelectedItemOperators( IList<PageContentOperator> pageContentOperatorList, SaveOptions saveOptions, out string fontPdfMappingName, out Font fontToWrite )
    {
      fontPdfMappingName = string.Empty;
      fontToWrite = null;

      var selectedItemName = this.SelectedItem?.Name;
      if( ( this.TextStyle == null ) || string.IsNullOrEmpty( selectedItemName ) )
      {
        return;
      }

      var page = this.GetParentPage();

      fontToWrite = saveOptions.GetEffectiveFont( this.TextStyle.Font );
      saveOptions.PdfWriteCleanupOptions.AddUsedFont( fontToWrite );
      var textStyleToWrite = this.TextStyle.SetFont( fontToWrite );

      fontPdfMappingName = page.GetFontPdfMappingName( fontToWrite );

      pageContentOperatorList.Add( BeginTextOperator.Instance );

      // text style
      pageContentOperatorList.Add( new TextFontAndSizeOperator( fontPdfMappingName, textStyleToWrite.FontSize ) );
      if( textStyleToWrite.Brush != null )
      {
        PaintHelper.AppendFillOperators( pageContentOperatorList, textStyleToWrite.Brush.Paint );
      }

      // Text moves right by twice the border width past the left-aligned position, so a border of
      // width 1 shifts it by 2 units; with no border the offset is 0.
      const double BORDER_SIZE_FACTOR = 2d;
      double borderWidth = ( this.Border?.Width ) ?? 0;
      // always put selected item's value on left
      var position = TextBoxBaseFormField.GetPositionFromAlignment( HorizontalAlignment.Left, 0, this.Bounds, textStyleToWrite );
      pageContentOperatorList.Add( new MoveTextPositionOperator( new Point( position.X + borderWidth * BORDER_SIZE_FACTOR, position.Y ) ) );

      // selected item
      pageContentOperatorList.Add( ShowTextOperator.Create( fontToWrite, selectedItemName ) );

      pageContentOperatorList.Add( EndTextOperator.Instance );
    }

    #endregion Private Methods
  }
}
