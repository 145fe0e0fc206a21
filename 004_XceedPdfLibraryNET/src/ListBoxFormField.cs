/*
 * Implements a list-box form field whose selection lives on each ListItem's IsSelected flag and is
 * mirrored into two observable collections, one of items and one of their values. Every path that
 * changes selection ends in SyncSelectedItems, which rebuilds both mirrors from Items in list
 * order. These paths are the index, item and value setters, loading, item toggles and caller edits
 * to the mirrors. When a field is read from a document, Initialize takes the selected values and
 * top row from its dictionary; when it is placed on a page, a single-select field keeps only its
 * first selected item. Write checks permissions, emits the value, index and top-index entries plus
 * a freshly drawn appearance stream, then clears the dirty flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class ListBoxFormField : BaseListFormField
  {
    public ListBoxFormField(IList<ListItem> items, Rectangle bounds)
      : base(items, bounds)
    {
      // Both mirrors start empty and are only ever refilled through SyncSelectedItems, never
      // replaced, so the references handed out by the getters stay valid.
      m_selectedItems = new ObservableCollection<ListItem>();
      m_selectedValues = new ObservableCollection<string>();
    }

    public ListBoxFormField(Rectangle bounds)
      : this(new ObservableCollection<ListItem>(), bounds) { }

    /// <summary>
    /// Used when the field comes from an existing page; selection is set later by one of the
    /// Initialize overloads.
    /// </summary>
    internal ListBoxFormField(Page parentPage)
      : base(parentPage)
    {
      m_selectedItems = new ObservableCollection<ListItem>();
      m_selectedValues = new ObservableCollection<string>();
    }

    public int FirstVisibleIndex
    {
      get
      {
        return m_firstVisibleIndex;
      }

      set
      {
        // Assigning the current value does nothing, so 0 is accepted on an empty list even though
        // the range check would reject it.
        if( value != m_firstVisibleIndex )
        {
          // The valid range is 0 to Items.Count - 1; with 5 items, 4 is accepted and 5 throws.
          if( value < 0 || value >= Items.Count )
          {
            throw new ArgumentOutOfRangeException( "FirstVisibleIndex must be between 0 and " + Items.Count.ToString() );
          }

          m_firstVisibleIndex = value;
          this.SetIsDirty( true );
        }
      }
    }

    public bool IsMultiSelect
    {
      get
      {
        return m_isMultiSelect;
      }

      set
      {
        // Marks the field dirty even when the value is unchanged. The selection setters never read
        // this flag; in this class only SetInitialSelectedItems trims extra selections.
        m_isMultiSelect = value;
        this.SetIsDirty( true );
      }
    }

    public int[] SelectedIndexes
    {
      get
      {
        // Computed fresh from the item flags on every read, in list order; for example, items A,
        // B, C with A and C selected give [0, 2].
        var selectedIndexes = new List<int>();
        for( int i = 0; i < this.Items.Count; i++ )
        {
          if( this.Items[ i ].IsSelected )
          {
            selectedIndexes.Add( i );
          }
        }

        return selectedIndexes.ToArray();
      }

      set
      {
        // Every item is cleared first, so the new array replaces the selection rather than adding
        // to it; null leaves nothing selected.
        foreach( ListItem item in this.Items )
        {
          item.IsSelected = false;
        }

        if( value != null )
        {
          foreach( int selectedIndex in value )
          {
            // Out-of-range indexes are skipped silently, and a duplicate index just selects the
            // same item again.
            if( selectedIndex >= 0 && selectedIndex < this.Items.Count )
            {
              this.Items[ selectedIndex ].IsSelected = true;
            }
          }
        }

        this.SyncSelectedItems();
        this.SetIsDirty( true );
      }
    }

    public IList<ListItem> SelectedItems
    {
      get
      {
        // Returns the live mirror; adding or removing entries on it selects or deselects the
        // matching item through SelectedItems_CollectionChanged.
        return m_selectedItems;
      }

      set
      {
        foreach( ListItem item in this.Items )
        {
          item.IsSelected = false;
        }

        if( value != null )
        {
          foreach( ListItem wantedItem in value )
          {
            // Items are matched with Equals, so entries not found in Items are ignored; the mirror
            // is refilled, not replaced by the given list.
            ListItem item = this.Items.FirstOrDefault( ( ListItem i ) => i.Equals( wantedItem ) );
            if( item != null )
              item.IsSelected = true;
          }
        }

        this.SyncSelectedItems();
        this.SetIsDirty( true );
      }
    }

    public IList<string> SelectedValues
    {
      get
      {
        // Also live: adding a string selects the first item whose Value equals it.
        return m_selectedValues;
      }

      set
      {
        // Loading reuses SetSelectedValues without this SetIsDirty call, so only assignments
        // through the property mark the field dirty.
        this.SetSelectedValues( value );
        this.SetIsDirty( true );
      }
    }

    internal override void SetItems( IList<ListItem> items )
    {
      // Handlers are detached from the old items before the base swaps the list, so items dropped
      // from the field no longer trigger resyncs here.
      if( this.Items != null )
      {
        foreach( ListItem item in this.Items )
        {
          item.IsSelectedChanged -= ListItem_IsSelectedChanged;
        }
      }

      base.SetItems( items );

      // Each new item reports changes to IsSelected through ListItem_IsSelectedChanged, which
      // keeps the mirrors current.
      foreach( ListItem item in items )
      {
        item.IsSelectedChanged += ListItem_IsSelectedChanged;
      }
    }

    internal override void OnItemsCollectionChange( NotifyCollectionChangedEventArgs e )
    {
      // Adding, removing or resetting entries in Items can change which items are selected, so the
      // mirrors are rebuilt.
      if( e.OldItems != null )
      {
        foreach( ListItem item in e.OldItems )
        {
          item.IsSelectedChanged -= ListItem_IsSelectedChanged;
        }
      }

      if( e.NewItems != null )
      {
        foreach( ListItem item in e.NewItems )
        {
          item.IsSelectedChanged -= ListItem_IsSelectedChanged;
          item.IsSelectedChanged += ListItem_IsSelectedChanged;
        }
      }

      this.SyncSelectedItems();
    }

    internal override void LoadFormFieldFlags( IDictionary<NameToken, IToken> dict )
    {
      base.LoadFormFieldFlags( dict );

      // The generic field flags are read as list flags to get the MultiSelect bit; setting the
      // backing field rather than the property leaves the dirty flag untouched.
      ListFormFieldFlags listFormFieldFlags = ( ListFormFieldFlags )( int )FormField.GetGenericFlags( dict );
      m_isMultiSelect = listFormFieldFlags.HasFlag( ListFormFieldFlags.MultiSelect );
    }

    internal override void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
    {
      base.Initialize( objectReference, dict );

      // Selection is rebuilt from the Value entry, not the Indexes entry, by matching each value
      // against item Values; values with no matching item are dropped.
      this.SetSelectedValues( ListBoxFormField.GetSelectedValues( dict ).ToList() );
      m_firstVisibleIndex = ListBoxFormField.GetFirstVisibleIndex( dict );
    }

    internal override void Initialize( Page page )
    {
      base.Initialize( page );

      // Enforces the single-select rule for a field placed on a page: if several items are already
      // selected, only the first stays selected.
      this.SetInitialSelectedItems();
    }

    internal override uint GetNumberFromGenericFlags()
    {
      // Starts from the base flags and only ever adds MultiSelect.
      ListFormFieldFlags listFormFieldFlags = ( ListFormFieldFlags )( int )base.GetNumberFromGenericFlags();

      if( this.IsMultiSelect )
      {
        listFormFieldFlags |= ListFormFieldFlags.MultiSelect;
      }

      return ( uint )( int )listFormFieldFlags;
    }

    internal override IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      var objectTokens = new List<ObjectToken>();

      bool isNewFormField = this.GetParentPage().Document.IsNewObject( this.ObjectReference );
      bool isDirty = this.IsDirty();
      bool fullRewrite = isNewFormField || isDirty || saveOptions.FullRewrite();

      // A clean, already-saved field is still rewritten when the save options ask for a full
      // rewrite, but permissions are checked only when the field is new or changed.
      if( isNewFormField || isDirty )
      {
        this.GetParentPage().Document.EnsurePermission( Permissions.ModifyAnnotations, "Add or modify form fields" );
        this.GetParentPage().Document.EnsurePermission( Permissions.FillFormFields, "Fill form fields" );
      }

      if( fullRewrite )
      {
        Dictionary<NameToken, IToken> dict = this.GetBaseFormFieldDict();

        // The value is always written as an array, even with one or no selections; for example,
        // selected values "a" and "c" give a two-string array.
        var multiValues = new StringToken[ this.SelectedValues.Count ];
        for( int i = 0; i < this.SelectedValues.Count; i++ )
        {
          multiValues[ i ] = new StringToken( this.SelectedValues[ i ] );
        }
        dict[ NameToken.Value ] = new ArrayToken( multiValues );
        // The indexes line up with the values above, because both come from Items in list order.
        var indexValues = new NumberToken[ this.SelectedIndexes.Length ];
        for( var i = 0; i < this.SelectedIndexes.Length; i++ )
        {
          indexValues[ i ] = new NumberToken( this.SelectedIndexes[ i ] );
        }
        dict[ NameToken.Indexes ] = new ArrayToken( indexValues );

        dict[ NameToken.TopIndex ] = new NumberToken( this.FirstVisibleIndex );

        // The appearance is written first because it adds the appearance entry to dict, which must
        // be present when the field dictionary itself is written.
        objectTokens.AddRange( this.WritePreRenderAppearance( stream, dict, saveOptions ) );
        this.AddTaggedPdfObjectReference( dict, saveOptions );
        var baseObjectToken = WriterHelper.WriteCleanObjectToken(
          stream,
          this.GetParentPage().Document,
          this.ObjectReference,
          new DictionaryToken( dict ),
          saveOptions );

        objectTokens.Add( baseObjectToken );

        // Dirty flags are cleared only after a full rewrite; otherwise nothing is written and the
        // empty list is returned.
        foreach( ListItem listItem in this.Items )
        {
          listItem.SetIsDirty( false );
        }

        this.SetIsDirty( false );
      }

      return objectTokens;
    }

    private static ReadOnlyCollection<string> GetSelectedValues( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
        throw new ArgumentNullException( "dict" );

      IList<string> values = new List<string>();

      IToken valueToken;
      // A missing value entry yields an empty list, meaning nothing is selected.
      if( dict.TryGetValue( NameToken.Value, out valueToken ) )
      {
        values = ListBoxFormField.GetTokenItems( valueToken );
      }

      return new ReadOnlyCollection<string>( values );
    }

    /// <summary>
    /// Accepts both forms of the value: an array gives one string per element, and any other token
    /// gives a one-element list; for example, a lone string token "b" gives ["b"].
    /// </summary>
    private static IList<string> GetTokenItems( IToken valueToken )
    {
      ArrayToken arrayToken = valueToken as ArrayToken;

      if( arrayToken != null )
      {
        var items = new List<string>();

        foreach( IToken item in arrayToken.Data )
        {
          items.Add( ListBoxFormField.GetTokenItem( item ) );
        }

        return items;
      }
      else
      {
        return new List<string>()
                {
                    ListBoxFormField.GetTokenItem( valueToken )
                };
      }
    }

    private static int GetFirstVisibleIndex( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
        throw new ArgumentNullException( "dict" );

      IToken firstIndexToken;
      if( dict.TryGetValue( NameToken.TopIndex, out firstIndexToken ) )
      {
        NumberToken indexToken = firstIndexToken as NumberToken;

        if( indexToken != null )
        {
          return ( int )indexToken.Data;
        }
      }

      // A missing or non-number entry falls back to 0, the top row.
      return 0;
    }

    private void SetSelectedValues( IList<string> selectedItems )
    {
      // All items are cleared, then the first item whose Value equals each wanted value is
      // selected; if two items share a value, only the first can be selected this way.
      foreach( ListItem item in this.Items )
      {
        item.IsSelected = false;
      }

      if( selectedItems != null )
      {
        foreach( string wantedValue in selectedItems )
        {
          ListItem item = this.Items.FirstOrDefault( ( ListItem i ) => i.Value == wantedValue );
          if( item != null )
            item.IsSelected = true;
        }
      }

      this.SyncSelectedItems();
    }

    private void SetInitialSelectedItems()
    {
      if( this.Items.Count > 0 )
      {
        // Applies only when more than one item is selected on a single-select field; for example,
        // with items 1 and 3 selected, item 1 stays and item 3 is cleared.
        if( this.Items.Where( option => option.IsSelected ).ToList().Count > 1 && !this.IsMultiSelect )
        {
          var firstItem = this.Items.First( item => item.IsSelected );
          foreach( ListItem item in this.Items )
          {
            item.SetIsSelectedInternal( false );
          }

          firstItem.SetIsSelectedInternal( true );
        }
      }

      this.SyncSelectedItems();
    }

    private List<ObjectToken> WritePreRenderAppearance( Stream stream, IDictionary<NameToken, IToken> dict, SaveOptions saveOptions )
    {
      if( dict == null )
        throw new ArgumentNullException( "dict" );

      List<ObjectToken> objectTokens = new List<ObjectToken>();

      List<PageContentOperator> pageContentOperators = new List<PageContentOperator>();

      // Drawing is wrapped in save and restore so colours and transforms set here do not leak; the
      // order paints the background first, then the rows, then the border on top.
      pageContentOperators.Add( SaveGraphicStateOperator.Instance );
      this.AddOrientationOperators( pageContentOperators );
      this.AddFillOperators( pageContentOperators, false );
      string fontPdfMappingName;
      Font fontToWrite;
      this.AddListItemOperators( pageContentOperators, saveOptions, out fontPdfMappingName, out fontToWrite );
      this.AddBorderOperators( pageContentOperators, false );
      pageContentOperators.Add( RestoreGraphicStateOperator.Instance );

      using( MemoryStream appearanceDataStream = new MemoryStream() )
      {
        PageContentOperatorWriter.WriteAll( pageContentOperators, appearanceDataStream, 1.7 );

        // The bounding box runs from the origin to the field's width and height, the same
        // coordinates used for the rows and highlights.
        Dictionary<NameToken, IToken> appearanceDict = new Dictionary<NameToken, IToken>()
                                                       {
                                                           {
                                                               NameToken.Subtype, NameToken.Form
                                                           },
                                                           {
                                                               NameToken.BBox,
                                                               new ArrayToken( new List<IToken>()
                                                                               {
                                                                             new NumberToken( 0 ),
                                                                             new NumberToken( 0 ),
                                                                             new NumberToken( this.Bounds.Width ),
                                                                             new NumberToken( this.Bounds.Height )
                                                                                })
                                                           }
                                                       };

        // A font resource is added only when rows were drawn; AddListItemOperators leaves the
        // mapping name empty when there is no text style or no items.
        if( !string.IsNullOrEmpty( fontPdfMappingName ) )
        {
          appearanceDict[ NameToken.Resources ] = new DictionaryToken(
            new Dictionary<NameToken, IToken>()
            {
                            {
                                NameToken.Font,
                                new DictionaryToken( new Dictionary<NameToken, IToken>()
                                {
                                    {
                                        new NameToken( fontPdfMappingName ), new IndirectObjectReferenceToken( fontToWrite.ObjectReference )
                                    }
                                } )
                            }
            } );
        }

        // The appearance stream gets a new object reference on every write, and the field's Normal
        // appearance points to it.
        ObjectToken objectToken = WriterHelper.WriteXObjectToken(
          stream,
          GetParentPage().Document.GetNewIndirectObjectReference(),
          appearanceDataStream.ToArray(),
          appearanceDict,
          saveOptions.WriteContext );

        objectTokens.Add( objectToken );

        dict[ NameToken.Appearance ] = new DictionaryToken( new Dictionary<NameToken, IToken>()
        {
            {
                NameToken.Normal, new IndirectObjectReferenceToken( objectToken.IndirectObjectReference )
            },
        } );
      }

      return objectTokens;
    }

    private void AddListItemOperators(
      IList<PageContentOperator> pageContentOperatorList,
      SaveOptions saveOptions,
      out string fontPdfMappingName,
      out Font fontToWrite )
    {
      if( pageContentOperatorList == null )
        throw new ArgumentNullException( "pageContentOperatorList" );
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      fontPdfMappingName = string.Empty;
      fontToWrite = null;

      Page parentPage = this.GetParentPage();

      // Without a text style or items nothing is drawn, and the out values stay empty and null.
      if( this.TextStyle != null && this.Items.Count > 0 )
      {
        // The effective font from the save options is registered as used and is the one drawn
        // with, so the resource name and the shown text refer to the font actually written.
        fontToWrite = saveOptions.GetEffectiveFont( this.TextStyle.Font );
        saveOptions.PdfWriteCleanupOptions.AddUsedFont( fontToWrite );

        TextStyle textStyle = this.TextStyle.SetFont( fontToWrite );

        pageContentOperatorList.Add( BeginTextOperator.Instance );
        fontPdfMappingName = parentPage.GetFontPdfMappingName( fontToWrite );
        pageContentOperatorList.Add( new TextFontAndSizeOperator( fontPdfMappingName, textStyle.FontSize ) );

        if( textStyle.Brush != null )
          PaintHelper.AppendFillOperators( pageContentOperatorList, textStyle.Brush.Paint );

        double totalItemsHeight = 0;
        int border = this.Border?.Width ?? 0;
        // i walks Items from FirstVisibleIndex while j counts drawn rows from 0 at the top, so
        // items above the first visible index are never drawn.
        for( int i = this.FirstVisibleIndex, j = 0; i < this.Items.Count; i++, j++ )
        {
          ListItem listItem = this.Items[ i ];

          Page.CalculateTextWidth( !string.IsNullOrEmpty( listItem.Value )
                                    ? listItem.Value.ToList()
                                    : listItem.Name.ToList(), textStyle );

          double itemHeight = textStyle.FontSize + 2;

          // Stops before a row that would reach the bottom; for example, height 50 and font size
          // 10 give rows 12 tall, so rows end at 12, 24, 36 and 48, and a fifth would reach 60 and
          // is not drawn.
          if( totalItemsHeight + itemHeight >= this.Bounds.Height )
            break;

          if( listItem.IsSelected )
          {
            // Path painting is not allowed inside a PDF text object, so text mode is closed, the
            // highlight is filled and text mode is reopened; the text colour is then restored
            // because the fill colour was changed.
            pageContentOperatorList.Add( EndTextOperator.Instance );
            pageContentOperatorList.Add( new ColorFillRGB( new Color( 153, 193, 218 ) ) );
            // The highlight spans the width inside the border; with height 50, border 1 and rows
            // 12 tall, row 0 fills y 37 to 49 and row 1 fills y 25 to 37.
            pageContentOperatorList.Add( new PathRectOperator( border, this.Bounds.Height - border - ( itemHeight * ( j + 1 ) ), this.Bounds.Width - ( 2 * border ), itemHeight ) );
            pageContentOperatorList.Add( PathFillOperator.NonZeroWindingNumber );
            pageContentOperatorList.Add( BeginTextOperator.Instance );
            if( textStyle.Brush != null )
              PaintHelper.AppendFillOperators( pageContentOperatorList, textStyle.Brush.Paint );
          }

          // Each row's text matrix is set absolutely, with x at twice the border width and the
          // baseline one font size below the row top; with the numbers above, row 0's baseline is
          // at 39 and row 1's at 27.
          pageContentOperatorList.Add( new TextMatrixOperator( 1, 0, 0, 1, border * 2, this.Bounds.Height - border - textStyle.FontSize - ( j * itemHeight ) ) );
          totalItemsHeight += itemHeight;

          // Shows the Value, falling back to Name when Value is null or empty.
          pageContentOperatorList.Add( ShowTextOperator.Create( fontToWrite,
              !string.IsNullOrEmpty( listItem.Value ) ?
                  listItem.Value :
                  listItem.Name ) );
        }

        pageContentOperatorList.Add( EndTextOperator.Instance );
      }
    }

    private void SyncSelectedItems()
    {
      // Handlers are detached while the mirrors are rebuilt, because Clear and Add would otherwise
      // raise events that feed back into item selection and start another sync.
      m_selectedItems.CollectionChanged -= SelectedItems_CollectionChanged;
      m_selectedValues.CollectionChanged -= SelectedItems_CollectionChanged;

      m_selectedItems.Clear();
      m_selectedValues.Clear();

      foreach( ListItem item in this.Items.Where( item => item.IsSelected ) )
      {
        m_selectedItems.Add( item );
        m_selectedValues.Add( item.Value );
      }

      m_selectedItems.CollectionChanged += SelectedItems_CollectionChanged;
      m_selectedValues.CollectionChanged += SelectedItems_CollectionChanged;
    }

    /// <summary>
    /// Receives caller edits to SelectedItems or SelectedValues; entries may be ListItem or string,
    /// and only the first new or old entry of each event is applied.
    /// </summary>
    private void SelectedItems_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      if( e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace )
      {
        {
          ListItem listItem = e.NewItems[ 0 ] as ListItem;
          if( listItem != null )
          {
            ListItem item = this.Items.FirstOrDefault( ( ListItem i ) => i.Equals( listItem ) );
            if( item != null )
              item.IsSelected = true;
          }
          else
          {
            string listItemString = e.NewItems[ 0 ] as string;
            if( listItemString != null )
            {
              ListItem item = this.Items.FirstOrDefault( ( ListItem i ) => i.Value == listItemString );
              if( item != null )
                item.IsSelected = true;
            }
            else
            {
              throw new InvalidDataException( "Added SelectedItem must be a ListBoxItem or a string." );
            }
          }
        }
      }
      if( e.Action == NotifyCollectionChangedAction.Remove
        || ( e.Action == NotifyCollectionChangedAction.Replace && !object.Equals( e.OldItems[ 0 ], e.NewItems[ 0 ] ) ) )
      {
        {
          ListItem listItem = e.OldItems[ 0 ] as ListItem;
          if( listItem != null )
          {
            ListItem item = this.Items.FirstOrDefault( ( ListItem i ) => i.Equals( listItem ) );
            if( item != null )
              item.IsSelected = false;
          }
          else
          {
            string listItemString = e.OldItems[ 0 ] as string;
            if( listItemString != null )
            {
              ListItem item = this.Items.FirstOrDefault( ( ListItem i ) => i.Value == listItemString );
              if( item != null )
                item.IsSelected = false;
            }
            else
            {
              throw new InvalidDataException( "Removed SelectedItem must be a ListBoxItem or a string." );
            }
          }
        }
      }
      else if( e.Action == NotifyCollectionChangedAction.Reset )
      {
        // A Reset, which ObservableCollection raises on Clear, deselects every item.
        foreach( ListItem listItem in this.Items )
        {
          listItem.IsSelected = false;
        }
      }

      // The mirrors are rebuilt from the items afterwards, so an added entry with no matching item
      // disappears from the collection again.
      this.SyncSelectedItems();
      this.SetIsDirty( true );
    }

    private void ListItem_IsSelectedChanged( object sender, EventArgs e )
    {
      this.SyncSelectedItems();
    }

    /// <summary>
    /// Index of the row drawn at the top; read from the top-index entry on load and written back on
    /// save.
    /// </summary>
    private int m_firstVisibleIndex;
    private bool m_isMultiSelect;

    /// <summary>
    /// Mirrors of the item flags, rebuilt in list order by SyncSelectedItems.
    /// </summary>
    private ObservableCollection<ListItem> m_selectedItems;
    private ObservableCollection<string> m_selectedValues;
  }
}
