/*
 * Holds the self-extractor's button captions as a fixed-size list of strings addressed by the
 * Buttons enumeration, whose integer value is the position in the list. The default constructor
 * fills the list from DefaultButtonCaptions, and the copy constructor passes the template to
 * NotifyListBase. After that, every read and write goes through NotifyListBase's List* helpers,
 * whose hooks raise Changed.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class ButtonCaptionList : NotifyListBase
  {
    internal ButtonCaptionList() : base()
    {
      // Initialize the default button captions.
      foreach( string buttonCaption in DefaultButtonCaptions )
      {
        // There is no public add on this class, so InternalAdd fills it here. Position i receives
        // the caption for (Buttons)i.
        base.InternalAdd( buttonCaption );
      }
    }

    internal ButtonCaptionList( ButtonCaptionList template ) : base( template )
    {
    }

    public bool Contains( string value )
    {
      return base.ListContains( value );
    }

    public Buttons IndexOf( string value )
    {
      return ( Buttons )base.ListIndexOf( value );
    }

    public string this[Buttons index]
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
        // Blanking keeps all 13 entries in place, so after Clear each Buttons value still indexes
        // an entry, now an empty string.
        this[( Buttons )i] = string.Empty;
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

      // A null value also fails this test, so only real strings, including empty ones, pass.
      if( !( value is string ) )
        throw new System.ArgumentException( "Only string types can be added to a ButtonCaptionList.", "value" );
    }

    /// <summary>
    /// Order matters: the entry at position i is the default caption for (Buttons)i. The '&amp;'
    /// marks the letter used as the keyboard access key.
    /// </summary>
    private static readonly string[] DefaultButtonCaptions = new string[] {
                "&Ok",
                "&Cancel",
                "&Abort",
                "&Skip",
                "Al&ways skip",
                "&Yes",
                "&No",
                "A&ll",
                "N&one",
                "&Continue",
                "&Exit",
                "&Agree",
                "&Refuse"
                };
  }
}
