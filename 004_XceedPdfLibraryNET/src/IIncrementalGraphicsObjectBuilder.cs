/*
 * A caller feeds content operators one at a time to Process and acts on the result it returns;
 * Build then produces the graphics object. The enum lists the five results that Process can
 * return.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum IncrementalGraphicsObjectBuilderProcessResult
  {
    Continue,
    Build,
    Ignore,
    Abandon,
    Recover
  }

  // Builds an IGraphicsObject over several process cycles as content operators are discovered in order.
  // These objects maintain a graphics state that can also be discovered as part of the process cycle.
  internal interface IIncrementalGraphicsObjectBuilder
  {
    IGraphicsState State { get; }
    IncrementalGraphicsObjectBuilderProcessResult Process( PageContentOperator op );
    IGraphicsObject Build();
  }
}
