/*
 * A growable, typed list of ProgramGroupItem entries built on NotifyListBase, where each member
 * forwards to a List* helper. Inserted items implement INotifyChanges and are watched, so editing
 * an item raises this list's Changed, which a ProgramGroup in turn relays as its own.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class ProgramGroupItemList : NotifyListBase
  {
    internal ProgramGroupItemList() : base()
    {
    }

    internal ProgramGroupItemList( ProgramGroupItemList template ) : base( template )
    {
    }

    public bool Contains( ProgramGroupItem value )
    {
      return base.ListContains( value );
    }

    public int IndexOf( ProgramGroupItem value )
    {
      return base.ListIndexOf( value );
    }

    /// <summary>
    /// There is only a getter. Swap an entry with RemoveAt and Insert, or edit the item's
    /// properties.
    /// </summary>
    public ProgramGroupItem this[int index]
    {
      get
      {
        return ( ProgramGroupItem )base.ListGetItem( index );
      }
    }

    public void RemoveAt( int index )
    {
      base.ListRemoveAt( index );
    }

    public void Insert( int index, ProgramGroupItem value )
    {
      base.ListInsert( index, value );
    }

    public void Remove( ProgramGroupItem value )
    {
      base.ListRemove( value );
    }

    public void Clear()
    {
      base.ListClear();
    }

    public int Add( ProgramGroupItem value )
    {
      return base.ListAdd( value );
    }

    public int Add( string description, string fileToOpen )
    {
      // Creates the item from the description and file name and returns the index that ListAdd
      // reports.
      return base.ListAdd( new ProgramGroupItem( description, fileToOpen ) );
    }

    public void AddRange( ProgramGroupItem[] values )
    {
      // Items are added one by one, so a rejected element leaves the earlier ones in place. A null
      // array throws at the foreach.
      foreach( ProgramGroupItem item in values )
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

      // Both null and objects of any other type fail this check.
      if( !( value is ProgramGroupItem ) )
        throw new System.ArgumentException( "Only ProgramGroupItem types can be added to a ProgramGroupItemList.", "value" );
    }
  }
}
