/*
 * Chooses how a list of field names selects the fields a signature locks; the implicit values are
 * 0 for All, 1 for Include and 2 for Exclude.
 */
namespace Xceed.PdfLibrary.NET
{
  // - Warning: order matters for backward compatibility.
  // - All: all fields, regardless of FieldNames
  // - Include: all form fields whose field names are given in the FieldNames array.
  // - Exclude: all fields except those whose field names are given in the FieldNames array.
  public enum LockFieldsMethod
  {
    All,
    Include,
    Exclude,
    None
  }
}
