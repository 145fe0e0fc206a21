/*
 * Describes a graphics state as read-only properties plus one setter per settable property, each
 * setter returning an IGraphicsState. Callers must continue with the returned state rather than
 * assume the receiver changed. Save and Restore also return states, giving the q/Q stack its
 * links. TextRenderingMatrix can only be read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xceed.PdfLibrary.NET
{
  // Declares the contract for a graphics state chain link.
  internal interface IGraphicsState
  {
    ClippingPath CurrentClippingPath { get; }
    Matrix CurrentTransformationMatrix { get; }
    double FillAlpha { get; }
    /// <summary>
    /// Color components are kept as raw tokens; they are read-only here, although the setters
    /// accept any sequence.
    /// </summary>
    ReadOnlyCollection<IToken> FillColorTokens { get; }
    ColorSpace FillColorSpace { get; }
    double Flatness { get; }
    LineCapStyle LineCap { get; }
    DashPattern LineDashPattern { get; }
    LineJoinStyle LineJoin { get; }
    double LineWidth { get; }
    double MiterLimit { get; }
    RenderingIntent RenderingIntent { get; }
    bool StrokeAdjustment { get; }
    double StrokeAlpha { get; }
    ReadOnlyCollection<IToken> StrokeColorTokens { get; }
    ColorSpace StrokeColorSpace { get; }
    double TextCharacterSpacing { get; }
    string TextFontObjectName { get; }
    /// <summary>
    /// The only nullable number in the interface, so an implementation can report a missing font
    /// size; the setter takes a plain double.
    /// </summary>
    double? TextFontSize { get; }
    double TextHorizontalScaling { get; }
    bool TextKnockout { get; }
    double TextLeading { get; }
    Matrix TextLineMatrix { get; }
    Matrix TextMatrix{ get; }
    /// <summary>
    /// Unlike TextMatrix and TextLineMatrix, this matrix has no setter in the interface.
    /// </summary>
    Matrix TextRenderingMatrix { get; }
    TextRenderingMode TextRenderingMode { get; }
    double TextRise { get; }
    double TextWordSpacing { get; }

    IGraphicsState SetCurrentClippingPath( ClippingPath clippingPath );
    IGraphicsState SetCurrentTransformationMatrix( Matrix matrix );
    IGraphicsState SetFillAlpha( double value );
    IGraphicsState SetFillColorTokens( IEnumerable<IToken> value );
    IGraphicsState SetFillColorSpace( ColorSpace colorSpace );
    IGraphicsState SetFlatness( double value );
    IGraphicsState SetLineCap( LineCapStyle value );
    IGraphicsState SetLineDashPattern( DashPattern pattern );
    IGraphicsState SetLineJoin( LineJoinStyle value );
    IGraphicsState SetLineWidth( double width );
    IGraphicsState SetMiterLimit( double value );
    IGraphicsState SetRenderingIntent( RenderingIntent value );
    IGraphicsState SetStrokeAdjustment( bool value );
    IGraphicsState SetStrokeAlpha( double value );
    IGraphicsState SetStrokeColorTokens( IEnumerable<IToken> value );
    IGraphicsState SetStrokeColorSpace( ColorSpace colorSpace );
    IGraphicsState SetTextCharacterSpacing( double value );
    IGraphicsState SetTextFontObjectName( string name );
    IGraphicsState SetTextFontSize( double value );
    IGraphicsState SetTextHorizontalScaling( double scale );
    IGraphicsState SetTextKnockout( bool value );
    IGraphicsState SetTextLeading( double value );
    IGraphicsState SetTextLineMatrix( Matrix matrix );
    IGraphicsState SetTextMatrix( Matrix matrix );
    IGraphicsState SetTextRenderingMode( TextRenderingMode renderingMode );
    IGraphicsState SetTextRise( double value );
    IGraphicsState SetTextWordSpacing( double value );

    /// <summary>
    /// Like the setters, these return the state the caller should continue with.
    /// </summary>
    IGraphicsState Save();
    IGraphicsState Restore();
  }
}
