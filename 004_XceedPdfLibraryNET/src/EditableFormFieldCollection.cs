/*
 * Keeps a list of form fields that callers may add to, remove from or clear. Each change raises
 * CollectionChanged once the base collection has been updated. A field without a name receives a
 * generated one, based on the collection's count, before it is stored. The list constructor fills
 * the collection the same way, but through AddCore and without raising the event.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents a collection of editable form fields.
  /// </summary>
  /// <typeparam name="T">The type of form fields stored in the collection.</typeparam>
  public class EditableFormFieldCollection<T> : FormFieldCollection<T>
        where T : FormField
  {
    /// <summary>
    /// A generated name is this prefix followed by the current count plus one.
    /// </summary>
    internal const string DefaultNamePrefix = "TempFormField_";

    /// <summary>
    /// Creates an instace of the <see cref="EditableFormFieldCollection{FormField}"/> class.
    /// </summary>
    internal EditableFormFieldCollection()
        : base( new List<T>() )
    {
    }

    /// <summary>
    /// Creates an instace of the <see cref="EditableFormFieldCollection{FormField}"/> class.
    /// </summary>
    /// <param name="formFields">the form fields collection that will be used to initialize the collection.</param>
    /// <exception cref="System.IO.InvalidDataException">thrown when the <paramref name="formFields"/> is null.</exception>
    internal EditableFormFieldCollection( IList<T> formFields )
        : base( new List<T>() )
    {
      // A null list is refused, while an empty list gives an empty collection.
      if ( formFields == null )
        throw new InvalidDataException( "The Collection must contains items." );

      foreach ( var formField in formFields )
      {
        this.EnsureName( formField );
        this.AddCore( formField );
      }
    }

    /// <summary>
    /// Occurs when the collection raises a collection changed event.
    /// </summary>
    internal event EventHandler<EventArgs> CollectionChanged;

    /// <summary>
    /// Adds a item of type <typeparamref name="T"/> to the collection.
    /// </summary>
    /// <param name="formField">The form field to add.</param>
    public void Add( T formField )
    {
      if ( formField == null )
        throw new InvalidOperationException( "Can't add a null formField." );

      this.EnsureName( formField );

      this.AddInternal( formField );

      // The event is raised after the field is stored, so handlers already see it in the
      // collection.
      EventHandler<EventArgs> handler = this.CollectionChanged;
      handler?.Invoke( this, EventArgs.Empty );
    }

    /// <summary>
    /// Removes a item of type <typeparamref name="T"/> from the collection.
    /// </summary>
    /// <param name="formField">The form field to remove.</param>
    /// <returns>Returns if the form field as successfully removed of not.</returns>
    public bool Remove( T formField )
    {
      if ( formField == null )
        return false;

      // The event is raised whether or not the field was found and removed.
      bool result = this.RemoveInternal( formField );

      EventHandler<EventArgs> handler = this.CollectionChanged;
      if ( handler != null )
      {
        handler( this, EventArgs.Empty );
      }
      return result;
    }

    /// <summary>
    /// Removes an item of type <typeparamref name="T"/> from the collection at the specified index.
    /// </summary>
    /// <param name="index">Index of the item to remove.</param>
    public void RemoveAt( int index )
    {
      // The index is checked here so that an out-of-range value fails with a message stating the
      // current count. The field is then removed through Remove, which raises the event once.
      if ( index < 0 || index >= this.Count )
        throw new ArgumentOutOfRangeException( string.Format( "Removing a FormField can only be done between index 0 and the FormField.Count - 1, and formField count is currently {0}.", this.Count ) );

      this.Remove( this[ index ] );
    }

    /// <summary>
    /// Removes all form fields from the collection.
    /// </summary>
    public void Clear()
    {
      this.ClearInternal();

      EventHandler<EventArgs> handler = this.CollectionChanged;
      handler?.Invoke( this, EventArgs.Empty );
    }

    private void EnsureName( FormField formField )
    {
      // If formfield Name is null, generate one
      if ( string.IsNullOrEmpty( formField.Name ) )
        formField.SetNameInternal( $"{DefaultNamePrefix}{this.Count + 1}" );
    }
  }
}
