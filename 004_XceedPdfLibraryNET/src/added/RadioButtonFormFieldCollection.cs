/*
 * The options of a RadioButtonGroupFormField: an editable list of radio buttons whose changes
 * raise CollectionChanged, which the group handles by re-parenting and restyling its options.
 */
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  public class RadioButtonFormFieldCollection : EditableFormFieldCollection<RadioButtonFormField>
  {
    internal RadioButtonFormFieldCollection()
    {
    }

    internal RadioButtonFormFieldCollection( IList<RadioButtonFormField> radioButtons )
      : base( radioButtons )
    {
    }
  }
}
