/*
 * Represents the TJ instruction, an array mixing strings with number adjustments, as in [ (Hello)
 * -120 (PDF!) ] TJ. Parsing folds each run of numbers into one offset carried by the string that
 * follows it. The result is a read-only list of TextStringObject entries, each pairing optional
 * codes with an optional preceding offset. ToString walks that list and writes each entry's offset
 * and then its codes back into a bracketed array.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class ShowTextWithPositioningOperator : PageContentOperator
  {
    // Methods
    internal ShowTextWithPositioningOperator( System.Collections.Generic.IList<IToken> parameters )
    {
      if( parameters == null )
        throw new System.ArgumentNullException( "parameters" );

      if( ( parameters.Count != 1 ) || !( parameters[ 0 ] is ArrayToken ) )
        throw new System.ArgumentException( "A TJ ShowTextWithPositioningOperator must have 1 array parameter, ex : [ (Hello) -120 (PDF!) ] TJ.", "parameters" );

      ArrayToken arrayToken = ( ArrayToken )parameters[ 0 ];

      System.Collections.Generic.List<TextStringObject> stringObjects = new System.Collections.Generic.List<TextStringObject>();
      // Null means no number has been seen since the last string, which keeps "no offset" distinct
      // from an offset of zero.
      double? offset = null;
      foreach( IToken token in arrayToken.Data )
      {
        NumberToken numberToken = token as NumberToken;
        if( numberToken != null )
        {
          // Consecutive numbers are summed, so [ -10 -20 (A) ] gives a single entry for A with
          // offset -30.
          offset = offset.GetValueOrDefault( 0 ) + numberToken.Data;
          continue;
        }

        StringToken stringToken = token as StringToken;
        if( stringToken != null )
        {
          FontCharacterCodes characterCodes = new FontCharacterCodes( stringToken );
          stringObjects.Add( new TextStringObject( characterCodes, offset ) );
          // The offset is cleared once attached, so each number affects only the next string.
          offset = null;
          continue;
        }

        HexadecimalToken hexadecimalToken = token as HexadecimalToken;
        if( hexadecimalToken != null )
        {
          FontCharacterCodes characterCodes = new FontCharacterCodes( hexadecimalToken );
          stringObjects.Add( new TextStringObject( characterCodes, offset ) );
          offset = null;
          continue;
        }

        // Any other token, including a nested array or a name, stops parsing.
        throw new System.NotSupportedException( "Unexpected token type." );
      }

      // A trailing number, as in [ (A) 50 ], or an array with no strings adds a final entry
      // holding just the offset.
      if( offset.HasValue || ( stringObjects.Count <= 0 ) )
        stringObjects.Add( new TextStringObject( offset ) );

      this.TextStrings = new System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject>( stringObjects );
    }

    internal ShowTextWithPositioningOperator( System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject> textStrings )
    {
      if( textStrings == null )
        throw new System.ArgumentNullException( "textStrings" );

      this.TextStrings = textStrings;
    }

    internal System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject> TextStrings
    {
      get;
    }

    public override string ToString()
    {
      System.Text.StringBuilder builder = new System.Text.StringBuilder( "[" );
      System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject> textStrings = this.TextStrings;

      if( textStrings.Count > 0 )
      {
        bool isFirstParameter = true;
        foreach( TextStringObject textString in textStrings )
        {
          // An entry's offset is written before its codes, matching how parsing attached each
          // number to the following string. The Hello example gives the Hello codes, then -120,
          // then the PDF! codes.
          if( textString.Offset != null )
          {
            if( !isFirstParameter )
              builder.Append( ' ' );
            else
              isFirstParameter = false;

            // Offsets use the invariant culture, so the decimal separator is always a dot.
            builder.Append( textString.Offset.Value.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
          }

          if( !textString.CharacterCodes.IsEmpty )
          {
            if( !isFirstParameter )
              builder.Append( ' ' );
            else
              isFirstParameter = false;

            builder.Append( textString.CharacterCodes.ToString() );
          }
        }
      }

      builder.Append( ']' );
      builder.Append( ' ' );
      builder.Append( "TJ" );

      return builder.ToString();
    }

    internal static ShowTextWithPositioningOperator Create( params TextStringObject[] args )
    {
      // ReadOnlyCollection wraps the array without copying it, so later changes to the array show
      // through.
      return new ShowTextWithPositioningOperator( new System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject>( args ) );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitShowTextWithPositioningOperator( this );
    }
  }
}
