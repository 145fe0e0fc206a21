/*
 * Paints the design-surface box for quick activities. It draws a rounded rectangle filled with a
 * diagonal three-color gradient and outlined in a border color. A fixed grey label and a bottom
 * text row are laid out from the right edge, and the activity's image and text sit at the top
 * left. Derived designers supply the colors and the product and function messages through the
 * protected properties. An unset color stays Color.Empty.
 */
using System.Drawing;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Activities;
using System.Workflow.ComponentModel.Serialization;
using Drawing2D = System.Drawing.Drawing2D;

namespace Xceed.Wf
{
  /// <summary>
  /// The theme attribute links this designer to AbstractQuickActivityDesignerTheme.
  /// </summary>
  [ActivityDesignerThemeAttribute( typeof( AbstractQuickActivityDesignerTheme ) )]
  public abstract class AbstractQuickActivityDesigner : FreeformActivityDesigner
  {
    /// <summary>
    /// Drawn right-aligned one text row above the bottom row.
    /// </summary>
    private const string XCEED_MESSAGE = "Xceed";
    /// <summary>
    /// An alpha of 150 out of 255 makes this grey label partly see-through over the gradient.
    /// </summary>
    private Color XCEED_MESSAGE_COLOR = Color.FromArgb( 150, 140, 140, 140 );

    /// <summary>
    /// Drawn centered between the product message and the function message.
    /// </summary>
    private const string PRODUCT_FUNCTION_SEPARATOR = "-";

    private string m_productMessage;
    private Color m_productMessageColor;

    private string m_functionMessage;
    private Color m_functionMessageColor;

    private Color m_borderColor;
    private Color m_endColor;
    private Color m_middleColor;
    private Color m_startColor;

    /// <summary>
    /// Padding from the box edges for all text and the image. Halves use integer division, so 10
    /// gives 5 and an odd value drops its remainder.
    /// </summary>
    protected int m_offset = 10;
    /// <summary>
    /// Corner radius given to GetRoundedRectanglePath for both the fill and the border.
    /// </summary>
    protected int m_radius = 10;

    public AbstractQuickActivityDesigner() : base()
    {
    }

    protected Color BorderColor
    {
      get
      {
        return m_borderColor;
      }
      set
      {
        m_borderColor = value;
      }
    }

    protected Color EndColor
    {
      get
      {
        return m_endColor;
      }
      set
      {
        m_endColor = value;
      }
    }

    protected string FunctionMessage
    {
      get
      {
        return m_functionMessage;
      }
      set
      {
        m_functionMessage = value;
      }
    }

    protected Color FunctionMessageColor
    {
      get
      {
        return m_functionMessageColor;
      }
      set
      {
        m_functionMessageColor = value;
      }
    }

    protected Color MiddleColor
    {
      get
      {
        return m_middleColor;
      }
      set
      {
        m_middleColor = value;
      }
    }

    protected string ProductMessage
    {
      get
      {
        return m_productMessage;
      }
      set
      {
        m_productMessage = value;
      }
    }

    protected Color ProductMessageColor
    {
      get
      {
        return m_productMessageColor;
      }
      set
      {
        m_productMessageColor = value;
      }
    }

    protected Color StartColor
    {
      get
      {
        return m_startColor;
      }
      set
      {
        m_startColor = value;
      }
    }

    /// <summary>
    /// Background and border are painted first, so the text and image painted afterwards stay on
    /// top.
    /// </summary>
    protected override void OnPaint( ActivityDesignerPaintEventArgs e )
    {
      if( !this.IsVisible )
        return;

      // Without an image both sizes are zero, so the top text starts 1.5 offsets from the left
      // instead of after the image.
      int imageWidth = ( this.Image != null ) ? this.Image.Width : 0;
      int imageHeight = ( this.Image != null ) ? this.Image.Height : 0;

      float x = this.Location.X;
      float y = this.Location.Y;
      float width = this.Size.Width;
      float height = this.Size.Height;
      float textHeight = e.AmbientTheme.Font.Height;

      Rectangle backgroundRect = new Rectangle(
          this.Location.X,
          this.Location.Y,
          this.Size.Width,
          this.Size.Height );

      e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
      e.Graphics.SmoothingMode = Drawing2D.SmoothingMode.HighSpeed;

      Drawing2D.LinearGradientBrush brush = new Drawing2D.LinearGradientBrush(
              backgroundRect,
              Color.White,
              Color.Black,
              Drawing2D.LinearGradientMode.ForwardDiagonal );

      Drawing2D.ColorBlend cBlend = new Drawing2D.ColorBlend( 3 );

      cBlend.Colors = new Color[ 3 ] { this.StartColor,
                                       this.MiddleColor,
                                       this.EndColor };

      // Stops: StartColor at the top-left corner, MiddleColor at 70% of the diagonal and EndColor
      // at the bottom-right. InterpolationColors replaces the White and Black given to the
      // constructor.
      cBlend.Positions = new float[ 3 ] { 0f, 0.7f, 1f };

      brush.InterpolationColors = cBlend;

      Drawing2D.GraphicsPath path =
          ActivityDesignerPaint.GetRoundedRectanglePath( backgroundRect, this.m_radius );

      e.Graphics.FillPath( brush, path );
      using( System.Drawing.Pen pen = new System.Drawing.Pen( this.BorderColor ) )
        e.Graphics.DrawPath( pen, path );
      brush.Dispose();
      path.Dispose();

      // A copy is taken because the alignment is changed in place below; the copy is disposed once
      // the bottom row is drawn.
      StringFormat format = (System.Drawing.StringFormat)StringFormat.GenericTypographic.Clone();
      format.Alignment = StringAlignment.Far;
      // GenericTypographic leaves trailing spaces out of measurements; this flag counts them, so
      // widths match the drawn text.
      format.FormatFlags = format.FormatFlags | StringFormatFlags.MeasureTrailingSpaces;

      //Display the Xceed message.
      if( !string.IsNullOrEmpty( XCEED_MESSAGE ) )
      {
        SizeF XCEEDSize = e.Graphics.MeasureString(
        AbstractQuickActivityDesigner.XCEED_MESSAGE,
        e.AmbientTheme.BoldFont, this.Size.Width, format );

        // Example: x 0, width 200, offset 10, label width 40 gives left 150 and right edge 190, 10
        // in from the border; the top is one text row above the bottom row.
        RectangleF XCEEDrectangle = new RectangleF(
            x + width - ( this.m_offset + XCEEDSize.Width ),
            y + height - ( this.m_offset + ( textHeight * 2 ) ),
            XCEEDSize.Width, textHeight );

        using( SolidBrush textBrush = new SolidBrush( this.XCEED_MESSAGE_COLOR ) )
          e.Graphics.DrawString(
            AbstractQuickActivityDesigner.XCEED_MESSAGE,
            e.AmbientTheme.BoldFont,
            textBrush,
            XCEEDrectangle, format );
      }

      //Display the Function Type.     
      SizeF functionSize = e.Graphics.MeasureString(
             this.FunctionMessage,
             e.AmbientTheme.BoldFont, this.Size.Width, format );

      // functionSize is measured before this test because the separator and product rectangles
      // below subtract its width.
      if( !string.IsNullOrEmpty( this.FunctionMessage ) )
      {
        RectangleF functionNameRectangle = new RectangleF(
            x + width - ( functionSize.Width + this.m_offset ),
            y + height - ( this.m_offset + textHeight ),
            functionSize.Width, textHeight );

        using( SolidBrush textBrush = new SolidBrush( this.FunctionMessageColor ) )
          e.Graphics.DrawString(
            this.FunctionMessage,
            e.AmbientTheme.BoldFont,
            textBrush,
            functionNameRectangle, format );
      }

      //Display the product and function separator.
      SizeF productFunctionSeparatorSize = e.Graphics.MeasureString(
          AbstractQuickActivityDesigner.PRODUCT_FUNCTION_SEPARATOR,
          e.AmbientTheme.BoldFont, this.Size.Width, format );

      if( !string.IsNullOrEmpty( AbstractQuickActivityDesigner.PRODUCT_FUNCTION_SEPARATOR ) )
      {
        // Example: width 200, offset 10, separator width 6, function width 40. Left is 200 - (6 +
        // 5 + 40 + 10) = 139, so the separator ends at 145, 5 before the function text starts at
        // 150.
        RectangleF productNameRectangle = new RectangleF(
            x + width - ( productFunctionSeparatorSize.Width + ( this.m_offset / 2 ) +
            functionSize.Width + this.m_offset ),
            y + height - ( this.m_offset + textHeight ),
            productFunctionSeparatorSize.Width,
            textHeight );

        // Center alignment applies only to the separator; it is set back to Far afterwards so the
        // product message is right-aligned against the separator.
        format.Alignment = StringAlignment.Center;
        using( SolidBrush textBrush = new SolidBrush( this.ProductMessageColor ) )
          e.Graphics.DrawString(
              AbstractQuickActivityDesigner.PRODUCT_FUNCTION_SEPARATOR,
              e.AmbientTheme.BoldFont,
              textBrush,
              productNameRectangle, format );

        format.Alignment = StringAlignment.Far;
      }

      //Display the product name, telling you to which
      //product your designer belongs.
      if( !string.IsNullOrEmpty( this.ProductMessage ) )
      {
        SizeF productNameSize = e.Graphics.MeasureString(
            this.ProductMessage,
            e.AmbientTheme.BoldFont, this.Size.Width, format );

        // Spans from the left edge to just before the separator. With the example above, width =
        // 200 - (5 + 6 + 5 + 40 + 10) = 134, ending 5 before the separator at 139.
        RectangleF productNameRectangle = new RectangleF(
            x,
            y + height - ( this.m_offset + textHeight ),
            width - ( this.m_offset / 2 +
                      productFunctionSeparatorSize.Width +
                      ( this.m_offset / 2 ) +
                      functionSize.Width + this.m_offset ),
            textHeight );

        using( SolidBrush textBrush = new SolidBrush( this.ProductMessageColor ) )
          e.Graphics.DrawString(
              this.ProductMessage,
              e.AmbientTheme.BoldFont,
              textBrush,
              productNameRectangle, format );
      }

      format.Dispose();

      if( !string.IsNullOrEmpty( this.Text ) )
      {
        // Starts 1.5 offsets plus the image width from the left and leaves three offsets of
        // padding. Example: offset 10 and image 16 give left +31 and width 200 - 30 - 16 = 154.
        Rectangle displayNameRectangle = new Rectangle(
            this.Location.X +
            this.m_offset +
            ( this.m_offset / 2 ) +
            imageWidth,
            this.Location.Y + this.m_offset,
            this.Size.Width - this.m_offset * 3 - imageWidth,
            imageHeight );

        ActivityDesignerPaint.DrawText(
            e.Graphics,
            e.DesignerTheme.Font,
            this.Text,
            displayNameRectangle,
            StringAlignment.Near,
            e.AmbientTheme.TextQuality,
            e.DesignerTheme.ForegroundBrush );
      }

      if( this.Image != null )
      {
        // The image is drawn at its own size, one offset in from the top-left corner.
        Rectangle imageRectangle = new Rectangle(
            this.Location.X + this.m_offset,
            this.Location.Y + this.m_offset,
            imageWidth,
            imageHeight );

        ActivityDesignerPaint.DrawImage(
            e.Graphics,
            this.Image,
            imageRectangle,
            DesignerContentAlignment.Center );
      }
    }

    /// <summary>
    /// A fixed 130 by 70, whatever the lengths of the messages and text.
    /// </summary>
    public override Size MinimumSize
    {
      get
      {
        return new Size( 130, 70 );
      }
    }
  }
}
