/*
 * Callbacks that receive checkpoints while stream data is read: the declared length compared with
 * the bytes remaining, the position where the data ends, and the count of bytes extracted.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IStreamTokenizerProbe
  {
    // Called when the declared length has been checked against the real
    // amount of bytes available in the token stream.
    void DeclaredLengthChecked( double declaredLength, long bytesRemaining );

    // Called when the token stream position is properly terminated.
    void TerminatorConfirmed( long dataEndPosition );

    // Called when the amount of bytes actually extracted has been determined.
    void StreamDataSized( long byteCount );
  }
}
