/*
 * Annotations attached to a cell: a Note (the classic yellow box, with its own size, colour, text
 * alignment and locking) or a threaded Comment. Both are drawn through the worksheet's legacy
 * (VML) drawing, which shows them only when IsShown is set. Only the members used by the built
 * classes are written here.
 */
using System.Drawing;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum AnnotationType
  {
    Note,
    Comment
  }

  internal abstract class Annotation : WorksheetElement
  {
    protected Annotation( Cell cellReference, AnnotationType annotationType )
      : base( cellReference.Worksheet )
    {
      this.CellReference = cellReference;
      this.AnnotationType = annotationType;
    }

    public AnnotationType AnnotationType { get; private set; }

    /// <summary>
    /// The cell the annotation belongs to.
    /// </summary>
    public Cell CellReference { get; private set; }

    /// <summary>
    /// False by default: the annotation pops up only when the mouse is over its cell.
    /// </summary>
    public bool IsShown { get; set; }
  }

  internal class Comment : Annotation
  {
    internal Comment( Cell cellReference )
      : base( cellReference, AnnotationType.Comment )
    {
    }
  }

  internal class Note : Annotation
  {
    // Excel's usual new-note box: 144 by 79 points.
    private const double DefaultWidthInPoints = 144;
    private const double DefaultHeightInPoints = 79;

    internal Note( Cell cellReference )
      : base( cellReference, AnnotationType.Note )
    {
      this.Size = new EmuSize( HelperFunctions.ConvertToEmu( DefaultWidthInPoints, Units.Point ), HelperFunctions.ConvertToEmu( DefaultHeightInPoints, Units.Point ) );
      this.TextAlignment = new Alignment();
      this.Protection = new NoteProtection();
    }

    /// <summary>
    /// Null keeps the default note colour (the system info-background yellow).
    /// </summary>
    public Color? BackgroundColor { get; set; }

    /// <summary>
    /// When set, the box grows or shrinks to fit its text and Size is only the starting size.
    /// </summary>
    public bool IsAutoFit { get; set; }

    public NoteProtection Protection { get; private set; }

    public EmuSize Size { get; private set; }

    public Alignment TextAlignment { get; private set; }
  }

  /// <summary>
  /// What a protected worksheet still refuses on a note: Locked guards the box itself, LockText its
  /// text. Both are set by default, as in Excel.
  /// </summary>
  internal class NoteProtection
  {
    public bool Locked { get; set; } = true;

    public bool LockText { get; set; } = true;
  }

  /// <summary>
  /// A width (X) and height (Y) kept in EMU.
  /// </summary>
  internal class EmuSize
  {
    private long m_emuX;
    private long m_emuY;

    internal EmuSize( long emuX, long emuY )
    {
      m_emuX = emuX;
      m_emuY = emuY;
    }

    internal long GetEmuX()
    {
      return m_emuX;
    }

    internal long GetEmuY()
    {
      return m_emuY;
    }

    internal void SetEmuX( long value )
    {
      m_emuX = value;
    }

    internal void SetEmuY( long value )
    {
      m_emuY = value;
    }
  }
}
