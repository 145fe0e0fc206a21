/*
 * Holds the fill and stroke alpha of a PDF graphics state dictionary, together with its raw
 * entries. One constructor takes the two alphas, validates them with GraphicsState.ValidateAlpha
 * and builds the entries from them. The other copies parsed entries and replaces any numeric alpha
 * with its clamped value. Equality compares both alphas and every entry. The hash uses only the
 * alphas and the entry count, which equal instances always share.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents a dictionary object as described in PDF Reference 1.7 section 4.3.4 Table 7.2.
  /// </summary>
  internal sealed class ExternalGraphicsState : IEquatable<ExternalGraphicsState>
  {
    #region Constructors

    internal ExternalGraphicsState( double? fillAlpha, double? strokeAlpha )
    {
      if ( fillAlpha.HasValue )
        GraphicsState.ValidateAlpha( fillAlpha.Value );

      if ( strokeAlpha.HasValue )
        GraphicsState.ValidateAlpha( strokeAlpha.Value );

      this.FillAlpha = fillAlpha;
      this.StrokeAlpha = strokeAlpha;
      this.Entries = CreateEntries( fillAlpha, strokeAlpha );
    }

    internal ExternalGraphicsState( IDictionary<NameToken, IToken> entries )
    {
      // The entries are copied into a new dictionary, so the clamped values written below do not
      // change the caller's dictionary. A null argument gives an empty dictionary.
      this.Entries = entries != null ? new Dictionary<NameToken, IToken>( entries ) : new Dictionary<NameToken, IToken>();

      // Only a NumberToken is read. Any other token under this key stays in Entries unchanged, and
      // FillAlpha stays null.
      if ( this.Entries.TryGetValue( NameToken.FillAlpha, out IToken fillToken )
          && fillToken is NumberToken ca )
      {
        double clamped = ClampAlpha( ca.Data );
        this.FillAlpha = clamped;
        // Writing the clamped value back keeps Entries consistent with FillAlpha, and Equals
        // compares both.
        this.Entries[ NameToken.FillAlpha ] = new NumberToken( clamped );
      }

      if ( this.Entries.TryGetValue( NameToken.StrokeAlpha, out IToken strokeToken )
          && strokeToken is NumberToken cas )
      {
        // Same handling as the fill alpha: only a NumberToken sets StrokeAlpha, and its clamped
        // value replaces the stored token.
        double clamped = ClampAlpha( cas.Data );
        this.StrokeAlpha = clamped;
        this.Entries[ NameToken.StrokeAlpha ] = new NumberToken( clamped );
      }
    }
    #endregion Constructors

    #region Properties

    internal IDictionary<NameToken, IToken> Entries { get; }

    /// <summary>
    /// Gets the value of pdf /ca fill alpha.
    /// </summary>
    internal double? FillAlpha { get; }

    /// <summary>
    /// Gets the value of pdf /CA stroke alpha.
    /// </summary>
    internal double? StrokeAlpha { get; }

    #endregion Properties

    #region Methods

    public bool Equals( ExternalGraphicsState other )
    {
      if ( other == null )
        return false;

      return Nullable.Equals( this.FillAlpha, other.FillAlpha )
          && Nullable.Equals( this.StrokeAlpha, other.StrokeAlpha )
          && AreEntriesEqual( this.Entries, other.Entries );
    }

    public override bool Equals( object obj )
    {
      return this.Equals( obj as ExternalGraphicsState );
    }

    public override int GetHashCode()
    {
      unchecked
      {
        int hash = 17;
        hash = hash * 31 + this.FillAlpha.GetHashCode();
        hash = hash * 31 + this.StrokeAlpha.GetHashCode();
        hash = hash * 31 + this.Entries.Count.GetHashCode();
        return hash;
      }
    }

    internal static double ClampAlpha( double value )
    {
      // NaN and infinities throw instead of being passed to MathUtils.Clamp with bounds 0 and 1.
      if ( double.IsNaN( value ) || double.IsInfinity( value ) )
        throw new ArgumentException( "Opacity must be finite.", "value" );

      return MathUtils.Clamp( value, 0d, 1d );
    }

    private static IDictionary<NameToken, IToken> CreateEntries( double? fillAlpha, double? strokeAlpha )
    {
      var entries = new Dictionary<NameToken, IToken>();

      if ( fillAlpha.HasValue )
        entries.Add( NameToken.FillAlpha, new NumberToken( fillAlpha.Value ) );

      if ( strokeAlpha.HasValue )
        entries.Add( NameToken.StrokeAlpha, new NumberToken( strokeAlpha.Value ) );

      return entries;
    }

    private static bool AreEntriesEqual( IDictionary<NameToken, IToken> x, IDictionary<NameToken, IToken> y )
    {
      // A count mismatch is rejected first. With equal counts, finding every key of x in y means
      // both hold the same key set.
      if ( x.Count != y.Count )
        return false;

      foreach ( KeyValuePair<NameToken, IToken> kvp in x )
      {
        if ( !y.TryGetValue( kvp.Key, out IToken otherValue ) )
          return false;

        // Values are compared with object.Equals, so the result follows how the token types define
        // equality.
        if ( !object.Equals( kvp.Value, otherValue ) )
          return false;
      }

      return true;
    }

    #endregion Methods
  }
}
