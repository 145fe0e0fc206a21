/*
 * Base of the style parts (borders, border collections): a read-only flag fixed at construction,
 * property change events carrying old and new values, and the copy/set/merge operations each part
 * implements. The copying constructor takes its values through SetProperties.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class OldNewValuesPropertyChangedEventArgs : PropertyChangedEventArgs
  {
    internal OldNewValuesPropertyChangedEventArgs( string propertyName, object oldValue, object newValue )
      : base( propertyName )
    {
      this.OldValue = oldValue;
      this.NewValue = newValue;
    }

    internal object OldValue { get; }

    internal object NewValue { get; }
  }

  internal interface IReadonlyBorder
  {
    Color? Color { get; }
    LineStyle Style { get; }
    ThemeColor ThemeColor { get; }
    Border Clone();
  }

  internal abstract class StyleBase<T>
  {
    private readonly bool m_isReadonly;

    protected StyleBase()
    {
    }

    protected StyleBase( T baseObject, bool isReadonly )
    {
      this.SetProperties( baseObject, isReadonly );
      m_isReadonly = isReadonly;
    }

    internal event EventHandler<OldNewValuesPropertyChangedEventArgs> PropertyChanged;

    internal bool IsReadonly()
    {
      return m_isReadonly;
    }

    internal abstract void SetProperties( T baseObject, bool isReadonly = false );

    internal abstract void SetProperty( string propertyName, object newPropertyValue );

    internal abstract void Merge( T baseObject );

    protected void OnPropertyChanged( string propertyName, object oldValue, object newValue )
    {
      this.OnPropertyChanged( new OldNewValuesPropertyChangedEventArgs( propertyName, oldValue, newValue ) );
    }

    protected void OnPropertyChanged( OldNewValuesPropertyChangedEventArgs e )
    {
      this.PropertyChanged?.Invoke( this, e );
    }
  }
}
