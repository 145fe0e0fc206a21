/*
 * Holds one choice entry: the text shown, the value exported for it, and whether it is selected,
 * with a dirty flag that each property setter can set. Changing IsSelected through its setter also
 * raises an internal event, while SetIsSelectedInternal changes it silently. Two items are equal
 * when name, value and selection all match.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
	/// <summary>
	/// Represents a ChoiceFormField list item.
	/// </summary>
	public class ListItem : IEquatable<ListItem>
	{
		/// <summary>
		/// Initializes a new instance of the ListItem class.
		/// </summary>
		/// <param name="name">Text that will be displayed for the item in the list.</param>
		/// <param name="exportValue">Text that will be the value of the item.</param>
		public ListItem(string name, string exportValue = null)
		{
			if (string.IsNullOrEmpty(name))
				throw new InvalidDataException( "Name can not be null or empty for ListItem." );
			m_name = name;
			// A missing export value falls back to the name, so ListItem("Yes") exports Yes.
			m_value = exportValue ?? Name;
		}

		/// <summary>
		/// Initializes a new instance of the ListItem class.
		/// </summary>
		/// <param name="name">Text that will be displayed for the item in the list.</param>
		/// <param name="value">Text that will be the value of the item.</param>
		/// <param name="isSelected">Boolean flag describing if the item is selected or not.</param>
		internal ListItem(string name, string value, bool isSelected) : this(name, value)
		{
			m_isSelected = isSelected;
		}

		/// <summary>
		/// Boolean flag describing if the item is selected or not.
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return m_isSelected;
			}
			set
			{
				// Only a real change updates the flag, raises IsSelectedChanged and marks the item
				// dirty; assigning the same value does nothing.
				if( m_isSelected != value )
				{
					SetIsSelectedInternal( value );
					IsSelectedChanged?.Invoke(this, EventArgs.Empty);
					SetIsDirty(true);
				}
			}
		}

		/// <summary>
		/// Text that will be displayed for the item in the list.
		/// </summary>
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					throw new InvalidDataException( "Name can not be null or empty for ListItem." );
				m_name = value;
				SetIsDirty(true);
			}
		}

		/// <summary>
		/// Text that will be the value of the item.
		/// </summary>
		public string Value
		{
			get
			{
				return m_value;
			}
			set
			{
				// Unlike Name, the value is not checked and may be set to null or empty.
				m_value = value;
				SetIsDirty(true);
			}
		}

		public override string ToString()
		{
			return string.Format("{0}, IsSelected = {1}", Name, IsSelected);
		}

		public bool Equals(ListItem other)
		{
			if (other is null)
				return false;

			return Name == other.Name
				&& Value == other.Value
				&& IsSelected == other.IsSelected;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ListItem);
		}

		/// <summary>
		/// Name cannot be null because the constructor and setter reject it, while Value can be,
		/// hence its null check. The hash changes whenever a property changes, so an item must not
		/// be modified while it is held in a hashed collection.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 17;
			hash = hash * 31 + Name.GetHashCode();
			hash = hash * 31 + (Value == null ? 0 : Value.GetHashCode());
			hash = hash * 31 + IsSelected.GetHashCode();
			return hash;
		}

		public static bool operator ==(ListItem left, ListItem right)
		{
			// The static object.Equals treats two nulls as equal and a single null as unequal
			// before calling the typed Equals.
			return Equals(left, right);
		}

		public static bool operator !=(ListItem left, ListItem right)
		{
			return !Equals(left, right);
		}

		internal event EventHandler<EventArgs> IsSelectedChanged;

		/// <summary>
		/// Sets the selection without raising IsSelectedChanged or touching the dirty flag.
		/// </summary>
		internal void SetIsSelectedInternal( bool isSelected )
		{
			m_isSelected = isSelected;
		}

		internal bool IsDirty()
		{
			return m_isDirty;
		}

		internal void SetIsDirty(bool isDirty)
		{
			m_isDirty = isDirty;
		}

		#region private members

		string m_name;
		bool m_isSelected;
		string m_value;
		private bool m_isDirty;

		#endregion
	}
}
