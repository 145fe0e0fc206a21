/*
 * Declares how the two ends of a range are compared when testing whether a value falls inside it.
 */
using System;
using System.Windows;
namespace Xceed.Wpf.Blendables.Windows.Essentials {
  #region Class/Namespace: Range...RangeEndComparison(idn:ClassNamespaceRange)

  /// <summary>
  /// For a range from 1 to 5, the value 5 is inside under Inclusive and ExclusiveFromInclusiveTo,
  /// and outside under the other two.
  /// </summary>
  public enum RangeEndComparison {
    /// <summary>
    /// Both from and to are considered to be inclusive.
    /// </summary>
    Inclusive,
    /// <summary>
    /// Both from and to are considered to be exclusive.
    /// </summary>
    Exclusive,
    /// <summary>
    /// From is considered inclusive, but To is exclusive.
    /// </summary>
    InclusiveFromExclusiveTo,
    /// <summary>
    /// From is considered exclusive, but To is inclusive.
    /// </summary>
    ExclusiveFromInclusiveTo
  }
  #endregion
}
