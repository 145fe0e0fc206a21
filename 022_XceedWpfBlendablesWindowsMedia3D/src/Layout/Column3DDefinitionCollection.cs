/*
 * Keeps the column definitions of one GridLayout3D in a list and exposes them through both the
 * generic and non-generic list interfaces. Both Add methods, both Insert methods and both indexer
 * setters stamp the owning layout onto the definition, which Definition3DBase allows only once, so
 * adding a definition that already has an owner throws. The remaining members forward to the
 * list, and the non-generic ones cast their argument to Column3DDefinition first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
	public class Column3DDefinitionCollection : IList<Column3DDefinition>, IList
	{
		private readonly List<Column3DDefinition> _definitions;
		/// <summary>
		/// Layout given at construction and assigned to definitions on Add; it is the layout that
		/// Definition3DBase notifies when a definition's properties change.
		/// </summary>
		private readonly GridLayout3D _ownerLayout;

		internal Column3DDefinitionCollection( GridLayout3D grid3d )
		{
			this._ownerLayout = grid3d;
			this._definitions = new List<Column3DDefinition>();
		}

		private Column3DDefinitionCollection()
		{
		}

		#region IList<Column3DDefinition> Specific Members

		public int IndexOf( Column3DDefinition item )
		{
			return _definitions.IndexOf( item );
		}

		public void Insert( int index, Column3DDefinition item )
		{
			item.OwnerLayout = _ownerLayout;
			_definitions.Insert( index, item );
		}

		public void RemoveAt( int index )
		{
			_definitions.RemoveAt( index );
		}

		public Column3DDefinition this[ int index ]
		{
			get
			{
				return _definitions[ index ];
			}
			set
			{
				value.OwnerLayout = _ownerLayout;
				_definitions[ index ] = value;
			}
		}

		/// <summary>
		/// The owner is set before the item is stored, so a definition that already belongs to a
		/// layout throws and never enters the list.
		/// </summary>
		public void Add( Column3DDefinition item )
		{
			item.OwnerLayout = _ownerLayout;

			_definitions.Add( item );
		}

		public void Clear()
		{
			_definitions.Clear();
		}

		public bool Contains( Column3DDefinition item )
		{
			return _definitions.Contains( item );
		}

		public void CopyTo( Column3DDefinition[] array, int arrayIndex )
		{
			_definitions.CopyTo( array, arrayIndex );
		}

		public int Count
		{
			get
			{
				return this._definitions.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public bool Remove( Column3DDefinition item )
		{
			return _definitions.Remove( item );
		}

		public IEnumerator<Column3DDefinition> GetEnumerator()
		{
			return _definitions.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ( ( IEnumerable ) _definitions ).GetEnumerator();
		}

		#endregion

		#region IList implementation

		/// <summary>
		/// Rejects null with ArgumentNullException and other types with ArgumentException through
		/// ValidateValue, then returns the index of the new item, which is Count - 1 after the
		/// append.
		/// </summary>
		public int Add( object value )
		{
			Column3DDefinition def = Definition3DBase.ValidateValue<Column3DDefinition>( value );

			def.OwnerLayout = this._ownerLayout;
			_definitions.Add( def );
			return ( _definitions.Count - 1 );
		}

		/// <summary>
		/// These non-generic members cast directly, so a value of another type throws
		/// InvalidCastException, while Contains, IndexOf and Remove pass null on to the list.
		/// </summary>
		public bool Contains( object value )
		{
			return _definitions.Contains( ( Column3DDefinition ) value );
		}

		public int IndexOf( object value )
		{
			return _definitions.IndexOf( ( Column3DDefinition ) value );
		}

		public void Insert( int index, object value )
		{
			this.Insert( index, ( Column3DDefinition )value );
		}

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		public void Remove( object value )
		{
			_definitions.Remove( ( Column3DDefinition ) value );
		}

		object IList.this[ int index ]
		{
			get
			{
				return _definitions[ index ];
			}
			set
			{
				this[ index ] = ( Column3DDefinition )value;
			}
		}

		#endregion

		#region ICollection Members

		public void CopyTo( Array array, int index )
		{
			int j = index;
			for( int i = 0; i < _definitions.Count; i++, j++ )
			{
				array.SetValue( _definitions[ i ], j );
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The collection itself serves as the lock object; no member shown here takes that lock.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		#endregion

	}
}
