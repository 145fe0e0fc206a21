/*
 * Wraps a Type 3 font from an existing document as read-only. It never writes a generated
 * ToUnicode CMap, and encoding any non-empty sequence of Unicode values into bytes throws
 * NotSupportedException, while an empty sequence still passes through to the base class.
 */
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  class Type3Font : SimpleFont
  {
    internal Type3Font( IObjectFinder objectFinder, 
                        IDictionary<NameToken, IToken> fontDictionary,
                        IndirectObjectReference reference )
      : base( objectFinder, fontDictionary, reference )
    {
      this.IsReadOnly = true;
    }

    internal override string SubType => SubTypeName;

    internal override bool CanWriteGeneratedToUnicodeCMap => false;

    internal override byte[] GetBytesFromUnicodes( int[] unicodes )
    {
      if( IsReadOnly && ( unicodes.Length > 0 ) )
        throw new System.NotSupportedException( "Font " + Name + " is a Type3 font. This type of font is currently not supported." );

      return base.GetBytesFromUnicodes( unicodes );
    }

    private const string SubTypeName = "Type3"; 
  }
}
