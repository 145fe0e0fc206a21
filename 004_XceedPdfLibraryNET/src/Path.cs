/*
 * Immutable vector path stored as a singly linked list of subpaths, newest first:
 * CurrentSubpathNode is the last subpath added, and each node points to the one before it. Every
 * Add method returns a new Path, or an existing one when nothing changes. Old nodes are shared, so
 * a Path can be extended from several places without one extension affecting another.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public sealed class Path
  {
    private Path( SubpathNode currentSubpathNode )
    {
      this.CurrentSubpathNode = currentSubpathNode;
    }

    internal bool IsEmpty
    {
      get
      {
        return ( this.CurrentSubpathNode == null );
      }
    }

    internal SubpathNode CurrentSubpathNode
    {
      get;
    }

    public Path AddLine( Point from, Point to )
    {
      return this.AddSubpath( Subpath.StartAt( from ).LineTo( to ) );
    }

    public Path AddRectangle( Rectangle bounds )
    {
      return this.AddSubpath( Subpath.Rectangle( bounds ) );
    }

    public Path AddPath( Path path )
    {
      if( path == null )
        throw new ArgumentNullException( "path" );

      if( path.IsEmpty )
        return this;

      if( this.IsEmpty )
        return path;

      // Copies the nodes of path onto this path's chain. If this path holds A then B and path
      // holds C then D, the result reads A, B, C, D oldest first, and both inputs stay unchanged.
      return new Path( Path.ConcatSubpaths( path.CurrentSubpathNode, this.CurrentSubpathNode ) );
    }

    public Path AddSubpath( Subpath subpath )
    {
      if( subpath == null )
        throw new ArgumentNullException( "subpath" );

      // An empty open subpath is skipped, but an empty closed one is still added.
      if( subpath.IsEmpty && !subpath.IsClosed )
        return this;

      return new Path( new SubpathNode( subpath, this.CurrentSubpathNode ) );
    }

    /// <summary>
    /// The recursion depth equals the number of nodes in first.
    /// </summary>
    private static SubpathNode ConcatSubpaths( SubpathNode first, SubpathNode second )
    {
      if( first == null )
        return second;

      return new SubpathNode( first.Value, Path.ConcatSubpaths( first.Previous, second ) );
    }

    public static readonly Path Empty = new Path( null );

    internal sealed class SubpathNode
    {
      internal SubpathNode( Subpath value, SubpathNode previous )
      {
        if( value == null )
          throw new ArgumentNullException( "value" );

        this.Value = value;
        this.Previous = previous;
      }

      internal SubpathNode( Subpath value )
        : this( value, null )
      {
      }

      internal SubpathNode Previous
      {
        get;
      }

      internal Subpath Value
      {
        get;
      }
    }
  }
}
