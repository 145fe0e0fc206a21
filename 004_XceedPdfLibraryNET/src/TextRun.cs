/*
 * Pairs a piece of text with the style used to write it, for paragraphs that mix several styles on
 * one line. Both values are required, and neither property can be reassigned.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents a piece of text with a specific <see cref="TextStyle"/>.
  /// </summary>
  public sealed class TextRun
  {
    /// <summary>
    /// Initializes a new instance of <see cref="TextRun"/>.
    /// </summary>
    /// <param name="text">The text to write.</param>
    /// <param name="textStyle">The text style used to write the text.</param>
    public TextRun( string text, TextStyle textStyle )
    {
      if( text == null )
        throw new ArgumentNullException( "text" );

      if( textStyle == null )
        throw new ArgumentNullException( "textStyle" );

      // Empty text is accepted here, though ContentFlow.AddParagraph drops such runs.
      Text = text;
      TextStyle = textStyle;
    }

    /// <summary>
    /// Gets the text to write.
    /// </summary>
    public string Text
    {
      get;
    }

    /// <summary>
    /// Gets the text style used to write the text.
    /// </summary>
    public TextStyle TextStyle
    {
      get;
    }
  }
}
