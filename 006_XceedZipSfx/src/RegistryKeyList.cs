/*
 * A growable, typed list of RegistryKey entries built on NotifyListBase, with each member
 * forwarding to a List* helper. Inserted keys implement INotifyChanges and are watched. Changing a
 * key's name, value name or value therefore raises this list's Changed.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class RegistryKeyList : NotifyListBase
  {
    internal RegistryKeyList() : base()
    {
    }

    internal RegistryKeyList( RegistryKeyList template ) : base( template )
    {
    }

    public bool Contains( RegistryKey value )
    {
      return base.ListContains( value );
    }

    public int IndexOf( RegistryKey value )
    {
      return base.ListIndexOf( value );
    }

    /// <summary>
    /// Read-only access; replace an entry through RemoveAt and Insert, or set its properties.
    /// </summary>
    public RegistryKey this[int index]
    {
      get
      {
        return ( RegistryKey )base.ListGetItem( index );
      }
    }

    public void RemoveAt( int index )
    {
      base.ListRemoveAt( index );
    }

    public void Insert( int index, RegistryKey value )
    {
      base.ListInsert( index, value );
    }

    public void Remove( RegistryKey value )
    {
      base.ListRemove( value );
    }

    public void Clear()
    {
      base.ListClear();
    }

    public int Add( RegistryKey value )
    {
      return base.ListAdd( value );
    }

    public int Add( string keyName, string valueName, object value )
    {
      // The RegistryKey constructor's checks apply, so an empty keyName or a null value throws
      // before anything is added.
      return base.ListAdd( new RegistryKey( keyName, valueName, value ) );
    }

    public void AddRange( RegistryKey[] values )
    {
      // Keys are added one at a time, so a failure part way through keeps the keys already added.
      foreach( RegistryKey item in values )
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

      // Null fails this check as well as any other type.
      if( !( value is RegistryKey ) )
        throw new System.ArgumentException( "Only RegistryKey types can be added to a RegistryKeyList.", "value" );
    }
  }
}
