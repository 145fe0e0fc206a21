/*
 * Models a separation colour space, which maps a single tint value to a colour in an alternate
 * space. The constructor checks the four-entry list, resolves the alternate space through
 * GetAlternateColorSpace and builds a tint function from the fourth entry. GetPaint feeds the tint
 * through that function and passes the function's outputs to the alternate space as its
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class SeparationColorSpace : ColorSpace
  {
    #region Public Fields

    internal const string Name = "Separation";
    #endregion

    #region Constructors

    internal SeparationColorSpace( IObjectFinder objectFinder, IList<IToken> data )
    {
      if( data == null )
        throw new ArgumentNullException( "data" );

      if( data.Count != 4 )
        throw new ArgumentException( $"A SeparationColorSpace must be initialized with 4 Datas, not {data.Count}.", "data" );

      var nameToken = data[ 0 ] as NameToken;
      if( nameToken == null )
        throw new ArgumentException( "A SeparationColorSpace first data must be a NameToken.", "data" );

      if( nameToken.Data != Name )
        throw new ArgumentException( "A SeparationColorSpace first data must be the name Separation.", "data" );

      var colorantNameToken = data[ 1 ] as NameToken;
      if( colorantNameToken == null )
        throw new ArgumentException( "A Separation color space must define a colorant name." );

      ColorantName = colorantNameToken;
      // This runs before the tint transform is checked, so a bad alternate space or a null
      // objectFinder is reported first.
      AlternateColorSpace = GetAlternateColorSpace( objectFinder, data[ 2 ] );
      TintTransformToken = data[ 3 ];

      // 4th Tint transform
      var dictionary = data[ 3 ] as DictionaryToken;
      if( dictionary != null )
      {
        TintFunction = Function.GetNewFunction( dictionary.Data );
      }
      else
      {
        var stream = data[ 3 ] as StreamToken;
        if( stream != null )
        {
          TintFunction = Function.GetNewFunction( stream.StreamDictionary );
        }
        else
        {
          throw new ArgumentException( "A SeparationColorSpace fourth data must be an DictionaryToken or StreamToken.", "data" );
        }
      }
    }

    #endregion

    #region Internal Properties

    internal ColorSpace AlternateColorSpace
    {
      get;
    }

    internal NameToken ColorantName
    {
      get;
    }

    /// <summary>
    /// The raw fourth entry, kept alongside the parsed TintFunction.
    /// </summary>
    internal IToken TintTransformToken
    {
      get;
    }

    #endregion

    #region Private Properties

    private Function TintFunction
    {
      get;
    }

    #endregion

    #region Internal Methods

    internal override string GetName()
    {
      return Name;
    }

    internal override Paint GetPaint( IList<IToken> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 1 )
        throw new ArgumentException( "SeparationColorSpace parameters must contain 1 items.", "parameters" );

      var param = parameters[ 0 ] as NumberToken;
      if( param == null )
        throw new ArgumentException( "A SeparationColorSpace must have 1 NumberToken parameter.", "parameters" );

      // Example: a tint of 0.5 whose function yields four values gives four number tokens, which a
      // DeviceCMYK alternate receives as its components.
      var functionOutputTokens = TintFunction.Evaluate( new[] { param.Data } ).Select( value => new NumberToken( value ) ).ToList<IToken>();
      return AlternateColorSpace.GetPaint( functionOutputTokens );
    }

    #endregion

    #region Private Methods

    private static ColorSpace GetAlternateColorSpace( IObjectFinder objectFinder, IToken data )
    {
      if( objectFinder == null )
        throw new ArgumentNullException( "objectFinder" );

      // Follows only one level of indirection; the resolved object's data replaces data for the
      // checks below.
      var indirectObject = data as IndirectObjectReferenceToken;
      if( indirectObject != null )
      {
        data = objectFinder.GetIndirectObject( indirectObject.Data ).Data;
      }

      // 3rd alternate ColorSpace
      string name;
      var nameToken = data as NameToken;
      if( nameToken != null )
      {
        name = nameToken.Data;
      }
      else
      {
        // For an array, the first entry names the space, as in a Lab array whose second entry is
        // its dictionary.
        var arrayToken = data as ArrayToken;
        if( arrayToken != null && arrayToken.Length > 0 )
        {
          var firstEntryName = arrayToken[ 0 ] as NameToken;
          if( firstEntryName != null )
          {
            name = firstEntryName.Data;
          }
          else
          {
            throw new ArgumentException( "A SeparationColorSpace third data must be an NameToken or ArrayToken.", "data" );
          }
        }
        else
        {
          throw new ArgumentException( "A SeparationColorSpace third data must be an NameToken or ArrayToken.", "data" );
        }
      }

      switch( name )
      {
        case "DeviceGray":
          return DeviceGrayColorSpace.Instance;

        case "DeviceRGB":
          return DeviceRGBColorSpace.Instance;

        case "DeviceCMYK":
          return DeviceCMYKColorSpace.Instance;

        case LabColorSpace.Name:
          // Passes the whole array, name and dictionary, because LabColorSpace expects both
          // entries.
          var arrayToken = data as ArrayToken;
          return new LabColorSpace( arrayToken.Data );

        default:
          throw new ArgumentException( "A SeparationColorSpace alternate ColorSpace must be DeviceGray, DeviceRGB, DeviceCMYK, Lab, CalGray, CalRGB or ICCBased.", "data" );
      }
    }

    #endregion
  }
}
