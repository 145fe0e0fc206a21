/*
 * A growable, typed list of FileCopy entries built on NotifyListBase; each member forwards to a
 * List* helper and casts the result. Since FileCopy implements INotifyChanges, each inserted entry
 * is watched. An edit to its source or destination name therefore also raises the list's Changed.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class FileCopyList : NotifyListBase
  {
    internal FileCopyList() : base()
    {
    }

    internal FileCopyList( FileCopyList template ) : base( template )
    {
    }

    public bool Contains( FileCopy value )
    {
      return base.ListContains( value );
    }

    public int IndexOf( FileCopy value )
    {
      return base.ListIndexOf( value );
    }

    /// <summary>
    /// This is read-only access; replace an entry with RemoveAt plus Insert, or change its
    /// properties directly.
    /// </summary>
    public FileCopy this[int index]
    {
      get
      {
        return ( FileCopy )base.ListGetItem( index );
      }
    }

    public void RemoveAt( int index )
    {
      base.ListRemoveAt( index );
    }

    public void Insert( int index, FileCopy value )
    {
      base.ListInsert( index, value );
    }

    public void Remove( FileCopy value )
    {
      base.ListRemove( value );
    }

    public void Clear()
    {
      base.ListClear();
    }

    public int Add( FileCopy value )
    {
      return base.ListAdd( value );
    }

    public int Add( string sourceFileName, string destinationFileName )
    {
      // Creates the FileCopy from the two names and returns the index that ListAdd reports.
      return base.ListAdd( new FileCopy( sourceFileName, destinationFileName ) );
    }

    public void AddRange( FileCopy[] values )
    {
      // Each element is added separately, so a rejected element part way through leaves the
      // earlier ones added. A null array throws at the foreach.
      foreach( FileCopy item in values )
      {
        Add( item );
      }
    }

    public override bool IsFixedSize
    {
      get
      {
        return false;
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

      // Null fails this test as well as any non-FileCopy object.
      if( !( value is FileCopy ) )
        throw new System.ArgumentException( "Only FileCopy types can be added to a FileCopyList.", "value" );
    }
  }
}
