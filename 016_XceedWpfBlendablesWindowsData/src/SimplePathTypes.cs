/*
 * Added from the callers (SimplePath, SimpleBinding, EvalBinding): the kind of binding source a SimplePath
 * names, the exception its parsing throws, and the type converter that reads a SimplePath from its text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Xceed.Wpf.Blendables.Windows.Data
{
  public enum SimpleBindingSourceKind
  {
    None,
    DataContext,
    ElementName,
    RelativeSource,
    Source
  }

  [Serializable]
  public class SimplePathException : Exception
  {
    public SimplePathException( string message )
      : base( message )
    {
    }
  }

  public class SimplePathConverter : TypeConverter
  {
    public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
    {
      return ( sourceType == typeof( string ) ) || base.CanConvertFrom( context, sourceType );
    }

    public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
    {
      string text = value as string;
      if( text != null )
        return SimplePath.FromPath( text, context );

      return base.ConvertFrom( context, culture, value );
    }

    public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
    {
      if( ( destinationType == typeof( string ) ) && ( value is SimplePath ) )
        return value.ToString();

      return base.ConvertTo( context, culture, value, destinationType );
    }
  }
}
