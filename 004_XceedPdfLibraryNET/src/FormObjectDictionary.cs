/*
 * Wraps an entry dictionary that has been checked to describe a form XObject, and reads and writes
 * its BBox and Matrix as lists of doubles through ObjectDictionaryHelper. The wrapper stores only
 * a reference to the dictionary, so setters change the caller's dictionary. They return the
 * wrapper so calls can be chained. The default value, Null, holds no dictionary: IsNull is true
 * for it, and any BBox or Matrix access throws InvalidOperationException. Equality compares
 * dictionary references, not contents.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal readonly struct FormObjectDictionary : IDictionaryObject, IEquatable<FormObjectDictionary>
  {
    /// <summary>
    /// The default struct value, whose Entries is null.
    /// </summary>
    internal static readonly FormObjectDictionary Null = default;

    private FormObjectDictionary( Dictionary<NameToken, IToken> entries )
    {
      Entries = entries;
    }

    public Dictionary<NameToken, IToken> Entries
    {
      get;
    }

    internal bool IsNull => Entries == null;

    internal IList<double> BoundingBox
    {
      get
      {
        return ObjectDictionaryHelper.GetDoubleArrayOrDefault( Values, NameToken.BBox );
      }
      set
      {
        SetBoundingBox( value );
      }
    }

    internal IList<double> Matrix
    {
      get
      {
        return ObjectDictionaryHelper.GetDoubleArrayOrDefault( Values, NameToken.Matrix );
      }
      set
      {
        SetMatrix( value );
      }
    }

    /// <summary>
    /// Every property and setter goes through this, so using Null fails here rather than with a
    /// NullReferenceException.
    /// </summary>
    private Dictionary<NameToken, IToken> Values => Entries ?? throw new InvalidOperationException( @"The FormObjectDictionary targets null entries." );

    public static bool operator ==( FormObjectDictionary obj1, FormObjectDictionary obj2 ) => Equals( obj1, obj2 );

    public static bool operator !=( FormObjectDictionary obj1, FormObjectDictionary obj2 ) => !Equals( obj1, obj2 );

    /// <summary>
    /// Reference comparison: two wrappers over distinct dictionaries with equal contents are
    /// unequal, and two Null values are equal.
    /// </summary>
    public static bool Equals( FormObjectDictionary obj1, FormObjectDictionary obj2 ) => obj1.Entries == obj2.Entries;

    public bool Equals( FormObjectDictionary other ) => Equals( this, other );

    public override bool Equals( object obj ) => obj is FormObjectDictionary other && Equals( this, other );

    /// <summary>
    /// Null hashes to 0, which matches its equality with other Null values.
    /// </summary>
    public override int GetHashCode() => Entries?.GetHashCode() ?? 0;

    internal static bool IsFormObjectDictionary( Dictionary<NameToken, IToken> entries ) => TryCreate( entries, out FormObjectDictionary _ );

    /// <summary>
    /// Builds a fresh dictionary with Type XObject and Subtype Form, so the result always passes
    /// TryCreate.
    /// </summary>
    internal static FormObjectDictionary Create() =>
        new FormObjectDictionary( new Dictionary<NameToken, IToken>
        {
                { NameToken.Type, NameToken.XObject },
                { NameToken.Subtype, NameToken.Form }
        } );

    internal static FormObjectDictionary Create( Dictionary<NameToken, IToken> entries )
    {
      if( !TryCreate( entries, out FormObjectDictionary value ) )
        throw new ArgumentException( "The object is not a form object.", nameof( entries ) );
      return value;
    }

    /// <summary>
    /// Type may be absent but, if present, must be XObject, while Subtype must be present and equal
    /// Form. For example, {Subtype: Form} passes but {Type: Page, Subtype: Form} fails. A null
    /// dictionary throws rather than returning false, and this applies to IsFormObjectDictionary as
    /// well.
    /// </summary>
    internal static bool TryCreate( Dictionary<NameToken, IToken> entries, out FormObjectDictionary value )
    {
      if( entries == null )
        throw new ArgumentNullException( nameof( entries ) );

      value = Null;

      if( ObjectDictionaryHelper.TryGetName( entries, NameToken.Type, out var type ) && !string.Equals( type, NameToken.XObject.Data ) )
        return false;
      if( !ObjectDictionaryHelper.TryGetName( entries, NameToken.Subtype, out var subtype ) || !string.Equals( subtype, NameToken.Form.Data ) )
        return false;

      value = new FormObjectDictionary( entries );
      return true;
    }

    /// <summary>
    /// The returned copy wraps the same dictionary, so the change is visible through every copy of
    /// this wrapper.
    /// </summary>
    internal FormObjectDictionary SetBoundingBox( IList<double> values )
    {
      ObjectDictionaryHelper.SetDoubleArray( Values, NameToken.BBox, values );
      return this;
    }

    internal FormObjectDictionary SetMatrix( IList<double> values )
    {
      ObjectDictionaryHelper.SetDoubleArray( Values, NameToken.Matrix, values );
      return this;
    }
  }
}
