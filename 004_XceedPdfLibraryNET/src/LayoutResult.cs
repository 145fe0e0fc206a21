/*
 * Carries the outcome of laying out text: how many lines were written, their height and where the
 * text ended. The internal constructor adds what a later layout pass needs: the unfinished
 * paragraph remainder, whether any progress was made and the height used. When a result is built
 * through the public constructor, these stay null, false and 0.
 */
namespace Xceed.PdfLibrary.NET
{
  public class LayoutResult
  {
    public LayoutResult( int numberOfLinesWritten, double textHeight, Point endTextPosition )
    {
      this.NumberOfLinesWritten = numberOfLinesWritten;
      this.TextHeight = textHeight;
      this.EndTextPosition = endTextPosition;
    }

    internal LayoutResult( int numberOfLinesWritten, double textHeight, Point endTextPosition,
      TextFormatter.ParagraphContinuation remainingText, bool madeProgress, double consumedHeight )
      : this( numberOfLinesWritten, textHeight, endTextPosition )
    {
      this.RemainingText = remainingText;
      this.MadeProgress = madeProgress;
      this.ConsumedHeight = consumedHeight;
    }

    public int NumberOfLinesWritten
    {
      get;
    }

    public double TextHeight
    {
      get;
    }

    public Point EndTextPosition
    {
      get;
    }

    internal TextFormatter.ParagraphContinuation RemainingText
    {
      get;
    }

    internal bool MadeProgress
    {
      get;
    }

    internal double ConsumedHeight
    {
      get;
    }
  }
}
