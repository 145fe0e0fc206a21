/*
 * Holds the borders of one cell, keyed by side, in a dictionary that is created on first use and
 * set back to null when its last entry is removed. Borders go in through Add, which subscribes
 * BorderChanged to each one, so any edit to a stored border is raised again on the collection as
 * "Side.Property", for example "Left.Color". Replacing a whole side through the indexer raises
 * "Side.Border" instead. The Set helpers fill groups of sides through the indexer, Merge, Clone
 * and UpdateFromBorders copy borders between collections, and the static helpers build and split
 * the dotted property names used by these events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum BorderType
  {
    Top,
    Bottom,
    Left,
    Right,
    DiagonalUp,
    DiagonalDown,
    Vertical,
    Horizontal
  }

  internal class BorderCollection : StyleBase<BorderCollection>
  {
    internal const string BorderProperty = "Border";
    /// <summary>
    /// Null until a border is first stored, and reset to null by Remove once it is empty.
    /// </summary>
    private Dictionary<BorderType, Border> m_borders;

    internal BorderCollection()
    {
    }

    private BorderCollection( BorderCollection baseBorder, bool isReadonly = false )
      : base( baseBorder, isReadonly )
    {
    }

    public Border this[BorderType borderType]
    {
      get
      {
        //Generally the storing is performed using the clone method (to avoid issues with aliassing reference).
        //But in this case, we need to have direct access to the value we want in order to modify it directly without affecting the original value.
        if( m_borders == null )
          m_borders = new Dictionary<BorderType, Border>();

        // The getter never returns null: a missing side gets a new empty Border stored under its
        // key, so merely reading a side raises Count.
        if( TryGetValue( borderType, out Border border ) )
          return border;
        else
        {
          Border newBorder = new Border();
          return Add( borderType, newBorder );
        }
      }

      set
      {
        if( IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly BorderCollection!" );

        if( m_borders == null )
          m_borders = new Dictionary<BorderType, Border>();

        if( TryGetValue( borderType, out Border border ) )
        {
          // Assigning a border equal to the one stored does nothing and raises no event.
          if( !border.Equals( value ) )
          {
            Remove( borderType );
            // The assigned instance itself is stored, not a copy; a null value or a None style
            // leaves the side empty, and the event then reports null as the new value.
            Border newBorder = ( ( value == null ) || value.Style == LineStyle.None ) ? null : Add( borderType, value );
            OnPropertyChanged( borderType.ToString() + "." + BorderProperty, border, newBorder );
          }
        }
        else
        {
          // An empty side assigned a None style still raises a change event, with null as both old
          // and new value.
          Border newBorder = ( ( value == null ) || ( value.Style == LineStyle.None ) ) ? null : Add( borderType, value );
          OnPropertyChanged( borderType.ToString() + "." + BorderProperty, null, newBorder );
        }
      }
    }

    /// <summary>
    /// Zero when no dictionary exists yet.
    /// </summary>
    internal int Count => m_borders?.Count ?? 0;

    public override bool Equals( object obj )
    {
      BorderCollection otherBorderCollection = obj as BorderCollection;
      if( otherBorderCollection == null )
        return false;

      // Two collections that have never stored a border are equal; otherwise the sides must match
      // key for key, with each pair compared by Border.Equals.
      if( ( m_borders == null ) && ( otherBorderCollection.m_borders == null ) )
        return true;

      if( ( m_borders == null && otherBorderCollection.m_borders != null )
        || ( m_borders != null && otherBorderCollection.m_borders == null ) )
      {
        return false;
      }

      if( m_borders.Count != otherBorderCollection.m_borders.Count )
        return false;

      foreach( KeyValuePair<BorderType, Border> pair in m_borders )
      {
        if( !otherBorderCollection.TryGetValue( pair.Key, out Border border ) )
          return false;

        if( !pair.Value.Equals( border ) )
          return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      int hashCode = 0;

      if( m_borders != null )
      {
        foreach( KeyValuePair<BorderType, Border> pair in m_borders )
        {
          // Keys are ignored and the parts are combined by XOR, so the result does not depend on
          // order; two equal borders on different sides, such as identical Left and Right, cancel
          // to 0.
          hashCode = hashCode ^ pair.Value.GetHashCode();
        }
      }

      return hashCode;
    }

    /// <summary>
    /// Each side gets its own Border instance, so a later edit to one side does not change the
    /// others. A missing colour defaults to black, and a None style empties the four sides through
    /// the indexer setter.
    /// </summary>
    public void SetOutline( LineStyle lineStyle, System.Drawing.Color? color = default( System.Drawing.Color? ) )
    {
      System.Drawing.Color colorOrDefault = color.HasValue ? color.Value : System.Drawing.Color.Black;
      this[BorderType.Left] = new Border() { Style = lineStyle, Color = colorOrDefault };
      this[BorderType.Right] = new Border() { Style = lineStyle, Color = colorOrDefault };
      this[BorderType.Top] = new Border() { Style = lineStyle, Color = colorOrDefault };
      this[BorderType.Bottom] = new Border() { Style = lineStyle, Color = colorOrDefault };
    }

    public void SetThemeOutline( LineStyle lineStyle, ThemeColor themeColor = null )
    {
      // Without a theme colour the outline falls back to a plain black one.
      if( themeColor == null )
      {
        this.SetOutline( lineStyle );
        return;
      }

      this[BorderType.Left] = new Border() { Style = lineStyle, ThemeColor = themeColor };
      this[BorderType.Right] = new Border() { Style = lineStyle, ThemeColor = themeColor };
      this[BorderType.Top] = new Border() { Style = lineStyle, ThemeColor = themeColor };
      this[BorderType.Bottom] = new Border() { Style = lineStyle, ThemeColor = themeColor };
    }

    /// <summary>
    /// Sets both diagonals to the same style, with black as the default colour.
    /// </summary>
    public void SetDiagonals( LineStyle lineStyle, System.Drawing.Color? color = default( System.Drawing.Color? ) )
    {
      System.Drawing.Color colorOrDefault = color.HasValue ? color.Value : System.Drawing.Color.Black;
      this[BorderType.DiagonalDown] = new Border() { Style = lineStyle, Color = colorOrDefault };
      this[BorderType.DiagonalUp] = new Border() { Style = lineStyle, Color = colorOrDefault };
    }

    /// <summary>
    /// Without a theme colour the diagonals fall back to plain black ones.
    /// </summary>
    public void SetThemeDiagonals( LineStyle lineStyle, ThemeColor themeColor = null )
    {
      if( themeColor == null )
      {
        this.SetDiagonals( lineStyle );
        return;
      }

      this[BorderType.DiagonalDown] = new Border() { Style = lineStyle, ThemeColor = themeColor };
      this[BorderType.DiagonalUp] = new Border() { Style = lineStyle, ThemeColor = themeColor };
    }

    /// <summary>
    /// Covers only the inner Horizontal and Vertical lines, with black as the default colour.
    /// </summary>
    public void SetInside( LineStyle lineStyle, System.Drawing.Color? color = default( System.Drawing.Color? ) )
    {
      System.Drawing.Color colorOrDefault = color.HasValue ? color.Value : System.Drawing.Color.Black;
      this[BorderType.Horizontal] = new Border() { Style = lineStyle, Color = colorOrDefault };
      this[BorderType.Vertical] = new Border() { Style = lineStyle, Color = colorOrDefault };
    }

    /// <summary>
    /// Without a theme colour the inner lines fall back to plain black ones.
    /// </summary>
    public void SetThemeInside( LineStyle lineStyle, ThemeColor themeColor = null )
    {
      if( themeColor == null )
      {
        this.SetInside( lineStyle );
        return;
      }

      this[BorderType.Horizontal] = new Border() { Style = lineStyle, ThemeColor = themeColor };
      this[BorderType.Vertical] = new Border() { Style = lineStyle, ThemeColor = themeColor };
    }

    internal static string GetBorderTypeAsString( BorderType borderType )
    {
      switch( borderType )
      {
        case ( BorderType.Top ):
          return "top";
        case ( BorderType.Bottom ):
          return "bottom";
        case ( BorderType.Left ):
          return "left";
        case ( BorderType.Right ):
          return "right";
        // Both diagonal directions share the single name "diagonal"; Vertical and Horizontal have
        // no name and give null.
        case ( BorderType.DiagonalDown ):
        case ( BorderType.DiagonalUp ):
          return "diagonal";
        default:
          return null;
      }
    }

    /// <summary>
    /// Splits a name such as "Left.Color" into (Left, "Color"). It gives null unless there are
    /// exactly two parts, the first parses as a BorderType and the second is one of the four known
    /// property names.
    /// </summary>
    internal static System.Tuple<BorderType, string> GetBorderProperty( string propertyName )
    {
      if( propertyName == null )
        return null;

      string[] splitReferenceName = propertyName.Split( '.' );
      if( splitReferenceName.Count() != 2 )
        return null;

      // Enum.TryParse is case-sensitive here and also accepts a numeric string, so "0" parses as
      // Top.
      if( !Enum.TryParse<BorderType>( splitReferenceName[0], out BorderType borderType ) )
        return null;

      string borderProperty = splitReferenceName[1];
      if( ( borderProperty != Border.ColorProperty ) && ( borderProperty != Border.StyleProperty ) && ( borderProperty != Border.ThemeColorProperty )
        && ( borderProperty != BorderCollection.BorderProperty ) )
      {
        return null;
      }

      return Tuple.Create( borderType, borderProperty );
    }

    /// <summary>
    /// Swaps the side of a dotted name, so "Left.Color" with Right gives "Right.Color"; the old
    /// first part is not checked, and a name without exactly one dot gives null.
    /// </summary>
    internal static string ModifyBorderPropertyName( string originalPropertyName, BorderType newBorderType )
    {
      if( originalPropertyName == null )
        return originalPropertyName;

      string[] splitReferenceName = originalPropertyName.Split( '.' );
      if( splitReferenceName.Count() != 2 )
        return null;

      splitReferenceName[0] = newBorderType.ToString();
      return string.Join( ".", splitReferenceName );
    }

    /// <summary>
    /// Five empty borders, each with a None style and no colour, are added through Add so that
    /// their edits are forwarded; no change events are raised.
    /// </summary>
    internal static BorderCollection GetDefaultBorders()
    {
      BorderCollection defaultBorders = new BorderCollection();
      defaultBorders.Add( BorderType.Left, new Border() );
      defaultBorders.Add( BorderType.Right, new Border() );
      defaultBorders.Add( BorderType.Top, new Border() );
      defaultBorders.Add( BorderType.Bottom, new Border() );
      defaultBorders.Add( BorderType.DiagonalDown, new Border() );
      return defaultBorders;
    }

    internal override void SetProperties( BorderCollection baseBorders, bool isReadonly = false )
    {
    }

    internal override void SetProperty( string propertyName, object newPropertyValue )
    {
    }

    /// <summary>
    /// Sides missing here get writable clones of the other collection's borders, and sides present
    /// on both are filled field by field through Border.Merge. Neither step raises an event on this
    /// collection.
    /// </summary>
    internal override void Merge( BorderCollection borders )
    {
      if( borders.m_borders == null )
        return;

      foreach( KeyValuePair<BorderType, Border> pair in borders.m_borders )
      {
        if( !this.TryGetValue( pair.Key, out Border currentBorder ) )
          this.Add( pair.Key, pair.Value.Clone( false ) );
        else
          currentBorder.Merge( pair.Value );
      }
    }

    internal BorderCollection Clone( bool isReadonly )
    {
      // The copy is deep: each border is cloned with the same read-only flag and added through
      // Add, so the copy listens only to its own borders.
      BorderCollection clone = new BorderCollection( this, isReadonly );

      if( m_borders != null )
      {
        foreach( KeyValuePair<BorderType, Border> pair in m_borders )
        {
          clone.Add( pair.Key, pair.Value.Clone( isReadonly ) );
        }
      }
      return clone;
    }

    /// <summary>
    /// Covers the case where no dictionary exists yet, reporting the side as missing.
    /// </summary>
    internal bool TryGetValue( BorderType borderType, out Border border )
    {
      if( m_borders == null )
      {
        border = null;
        return false;
      }

      return m_borders.TryGetValue( borderType, out border );
    }

    /// <summary>
    /// Adds writable clones of the given borders, replacing any sides that have the same key and
    /// keeping all other sides; no change events are raised.
    /// </summary>
    internal void UpdateFromBorders( BorderCollection baseBorders )
    {
      if( baseBorders.m_borders != null )
      {
        foreach( KeyValuePair<BorderType, Border> pair in baseBorders.m_borders )
        {
          this.Add( pair.Key, pair.Value.Clone( false ) );
        }
      }
    }

    internal Border Add( BorderType borderType, Border border )
    {
      if( m_borders == null )
        m_borders = new Dictionary<BorderType, Border>();

      // Clearing the key first lets Dictionary.Add replace an existing entry instead of throwing
      // on a duplicate key.
      if( m_borders.TryGetValue( borderType, out Border oldBorder ) )
        oldBorder.PropertyChanged -= BorderChanged;
      m_borders.Remove( borderType );

      // The subscription is what lets later edits to this border reach listeners of the collection
      // through BorderChanged.
      border.PropertyChanged += BorderChanged;
      m_borders.Add( borderType, border );

      return border;
    }

    internal void Remove( BorderType borderType )
    {
      if( !TryGetValue( borderType, out Border border ) )
        return;

      // Unsubscribing keeps edits to the removed border from still being reported under this
      // collection.
      border.PropertyChanged -= BorderChanged;
      m_borders.Remove( borderType );

      if( this.Count == 0 )
        m_borders = null;
    }

    internal void RemoveAll()
    {
      if( m_borders == null )
        return;

      // Iterates over a snapshot because Remove changes the dictionary during the loop and sets it
      // to null after the last entry.
      foreach( KeyValuePair<BorderType, Border> pair in m_borders?.ToList() )
      {
        Remove( pair.Key );
      }
    }

    private void BorderChanged( object sender, OldNewValuesPropertyChangedEventArgs e )
    {
      string propertyName = e.PropertyName;

      if( sender is Border border && ( m_borders != null ) )
      {
        // The side is found by reference rather than by value through Border.Equals, and its name
        // is put in front of the border's property name, so a Color change on the left side is
        // raised as "Left.Color".
        BorderType borderType = m_borders.FirstOrDefault( entry => object.ReferenceEquals( entry.Value, border ) ).Key;
        propertyName = borderType.ToString() + "." + propertyName;
      }

      OnPropertyChanged( new OldNewValuesPropertyChangedEventArgs( propertyName, e.OldValue, e.NewValue ) );
    }
  }
}
