/*
 * Binding validation rule that rejects null values and values whose text form is empty.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Xceed.Installer.UI
{
  public class RequiredFieldValidationRule : ValidationRule
  {
    public override ValidationResult Validate( object value, CultureInfo cultureInfo )
    {
      // Whitespace-only text passes, because only a null value or an empty ToString result fails.
      if( ( value == null ) || string.IsNullOrEmpty( value.ToString() ) )
        return new ValidationResult( false, "This field is required." );

      return ValidationResult.ValidResult;
    }
  }
}
