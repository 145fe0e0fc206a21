/*
 * Names a pattern entry together with the tokens that describe it, both required at construction.
 * The tokens are copied into a read-only list, so equality and hashing work on a snapshot. Two
 * patterns are equal when the names match and the tokens match element by element in order.
 */
namespace Xceed.PdfLibrary.NET;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents a pattern
/// </summary>
internal sealed class PatternPaint : Paint
{
  #region Constructors

  internal PatternPaint(string patternName, IList<IToken> tokens)
  {
    this.PatternName = patternName ?? throw new ArgumentNullException(nameof(patternName)); 

    // ToList makes a copy, so later changes to the caller's list do not reach this paint.
    this.Tokens = tokens?.ToList().AsReadOnly() ?? throw new ArgumentNullException(nameof(tokens));
  }

  #endregion

  #region Public Properties

  /// <summary>
  /// Tokens that for this pattern (Tiling and Shading)
  /// </summary>
  internal IList<IToken> Tokens { get; }

  /// <summary>
  /// Name of the pattern entry in the page's resource dictionary
  /// </summary>
  internal string PatternName { get; }

  #endregion

  #region Public Methods

  public override bool Equals(Paint other)
  {
    //reference testing
    if (ReferenceEquals(other, this))
      return true;

    var otherPatternPaint = other as PatternPaint;
    // SequenceEqual compares tokens pairwise with their own Equals, so order and count both
    // matter.
    return otherPatternPaint != null && this.PatternName == otherPatternPaint.PatternName && Tokens.SequenceEqual(otherPatternPaint.Tokens);
  }

  public override int GetHashCode()
  {
    // Uses the 17/31 combining scheme; with no tokens the result is 17 * 31 + the name's hash,
    // that is 527 + that hash.
    int returnValue = 17;

    returnValue = returnValue * 31 + this.PatternName.GetHashCode();

    // Each token is folded in order, matching the ordered comparison in Equals.
    foreach (var token in this.Tokens)
      returnValue = returnValue * 31 + token.GetHashCode();

    return returnValue;
  }
  #endregion
}
