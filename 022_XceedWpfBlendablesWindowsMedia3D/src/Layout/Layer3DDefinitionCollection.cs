/*
 * Holds the layer definitions of one GridLayout3D in a list and exposes that list through both the
 * generic and non-generic list interfaces. Items added through either Add or Insert overload or
 * an indexer setter are given the owning grid as their OwnerLayout, which ties them to that layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

// ReSharper disable CheckNamespace
namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
	public class Layer3DDefinitionCollection : IList<Layer3DDefinition>, IList
	{
		private readonly List<Layer3DDefinition> _definitions;
		/// <summary>
		/// The grid passed in by GridLayout3D.Layer3DDefinitions, set once in the constructor.
		/// </summary>
		private readonly GridLayout3D OwnerLayout = null;

		internal Layer3DDefinitionCollection( GridLayout3D grid3d )
		{
			OwnerLayout = grid3d;
			_definitions = new List<Layer3DDefinition>();
		}

		Layer3DDefinitionCollection()
		{
		}

		#region IList<Layer3DDefinition> Members

		public int IndexOf( Layer3DDefinition item )
		{
			return _definitions.IndexOf( item );
		}

		public void Insert( int index, Layer3DDefinition item )
		{
			item.OwnerLayout = OwnerLayout;
			_definitions.Insert( index, item );
		}

		public void RemoveAt( int index )
		{
			_definitions.RemoveAt( index );
		}

		public Layer3DDefinition this[ int index ]
		{
			get
			{
				return _definitions[ index ];
			}
			set
			{
				value.OwnerLayout = OwnerLayout;
				_definitions[ index ] = value;
			}
		}

		#endregion

		#region ICollection<Layer3DDefinition> Members

		/// <summary>
		/// Links the definition to the owning grid before storing it.
		/// </summary>
		public void Add( Layer3DDefinition item )
		{
			item.OwnerLayout = OwnerLayout;
			_definitions.Add( item );
		}

		public void Clear()
		{
			_definitions.Clear();
		}

		public bool Contains( Layer3DDefinition item )
		{
			return _definitions.Contains( item );
		}

		public void CopyTo( Layer3DDefinition[] array, int arrayIndex )
		{
			_definitions.CopyTo( array, arrayIndex );
		}

		public int Count
		{
			get { return _definitions.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove( Layer3DDefinition item )
		{
			return _definitions.Remove( item );
		}

		#endregion

		#region IEnumerable<Layer3DDefinition> Members

		public IEnumerator<Layer3DDefinition> GetEnumerator()
		{
			return _definitions.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)_definitions).GetEnumerator();
		}

		#endregion

		#region IList Members

		/// <summary>
		/// Non-generic entry point: ValidateValue turns the object into a Layer3DDefinition, which
		/// is appended and linked to the owner. The return value is its new index, Count - 1, as
		/// IList.Add expects.
		/// </summary>
		public int Add( object value )
		{
			Layer3DDefinition fixedValue = Definition3DBase.ValidateValue<Layer3DDefinition>( value );
			fixedValue.OwnerLayout = OwnerLayout;
			_definitions.Add( fixedValue );
			return _definitions.Count - 1;
		}

		/// <summary>
		/// The non-generic members cast directly, so a value of another type throws
		/// InvalidCastException.
		/// </summary>
		public bool Contains( object value )
		{
			return _definitions.Contains( (Layer3DDefinition)value );
		}

		public int IndexOf( object value )
		{
			return _definitions.IndexOf( (Layer3DDefinition)value );
		}

		public void Insert( int index, object value )
		{
			this.Insert( index, ( Layer3DDefinition )value );
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public void Remove( object value )
		{
			_definitions.Remove( (Layer3DDefinition)value );
		}

		object IList.this[ int index ]
		{
			get
			{
				return _definitions[ index ];
			}
			set
			{
				this[ index ] = ( Layer3DDefinition )value;
			}
		}

		#endregion

		#region ICollection Members

		public void CopyTo( Array array, int index )
		{
			int i = index;
			for( int j = 0; j < _definitions.Count; j++ )
			{
				array.SetValue( _definitions[ j ], i );
				i++;
			}
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Returns the collection itself as the lock object; IsSynchronized is false, so callers
		/// must lock on it themselves.
		/// </summary>
		public object SyncRoot
		{
			get { return this; }
		}

		#endregion
	}
}
