/*
 * Computes, for each 3D item, a transform that places it in one cell of a box-shaped grid. The
 * grid is sized by Width, Height and Depth and centred on the origin. Column, row and layer
 * definitions become slabs along X, Y and Z, and each cell is the box where one slab from each
 * axis overlaps. Cell boxes are cached in a dictionary keyed by column, layer and row until
 * InvalidateCellBounds marks them stale. GetItemTransforms reads each item's attached cell and
 * span values, grows the cell box by the span and combines one alignment transform per axis, while
 * GetLayoutIndicators outlines the cached cells as lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout.Lines;

// ReSharper disable CheckNamespace
namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
	public class GridLayout3D : Layout3D
	{
		/// <summary>
		/// Overall size of the grid box along Z, Y and X; each defaults to 0 and is read whenever
		/// cell bounds are recalculated.
		/// </summary>
		public static readonly DependencyProperty DepthProperty =
			DependencyProperty.Register( "Depth", typeof(double), typeof(GridLayout3D), new UIPropertyMetadata( 0.0, ( d, e ) => ((GridLayout3D)d).InvalidateCellBounds() ) );
		public static readonly DependencyProperty HeightProperty = 
			DependencyProperty.Register( "Height", typeof(double), typeof(GridLayout3D), new UIPropertyMetadata( 0.0, ( d, e ) => ((GridLayout3D)d).InvalidateCellBounds() ) );
		public static readonly DependencyProperty WidthProperty =
			DependencyProperty.Register( "Width", typeof(double), typeof(GridLayout3D), new UIPropertyMetadata( 0.0, ( d, e ) => ((GridLayout3D)d).InvalidateCellBounds() ) );

		/// <summary>
		/// Attached to items: the zero-based column, row and layer of the item's starting cell;
		/// each change callback passes the item to TryInvalidateParentLayout.
		/// </summary>
		public static readonly DependencyProperty RowProperty =
			DependencyProperty.RegisterAttached( "Row", typeof(int), typeof(GridLayout3D), new UIPropertyMetadata( 0, OnRowChanged ) );
		public static readonly DependencyProperty ColumnProperty =
			DependencyProperty.RegisterAttached( "Column", typeof(int), typeof(GridLayout3D), new UIPropertyMetadata( 0, OnColumnChanged ) );
		public static readonly DependencyProperty LayerProperty =
			DependencyProperty.RegisterAttached( "Layer", typeof(int), typeof(GridLayout3D), new UIPropertyMetadata( 0, OnLayerChanged ) );
		/// <summary>
		/// A span counts the extra cells taken beyond the starting one: the default 0 keeps the
		/// item in its own cell, and 2 adds the next two cells along that axis.
		/// </summary>
		public static readonly DependencyProperty RowSpanProperty =
			DependencyProperty.RegisterAttached( "RowSpan", typeof(int), typeof(GridLayout3D), new UIPropertyMetadata( 0, OnRowSpanChanged ) );
		public static readonly DependencyProperty ColumnSpanProperty =
			DependencyProperty.RegisterAttached( "ColumnSpan", typeof(int), typeof(GridLayout3D), new UIPropertyMetadata( 0, OnColumnSpanChanged ) );
		public static readonly DependencyProperty LayerSpanProperty =
			DependencyProperty.RegisterAttached( "LayerSpan", typeof(int), typeof(GridLayout3D), new UIPropertyMetadata( 0, OnLayerSpanChanged ) );

		static GridLayout3D()
		{
			AddDPForDefaultSource(typeof(GridLayout3D), RowProperty);
			AddDPForDefaultSource(typeof(GridLayout3D), ColumnProperty);
			AddDPForDefaultSource(typeof(GridLayout3D), LayerProperty);
			AddDPForDefaultSource(typeof(GridLayout3D), RowSpanProperty);
			AddDPForDefaultSource(typeof(GridLayout3D), ColumnSpanProperty);
			AddDPForDefaultSource(typeof(GridLayout3D), LayerSpanProperty);
			AddDPForDefaultSource(typeof(GridLayout3D), XAlignmentProperty);
			AddDPForDefaultSource(typeof(GridLayout3D), YAlignmentProperty);
			AddDPForDefaultSource(typeof(GridLayout3D), ZAlignmentProperty);
		}

		public GridLayout3D()
		{
			// Starts with the cached cell bounds marked stale, so the first GetItemTransforms call
			// computes them.
			this.InvalidateCellBounds();
		}

		#region Dependency Properties

		public double Depth
		{
			get
			{
				return (double)this.GetValue( DepthProperty );
			}
			set
			{
				this.SetValue( DepthProperty, value );
			}
		}

		public double Height
		{
			get
			{
				return (double)this.GetValue( HeightProperty );
			}
			set
			{
				this.SetValue( HeightProperty, value );
			}
		}

		public double Width
		{
			get
			{
				return (double)this.GetValue( WidthProperty );
			}
			set
			{
				this.SetValue( WidthProperty, value );
			}
		}

		public static int GetRow( DependencyObject sender )
		{
			return (int)sender.GetValue( RowProperty );
		}

		public static void SetRow( DependencyObject sender, int value )
		{
			sender.SetValue( RowProperty, value );
		}

		static void OnRowChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			TryInvalidateParentLayout( sender );
		}

		public static int GetColumn( DependencyObject sender )
		{
			return (int)sender.GetValue( ColumnProperty );
		}

		public static void SetColumn( DependencyObject sender, int value )
		{
			sender.SetValue( ColumnProperty, value );
		}

		static void OnColumnChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			TryInvalidateParentLayout( d );
		}

		public static int GetLayer( DependencyObject sender )
		{
			return (int)sender.GetValue( LayerProperty );
		}

		public static void SetLayer( DependencyObject sender, int value )
		{
			sender.SetValue( LayerProperty, value );
		}

		static void OnLayerChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			TryInvalidateParentLayout( sender );
		}

		public static int GetRowSpan( DependencyObject sender )
		{
			return (int)sender.GetValue( RowSpanProperty );
		}

		public static void SetRowSpan( DependencyObject sender, int value )
		{
			sender.SetValue( RowSpanProperty, value );
		}

		static void OnRowSpanChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			TryInvalidateParentLayout( sender );
		}

		public static int GetColumnSpan( DependencyObject sender )
		{
			return (int)sender.GetValue( ColumnSpanProperty );
		}

		public static void SetColumnSpan( DependencyObject sender, int value )
		{
			sender.SetValue( ColumnSpanProperty, value );
		}

		static void OnColumnSpanChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			TryInvalidateParentLayout( sender );
		}

		public static int GetLayerSpan( DependencyObject sender )
		{
			return (int)sender.GetValue( LayerSpanProperty );
		}

		public static void SetLayerSpan( DependencyObject sender, int value )
		{
			sender.SetValue( LayerSpanProperty, value );
		}

		static void OnLayerSpanChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			TryInvalidateParentLayout( sender );
		}

		#endregion //Dependency Properties

		#region Column3DDefinitions Collection

		/// <summary>
		/// Each definitions collection is created on first access and given this grid, so
		/// definitions added through it get their OwnerLayout; the layout calculation creates them
		/// through these properties too, then reads the backing fields.
		/// </summary>
		Column3DDefinitionCollection _column3DDefinitions;

		public Column3DDefinitionCollection Column3DDefinitions
		{
			get
			{
				if( _column3DDefinitions == null )
                {
					_column3DDefinitions = new Column3DDefinitionCollection( this );
                }

				return _column3DDefinitions;
			}
		}

		#endregion //Column3DDefinitions Collection

		#region Layer3DDefinitions Collection

		Layer3DDefinitionCollection _layer3DDefinitions;

		public Layer3DDefinitionCollection Layer3DDefinitions
		{
			get
			{
				if( _layer3DDefinitions == null )
				{
					_layer3DDefinitions = new Layer3DDefinitionCollection( this );
				}

				return _layer3DDefinitions;
			}
		}

		#endregion //Layer3DDefinitions Collection

		#region Row3DDefinitions Collection

		Row3DDefinitionCollection _row3DDefinitions;

		public Row3DDefinitionCollection Row3DDefinitions
		{
			get
			{
				if( _row3DDefinitions == null )
				{
					_row3DDefinitions = new Row3DDefinitionCollection( this );
				}

				return _row3DDefinitions;
			}
		}

		#endregion //Row3DDefinitions Collection

		#region GetItemTransforms

		public override List<Transform3D> GetItemTransforms(IList models, IList dataItems)
		{
			// Cell bounds are rebuilt lazily here, only when they have been flagged stale since
			// the last calculation.
			if( _calculatedCellBoundsInvalid )
            {
				this.CalculateAllCellBounds(); 
            }

			List<Transform3D> transforms = new List<Transform3D>(); 
			// One transform per model, in the same order as models; dataItems is not read.
			for( int i = 0, Count = models.Count; i < Count; i++ )
			{
				Visual3D model3D = models[i] as Visual3D;

				// Struct equality compares all three fields, so this freshly built key finds the
				// entry stored for the same cell.
				CellIndentifier cellId = new CellIndentifier();
				cellId.Row = GetRow( model3D );
				cellId.Column = GetColumn( model3D );
				cellId.Layer = GetLayer( model3D );

				int rowSpan = GetRowSpan( model3D );
				int columnSpan = GetColumnSpan( model3D );
				int layerSpan = GetLayerSpan( model3D );

				Rect3D cellBounds = GetCellBoundsWithSpan( cellId, rowSpan, columnSpan, layerSpan );

				Point3D locationCenterPoint = GetRect3DCenterPoint( cellBounds );

				// Each per-axis group translates along a single axis, so applying all three moves
				// the item to its full target point, while any stretch scales only its own axis.
				Transform3DGroup myTransform3DGroup = new Transform3DGroup();
				myTransform3DGroup.Children.Clear();
				myTransform3DGroup.Children.Add( GetTransformForXAlignment( locationCenterPoint, model3D, cellBounds ) );
				myTransform3DGroup.Children.Add( GetTransformForYAlignment( locationCenterPoint, model3D, cellBounds ) );
				myTransform3DGroup.Children.Add( GetTransformForZAlignment( locationCenterPoint, model3D, cellBounds ) );
				transforms.Add( myTransform3DGroup );
			}

			return transforms;
		}

		/// <summary>
		/// Only flags the cached cell boxes as stale and calls RaiseLayoutChanged; the
		/// recalculation waits until the next GetItemTransforms.
		/// </summary>
		internal void InvalidateCellBounds()
		{
			_calculatedCellBoundsInvalid = true;
			RaiseLayoutChanged();
		}

		#endregion

		#region Core

		/// <summary>
		/// Freezable requires this factory so WPF can create fresh instances, for example when
		/// cloning the layout.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new GridLayout3D();
		}

		#endregion

		#region Rect3D Cell Calculation

		/// <summary>
		/// Key of one cell in _cellBounds, by zero-based column, layer and row index.
		/// </summary>
		private struct CellIndentifier
		{
			public int Column;
			public int Layer;
			public int Row;
		}

		/// <summary>
		/// Cache of every cell's box, filled by CalculateCellBounds and read by span lookup and the
		/// layout indicators.
		/// </summary>
		private readonly Dictionary<CellIndentifier, Rect3D> _cellBounds = new Dictionary<CellIndentifier, Rect3D>();

		/// <summary>
		/// Starts from the item's own cell, which must exist, or the dictionary indexer throws
		/// KeyNotFoundException. It then adds the neighbouring cells named by each span. Rows grow
		/// downward and layers toward -Z, so those loops move the origin back by each added size as
		/// well as enlarging the box; columns grow toward +X and only widen it. A neighbour past
		/// the end of the grid throws inside the try and is skipped, which clips the span to the
		/// grid. Example: a cell at Y 1 with SizeY 4 and RowSpan 1 over a row 6 high gives Y -5
		/// with SizeY 10.
		/// </summary>
		private Rect3D GetCellBoundsWithSpan( CellIndentifier cellId, int RowSpan, int ColumnSpan, int LayerSpan )
		{
			Rect3D newBounds = this._cellBounds[cellId];

			for( int i = cellId.Row + 1; i <= cellId.Row + RowSpan; i++ )
			{
				CellIndentifier newCell = cellId;
				newCell.Row = i;

				try
				{
					Rect3D spannedBounds = _cellBounds[newCell];

					newBounds.SizeY += spannedBounds.SizeY;
					newBounds.Y -= spannedBounds.SizeY;
				}
				catch
				{
				}
			}

			for( int i = cellId.Column + 1; i <= cellId.Column + ColumnSpan; i++ )
			{
				CellIndentifier newCell = cellId;
				newCell.Column = i;

				try
				{
					Rect3D spannedBounds = this._cellBounds[newCell];

					newBounds.SizeX += spannedBounds.SizeX;
				}
				catch
				{
				}
			}

			for( int i = cellId.Layer + 1; i <= cellId.Layer + LayerSpan; i++ )
			{
				CellIndentifier newCell = cellId;
				newCell.Layer = i;

				try
				{
					Rect3D spannedBounds = this._cellBounds[newCell];

					newBounds.SizeZ += spannedBounds.SizeZ;
					newBounds.Z -= spannedBounds.SizeZ;
				}
				catch
				{
				}
			}

			return newBounds;
		}

		/// <summary>
		/// Builds the X part of the placement, with Y and Z of the centre zeroed so the translation
		/// acts along X only. Positive puts the item's far X edge on the cell's far edge, and
		/// Negative puts its near edge on the cell's near edge. Stretch scales X to the cell width
		/// and keeps the cell centre, as does any other value. Example: a cell at X -5 with SizeX
		/// 10 and an item 2 wide gives 4 for Positive, -4 for Negative, or a scale of 5 for
		/// Stretch. Edges line up exactly when the item's bounds are centred on its own origin.
		/// </summary>
		private static Transform3D GetTransformForXAlignment(Point3D centerPoint, Visual3D model, Rect3D cellBounds)
		{
			AxisDirectionAlignment xAlignment = GetXAlignment(model);
			Transform3DGroup myTransform3DGroup = new Transform3DGroup();

			centerPoint.Y = 0;
			centerPoint.Z = 0;

			Rect3D visualBounds = VisualTreeHelper.GetDescendantBounds(model);

			switch( xAlignment )
			{
				case AxisDirectionAlignment.Positive:
					{
						centerPoint.X = cellBounds.X + cellBounds.SizeX - (visualBounds.SizeX / 2);
						break;
					}
				case AxisDirectionAlignment.Negative:
					{
						centerPoint.X = cellBounds.X + (visualBounds.SizeX / 2);
						break;
					}
				case AxisDirectionAlignment.Stretch:
					{
						// An item with zero width uses 1 as the divisor instead of dividing by
						// zero.
						double scaling = cellBounds.SizeX / (visualBounds.SizeX == 0 ? 1 : visualBounds.SizeX);
						ScaleTransform3D scaleTransform3D = new ScaleTransform3D( new Vector3D( scaling, 1, 1 ) );
						myTransform3DGroup.Children.Add( scaleTransform3D );
						break;
					}
			}

			myTransform3DGroup.Children.Add( new TranslateTransform3D( (Vector3D)centerPoint ) );

			return myTransform3DGroup;
		}

		/// <summary>
		/// Same rules as GetTransformForXAlignment, applied to Y with X and Z zeroed.
		/// </summary>
		private static Transform3D GetTransformForYAlignment(Point3D centerPoint, Visual3D model, Rect3D cellBounds)
		{
			AxisDirectionAlignment yAlignment = GetYAlignment( model );
			Transform3DGroup myTransform3DGroup = new Transform3DGroup();

			centerPoint.X = 0;
			centerPoint.Z = 0;

			Rect3D visualBounds = VisualTreeHelper.GetDescendantBounds(model);

			switch( yAlignment )
			{
				case AxisDirectionAlignment.Positive:
					{
						centerPoint.Y = cellBounds.Y + cellBounds.SizeY - (visualBounds.SizeY / 2);
						break;
					}
				case AxisDirectionAlignment.Negative:
					{
						centerPoint.Y = cellBounds.Y + (visualBounds.SizeY / 2);
						break;
					}
				case AxisDirectionAlignment.Stretch:
					{
						double scaling = cellBounds.SizeY / (visualBounds.SizeY == 0 ? 1 : visualBounds.SizeY);
						ScaleTransform3D scaleTransform3D = new ScaleTransform3D( new Vector3D( 1, scaling, 1 ) );
						myTransform3DGroup.Children.Add( scaleTransform3D );
						break;
					}
			}

			myTransform3DGroup.Children.Add( new TranslateTransform3D( (Vector3D)centerPoint ) );

			return myTransform3DGroup;
		}

		/// <summary>
		/// Same rules as GetTransformForXAlignment, applied to Z with X and Y zeroed.
		/// </summary>
		private static Transform3D GetTransformForZAlignment(Point3D centerPoint, Visual3D model, Rect3D cellBounds)
		{
			AxisDirectionAlignment zAlignment = GetZAlignment( model );
			Transform3DGroup myTransform3DGroup = new Transform3DGroup();

			centerPoint.X = 0;
			centerPoint.Y = 0;

			Rect3D visualBounds = VisualTreeHelper.GetDescendantBounds(model);

			switch( zAlignment )
			{
				case AxisDirectionAlignment.Positive:
					{
						centerPoint.Z = cellBounds.Z + cellBounds.SizeZ - (visualBounds.SizeZ / 2);
						break;
					}
				case AxisDirectionAlignment.Negative:
					{
						centerPoint.Z = cellBounds.Z + (visualBounds.SizeZ / 2);
						break;
					}
				case AxisDirectionAlignment.Stretch:
					{
						double scaling = cellBounds.SizeZ / (visualBounds.SizeZ == 0 ? 1 : visualBounds.SizeZ);
						ScaleTransform3D scaleTransform3D = new ScaleTransform3D( new Vector3D( 1, 1, scaling ) );
						myTransform3DGroup.Children.Add( scaleTransform3D );
						break;
					}
			}

			myTransform3DGroup.Children.Add( new TranslateTransform3D( (Vector3D)centerPoint ) );
			return myTransform3DGroup;

		}

		/// <summary>
		/// Midpoint of the box on each axis; for example, X -5 with SizeX 10 gives 0.
		/// </summary>
		private Point3D GetRect3DCenterPoint( Rect3D bounds )
		{
			double centerX = bounds.X + (bounds.SizeX / 2);
			double centerY = bounds.Y + (bounds.SizeY / 2);
			double centerZ = bounds.Z + (bounds.SizeZ / 2);
			return new Point3D( centerX, centerY, centerZ );
		}

		#endregion

		#region Debugging code

		/// <summary>
		/// Recomputes the cell boxes unconditionally, which also refreshes the cache used by
		/// GetItemTransforms, and then outlines each box. Each cell adds 24 points as 12
		/// consecutive pairs, one pair per box edge: four edges around the face at Y, four around
		/// the face at Y plus SizeY, and four joining them. Points are repeated so that each edge
		/// starts where the previous one ended.
		/// </summary>
		public override ModelVisual3D GetLayoutIndicators(Brush fill)
		{
			this.CalculateAllCellBounds();

			ModelVisual3D modelVisual3D = new ModelVisual3D();
			ScreenSpaceLines3D lines = new ScreenSpaceLines3D();
			lines.Fill = fill;

			foreach( Rect3D bounds in _cellBounds.Values )
			{
				lines.Points.Add( bounds.Location );

				Point3D newPoint = bounds.Location;
				newPoint.X += bounds.SizeX;
				lines.Points.Add( newPoint );

				lines.Points.Add( newPoint );

				newPoint.Z += bounds.SizeZ;
				lines.Points.Add( newPoint );

				lines.Points.Add( newPoint );

				newPoint.X -= bounds.SizeX;
				lines.Points.Add( newPoint );

				lines.Points.Add( newPoint );

				newPoint.Z -= bounds.SizeZ;
				lines.Points.Add( newPoint );

				lines.Points.Add( newPoint );

				newPoint.Y += bounds.SizeY;
				lines.Points.Add( newPoint );

				lines.Points.Add( newPoint );

				newPoint.Z += bounds.SizeZ;
				lines.Points.Add( newPoint );

				lines.Points.Add( newPoint );

				newPoint.Y -= bounds.SizeY;
				lines.Points.Add( newPoint );

				newPoint.X += bounds.SizeX;
				lines.Points.Add( newPoint );

				newPoint.Y += bounds.SizeY;
				lines.Points.Add( newPoint );

				lines.Points.Add( newPoint );

				newPoint.Z -= bounds.SizeZ;
				lines.Points.Add( newPoint );

				lines.Points.Add( newPoint );

				newPoint.Y -= bounds.SizeY;
				lines.Points.Add( newPoint );

				newPoint.Y += bounds.SizeY;
				lines.Points.Add( newPoint );

				newPoint.X -= bounds.SizeX;
				lines.Points.Add( newPoint );

				newPoint.Z += bounds.SizeZ;
				lines.Points.Add( newPoint );

				newPoint.X += bounds.SizeX;
				lines.Points.Add( newPoint );
			}

			modelVisual3D.Children.Add( lines );
			return modelVisual3D;
		}

		#endregion

		#region Layout Calculation

		/// <summary>
		/// _bounds is the whole grid box, and the flag records whether _cellBounds must be rebuilt
		/// before use.
		/// </summary>
		private Rect3D _bounds;
		private bool _calculatedCellBoundsInvalid;

		/// <summary>
		/// Clears the flag first and centres the grid box on the origin, so Width 10 spans X from
		/// -5 to 5. The column, row and layer slabs must be computed before CalculateCellBounds,
		/// which intersects them. Each slab calculation reads its collection through the property,
		/// which creates it if it was never accessed.
		/// </summary>
		private void CalculateAllCellBounds()
		{
			_calculatedCellBoundsInvalid = false;
			_bounds = new Rect3D();
			_bounds.SizeX = this.Width;
			_bounds.SizeY = this.Height;
			_bounds.SizeZ = this.Depth;
			_bounds.Location = new Point3D( ( -_bounds.SizeX / 2 ), ( -_bounds.SizeY / 2 ), ( -_bounds.SizeZ / 2 ) );
			CalculateColumnBounds();
			CalculateRowBounds();
			CalculateLayerBounds();
			CalculateCellBounds();
		}

		/// <summary>
		/// Rebuilds the cache from scratch, so each combination of column, layer and row is added
		/// once and Dictionary.Add never meets a duplicate key. An axis without definitions counts
		/// as one cell spanning the whole grid on that axis.
		/// </summary>
		private void CalculateCellBounds()
		{
			_cellBounds.Clear();
			int i = 0, j = i, k = i;

			int columnCount = Math.Max( 1, _column3DDefinitions.Count ), layerCount = Math.Max( 1, _layer3DDefinitions.Count ), rowCount = Math.Max( 1, _row3DDefinitions.Count ); 
			for( i = 0; i < columnCount; i++ )
			{
				for( j = 0; j < layerCount; j++ )
				{
					for( k = 0; k < rowCount; k++ )
					{
						SetCellBounds( i, j, k );
					}
				}
			}
		}

		/// <summary>
		/// Works in two passes. The first totals the star weights and subtracts fixed pixel widths
		/// from Width. The second gives each star column its weight's share of what remains and
		/// lays the columns out from the grid's left face toward +X. Example: Width 100 with Pixel
		/// 20, Star 1 and Star 3 leaves 80 for weights totalling 4, giving widths 20, 20 and 60
		/// starting at X -50, -30 and -10. A length type other than Star or Pixel takes no space
		/// and leaves SizeX at 0.
		/// </summary>
		private void CalculateColumnBounds()
		{
			double sizeStar = 0, sizeForStars = this.Width;
			int c = this.Column3DDefinitions.Count;

			Column3DDefinition column;
			for( int i = 0; i < c; i++ )
			{
				column = _column3DDefinitions[i];

				switch (column.Width.LengthType)
				{
				case Grid3DLengthType.Star:
					{
						sizeStar += column.Width.Value;
						break;
					}
				case Grid3DLengthType.Pixel:
					{
						sizeForStars -= column.Width.Value;
						break;
					}
				}
			}

			Point3D newLocation = _bounds.Location;

			for( int i = 0; i < c; i++ )
			{
				column = _column3DDefinitions[i];

				Rect3D bounds = new Rect3D();
				bounds.Location = newLocation;
				// Each column slab spans the full height and depth, so intersecting it with one
				// row and one layer leaves just the cell.
				bounds.SizeY = this.Height;
				bounds.SizeZ = this.Depth;

				switch (column.Width.LengthType)
				{
				case Grid3DLengthType.Star:
					{
						bounds.SizeX = (column.Width.Value / sizeStar) * sizeForStars;
						break;
					}
				case Grid3DLengthType.Pixel:
					{
						bounds.SizeX = column.Width.Value;
						break;
					}
				}

				column.Bounds = bounds;
				newLocation.X += bounds.SizeX;
			}
		}

		/// <summary>
		/// Sized like the columns, but layers are laid from the front face, at the largest Z,
		/// toward -Z. Example: Depth 10 with two equal star layers gives Z 0 to 5 for the first
		/// layer and -5 to 0 for the second.
		/// </summary>
		private void CalculateLayerBounds()
		{
			double sizeStar = 0, sizeForStars = this.Depth;
			int c = this.Layer3DDefinitions.Count;

			Layer3DDefinition layer;
			for( int i = 0; i < c; i++ )
			{
				layer = _layer3DDefinitions[i];

				switch (layer.Depth.LengthType)
				{
				case Grid3DLengthType.Star:
					{
						sizeStar += layer.Depth.Value;
						break;
					}
				case Grid3DLengthType.Pixel:
					{
						sizeForStars -= layer.Depth.Value;
						break;
					}
				}
			}

			Point3D newLocation = _bounds.Location;
			newLocation.Z += _bounds.SizeZ;

			for( int i = 0; i < c; i++ )
			{
				layer = _layer3DDefinitions[i];

				Rect3D bounds = new Rect3D();
				bounds.Location = newLocation;
				bounds.SizeX = this.Width;
				bounds.SizeY = this.Height;

				switch (layer.Depth.LengthType)
				{
				case Grid3DLengthType.Star:
					{
						bounds.SizeZ = (layer.Depth.Value / sizeStar) * sizeForStars;
						break;
					}
				case Grid3DLengthType.Pixel:
					{
						bounds.SizeZ = layer.Depth.Value;
						break;
					}
				}

				// A Rect3D's location is its minimum corner, so the box is moved back by its own
				// depth to sit behind the running front edge.
				Point3D newBoundsLocation = bounds.Location;
				newBoundsLocation.Z -= bounds.SizeZ;
				bounds.Location = newBoundsLocation;
				layer.Bounds = bounds;
				newLocation.Z -= bounds.SizeZ;
			}
		}
		/// <summary>
		/// Rows are laid from the top face downward, so the first row is the highest. Example:
		/// Height 10 with Pixel 4 then Star 1 gives the first row Y 1 to 5 and the second Y -5 to
		/// 1.
		/// </summary>
		private void CalculateRowBounds()
		{
			double sizeStar = 0, sizeForStars = this.Height;
			int c = this.Row3DDefinitions.Count;

			Row3DDefinition row;
			for( int i = 0; i < c; i++ )
			{
				row = _row3DDefinitions[i];

				switch (row.Height.LengthType)
				{
				case Grid3DLengthType.Star:
					{
						sizeStar += row.Height.Value;
						break;
					}
				case Grid3DLengthType.Pixel:
					{
						sizeForStars -= row.Height.Value;
						break;
					}
				}
			}

			Point3D newLocation = _bounds.Location;
			newLocation.Y += _bounds.SizeY;

			for( int i = 0; i < c; i++ )
			{
				row = _row3DDefinitions[i];

				Rect3D bounds = new Rect3D();
				bounds.Location = newLocation;
				bounds.SizeX = this.Width;
				bounds.SizeZ = this.Depth;

				switch (row.Height.LengthType)
				{
				case Grid3DLengthType.Star:
					{
						bounds.SizeY = (row.Height.Value / sizeStar) * sizeForStars;
						break;
					}
				case Grid3DLengthType.Pixel:
					{
						bounds.SizeY = row.Height.Value;
						break;
					}
				}

				Point3D newBoundsLocation = bounds.Location;
				newBoundsLocation.Y -= bounds.SizeY;
				bounds.Location = newBoundsLocation;
				row.Bounds = bounds;
				newLocation.Y -= bounds.SizeY;
			}
		}

		private void SetCellBounds( int column, int layer, int row )
		{
			CellIndentifier cellId = new CellIndentifier();
			cellId.Column = column;
			cellId.Layer = layer;
			cellId.Row = row;

			// Rect3D.Intersect changes newBounds in place, so after both calls it holds the box
			// shared by the column, layer and row slabs, which is the cell. An axis without
			// definitions leaves the whole grid box on that axis.
			Rect3D newBounds = _column3DDefinitions.Count > 0 ? _column3DDefinitions[column].Bounds : _bounds;
			if( _layer3DDefinitions.Count > 0 )
				newBounds.Intersect( _layer3DDefinitions[layer].Bounds );
			if( _row3DDefinitions.Count > 0 )
				newBounds.Intersect( _row3DDefinitions[row].Bounds );

			_cellBounds.Add( cellId, newBounds );
		}

		#endregion
	}
}
