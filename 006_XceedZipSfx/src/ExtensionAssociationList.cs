/*
 * A growable, typed list of ExtensionAssociation objects built on NotifyListBase; each public
 * member casts or forwards to the matching List* helper. Because ExtensionAssociation implements
 * INotifyChanges, NotifyListBase attaches a handler to each inserted item. As a result, a property
 * edit on an item is reported as the list's Changed event, just like additions and removals.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class ExtensionAssociationList : NotifyListBase
  {
    internal ExtensionAssociationList() : base()
    {
    }

    internal ExtensionAssociationList( ExtensionAssociationList template ) : base( template )
    {
    }

    public bool Contains( ExtensionAssociation value )
    {
      return base.ListContains( value );
    }

    public int IndexOf( ExtensionAssociation value )
    {
      return base.ListIndexOf( value );
    }

    /// <summary>
    /// Only a getter is offered. To replace an entry, use RemoveAt and Insert, or edit the item's
    /// properties in place.
    /// </summary>
    public ExtensionAssociation this[int index]
    {
      get
      {
        return ( ExtensionAssociation )base.ListGetItem( index );
      }
    }

    public void RemoveAt( int index )
    {
      base.ListRemoveAt( index );
    }

    public void Insert( int index, ExtensionAssociation value )
    {
      base.ListInsert( index, value );
    }

    public void Remove( ExtensionAssociation value )
    {
      base.ListRemove( value );
    }

    public void Clear()
    {
      base.ListClear();
    }

    public int Add( ExtensionAssociation value )
    {
      return base.ListAdd( value );
    }

    public int Add( string extension, string application, string description )
    {
      // Builds the ExtensionAssociation from the three strings and returns the index that ListAdd
      // reports.
      return base.ListAdd( new ExtensionAssociation( extension, application, description ) );
    }

    public void AddRange( ExtensionAssociation[] values )
    {
      // Elements are added one at a time, so if a later element is rejected by OnValidate, the
      // ones already added stay in the list. A null array throws at the foreach.
      foreach( ExtensionAssociation association in values )
      {
        Add( association );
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

      // Rejects null and any object that is not an ExtensionAssociation.
      if( !( value is ExtensionAssociation ) )
        throw new System.ArgumentException( "Only ExtensionAssociation types can be added to a ExtensionAssociationList.", "value" );
    }
  }
}
