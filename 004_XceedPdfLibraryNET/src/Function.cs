/*
 * Abstract base for the functions used in shading. Its constructor parses the entries common to
 * every function dictionary: the required Domain array becomes the input ranges, and the optional
 * Range array becomes the output ranges, each read as consecutive start/end number pairs.
 * GetNewFunction reads FunctionType and builds the matching subclass. Only type 2 is built; types
 * 0, 3 and 4 raise NotSupportedException and any other value raises InvalidDataException.
 * Subclasses implement Evaluate, which maps an input array to an output array.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal abstract class Function
    {
        internal Function( Dictionary<NameToken, IToken> dictionary )
        {
            if( dictionary == null )
                throw new ArgumentNullException( "dictionary" );

            // Domain
            // Required
            IToken domainEntry;
            ArrayToken domain;
            if( !dictionary.TryGetValue( NameToken.Domain, out domainEntry ) || ( domain = domainEntry as ArrayToken ) == null )
                throw new InvalidDataException( "Domain should exist in a Function as an ArrayToken." );

            // The count is half the array length. For example, Domain [0 1 0 10] gives two inputs
            // with ranges 0..1 and 0..10.
            this.InputParametersCount = domain.Data.Count / 2;
            this.InputParametersRanges = new List<Range>( this.InputParametersCount );

            for( int i = 0; i < domain.Data.Count; i++ )
            {
                NumberToken start = domain.Data[ i ] as NumberToken;
                if( start == null )
                    throw new InvalidDataException( "A range start value should be a NumberToken." );

                // The pre-increment consumes the end value within the same iteration, so the loop
                // advances two entries per range.
                NumberToken end = domain.Data[ ++i ] as NumberToken;
                if( end == null )
                    throw new InvalidDataException( "A range end value should be a NumberToken." );

                this.InputParametersRanges.Add( new Range( start.Data, end.Data ) );
            }

            // Range
            // Optional
            IToken rangeEntry;
            ArrayToken range;
            // When Range is absent or is not an array, OutputParametersCount stays 0 and
            // OutputParametersRanges stays null.
            if( dictionary.TryGetValue( NameToken.Range, out rangeEntry ) && ( range = rangeEntry as ArrayToken ) != null )
            {
                this.OutputParametersCount = range.Data.Count / 2;
                this.OutputParametersRanges = new List<Range>( this.OutputParametersCount );

                for( int i = 0; i < range.Data.Count; i++ )
                {
                    NumberToken start = range.Data[ i ] as NumberToken;
                    if( start == null )
                        throw new InvalidDataException( "A range start value should be a NumberToken." );

                    NumberToken end = range.Data[ ++i ] as NumberToken;
                    if( end == null )
                        throw new InvalidDataException( "A range end value should be a NumberToken." );

                    this.OutputParametersRanges.Add( new Range( start.Data, end.Data ) );
                }
            }
        }

        internal int InputParametersCount { get; }
        internal List<Range> InputParametersRanges { get; }

        internal int OutputParametersCount { get; }
        internal List<Range> OutputParametersRanges { get; }

        /// <summary>
        /// Factory that chooses the concrete function class from the dictionary's FunctionType. The
        /// dictionary is then handed to that class's constructor for full parsing.
        /// </summary>
        internal static Function GetNewFunction( Dictionary<NameToken, IToken> dictionary )
        {
            if( dictionary == null )
                throw new ArgumentNullException( "dictionary" );

            // FunctionType
            // Required
            IToken functionTypeEntry;
            NumberToken functionType;
            if( !dictionary.TryGetValue( NameToken.FunctionType, out functionTypeEntry ) || ( functionType = functionTypeEntry as NumberToken ) == null )
                throw new InvalidDataException( "FunctionType should be defined for a Function." );

            // The type is compared as a double, so 2.0 selects type 2, while 2.5 falls through to
            // the final InvalidDataException.
            double functionTypeValue = functionType.Data;

            if( functionTypeValue == 0 )
                throw new NotSupportedException( "Function Type0 is currently not supported." );

            if( functionTypeValue == 2 )
                return new ExponentialInterpolationFunction( dictionary );

            if( functionTypeValue == 3 )
                throw new NotSupportedException( "Function Type3 is currently not supported." );

            if( functionTypeValue == 4 )
                throw new NotSupportedException( "Function Type4 is currently not supported." );

            throw new InvalidDataException( "Function should be of type 0, 2, 3 or 4." );
        }

        internal abstract double[] Evaluate( double[] inputs );
    }
}
