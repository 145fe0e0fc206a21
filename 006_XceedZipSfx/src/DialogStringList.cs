/*
 * Holds the self-extractor's window texts, such as its title and progress label, as a fixed-size
 * list of strings addressed by the DialogStrings enumeration. The default constructor loads the
 * three defaults in order. Reads and writes pass through NotifyListBase, whose hooks raise
 * Changed.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class DialogStringList : NotifyListBase
  {
    internal DialogStringList() : base()
    {
      // Initialize the default dialog strings
      foreach( string dialogString in DefaultDialogStrings )
      {
        // Position i receives the default text for (DialogStrings)i.
        base.InternalAdd( dialogString );
      }
    }

    internal DialogStringList( DialogStringList template ) : base( template )
    {
    }

    public bool Contains( string value )
    {
      return base.ListContains( value );
    }

    public DialogStrings IndexOf( string value )
    {
      return ( DialogStrings )base.ListIndexOf( value );
    }

    public string this[DialogStrings index]
    {
      get
      {
        return ( string )base.ListGetItem( ( int )index );
      }

      set
      {
        base.ListSetItem( ( int )index, value );
      }
    }

    public void Clear()
    {
      // Fixed-size list ; only call the indexer this[] to reset the contents of the list.
      for( int i = 0; i < base.Count; i++ )
      {
        // All three entries stay; each becomes an empty string, so the list keeps its size.
        this[( DialogStrings )i] = string.Empty;
      }
    }

    public override bool IsFixedSize
    {
      get
      {
        return true;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    protected override void OnValidate( object value )
    {
      base.OnValidate( value );

      if( !( value is string ) )
        throw new System.ArgumentException( "Only string types can be added to a DialogStringList.", "value" );
    }

    /// <summary>
    /// Order matters: the text at position i belongs to (DialogStrings)i.
    /// </summary>
    private static readonly string[] DefaultDialogStrings = new string[] {
                "Overall progress:",
                "The Xceed Zip Self-Extractor",
                "Current destination folder:"
                };
  }
}
