/*
 * Consumes one end-of-line marker at the position and returns the shared EndOfLineToken instance,
 * or null when no marker is found.
 */
namespace Xceed.PdfLibrary.NET
{
    internal static class EndOfLineTokenizer
    {
        internal static EndOfLineToken GetNextToken(byte[] inputBytes, ref long inputBytesPosition)
        {
            if (!ScannerHelper.ConsumeEndOfLineMarker(inputBytes, ref inputBytesPosition))
                return null;

            return EndOfLineToken.Token;
        }
    }
}
