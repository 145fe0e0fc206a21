/*
 * Converts an object to an empty string whenever a descriptor context is supplied, so its row text
 * stays blank while its child properties can still be expanded. All other conversions go to the
 * base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Microsoft.Win32;

namespace Xceed.Validation.Design
{
  internal class BlankExpandableObjectConverter : ExpandableObjectConverter
  {
    #region GetStandardValuesSupported

    public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
    {
      // No drop-down list of standard values is offered.
      return false;
    }
    #endregion

    #region GetStandardValuesExclusive

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return true;
    }
    #endregion

    #region ConvertTo Method

    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object value,
      Type destinationType)
    {
      // A null context skips this branch, so string conversion falls to the base, which yields the
      // object's own text.
      if( destinationType == typeof( System.String ) &&( context != null ) )
      {
        return String.Empty;
      }

      return base.ConvertTo( context, culture, value, destinationType );
    }
    #endregion
  }
} 
