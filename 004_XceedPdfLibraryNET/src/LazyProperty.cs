/*
 * Holds a value that the given function loads on first access. The setter reads the current value
 * for comparison, so a first set also runs the loader. After a differing value is set the loader
 * is never called again, and HasChanged reports whether such a set happened.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  // This class is introduced to be able to load value on first access rather than loading input at scan time.
  internal class LazyProperty<T>
  {
    private readonly Lazy<T> m_lazy;
    private T m_value;

    /// <summary>
    /// True once m_value came from the loader, and false while only a set value is held.
    /// </summary>
    private bool m_IsLoaded;
    private bool m_isDirty;

    internal LazyProperty( Func<T> loader )
    {
      m_lazy = new Lazy<T>( loader );
    }

    // Trying to hide implementation details
    // (Customer can only set value, and get value, they don't care if it comes from loader, or if it's something it set)
    internal T Value
    {
      get
      {
        if( !m_IsLoaded && !m_isDirty )// If value is update, we shouldn't call loader. On top of having performance impact, it could lead to a throw Exception if source have been disposed.
        {
          m_value = m_lazy.Value;
          m_IsLoaded = true;
        }

        return m_value;
      }

      set
      {
        // Example: if the loader returns 5, setting 5 leaves HasChanged false, while setting 6
        // makes it true, and setting 5 back afterwards keeps it true.
        if( !EqualityComparer<T>.Default.Equals( value, this.Value ) )
        {
          m_value = value;
          m_isDirty = true;
        }
      }
    }

    internal bool HasChanged()
    {
      return m_isDirty;
    }
  }
}
