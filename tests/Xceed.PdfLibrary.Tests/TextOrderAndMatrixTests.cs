using Xceed.PdfLibrary.NET;
using Xunit;

public class TextOrderAndMatrixTests
{
  [Fact]
  public void ArabicIndicNumberKeepsItsDigitOrder()
  {
    // Logical "سلام ١٢٣": the letters are drawn right to left, the number still reads 1, 2, 3.
    Assert.Equal( "١٢٣ مالس", Bidi.LogicalToVisualForExtraction( "سلام ١٢٣" ) );
  }

  [Fact]
  public void DecomposedMatrixCombinesBackToTheOriginal()
  {
    // Scale 2 by 1, then rotate 90 degrees.
    var matrix = new Matrix( 2, 1, 0, 0, 0, 0 ).Multiply( Matrix.Rotate( 90 ) ).Multiply( Matrix.Translate( 10, 20 ) );
    matrix.Decompose( out Matrix scale, out Matrix shear, out Matrix translation, out Matrix rotation );
    Assert.True( Matrix.AreClose( matrix, Matrix.Combine( scale, shear, translation, rotation ) ) );
    Assert.Equal( 2, scale.ScaleX, 6 );
  }
}
