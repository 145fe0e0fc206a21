/*
 * One entry of a part's relationships file (Id, Type, Target, TargetMode), collected while a
 * worksheet or a drawing is written and emitted by HelperFunctions.WriteRelationships. The number
 * passed to the constructor gives the Id: 3 becomes "rId3".
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal abstract class RelationshipData
  {
    protected RelationshipData( int id )
    {
      this.Id = "rId" + id.ToString();
    }

    internal string Id { get; private set; }

    internal string Type { get; set; }

    internal string Target { get; set; }

    internal string TargetMode { get; set; }
  }

  internal class WorksheetRelationshipData : RelationshipData
  {
    internal WorksheetRelationshipData( int id )
      : base( id )
    {
    }
  }

  internal class DrawingRelationshipData : RelationshipData
  {
    internal DrawingRelationshipData( int id )
      : base( id )
    {
    }
  }
}
