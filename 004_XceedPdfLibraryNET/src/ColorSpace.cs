/*
 * Base type and factory for PDF color spaces. GetNewColorSpace maps a color space name to an
 * instance, handing out shared singletons for the three device spaces and building the others from
 * their token arrays, then stamps the given indirect reference on the result.
 * GetExpectedColorOperandCount tells how many numeric operands a color-setting operation needs for
 * a space, and subclasses turn those operands into a Paint through GetPaint. On save, Write emits
 * any objects a space owns and GetPageTokenToWrite yields the token a resource dictionary should
 * hold.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal abstract class ColorSpace
  {
    #region Constructors

    protected ColorSpace()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Null when the space appears inline; set when it lives in its own indirect object, which
    /// changes what Write and GetPageTokenToWrite produce.
    /// </summary>
    internal IndirectObjectReference ObjectReference
    {
      get;
      set;
    }

    #endregion
    
    #region Methods

    /// <summary>
    /// Accepts exactly the eleven names GetNewColorSpace handles; the string switch compares them
    /// case-sensitively.
    /// </summary>
    internal static bool IsValidColorSpaceName( string colorSpaceName )
    {
      switch( colorSpaceName )
      {
        case DeviceGrayColorSpace.Name:
        case DeviceCMYKColorSpace.Name:
        case SeparationColorSpace.Name:
        case DeviceRGBColorSpace.Name:
        case ICCBasedColorSpace.Name:
        case DeviceNColorSpace.Name:
        case PatternColorSpace.Name:
        case IndexedColorSpace.Name:
        case CalGrayColorSpace.Name:
        case LabColorSpace.Name:
        case CalRGBColorSpace.Name:
          return true;

        default:
          return false;
      }
    }

    internal static ColorSpace GetNewColorSpace( IObjectFinder objectFinder, string colorSpaceName, IndirectObjectReference objectReference = null, IList<IToken> colorSpaceTokens = null )
    {
      // An empty name throws ArgumentNullException, the same as a null one.
      if( string.IsNullOrEmpty( colorSpaceName ) )
        throw new ArgumentNullException( "colorSpaceName" );

      ColorSpace newColorSpace = null;
      switch( colorSpaceName )
      {
        case DeviceGrayColorSpace.Name:
          // The device spaces are shared singletons and ignore colorSpaceTokens.
          newColorSpace = DeviceGrayColorSpace.Instance;
          break;

        case DeviceRGBColorSpace.Name:
          newColorSpace = DeviceRGBColorSpace.Instance;
          break;

        case DeviceCMYKColorSpace.Name:
          newColorSpace = DeviceCMYKColorSpace.Instance;
          break;

        case ICCBasedColorSpace.Name:
          newColorSpace = new ICCBasedColorSpace( objectFinder, colorSpaceTokens );
          break;
          
        case SeparationColorSpace.Name:
          newColorSpace = new SeparationColorSpace( objectFinder, colorSpaceTokens );
          break;

        case DeviceNColorSpace.Name:
          newColorSpace = new DeviceNColorSpace( colorSpaceTokens );
          break;

        case PatternColorSpace.Name:
          newColorSpace = new PatternColorSpace( colorSpaceTokens );
          break;

        case IndexedColorSpace.Name:
          newColorSpace = new IndexedColorSpace( colorSpaceTokens );
          break;

        case LabColorSpace.Name:
          newColorSpace = new LabColorSpace( colorSpaceTokens );
          break;

        case CalGrayColorSpace.Name:
          newColorSpace = new CalGrayColorSpace( colorSpaceTokens );
          break;

        case CalRGBColorSpace.Name:
          newColorSpace = new CalRGBColorSpace( colorSpaceTokens );
          break;

        default:
          throw new NotSupportedException( "The color space named " + colorSpaceName + " is not supported." );
      }

      // This also runs for the shared device singletons, so it replaces their ObjectReference for
      // every holder of that instance, and a call with the default null clears it.
      newColorSpace.ObjectReference = objectReference;
      return newColorSpace;
    }

    internal static int GetExpectedColorOperandCount( ColorSpace colorSpace )
    {
      if( colorSpace == null )
        throw new ArgumentNullException( "colorSpace" );

      // ICC-based spaces are checked first because their count comes from the profile stream's N
      // entry (1, 3 or 4) rather than from the name.
      ICCBasedColorSpace iccBasedSpace = colorSpace as ICCBasedColorSpace;
      if( iccBasedSpace != null )
        return iccBasedSpace.ColorComponentCount;

      switch( colorSpace.GetName( ) )
      {
        case DeviceGrayColorSpace.Name:
        case SeparationColorSpace.Name:
        case CalGrayColorSpace.Name:
        case IndexedColorSpace.Name:
          return 1;

        case DeviceRGBColorSpace.Name:
        case CalRGBColorSpace.Name:
          return 3;

        case DeviceCMYKColorSpace.Name:
          return 4;

        // Names not listed above, such as DeviceN, throw InvalidOperationException.
        default:
          throw new InvalidOperationException( "The color space '" + colorSpace.GetName( ) + "' does not define an expected color operand count." );
      }
    }

    internal abstract string GetName();

    internal abstract Paint GetPaint(IList<IToken> parameters);

    /// <summary>
    /// The default emits nothing; overrides write their own indirect object when they have one.
    /// </summary>
    internal virtual IList<ObjectToken> Write( Stream stream, PdfDocument pdfDoc, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions )
    {
      return new List<ObjectToken>( );
    }

    /// <summary>
    /// Example: DeviceRGB with no reference yields the name /DeviceRGB; with a reference it yields
    /// that reference instead.
    /// </summary>
    internal virtual IToken GetPageTokenToWrite( )
    {
      return this.ObjectReference != null
                ? new IndirectObjectReferenceToken( this.ObjectReference )
                : ( IToken )new NameToken( this.GetName( ) );
    }

    #endregion
  }
}
