/*
 * Keeps text as a list of single lines. Add splits its argument at line breaks and stores each
 * line as a separate entry, while every other member that takes a string rejects carriage returns
 * and line feeds. A list made with the default constructor can grow, while one made from a string
 * or string array is fixed-size, and its Clear blanks entries instead of removing them. Changes
 * pass through NotifyListBase, whose hooks raise Changed.
 */
using System;
using System.IO;

namespace Xceed.Zip.Sfx
{
  public class StringList : NotifyListBase
  {
    internal StringList() : base()
    {
    }

    /// <summary>
    /// Builds a fixed-size list whose entry count is the number of lines in value, not one. An
    /// empty string gives zero entries.
    /// </summary>
    internal StringList( string value )
    {
      this.Add( value );
      // This is set only after the lines are added, so IsFixedSize reports false during the adds.
      m_fixedSize = true;
    }

    /// <summary>
    /// Each element may hold several lines, so {"x", "y\nz"} gives three entries: x, y and z.
    /// </summary>
    internal StringList( string[] fixedContents )
    {
      this.AddRange( fixedContents );
      m_fixedSize = true;
    }

    internal StringList( StringList template ) : base( template )
    {
    }

    public bool Contains( string value )
    {
      // Stored entries never contain line breaks, so a search value that does is refused rather
      // than simply not found.
      if( ( value != null ) && ( value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 ) )
        throw new ArgumentException( "The value cannot contain a line feed or carriage return." );

      return base.ListContains( value );
    }

    public int IndexOf( string value )
    {
      if( ( value != null ) && ( value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 ) )
        throw new ArgumentException( "The value cannot contain a line feed or carriage return." );

      return base.ListIndexOf( value );
    }

    public string this[int index]
    {
      get
      {
        return ( string )base.ListGetItem( index );
      }

      set
      {
        // Unlike Add, the indexer does not split its value, so a value with line breaks is
        // refused.
        if( ( value != null ) && ( value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 ) )
          throw new ArgumentException( "The value cannot contain a line feed or carriage return." );

        base.ListSetItem( index, value );
      }
    }

    public void RemoveAt( int index )
    {
      base.ListRemoveAt( index );
    }

    public void Insert( int index, string value )
    {
      // Insert places exactly one entry, so a value with line breaks is refused instead of being
      // split.
      if( ( value != null ) && ( value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 ) )
        throw new ArgumentException( "The value cannot contain a line feed or carriage return." );

      base.ListInsert( index, value );
    }

    public void Remove( string value )
    {
      if( ( value != null ) && ( value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 ) )
        throw new ArgumentException( "The value cannot contain a line feed or carriage return." );

      base.ListRemove( value );
    }

    public void Clear()
    {
      // This method can only falls back to this.Clear() and call the indexer this[]
      // since the StringList can either be a fixed size or not. If the size of the 
      // list is fixed, we cannot call ListClear() on it...
      if( this.IsFixedSize )
      {
        // For a fixed list built from "a\nb", this leaves two empty entries.
        for( int i = 0; i < base.Count; i++ )
        {
          this[i] = string.Empty;
        }
      }
      else
      {
        base.ListClear();
      }
    }

    public int Add( string value )
    {
      int index = -1;

      // StringReader throws ArgumentNullException for a null value, so null cannot be added this
      // way.
      using( StringReader reader = new StringReader( value ) )
      {
        string line = null;

        // ReadLine treats \r\n, \n and \r as breaks and drops them, and a trailing break adds no
        // empty entry. For example, "a\r\nb\n" adds "a" and "b", while "a\n\nb" adds "a", "" and
        // "b".
        while( ( line = reader.ReadLine() ) != null )
        {
          int addIndex = base.ListAdd( line );
          // Only the first line's index is kept, so the result points at the start of the added
          // block. It is -1 when value is empty and nothing is added.
          if( index == -1 )
            index = addIndex;
        }
      }

      return index;
    }

    public void AddRange( string[] values )
    {
      // Each element is split by Add, so the number of entries added can exceed values.Length.
      foreach( string item in values )
      {
        Add( item );
      }
    }

    public override bool IsFixedSize
    {
      get
      {
        return m_fixedSize;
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

      // A null value also fails this test, so only real strings pass.
      if( !( value is string ) )
        throw new System.ArgumentException( "Only string types can be added to a StringList.", "value" );
    }

    /// <summary>
    /// Set only by the string and string[] constructors; nothing shown here resets it.
    /// </summary>
    private bool m_fixedSize = false;
  }
}
