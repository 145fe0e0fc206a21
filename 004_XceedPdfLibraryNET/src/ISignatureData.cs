/*
 * Signature metadata and its effect: LockFields is read according to LockFieldsMethod,
 * DocumentPermissions sets which later changes are allowed, and Date is nullable.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public interface ISignatureData
  {
    string Author { get; }
    string ContactInfo { get; }
    DateTime? Date { get; }
    DocumentSignaturePermissions DocumentPermissions { get; }
    bool IsCertified { get; }
    string[] LockFields { get; }
    LockFieldsMethod LockFieldsMethod { get; }
    string PhysicalLocation { get; }
    string Reason { get; }
  }
}
