/*
 * Implements a single-input exponential interpolation that blends, for each output component,
 * between the endpoint values C0 and C1 according to the input raised to the exponent N. The
 * Function base constructor runs first and parses Domain and Range. That supplies
 * InputParametersCount and OutputParametersCount, which this constructor and Evaluate rely on to
 * check the input and to size C0, C1 and the result array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal class ExponentialInterpolationFunction : Function
    {
        internal ExponentialInterpolationFunction( Dictionary<NameToken, IToken> dictionary )
            : base( dictionary )
        {
            // Only one input is accepted because the formula raises a single scalar to the power
            // N.
            if( InputParametersCount != 1 )
                throw new InvalidDataException( "An ExponentialInterpolationFunction should have only 1 input parameter." );

            // N
            // Required
            IToken nEntry;
            NumberToken n;
            if( !dictionary.TryGetValue( NameToken.N, out nEntry ) || ( n = nEntry as NumberToken ) == null )
                throw new InvalidDataException( "N should exist in an ExponentialInterpolationFunction as a NumberToken." );

            // N is kept as a double, so non-integer exponents such as 0.5 are stored as given.
            m_interpolationExponent = n.Data;

            // C0
            // Optional
            IToken c0Entry;
            ArrayToken c0;
            if( dictionary.TryGetValue( NameToken.C0, out c0Entry ) && ( c0 = c0Entry as ArrayToken ) != null )
            {
                // C0 must hold exactly one number per output, using the output count taken from
                // the Range entry.
                if( c0.Length != OutputParametersCount )
                    throw new InvalidDataException( "C0 parameter should contain the same number of items as the OutputParametersCount property." );

                if( !c0.Data.All( token => token is NumberToken ) )
                    throw new InvalidDataException( "C0 parameter should contain NumberTokens." );

                // The numbers are copied into a new list, so later changes to the token array do
                // not affect this function.
                m_resultsWhen0 = c0.Data.Select( token => ( ( NumberToken )token ).Data ).ToList();
            }
            else
            {
                m_resultsWhen0 = Enumerable.Repeat( 0.0, OutputParametersCount ).ToList();
            }

            // C1
            // Optional
            IToken c1Entry;
            ArrayToken c1;
            if( dictionary.TryGetValue( NameToken.C1, out c1Entry ) && ( c1 = c1Entry as ArrayToken ) != null )
            {
                // C1 follows the same count and type rules as C0, giving each output index a value
                // at x = 1.
                if( c1.Length != OutputParametersCount )
                    throw new InvalidDataException( "C1 parameter should contain the same number of items as the OutputParametersCount property." );

                if( !c1.Data.All( token => token is NumberToken ) )
                    throw new InvalidDataException( "C1 parameter should contain NumberTokens." );

                m_resultsWhen1 = c1.Data.Select( token => ( ( NumberToken )token ).Data ).ToList();
            }
            else
            {
                m_resultsWhen1 = Enumerable.Repeat( 1.0, OutputParametersCount ).ToList();
            }
        }

        /// <summary>
        /// Rejects an input array whose length differs from the single input. The input value
        /// itself is used as given and is not clipped to the Domain.
        /// </summary>
        internal override double[] Evaluate( double[] inputs )
        {
            if( inputs.Length != InputParametersCount )
                throw new InvalidDataException( "The input parameters of the ExponentialInterpolationFunction do not match the InputParametersCount which is " + this.InputParametersCount );

            double input = inputs[ 0 ];

            // f( x ) = C0 + x^N * ( C1 - C0 ) where ( 0 <= x <= 1 ) and ( N >= 0 )

            double[] results = new double[ this.OutputParametersCount ];

            for( int i = 0; i < results.Length; i++ )
            {
                // With C0 = [0], C1 = [1], N = 2 and input 0.5, the result is 0 + 0.25 * (1 - 0) =
                // 0.25.
                double unclippedValue = m_resultsWhen0[ i ] + Math.Pow( input, m_interpolationExponent ) * ( m_resultsWhen1[ i ] - m_resultsWhen0[ i ] );
                // Each component goes through ClipToRange of the Range entry at the same index, so
                // each output is bounded by its own range.
                results[ i ] = this.OutputParametersRanges[ i ].ClipToRange( unclippedValue );
            }

            return results;
        }

        private readonly double m_interpolationExponent;
        private readonly List<double> m_resultsWhen0;
        private readonly List<double> m_resultsWhen1;
    }
}
