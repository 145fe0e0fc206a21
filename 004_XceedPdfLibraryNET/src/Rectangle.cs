/*
 * Defines an immutable rectangle value made of left, top, width and height, plus a small internal
 * closed range of doubles. Every public constructor funnels into the four-number constructor,
 * which rejects non-finite input and turns negative extents into positive ones, so a built
 * rectangle always has Width and Height of zero or more. The special Empty value stores NaN in all
 * four fields; IsEmpty, equality, Intersect, Union, Inflate and Contains each check for it first.
 * Edges, corners and sizes are computed on demand from the four stored fields. GetRemainingAreas
 * splits a bounds rectangle into up to four strips around an inner rectangle.
 */
namespace Xceed.PdfLibrary.NET
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	[Serializable()]
	internal struct Range
	{
		/// <summary>
		/// The constructor stores the smaller argument here and the larger in End, so Range(5, 2)
		/// gives Start 2 and End 5.
		/// </summary>
		internal double Start { get; set; }
		internal double End { get; set; }

		internal Range( double start, double end )
		{
			this.Start = Math.Min( start, end );
			this.End = Math.Max( start, end );
		}

		/// <summary>
		/// Both ends are inclusive. A NaN value passes both comparisons because they are false for
		/// NaN, so it counts as in range.
		/// </summary>
		internal bool IsInRange( double value )
		{
			if( value < this.Start )
				return false;

			if( value > this.End )
				return false;

			return true;
		}

		/// <summary>
		/// Because IsInRange is tested first, a NaN value comes back unchanged. For the range (2,
		/// 5), 7 clips to 5, 0 clips to 2, and 3 is returned as is.
		/// </summary>
		internal double ClipToRange( double value )
		{
			if( this.IsInRange( value ) )
				return value;
			else if( value < this.Start )
				return this.Start;

			return this.End;
		}

		public override string ToString()
		{
			// No culture is passed, so the numbers use the current culture's format, unlike
			// Rectangle.ToString.
			return string.Format( "({0}, {1})", this.Start, this.End );
		}
	}

	/// <summary>
	/// Represents a set of four floating-point numbers that define the location and size of a rectangle.
	/// </summary>
	[Serializable()]
	public readonly struct Rectangle : IEquatable<Rectangle>
	{
		#region Static Fields

		/// <summary>
		/// Gets an empty rectangle that has no position or size.
		/// </summary>
		public static Rectangle Empty
		{
			get
			{
				// Each read builds a new all-NaN instance. Equality treats any two such values as
				// equal through the IsEmpty checks rather than field comparison.
				return new Rectangle( true );
			}
		}

		#endregion Static Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Rectangle"/> class that has the specified position and size.
		/// </summary>
		/// <param name="location">A <see cref="Point"/> that represents the upper-left corner of the rectangular region.</param>
		/// <param name="size">A <see cref="Size"/> that represents the width and height of the rectangular region.</param>
		public Rectangle( Point location, Size size )
			: this( location.X, location.Y, size.Width, size.Height )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rectangle"/> class that has the specified position and size.
		/// </summary>
		/// <param name="point1">A corner <see cref="Point">Point</see> of the rectangular area.</param>
		/// <param name="point2">The corner <see cref="Point">Point</see> diagonally opposite to point1.</param>
		public Rectangle( Point point1, Point point2 )
			: this( point1.X, point1.Y, point2.X - point1.X, point2.Y - point1.Y )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rectangle"/> class that has the specified position and size.
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangular region.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangular region.</param>
		/// <param name="width">The width of the rectangular region.</param>
		/// <param name="height">The height of the rectangular region.</param>
		/// <exception cref="System.ArgumentException">x, y, width, or height is NaN or Infinite.</exception>
		public Rectangle( double x, double y, double width, double height )
		{
			// Each argument is checked in turn, so the exception names the first bad parameter in
			// the order x, y, width, height.
			if( double.IsInfinity( x ) || double.IsNaN( x ) )
			{
				throw new ArgumentException( "The value must be finite.", "x" );
			}

			if( double.IsInfinity( y ) || double.IsNaN( y ) )
			{
				throw new ArgumentException( "The value must be finite.", "y" );
			}

			if( double.IsInfinity( width ) || double.IsNaN( width ) )
			{
				throw new ArgumentException( "The value must be finite.", "width" );
			}

			if( double.IsInfinity( height ) || double.IsNaN( height ) )
			{
				throw new ArgumentException( "The value must be finite.", "height" );
			}

			// A negative width means x is the right edge. For x = 10 and width = -4 this stores
			// Left 6 and Width 4. The Point-pair constructor relies on this when its second point
			// lies left of or above its first.
			if( width >= 0 )
			{
				this.Left = x;
				this.Width = width;
			}
			else
			{
				this.Left = x + width;
				this.Width = -width;
			}

			// Same normalisation vertically. For y = 10 and height = -8, Top becomes 2 and Height
			// 8.
			if( height >= 0 )
			{
				this.Top = y;
				this.Height = height;
			}
			else
			{
				this.Top = y + height;
				this.Height = -height;
			}
		}

		/// <summary>
		/// The flag is ignored. It only gives this constructor a signature distinct from the public
		/// ones, and it bypasses the finiteness checks so NaN can be stored.
		/// </summary>
		private Rectangle( bool empty )
		{
			this.Left = double.NaN;
			this.Top = double.NaN;
			this.Width = double.NaN;
			this.Height = double.NaN;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets the y-coordinate of the bottom edge of the rectangle.
		/// </summary>
		/// <value>The bottom.</value>
		public double Bottom
		{
			get
			{
				// Derived from the stored fields. For an empty rectangle it is NaN.
				return Top + Height;
			}
		}

		/// <summary>
		/// Gets the location of the bottom-left corner of the rectangular area defined by this <see cref="Rectangle"/>.
		/// </summary>
		/// <value>The bottom-left <see cref="Point">Point</see>.</value>
		public Point BottomLeft
		{
			get
			{
				return new Point( Left, Bottom );
			}
		}

		/// <summary>
		/// Gets the location of the bottom-right corner of the rectangular area defined by this <see cref="Rectangle"/>.
		/// </summary>
		/// <value>The bottom-right <see cref="Point">Point</see>.</value>
		public Point BottomRight
		{
			get
			{
				return new Point( Right, Bottom );
			}
		}

		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <value>The height.</value>
		public double Height { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="Rectangle"/> is empty.
		/// </summary>
		/// <value><c>true</c> if this <see cref="Rectangle"/> is empty; otherwise, <c>false</c>.</value>
		public bool IsEmpty
		{
			get
			{
				// Only Width is tested. The finite-checking constructor can never produce a NaN
				// width, so only the private constructor yields true here.
				return double.IsNaN( Width );
			}
		}

		/// <summary>
		/// Gets the x-coordinate of the left edge of the rectangle.
		/// </summary>
		/// <value>The left.</value>
		public double Left { get; }

		/// <summary>
		/// Gets the x-coordinate of the right edge of the rectangle.
		/// </summary>
		/// <value>The right.</value>
		public double Right
		{
			get
			{
				return Left + Width;
			}
		}

		/// <summary>
		/// Gets the size.
		/// </summary>
		/// <value>The size.</value>
		public Size Size
		{
			get
			{
				return new Size( Width, Height );
			}
		}

		/// <summary>
		/// Gets the y-coordinate of the top edge of the rectangle.
		/// </summary>
		/// <value>The top.</value>
		public double Top { get; }

		/// <summary>
		/// Gets the location of the top-left corner of the rectangular area defined by this <see cref="Rectangle"/>.
		/// </summary>
		/// <value>The top-left <see cref="Point">Point</see>.</value>
		public Point TopLeft
		{
			get
			{
				return new Point( Left, Top );
			}
		}

		/// <summary>
		/// Gets the location of the top-right corner of the rectangular area defined by this <see cref="Rectangle"/>.
		/// </summary>
		/// <value>The top-right <see cref="Point">Point</see>.</value>
		public Point TopRight
		{
			get
			{
				return new Point( Right, Top );
			}
		}

		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <value>The width.</value>
		public double Width { get; }

		#endregion Properties

		#region Methods

		#region Static Methods

		/// <summary>
		/// Creates and returns the <see cref="Rectangle"/> that is the intersection of two existing <see cref="Rectangle">Rectangles</see>.
		/// </summary>
		/// <param name="rect1">The first <see cref="Rectangle">Rectangle</see> to intersect.</param>
		/// <param name="rect2">The other <see cref="Rectangle">Rectangle</see> to intersect.</param>
		/// <returns>The intersection of the two specified <see cref="Rectangle">Rectangles</see>.</returns>
		public static Rectangle Intersect( Rectangle rect1, Rectangle rect2 )
		{
			return rect1.Intersect( rect2 );
		}

		/// <summary>
		/// Creates and returns a <see cref="Rectangle"/> that is the union of two existing <see cref="Rectangle">Rectangles</see>.
		/// </summary>
		/// <param name="rect1">The first <see cref="Rectangle">Rectangle</see> to union.</param>
		/// <param name="rect2">The other <see cref="Rectangle">Rectangle</see> to union.</param>
		/// <returns>The union of the two specified <see cref="Rectangle">Rectangles</see>.</returns>
		public static Rectangle Union( Rectangle rect1, Rectangle rect2 )
		{
			return rect1.Union( rect2 );
		}

		/// <summary>
		/// Determines if the specified rectangle contains the other specified rectangle.
		/// </summary>
		/// <param name="rect1">The rectangle that might contain the other.</param>
		/// <param name="rect2">The rectangle that might be contained in the other.</param>
		/// <returns><c>true</c> if the first rectangle includes the second; <c>false</c> otherwise.</returns>
		public static bool Contains( Rectangle rect1, Rectangle rect2 )
		{
			return rect1.Contains( rect2 );
		}

		#endregion Static Methods

		/// <summary>
		/// Tests whether two rectangles are equal.
		/// </summary>
		/// <param name="rect1">The first <see cref="Rectangle">Rectangle</see> to compare.</param>
		/// <param name="rect2">The second <see cref="Rectangle">Rectangle</see> to compare.</param>
		/// <returns><c>true</c> if the two <see cref="Rectangle">Rectangles</see> are equal; <c>false</c> otherwise.</returns>
		public static bool operator ==( Rectangle rect1, Rectangle rect2 )
		{
			// Routing through the static Equals makes two Empty rectangles compare equal, which a
			// plain field comparison could not, since NaN never equals NaN.
			return Rectangle.Equals( rect1, rect2 );
		}

		/// <summary>
		/// Tests whether two rectangles are different.
		/// </summary>
		/// <param name="rect1">The first <see cref="Rectangle">Rectangle</see> to compare.</param>
		/// <param name="rect2">The second <see cref="Rectangle">Rectangle</see> to compare.</param>
		/// <returns><c>true</c> if the two <see cref="Rectangle">Rectangles</see> are different; <c>false</c> otherwise.</returns>
		public static bool operator !=( Rectangle rect1, Rectangle rect2 )
		{
			return !( rect1 == rect2 );
		}

		/// <summary>
		/// Compares two <see cref="Rectangle">Rectangles</see> objects. The result specifies whether the first rectangle is equal to the second.
		/// </summary>
		/// <param name="rect1">The first rectangle to compare.</param>
		/// <param name="rect2">The second rectangle to compare.</param>
		/// <returns><c>true</c> if the two <see cref="Rectangle">Rectangles</see> are equal; <c>false</c> otherwise.</returns>
		public static bool Equals( Rectangle rect1, Rectangle rect2 )
		{
			// The empty cases come first because the field comparison below would report an empty
			// rectangle as unequal even to itself.
			if( rect1.IsEmpty )
			{
				return rect2.IsEmpty;
			}

			if( rect2.IsEmpty )
			{
				return false;
			}

			// Comparison is exact, with no tolerance, so values that differ by a rounding error
			// are unequal.
			return rect1.Left == rect2.Left &&
				rect1.Top == rect2.Top &&
				rect1.Width == rect2.Width &&
				rect1.Height == rect2.Height;
		}

		public bool Equals( Rectangle other )
		{
			return Rectangle.Equals( this, other );
		}

		public override bool Equals( object obj )
		{
			// A null or any other type gives false. A boxed Rectangle is unboxed and compared with
			// the same rules as the operator.
			if( obj is Rectangle )
			{
				Rectangle r = ( Rectangle )obj;
				return Rectangle.Equals( this, r );
			}

			return false;
		}

		public override int GetHashCode()
		{
			// Overflow from the multiply-and-add is allowed to wrap. Every Empty value holds the
			// same NaN fields, so all of them share one hash, consistent with Equals.
			unchecked
			{
				int hash = 17;
				hash = ( hash * 31 ) + Left.GetHashCode();
				hash = ( hash * 31 ) + Top.GetHashCode();
				hash = ( hash * 31 ) + Width.GetHashCode();
				hash = ( hash * 31 ) + Height.GetHashCode();
				return hash;
			}
		}

		public override string ToString()
		{
			// The invariant culture keeps the decimal separator fixed. Location is shown in
			// parentheses and size in brackets.
			return string.Format( CultureInfo.InvariantCulture, "({0}, {1}),[{2}, {3}]", this.Left, this.Top, this.Width, this.Height );
		}

		/// <summary>
		/// Gets a rectangle that represents the intersection of this <see cref="Rectangle"/> and the specified rectangle.
		/// </summary>
		/// <param name="rect">The rectangle to test for intersection.</param>
		/// <returns>The intersection of this <see cref="Rectangle"/> and the one to test.</returns>
		public Rectangle Intersect( Rectangle rect )
		{
			if( IsEmpty || rect.IsEmpty )
				return Empty;

			// The overlap starts at the larger left and top and ends at the smaller right and
			// bottom. For (0,0,10,10) and (5,5,10,10) this gives left 5, top 5, width min(10,15)-5
			// = 5 and height 5.
			double newLeft = Math.Max( Left, rect.Left );
			double newTop = Math.Max( Top, rect.Top );
			double newWidth = Math.Min( Right, rect.Right ) - newLeft;
			double newHeight = Math.Min( Bottom, rect.Bottom ) - newTop;

			// Rectangles that only touch along an edge give a width or height of exactly 0 and are
			// treated as not intersecting, so Empty is returned.
			if( newWidth <= 0 || newHeight <= 0 )
				return Empty;

			return new Rectangle( newLeft, newTop, newWidth, newHeight );
		}

		/// <summary>
		/// Gets a rectangle that represents the union of this <see cref="Rectangle"/> and the specified rectangle.
		/// </summary>
		/// <param name="rect">The rectangle to combine with this one.</param>
		/// <returns>The union of this <see cref="Rectangle"/> and the one to combine with this one.</returns>
		public Rectangle Union( Rectangle rect )
		{
			// An empty operand acts as the identity, so the other rectangle is returned unchanged,
			// even when it is empty too.
			if( IsEmpty )
			{
				return rect;
			}

			if( rect.IsEmpty )
			{
				return this;
			}

			// The result is the smallest box covering both rectangles, gaps included. For
			// (0,0,2,2) and (5,5,1,1) it is (0,0,6,6).
			double newLeft = Math.Min( Left, rect.Left );
			double newTop = Math.Min( Top, rect.Top );
			double newWidth = Math.Max( 0, Math.Max( Right, rect.Right ) - newLeft );
			double newHeight = Math.Max( 0, Math.Max( Bottom, rect.Bottom ) - newTop );
			return new Rectangle( newLeft, newTop, newWidth, newHeight );
		}

		/// <summary>
		/// Inflates the rectangle.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="top">The top.</param>
		/// <param name="right">The right.</param>
		/// <param name="bottom">The bottom.</param>
		/// <returns>The inflated rectangle.</returns>
		/// <exception cref="System.ArgumentException">left, top, right or bottom are Nan or Infinite.</exception>
		public Rectangle Inflate( double left, double top, double right, double bottom )
		{
			// Arguments are validated before the emptiness check, so non-finite input throws
			// ArgumentException even on an empty rectangle.
			if( double.IsInfinity( left ) || double.IsNaN( left ) )
			{
				throw new ArgumentException( "The value must be finite.", "left" );
			}

			if( double.IsInfinity( top ) || double.IsNaN( top ) )
			{
				throw new ArgumentException( "The value must be finite.", "top" );
			}

			if( double.IsInfinity( right ) || double.IsNaN( right ) )
			{
				throw new ArgumentException( "The value must be finite.", "right" );
			}

			if( double.IsInfinity( bottom ) || double.IsNaN( bottom ) )
			{
				throw new ArgumentException( "The value must be finite.", "bottom" );
			}

			if( IsEmpty )
			{
				throw new InvalidOperationException( "The rectangle is empty." );
			}

			// Positive amounts push each edge outward and negative ones pull it inward. For
			// (10,10,20,20) with (2,3,4,5) the new left is 8, top 7, width 30+4-8 = 26 and height
			// 30+5-7 = 28.
			double newLeft = Left - left;
			double newTop = Top - top;
			double newWidth = Right + right - newLeft;
			double newHeight = Bottom + bottom - newTop;

			// Shrinking past the opposite edge gives Empty. Shrinking to exactly zero width or
			// height still returns a real, zero-sized rectangle.
			if( ( newWidth < 0 ) || ( newHeight < 0 ) )
			{
				return Empty;
			}

			return new Rectangle( newLeft, newTop, newWidth, newHeight );
		}

		/// <summary>
		/// Determines if the specified rectangle is contained entirely in the rectangle.
		/// </summary>
		/// <param name="rect">The rectangle to check.</param>
		/// <returns><c>true</c> if the specified rectangle is contained entirely in the rectangle; <c>false</c> otherwise.</returns>
		public bool Contains( Rectangle rect )
		{
			// An empty rectangle neither contains nor is contained, so Contains(Empty) is false
			// even for a large rectangle.
			if( IsEmpty || rect.IsEmpty )
			{
				return false;
			}

			// Edges are inclusive, so a rectangle contains itself and any rectangle that shares
			// its borders.
			return rect.Left >= Left && rect.Top >= Top && rect.Right <= Right && rect.Bottom <= Bottom;
		}

		/// <summary>
		/// Get the rectangle areas that are not inside intersection rectangle
		/// </summary>
		/// <param name="bounds">Bounds</param>
		/// <param name="intersection">Intersection</param>
		/// <returns>Areas outside intersection</returns>
		internal static IEnumerable<Rectangle> GetRemainingAreas( Rectangle bounds, Rectangle intersection )
		{
			// The body runs lazily, one strip per step of enumeration. The top and bottom strips
			// span the full bounds width. The left and right strips span only the intersection's
			// height, so the pieces do not overlap. For bounds (0,0,10,10) and intersection
			// (2,3,4,5) it yields (0,0,10,3), (0,8,10,2), (0,3,2,5) and (6,3,4,5). Their areas,
			// plus the intersection's 20, sum to 100.
			if( intersection.Top > bounds.Top )
			{
				yield return new Rectangle( bounds.Left, bounds.Top, bounds.Width, intersection.Top - bounds.Top );
			}
			// If the intersection is Empty, its NaN edges make all four comparisons false, so
			// nothing is yielded.
			if( intersection.Bottom < bounds.Bottom )
			{
				yield return new Rectangle( bounds.Left, intersection.Bottom, bounds.Width, bounds.Bottom - intersection.Bottom );
			}
			if( intersection.Left > bounds.Left )
			{
				yield return new Rectangle( bounds.Left, intersection.Top, intersection.Left - bounds.Left, intersection.Height );
			}
			// The right strip begins at the intersection's right edge and runs to the bounds'
			// right edge, and takes the intersection's top and height like the left strip.
			if( intersection.Right < bounds.Right )
			{
				yield return new Rectangle( intersection.Right, intersection.Top, bounds.Right - intersection.Right, intersection.Height );
			}
		}
		#endregion Methods
	}
}
