/*
 * Holds the option list shared by list-style choice fields and converts it to and from the field's
 * dictionary tokens. Items live in an ObservableCollection whose CollectionChanged event is wired
 * in SetItems. Any add, remove or replace then calls OnItemsCollectionChange for subclasses and
 * marks the field dirty. Loading runs Initialize, which rebuilds the items from the Options array
 * and selects those whose positions appear in the Indexes array; LoadFormFieldFlags reads the
 * read-only, required and commit-on-change bits. Saving goes the other way through
 * GetBaseFormFieldDict and GetNumberFromGenericFlags, which subclasses extend with their own
 * entries and flag bits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public abstract class BaseListFormField : FormField
  {
    #region Private Fields

    /// <summary>
    /// Mirrors the CommitOnSelectionChange flag bit. LoadFormFieldFlags assigns it directly, so
    /// loading does not mark the field dirty through this value.
    /// </summary>
    private bool m_isCommitImmediately;
    /// <summary>
    /// The current option list. It is replaced only through SetItems, so the CollectionChanged
    /// handler always moves from the old collection to the new one.
    /// </summary>
    private ObservableCollection<ListItem> m_items;

    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// A null list is rejected here with ArgumentNullException; SetItems would otherwise raise
    /// InvalidDataException for the same input.
    /// </summary>
    public BaseListFormField( IList<ListItem> items, Rectangle bounds )
      : base( bounds )
    {
      if( items == null )
      {
        throw new ArgumentNullException( "items" );
      }

      this.SetItems( items );
    }

    #endregion Public Constructors

    #region Internal Constructors

    /// <summary>
    /// Starts with an empty list for fields loaded from a page; Initialize later replaces it with
    /// the items read from the field dictionary.
    /// </summary>
    internal BaseListFormField( Page parentPage )
       : base( parentPage )
    {
      this.SetItems( new ObservableCollection<ListItem>() );
    }

    #endregion Internal Constructors

    #region Public Properties

    public bool IsCommitImmediately
    {
      get
      {
        return m_isCommitImmediately;
      }
      set
      {
        m_isCommitImmediately = value;
        SetIsDirty( true );
      }
    }

    public IList<ListItem> Items
    {
      get
      {
        return m_items;
      }
      // An ObservableCollection passed in is kept as the same instance, so later edits the caller
      // makes to it still mark this field dirty; any other list is copied.
      set
      {
        SetItems( value );
        SetIsDirty( true );
      }
    }

    /// <summary>
    /// Builds a new read-only snapshot of the item Name values on each read, so a list already
    /// returned does not follow later changes to Items.
    /// </summary>
    public ReadOnlyCollection<string> ItemsValues
    {
      get
      {
        return new ReadOnlyCollection<string>( this.Items.Select( item => item.Name ).ToList() );
      }
    }

    #endregion Public Properties

    #region Internal Static Methods

    /// <summary>
    /// Reads the Indexes array into zero-based positions. A missing key, a non-array value or an
    /// empty array all give an empty list. Non-number entries are skipped and each number is
    /// truncated to int, so [0 2] gives {0, 2}.
    /// </summary>
    internal static IList<int> GetSelectedIndexes( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      var selectedIndexes = new List<int>();

      IToken indexesValue;
      if( dict.TryGetValue( NameToken.Indexes, out indexesValue ) )
      {
        var indexesArrayToken = indexesValue as ArrayToken;
        if( indexesArrayToken != null )
        {
          foreach( var token in indexesArrayToken.Data )
          {
            var numberToken = token as NumberToken;
            if( numberToken != null )
            {
              selectedIndexes.Add( ( int )numberToken.Data );
            }
          }

          return selectedIndexes;
        }
      }

      return selectedIndexes;
    }

    /// <summary>
    /// Returns the text of a string or hexadecimal token. Any other token type, or null, throws
    /// InvalidDataException because both casts fail.
    /// </summary>
    internal static string GetTokenItem( IToken valueToken )
    {
      var stringValue = valueToken as StringToken;
      if( stringValue != null )
      {
        return stringValue.Data;
      }

      var hexadecimalValue = valueToken as HexadecimalToken;
      if( hexadecimalValue != null )
      {
        return hexadecimalValue.Data;
      }

      throw new InvalidDataException( "The value of the token must be a stringToken or HexadecimalToken to get the content." );
    }

    #endregion Internal Static Methods

    #region Internal Methods

    /// <summary>
    /// Casts the generic flag number to the list flag set and copies three bits.
    /// m_isCommitImmediately is assigned directly rather than through its setter, so that bit does
    /// not mark the field dirty.
    /// </summary>
    internal override void LoadFormFieldFlags( IDictionary<NameToken, IToken> dict )
    {
      ListFormFieldFlags flags = ( ListFormFieldFlags )FormField.GetGenericFlags( dict );
      this.SetIsReadonly( flags.HasFlag( ListFormFieldFlags.ReadOnly ) );
      this.SetIsRequired( flags.HasFlag( ListFormFieldFlags.Required ) );
      m_isCommitImmediately = flags.HasFlag( ListFormFieldFlags.CommitOnSelectionChange );
    }

    #endregion Internal Methods

    /// <summary>
    /// Base initialization runs first, then the item list is replaced with the one parsed from
    /// dict, which also moves the change handler to the new list.
    /// </summary>
    internal override void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
    {
      base.Initialize( objectReference, dict );

      this.SetItems( GetItems( dict ) );
    }

    internal override Dictionary<NameToken, IToken> GetBaseFormFieldDict()
    {
      var dict = base.GetBaseFormFieldDict();
      dict[ NameToken.FieldType ] = NameToken.ChoiceType;

      // Each item becomes one Options entry: a plain string when there is no separate export value
      // or it equals the name, else a pair [Value, Name]. Name "Red" with Value "R" gives [(R)
      // (Red)]. Name "Red" with an empty Value gives (Red), which GetItems reads back with Value
      // "Red".
      IToken[] itemTokens = new IToken[ this.Items.Count ];
      for( int i = 0; i < this.Items.Count; i++ )
      {
        var item = this.Items[ i ];
        if( string.IsNullOrEmpty( item.Value ) )
        {
          itemTokens[ i ] = new StringToken( this.Items[ i ].Name );
        }
        else if( item.Value == item.Name )
        {
          itemTokens[ i ] = new StringToken( this.Items[ i ].Value );
        }
        else
        {
          itemTokens[ i ] = new ArrayToken( new List<IToken>()
          {
            new StringToken( this.Items[i].Value ),
            new StringToken( this.Items[i].Name ),
          } );
        }
      }

      dict[ NameToken.Options ] = new ArrayToken( itemTokens );

      return dict;
    }

    /// <summary>
    /// Starts from zero and sets only the three bits this class owns; ComboBoxFormField ORs its own
    /// bits onto this result.
    /// </summary>
    internal override uint GetNumberFromGenericFlags()
    {
      ListFormFieldFlags flags = 0;

      if( this.IsReadOnly )
      {
        flags |= ListFormFieldFlags.ReadOnly;
      }

      if( this.IsRequired )
      {
        flags |= ListFormFieldFlags.Required;
      }

      if( this.IsCommitImmediately )
      {
        flags |= ListFormFieldFlags.CommitOnSelectionChange;
      }

      return ( uint )flags;
    }

    /// <summary>
    /// Editing an item in place does not raise CollectionChanged, so the items' own dirty flags are
    /// checked as well.
    /// </summary>
    internal override bool IsDirty()
    {
      return base.IsDirty() || this.Items.Any( x => x.IsDirty() );
    }

    /// <summary>
    /// Hook called on every collection change before the field is marked dirty; it does nothing
    /// here.
    /// </summary>
    internal virtual void OnItemsCollectionChange( NotifyCollectionChangedEventArgs e )
    {
    }

    /// <summary>
    /// A null list throws InvalidDataException. The handler is detached from the previous
    /// collection first so that collection no longer marks this field dirty, then attached to the
    /// new one.
    /// </summary>
    internal virtual void SetItems( IList<ListItem> items )
    {
      if( items == null )
      {
        throw new InvalidDataException( "A BaseListBoxFormField must contain Items." );
      }

      if( m_items != null )
      {
        m_items.CollectionChanged -= Items_CollectionChanged;
      }

      var observableItems = items as ObservableCollection<ListItem>;
      if( observableItems != null )
      {
        m_items = observableItems;
      }
      else
      {
        m_items = new ObservableCollection<ListItem>( items );
      }

      m_items.CollectionChanged += Items_CollectionChanged;
    }

    /// <summary>
    /// Parses the Options array by position i. Each entry is a string or hexadecimal token used as
    /// both name and value, or a two-token array [export value, name]. An item is selected when i
    /// appears in the Indexes list, so Options [(A) (B)] with Indexes [1] selects B. Entries of any
    /// other token type are skipped, and a malformed pair throws InvalidDataException.
    /// </summary>
    private static IList<ListItem> GetItems( IDictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      IList<int> selectedIndexes = GetSelectedIndexes( dict );
      var items = new List<ListItem>();

      IToken optValue;
      if( dict.TryGetValue( NameToken.Options, out optValue ) )
      {
        var opt = optValue as ArrayToken;
        if( opt != null )
        {
          for( int i = 0; i < opt.Data.Count; i++ )
          {
            IToken valueToken = opt.Data[ i ];
            var stringValue = valueToken as StringToken;
            if( stringValue != null )
            {
              items.Add( new ListItem( stringValue.Data, stringValue.Data, selectedIndexes.Contains( i ) ) );
            }
            else
            {
              var hexadecimalValue = valueToken as HexadecimalToken;
              if( hexadecimalValue != null )
              {
                items.Add( new ListItem( hexadecimalValue.Data, hexadecimalValue.Data, selectedIndexes.Contains( i ) ) );
              }
              else
              {
                var arrayValue = valueToken as ArrayToken;
                if( arrayValue != null )
                {
                  // Exactly two tokens are required; a pair with one or three tokens throws rather
                  // than guessing which one is the export value.
                  if( arrayValue.Length != 2 )
                  {
                    throw new InvalidDataException( "Option array must contain 2 tokens in ListBoxFormField or ComboBoxFormField." );
                  }

                  var exportValueToken = arrayValue[ 0 ];
                  string exportValue = string.Empty;
                  var exportValueStringValue = exportValueToken as StringToken;
                  if( exportValueStringValue != null )
                  {
                    exportValue = exportValueStringValue.Data;
                  }
                  else
                  {
                    var exportValueHexaValue = exportValueToken as HexadecimalToken;
                    if( exportValueHexaValue != null )
                    {
                      exportValue = exportValueHexaValue.Data;
                    }
                    else
                    {
                      throw new InvalidDataException( "Export value must be a StringToken or HexadecimalToken for ListItem of ListBoxFormField or ComboBoxFormField." );
                    }
                  }

                  var nameValueToken = arrayValue[ 1 ];
                  string nameValue = string.Empty;
                  var nameValueStringValue = nameValueToken as StringToken;
                  if( nameValueStringValue != null )
                  {
                    nameValue = nameValueStringValue.Data;
                  }
                  else
                  {
                    var nameValueHexaValue = nameValueToken as HexadecimalToken;
                    if( nameValueHexaValue != null )
                    {
                      nameValue = nameValueHexaValue.Data;
                    }
                    else
                    {
                      throw new InvalidDataException( "Name value must be a StringToken or HexadecimalToken for ListItem of ListBoxFormField or ComboBoxFormField." );
                    }
                  }

                  items.Add( new ListItem( nameValue, exportValue, selectedIndexes.Contains( i ) ) );
                }
              }
            }
          }
        }
      }

      return new List<ListItem>( items );
    }

    /// <summary>
    /// Runs the subclass hook first, then marks the field dirty for any kind of collection change,
    /// including Reset.
    /// </summary>
    private void Items_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      this.OnItemsCollectionChange( e );

      this.SetIsDirty( true );
    }
  }
}
