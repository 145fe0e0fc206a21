/*
 * Turns a compact path string such as "(int)myElement.Width:{StaticResource conv}#5" into binding
 * parts: a typecast, a source, a property path or XPath, a converter and a converter parameter.
 * ProvideValue builds a SimplePathParser from the XAML service provider, and ResolveSimplePath
 * then calls ParseSimplePath, which splits the string with the bracket-aware helpers and resolves
 * each part through ResolveObjectReference. Parts that cannot be found yet, such as a static
 * resource, stay as StaticResourceExtension placeholders. These are retried through a parser
 * attached by the inherited Parser property on the target object or root element, with resolutions
 * cached in a ResolutionDictionary. Static helpers at the end convert values to a target type
 * through TypeConverters and Convert.ChangeType.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Media;
using Xceed.Wpf.Blendables.Windows.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Data
{
	/// <summary>
	/// Represents a data Path, with an optional IValueConverter.
	/// SimplePath works in conjunction with SimpleBinding.
	/// </summary>
	[MarkupExtensionReturnType( typeof( SimplePath ) )]
	[TypeConverter( typeof( SimplePathConverter ) )]
	public class SimplePath : MarkupExtension
	{
		#region Data Members
		/// <summary>
		/// Created lazily by the PropertyPathConverter property and shared by every instance to
		/// turn path text into a PropertyPath.
		/// </summary>
		private static PropertyPathConverter _propertyPathConverter;

		private IValueConverter _converter;
		private object _converterParameter;
		private PropertyPath _path;
		private string _sPath;
		private Type _typecast;
		private string _xPath;

		/// <summary>
		/// DependencyProperty.UnsetValue, not null, marks that no source was given, so a null
		/// source can still be told apart from an absent one.
		/// </summary>
		private object _source = DependencyProperty.UnsetValue;
		/// <summary>
		/// Stays None unless the five-argument constructor or a resolved Source attribute sets it.
		/// </summary>
		private SimpleBindingSourceKind _sourceKind = SimpleBindingSourceKind.None;

		/// <summary>
		/// True when there is nothing left to parse: the default, an empty SPath, or after every
		/// attribute resolved; setting a non-empty SPath makes it false.
		/// </summary>
		private bool _isResolved = true;
		/// <summary>
		/// Kept between ProvideValue calls while parts are still unresolved, so cached resolutions
		/// and pending attributes survive; dropped once everything resolves.
		/// </summary>
		private ResolutionDictionary _cachedResolutionDictionary;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an instance of SimplePath.
		/// </summary>
		public SimplePath()
		{
		}

		/// <summary>
		/// Creates an instance of SimplePath.
		/// </summary>
		/// <param name="sPath">The string representation of a SimplePath.</param>
		public SimplePath( string sPath )
		{
			// Goes through the property setter so _isResolved becomes false for a non-empty string
			// and parsing happens on ProvideValue.
			this.SPath = sPath;
		}

		/// <summary>
		/// Creates an instance of SimplePath.
		/// </summary>
		/// <param name="typecast">Optional. An object type that the output of the IValueConverter should be cast to. No effect if an IValueConverter is not present.</param>
		/// <param name="source">Optional. An object from which to retrieve the data value. Can be either a string, which is interpreted as a FrameworkElement.Name; or a RelativeSource.</param>
		/// <param name="path">Optional. A PropertyPath describing the location of data, as a property or indexed property.</param>
		/// <param name="converter">Optional. An IValueConverter that can be used to convert data during the binding transfer.</param>
		/// <param name="converterParameter">Optional. A parameter passed to the IValueConverter to affect its conversion.</param>
		public SimplePath( Type typecast, object source, PropertyPath path, IValueConverter converter, object converterParameter )
		{
			_typecast = typecast;
			// A null source is stored as UnsetValue, so it takes the DataContext kind below
			// instead of Source.
			_source = ( source == null ) ? DependencyProperty.UnsetValue : source;
			_path = path;
			_converter = converter;
			_converterParameter = converterParameter;

			// With no source the binding falls back to DataContext; a string is taken as an
			// element name, a RelativeSource as such, and any other object as a direct Source.
			_sourceKind = SimpleBindingSourceKind.DataContext;

			if( _source != DependencyProperty.UnsetValue )
			{
				if( _source is string )
				{
					_sourceKind = SimpleBindingSourceKind.ElementName;
				}
				else if( _source is RelativeSource )
				{
					_sourceKind = SimpleBindingSourceKind.RelativeSource;
				}
				else
				{
					_sourceKind = SimpleBindingSourceKind.Source;
				}
			}
		}

		#endregion

		#region Overrides of MarkupExtension

		/// <summary>
		/// Provides an Object that should be the value of the property on which this markup extension is applied.
		/// </summary>
		/// <param name="sp">An IServiceProvider that can provide services to the object.</param>
		/// <returns>This SimplePath, resolved as far as the available services allow.</returns>
		public sealed override object ProvideValue( IServiceProvider sp )
		{
			// Without services nothing can be resolved, so the instance comes back with its string
			// unparsed.
			if( sp == null )
			{
				return this;
			}

			// A cache is needed only while parsing remains; when already resolved the parser gets
			// null, and ResolveSimplePath then does no parsing.
			if( !_isResolved && _cachedResolutionDictionary == null )
			{
				_cachedResolutionDictionary = new ResolutionDictionary();
			}

			SimplePathParser targetObjParser = new SimplePathParser( sp, _cachedResolutionDictionary );

			// First attempt, using only the services of the object the extension is set on.
			ResolveSimplePath( targetObjParser );

			SimplePathParser rootElementParser = null;

			//If more resolution is needed, look for a parser attached to the TargetObject or the root element
			if( !_isResolved )
			{
				if( targetObjParser.TargetObject != null )
				{
					// ParserProperty is registered with the Inherits option, so this read also
					// finds a parser set on an ancestor of the target.
					rootElementParser = targetObjParser.TargetObject.GetValue( ParserProperty ) as SimplePathParser;
				}

				if( rootElementParser == null )
				{
					DependencyObject rootElement = targetObjParser.GetRootElement();
					if( rootElement != null )
					{
						rootElementParser = rootElement.GetValue( ParserProperty ) as SimplePathParser;
					}
				}

				//if the root element has the parser with the missing info, update the referenced structures, and resolve.
				if( rootElementParser != null )
				{
					// The found parser takes the target parser's resolution dictionary before the
					// second attempt, so the cache and pending attributes carry over.
					rootElementParser.Reinitialize( targetObjParser.ResolutionDictionary );
					ResolveSimplePath( rootElementParser );
				}
			}

			// Once resolved, the cache is no longer needed and a later call to ProvideValue skips
			// parsing.
			if( _isResolved )
			{
				_cachedResolutionDictionary = null;
			}

			// ProvideValue returns this instance in every case; unresolved parts only produce
			// trace output.
			object result = this;

			if( !_isResolved )
			{
				// Every attribute still in the target parser's table was not resolved by either
				// attempt and is reported one by one.
				foreach( SimplePathAttribute attribute in targetObjParser.BindingAttributes.Values )
				{
					SimpleBinding.TraceOutput( string.Format( ErrorMessages.GetMessage( "UnableToResolveSimplePathAttribute" ), attribute.StringValue ) );
				}

				// With no attached parser found, the trace gives a hint naming the root element,
				// with its Name when it has one.
				if( rootElementParser == null )
				{
					DependencyObject rootElement = targetObjParser.GetRootElement();
					if( rootElement == null )
					{
						SimpleBinding.TraceOutput( ErrorMessages.GetMessage( "ParserDoesNotHaveRoot" ) );
					}
					else if( ( rootElement is FrameworkElement ) && !string.IsNullOrEmpty( ( rootElement as FrameworkElement ).Name ) )
					{
						SimpleBinding.TraceOutput( string.Format( ErrorMessages.GetMessage( "SimplePathAPTipWithName" ), rootElement.ToString(), rootElement.GetType().BaseType.Name, ( rootElement as FrameworkElement ).Name ) );
					}
					else
					{
						SimpleBinding.TraceOutput( string.Format( ErrorMessages.GetMessage( "SimplePathAPTipWithoutName" ), rootElement.ToString(), rootElement.GetType().BaseType.Name ) );
					}
				}
			}

			return result;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the data converter to use in the binding transfer.
		/// </summary>
		public IValueConverter Converter
		{
			get
			{
				return _converter;
			}
			set
			{
				_converter = value;
			}
		}

		/// <summary>
		/// Gets or sets the data converter Parameter to use in the binding transfer.
		/// </summary>
		public object ConverterParameter
		{
			get
			{
				return _converterParameter;
			}
			set
			{
				_converterParameter = value;
			}
		}

		/// <summary>
		/// Gets or sets the Path as a PropertyPath.
		/// </summary>
		/// <remarks>Cannot be used with <see cref="SimplePath.SPath"/>. </remarks>
		public PropertyPath Path
		{
			get
			{
				return _path;
			}
			set
			{
				_path = value;
			}
		}

		/// <summary>
		/// Gets or sets the Path as a string.
		/// </summary>
		public string SPath
		{
			get
			{
				return _sPath;
			}
			set
			{
				if( _sPath != value )
				{
					_sPath = value;
				}

				// Recomputed even when the value is unchanged, so assigning the same non-empty
				// string again forces another resolution pass.
				_isResolved = string.IsNullOrEmpty( _sPath );
			}
		}

		/// <summary>
		/// Gets or sets the Source as an Object.
		/// </summary>
		public Object Source
		{
			get
			{
				return _source;
			}
			set
			{
				_source = value;
			}
		}

		/// <summary>
		/// Gets or sets the classification of this SimplePath's Source.
		/// </summary>
		public SimpleBindingSourceKind SourceKind
		{
			get
			{
				return _sourceKind;
			}
			set
			{
				_sourceKind = value;
			}
		}

		/// <summary>
		/// Gets or sets the typecast.
		/// </summary>
		public Type Typecast
		{
			get
			{
				return _typecast;
			}
			set
			{
				_typecast = value;
			}
		}

		/// <summary>
		/// Gets or sets the xpath.
		/// </summary>
		public string XPath
		{
			get
			{
				return _xPath;
			}
			set
			{
				_xPath = value;
			}
		}

		#endregion

		internal static PropertyPathConverter PropertyPathConverter
		{
			get
			{
				// The check and create are not synchronized; two first callers could each create a
				// converter, and the later one is kept.
				if( _propertyPathConverter == null )
				{
					_propertyPathConverter = new PropertyPathConverter();
				}
				return _propertyPathConverter;
			}
		}

		/// <summary>
		/// Accessors of the Parser attached property; GetParser casts the raw value, so a
		/// non-parser value set on the property would throw here.
		/// </summary>
		public static SimplePathParser GetParser( DependencyObject d )
		{
			return (SimplePathParser)d.GetValue( ParserProperty );
		}

		public static void SetParser( DependencyObject d, SimplePathParser value )
		{
			d.SetValue( ParserProperty, value );
		}

		/// <summary>
		/// Returns the raw path string, which is null for an instance made by the parameterless or
		/// five-argument constructor.
		/// </summary>
		public override string ToString()
		{
			return _sPath;
		}

		/// <summary>
		/// One parsed part of a path: the text cut from the string, which part it is, and the
		/// resolved value once known.
		/// </summary>
		internal sealed class SimplePathAttribute
		{
			private object _value;
			private bool _isResolved;
			private readonly string _stringValue;
			private readonly SimplePathAttributeKind _kind;

			internal SimplePathAttribute( string stringValue, SimplePathAttributeKind kind )
			{
				_stringValue = stringValue;
				_kind = kind;
			}

			public bool IsResolved
			{
				get
				{
					return _isResolved;
				}
			}

			public SimplePathAttributeKind Kind
			{
				get
				{
					return _kind;
				}
			}

			public string StringValue
			{
				get
				{
					return _stringValue;
				}
			}

			public object Value
			{
				get
				{
					return _value;
				}

				set
				{
					_value = value;
					// Any value other than a StaticResourceExtension placeholder, null included,
					// counts as resolved; a placeholder marks a resource lookup that has to be
					// retried later.
					_isResolved = ( ( _value is RelativeSource ) || !( _value is StaticResourceExtension ) );
				}
			}
		}

		//Which part of a simple path is the attribute value from.
		internal enum SimplePathAttributeKind : int
		{
			Source,
			SourceKind,
			Path,
			XPath,
			Converter,
			ConverterParameter,
			Typecast,
		}

		/// <summary>
		/// Maps each path part to its attribute; ParseBindingAttributes stores at most one entry
		/// per kind.
		/// </summary>
		internal sealed class SimplePathAttributeDictionary : Dictionary<SimplePathAttributeKind, SimplePathAttribute>
		{
			internal bool AttributeIsResolved( SimplePathAttributeKind type )
			{
				// A kind that is absent counts as resolved here, while ContainsResolvedAttribute
				// below needs the entry to exist.
				return !ContainsKey( type ) || ( ContainsKey( type ) && this[ type ].IsResolved );
			}

			internal bool ContainsResolvedAttribute( SimplePathAttributeKind type )
			{
				return ( ContainsKey( type ) && this[ type ].IsResolved );
			}
		}

		/// <summary>
		/// Chooses how ResolveObjectReference reads a string; Null and None have no branch there,
		/// so they resolve to null.
		/// </summary>
		internal enum ResolutionType : byte
		{
			ComponentResourceKey,
			RelativeSource,
			String,
			StaticClassMember,
			StaticResource,
			Type,
			Null,
			None
		}

		/// <summary>
		/// Cache key for ResolutionDictionary: the same text read as different kinds caches
		/// separately.
		/// </summary>
		internal sealed class ResolutionKey
		{
			private readonly string _key;
			private readonly ResolutionType _resolutionType = ResolutionType.None;

			internal ResolutionKey( string key, ResolutionType resolutionType )
			{
				_key = key;
				_resolutionType = resolutionType;
			}

			#region Utility Functions

			public static bool operator ==( ResolutionKey rk1, ResolutionKey rk2 )
			{
				if( (object)rk1 == null )
				{
					return ( (object)rk2 == null );
				}
				if( (object)rk2 == null )
				{
					return ( (object)rk1 == null );
				}
				return rk1.Equals( rk2 );
			}

			public static bool operator !=( ResolutionKey rk1, ResolutionKey rk2 )
			{
				return !( rk1 == rk2 );
			}

			public override int GetHashCode()
			{
				// A null key contributes 1 and is then XORed with the kind's hash, matching
				// Equals, which compares the strings by value.
				return ( _key == null ? 1 : _key.GetHashCode() ) ^
					_resolutionType.GetHashCode();
			}

			/// <summary>
			/// The string == here compares text, so two keys built from equal strings of the same
			/// kind are equal.
			/// </summary>
			public override bool Equals( object o )
			{
				ResolutionKey rk = o as ResolutionKey;
				return ( ( rk != (ResolutionKey)null ) &&
					( ( rk._key == _key ) &&
						( rk._resolutionType == _resolutionType ) ) );
			}
			#endregion
		}

		/// <summary>
		/// Caches resolved objects by text and kind, and carries the attribute table that
		/// ParseSimplePath consults to decide whether to add the SourceKind entry.
		/// </summary>
		internal sealed class ResolutionDictionary : Dictionary<ResolutionKey, object>
		{
			internal ResolutionDictionary()
			{
			}

			public SimplePathAttributeDictionary BindingAttributes
			{
				get
				{
					return _bindingAttributes;
				}
			}

			private readonly SimplePathAttributeDictionary _bindingAttributes = new SimplePathAttributeDictionary();
		}

		/// <summary>
		/// Returns the index of the marker that closes the one at openingMarkerPos, counting nested
		/// pairs of the same kind. Passing -1 starts the scan at index 0, for text whose opening
		/// marker was already cut off. A marker other than [, ( or { returns -1; a missing closer
		/// throws SimplePathException.
		/// </summary>
		protected internal static int FindClosingParentheticalMarker( char openingMarker, int openingMarkerPos, string s )
		{
			int numPendingOpenMarkers = 1;
			char closingMarker = ' ';
			int retVal = -1;

			switch( openingMarker )
			{
				case '[':
					closingMarker = ']';
					break;
				case '(':
					closingMarker = ')';
					break;
				case '{':
					closingMarker = '}';
					break;
				default:
					return -1;
			}

			// Example: for "(a(b))" with the position at 0, the count goes 2 at index 2, 1 at
			// index 4, and 0 at index 5, which is returned.
			for( int i = openingMarkerPos + 1; i < s.Length; i++ )
			{
				if( s[ i ] == openingMarker )
				{
					numPendingOpenMarkers++;
				}
				else if( s[ i ] == closingMarker )
				{
					numPendingOpenMarkers--;
				}

				if( numPendingOpenMarkers == 0 )
				{
					retVal = i;
					break;
				}
			}

			if( retVal == -1 )
			{
				throw new SimplePathException( string.Format( ErrorMessages.GetMessage( "OpenCloseMismatchinCalculatedValue" ), openingMarker, closingMarker, s ) );
			}

			return retVal;
		}

		protected internal static int NonEnclosedIndexOf( string s, char p )
		{
			return NonEnclosedIndexOf( s, p, 0 );
		}

		/// <summary>
		/// Finds the first p at or after startPos that is not inside any {}, [] or () pair; returns
		/// -1 for a null string or when none is found.
		/// </summary>
		protected internal static int NonEnclosedIndexOf( string s, char p, int startPos )
		{
			int retVal = -1;

			int openCurlyBraceCount = 0;
			int openBraceCount = 0;
			int openParenCount = 0;

			if( s != null )
			{
				for( int i = startPos; i < s.Length; i++ )
				{
					// The test runs before the counts change, so searching for an opening marker
					// such as ( finds the first top-level one; counts at or below zero also let
					// stray closers through.
					if( ( s[ i ] == p ) &&
						( openCurlyBraceCount <= 0 ) &&
						( openBraceCount <= 0 ) &&
						( openParenCount <= 0 ) )
					{
						retVal = i;
					}

					switch( s[ i ] )
					{
						case '{':
							openCurlyBraceCount++;
							break;
						case '}':
							openCurlyBraceCount--;
							break;
						case '[':
							openBraceCount++;
							break;
						case ']':
							openBraceCount--;
							break;
						case '(':
							openParenCount++;
							break;
						case ')':
							openParenCount--;
							break;
					}

					if( retVal > -1 )
					{
						break;
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns true only when every attribute in the parser's table is resolved. On a retry the
		/// table is not empty, so the string is not split again and only the entries left
		/// unresolved are processed. A SimplePathException is traced and makes the result false.
		/// </summary>
		protected internal static bool ParseSimplePath( string simplePath, SimplePathParser parser )
		{
			bool retVal = false;

			try
			{
				// On a later pass the table still holds the unresolved entries, so parsing again
				// would recreate entries already moved into fields.
				if( parser.BindingAttributes.Count == 0 )
				{
					ParseBindingAttributes( simplePath, parser );
				}

				int resolveCount = 0;
				SimpleBindingSourceKind bindingSourceKind = SimpleBindingSourceKind.None;


				try
				{
					foreach( SimplePathAttribute attribute in parser.BindingAttributes.Values )
					{
						// Entries resolved on an earlier pass are only counted.
						if( attribute.IsResolved )
						{
							resolveCount++;
						}
						else
						{
							switch( attribute.Kind )
							{
								case SimplePathAttributeKind.Source:

									string source = attribute.StringValue;

									// A source beginning with a RelativeSource mode keyword in
									// braces is built as a RelativeSource; anything other than a
									// RelativeSource returned is stored as null.
									if( Regex.IsMatch( source, @"^{\s*RelativeSource\b" ) ||
										Regex.IsMatch( source, @"^{\s*Self\b" ) ||
										Regex.IsMatch( source, @"^{\s*TemplatedParent\b" ) ||
										Regex.IsMatch( source, @"^{\s*PreviousData\b" ) ||
										Regex.IsMatch( source, @"^{\s*FindAncestor\b" ) )
									{
										bindingSourceKind = SimpleBindingSourceKind.RelativeSource;
										attribute.Value = ResolveObjectReference( source, ResolutionType.RelativeSource, parser ) as RelativeSource;
									}
									else if( Regex.IsMatch( source, @"^{\s*DataContext\b" ) ||
										Regex.IsMatch( source, @"^{\s*}" ) ||
										string.IsNullOrEmpty( source ) )
									{
										// "{DataContext}", "{}" or an empty source means the
										// element's data context, stored as null, which counts as
										// resolved.
										bindingSourceKind = SimpleBindingSourceKind.DataContext;
										attribute.Value = null;
									}
									else if( source.Contains( @"{" ) )
									{
										// Any other text containing a brace is read as a resource
										// or markup reference, by default a static resource, which
										// may return a placeholder.
										bindingSourceKind = SimpleBindingSourceKind.Source;
										attribute.Value = ResolveObjectReference( source, ResolutionType.StaticResource, parser );
									}
									else // Assume the value is a valid element name.
									{
										// Plain text is taken as an element name and needs no
										// lookup.
										bindingSourceKind = SimpleBindingSourceKind.ElementName;
										attribute.Value = source;
									}
									break;
								case SimplePathAttributeKind.Path:
								case SimplePathAttributeKind.XPath:
									// Path and XPath text need no lookup; ResolveSimplePath
									// converts them into fields.
									attribute.Value = attribute.StringValue;
									break;
								case SimplePathAttributeKind.Converter:
									// A bare converter name is looked up as a static resource key.
									attribute.Value = ResolveConverterAbbreviation( attribute, parser );
									break;
								case SimplePathAttributeKind.ConverterParameter:
									// A plain parameter stays a string; a brace reference such as
									// a static member is resolved.
									attribute.Value = ResolveObjectReference( attribute.StringValue, ResolutionType.String, parser );
									break;
								case SimplePathAttributeKind.Typecast:
									// A typecast name goes through type resolution, which throws
									// for an unknown name.
									attribute.Value = ResolveTypecastAbbreviation( attribute.StringValue, parser );
									break;
							}

							// A value that came back as a StaticResourceExtension placeholder is
							// left out of the count, making the result false.
							if( attribute.IsResolved )
							{
								resolveCount++;
							}
						}
					}
				}
				finally
				{
					// Runs in finally so a SourceKind entry is recorded even when a later
					// attribute throws. It is added only when the source was classified on this
					// pass and is found resolved.
					if( ( bindingSourceKind != SimpleBindingSourceKind.None ) && parser.ResolutionDictionary.BindingAttributes.ContainsResolvedAttribute( SimplePathAttributeKind.Source ) )
					{
						SimplePathAttribute bindingSourceKindattribute = new SimplePathAttribute( string.Empty, SimplePathAttributeKind.SourceKind );
						bindingSourceKindattribute.Value = bindingSourceKind;
						parser.BindingAttributes[ bindingSourceKindattribute.Kind ] = bindingSourceKindattribute;
						resolveCount++;
					}
				}

				// The SourceKind entry raises both the table count and resolveCount, so it does
				// not upset this comparison.
				retVal = ( resolveCount == parser.BindingAttributes.Count );
			}
			catch( SimplePathException spe )
			{
				SimpleBinding.TraceOutput( string.Format( ErrorMessages.GetMessage( "FailedToParseSPath" ), simplePath, spe.ToString() ) );
			}

			return retVal;
		}

		/// <summary>
		/// Splits the trimmed string into parts and stores one attribute per non-empty part. The
		/// first top-level "." splits source from path; failing that, a ":" splits source from
		/// converter. A leading "(Type)" in the source is the typecast, a ":" in the rest starts
		/// the converter, and a "#" in the converter starts its parameter.
		/// </summary>
		private static void ParseBindingAttributes( string simplePath, SimplePathParser parser )
		{
			string sPath = simplePath.Trim();

			string typecast = string.Empty;
			string converter = string.Empty;
			string converterParameter = string.Empty;
			string source = string.Empty;
			string xPath = string.Empty;
			bool isXPath = false;

			// A path wrapped in "[...]" is unwrapped to the text inside the matching bracket;
			// anything after that bracket is dropped.
			if( Regex.IsMatch( sPath.Trim(), @"^\[" ) )
			{
				sPath = sPath.Substring( sPath.IndexOf( @"[" ) + 1 ).Trim();
				sPath = sPath.Substring( 0, FindClosingParentheticalMarker( '[', -1, sPath ) ).Trim();
			}

			// Each "[[...]]" is reduced to "[...]"; for example "Items[[0]].Name" becomes
			// "Items[0].Name".
			int doubleBracketPosition = sPath.IndexOf( @"[[" );
			while( doubleBracketPosition > -1 )
			{
				int closeBracketPosition = FindClosingParentheticalMarker( '[', doubleBracketPosition, sPath );
				// The outer pair is stripped only if the matching closer directly follows another
				// "]", so "[[0] x]" is left alone.
				if( sPath[ closeBracketPosition - 1 ] == ']' )
				{
					string temp = sPath.Substring( 0, doubleBracketPosition );
					string brackets = sPath.Substring( doubleBracketPosition + 1, closeBracketPosition - doubleBracketPosition - 1 );
					string ending = sPath.Substring( closeBracketPosition + 1, sPath.Length - closeBracketPosition - 1 );

					sPath = temp + brackets + ending; //strip out [[]]
				}
				doubleBracketPosition = sPath.IndexOf( @"[[", doubleBracketPosition + 1 );
			}

			// The "." search skips dots inside braces, brackets or parentheses, so a typecast like
			// "(sys:Double)" or a "{...}" source does not split early.
			int delimiterPos = NonEnclosedIndexOf( sPath, '.' );
			if( delimiterPos == -1 )
			{
				delimiterPos = NonEnclosedIndexOf( sPath, ':' );

				if( delimiterPos > -1 )
				{
					source = sPath.Substring( 0, delimiterPos ).Trim();
					// The ":" is kept at the start of the remainder so the converter split below
					// finds it; "myElement:conv" gives source "myElement", no path and converter
					// "conv".
					sPath = sPath.Substring( delimiterPos ).Trim();
				}
				else
				{
					// With no delimiter the whole string is the source, and the null remainder
					// yields no path and no converter.
					source = sPath;
					sPath = null;
				}

			}
			else
			{
				source = sPath.Substring( 0, delimiterPos ).Trim();
				sPath = sPath.Substring( delimiterPos + 1 ).Trim();
			}

			// Example: source "(int)myElement" gives typecast "int" and source "myElement".
			int typecastPosition = NonEnclosedIndexOf( source, '(' );
			if( typecastPosition != -1 )
			{
				int closeMarkerPosition = FindClosingParentheticalMarker( '(', typecastPosition, source );
				typecast = source.Substring( typecastPosition + 1, closeMarkerPosition - typecastPosition - 1 ).Trim();
				source = source.Substring( closeMarkerPosition + 1 ).Trim();
			}


			// Only a top-level ":" counts, so colons inside "{...}" references or brackets stay
			// part of the text.
			int converterPos = NonEnclosedIndexOf( sPath, ':' );
			if( converterPos != -1 )
			{
				converter = sPath.Substring( converterPos + 1, sPath.Length - converterPos - 1 ).Trim();
				sPath = sPath.Substring( 0, converterPos ).Trim();
			}

			xPath = sPath;
			// "xpath(...)" in any letter case marks the path as an XPath and keeps only the text
			// inside the matching parentheses.
			if( !string.IsNullOrEmpty( xPath ) && Regex.IsMatch( xPath, @"^\s*xpath\b\s*\(", RegexOptions.IgnoreCase ) )
			{
				isXPath = true;
				xPath = xPath.Substring( xPath.IndexOf( @"(" ) + 1 ).Trim();
				xPath = xPath.Substring( 0, FindClosingParentheticalMarker( '(', -1, xPath ) ).Trim();
			}

			// A Source entry is always added, even when the text is empty, which resolves to the
			// data context.
			parser.BindingAttributes[ SimplePathAttributeKind.Source ] = new SimplePathAttribute( source, SimplePathAttributeKind.Source );
			if( !string.IsNullOrEmpty( xPath ) )
			{
				SimplePathAttributeKind key = ( isXPath ? SimplePathAttributeKind.XPath : SimplePathAttributeKind.Path );
				parser.BindingAttributes[ key ] = new SimplePathAttribute( xPath, key );
			}

			if( !string.IsNullOrEmpty( converter ) )
			{
				// Only the first "#" splits; "conv#a#b" gives converter "conv" and parameter
				// "a#b". "#5" alone gives a parameter with no converter.
				int converterParameterSeparatorPos = converter.IndexOf( '#' );
				if( converterParameterSeparatorPos > -1 )
				{
					converterParameter = converter.Substring( converterParameterSeparatorPos + 1 ).Trim();
					converter = converter.Substring( 0, converterParameterSeparatorPos );
				}

				if( !string.IsNullOrEmpty( converter ) )
				{
					parser.BindingAttributes[ SimplePathAttributeKind.Converter ] = new SimplePathAttribute( converter, SimplePathAttributeKind.Converter );
				}

				if( !string.IsNullOrEmpty( converterParameter ) )
				{
					parser.BindingAttributes[ SimplePathAttributeKind.ConverterParameter ] = new SimplePathAttribute( converterParameter, SimplePathAttributeKind.ConverterParameter );
				}

			}

			if( !string.IsNullOrEmpty( typecast ) )
			{
				parser.BindingAttributes[ SimplePathAttributeKind.Typecast ] = new SimplePathAttribute( typecast, SimplePathAttributeKind.Typecast );
			}
		}

		/// <summary>
		/// Builds a ComponentResourceKey from "{ComponentResourceKey ...}" text, taking the type
		/// and id either from named TypeInTargetAssembly= and ResourceId= settings or from
		/// position.
		/// </summary>
		private static ComponentResourceKey ResolveComponentResourceKeyReference( string resourceKeyString, SimplePathParser parser )
		{
			if( Regex.IsMatch( resourceKeyString.Trim(), @"^{" ) )
			{
				resourceKeyString = resourceKeyString.Substring( resourceKeyString.IndexOf( @"{" ) + 1 ).Trim();
				resourceKeyString = resourceKeyString.Substring( 0, FindClosingParentheticalMarker( '{', -1, resourceKeyString ) ).Trim();
			}

			string subString = string.Empty;
			Type targetType = null;
			string idString = string.Empty;
			object idKey = null;

			// The type part is searched in the text after "TypeInTargetAssembly=", or in the whole
			// text when no such name appears.
			if( Regex.IsMatch( resourceKeyString, @"\s*TypeInTargetAssembly\b\s*=" ) )
			{
				Match match = Regex.Match( resourceKeyString, @"\s*TypeInTargetAssembly\b\s*=" );
				subString = resourceKeyString.Substring( match.Index + match.Length ).Trim();
			}
			else
			{
				subString = resourceKeyString;
			}

			// Only a type written as a prefixed Type extension is recognized; without one the key
			// gets a null type.
			if( Regex.IsMatch( subString, @"\b" + parser.XamlNamespacePrefix + @"Type\b" ) )
			{
				subString = subString.Substring( subString.IndexOf( parser.XamlNamespacePrefix + @"Type" ) + ( parser.XamlNamespacePrefix + @"Type" ).Length ).Trim();
				subString = subString.Substring( 0, FindClosingParentheticalMarker( '{', -1, subString ) ).Trim();
				targetType = ResolveObjectReference( subString, ResolutionType.Type, parser ) as Type;
			}

			// A named ResourceId takes all text after "=", so any setting written after it becomes
			// part of the id.
			if( Regex.IsMatch( resourceKeyString, @"\s*ResourceId\b\s*=" ) )
			{
				Match match = Regex.Match( resourceKeyString, @"\s*ResourceId\b\s*=" );
				idString = resourceKeyString.Substring( match.Index + match.Length ).Trim();
			}
			else
			{
				// Positionally, the id is the text after the first comma outside braces, which
				// skips commas inside the type reference.
				int delimPos = NonEnclosedIndexOf( resourceKeyString, ',' );
				if( delimPos > -1 )
				{
					idString = resourceKeyString.Substring( delimPos + 1 ).Trim();
				}
			}

			if( idString != string.Empty )
			{
				idKey = ResolveObjectReference( idString, ResolutionType.String, parser );
			}

			// The id is resolved as a string by default, so plain text stays a string key and a
			// brace reference is resolved.
			return new ComponentResourceKey( targetType, idKey );
		}

		/// <summary>
		/// Returns the converter object or a placeholder. A placeholder left from an earlier pass
		/// is looked up again by its key instead of reparsing the text.
		/// </summary>
		private static object ResolveConverterAbbreviation( SimplePathAttribute attribute, SimplePathParser parser )
		{
			object retVal = null;

			if( attribute.Value is MarkupExtension )
			{
				retVal = ResolveObjectReference( attribute.Value as MarkupExtension, parser );
			}
			else
			{
				string converterString = attribute.StringValue.Trim();

				if( string.IsNullOrEmpty( converterString ) )
				{
					return null;
				}

				// Resolves as a static resource unless the text begins with another recognized
				// markup extension.
				retVal = ResolveObjectReference( converterString, ResolutionType.StaticResource, parser );
			}
			return retVal;
		}

		/// <summary>
		/// Picks the resolution kind from the leading markup extension name, falling back to
		/// defaultResolutionType. It serves a cached result for the same text and kind and
		/// otherwise dispatches to the matching resolver.
		/// </summary>
		private static object ResolveObjectReference( string objectString, ResolutionType defaultResolutionType, SimplePathParser parser )
		{
			object result = null;

			ResolutionType resolutionType = defaultResolutionType;
			// The Type, Static and Null tests include the parser's XAML namespace prefix; the
			// ComponentResourceKey, StaticResource and RelativeSource tests match the bare name.
			if( Regex.IsMatch( objectString, @"^{\s*" + parser.XamlNamespacePrefix + @"Type\b" ) )
			{
				resolutionType = ResolutionType.Type;
			}
			else if( Regex.IsMatch( objectString, @"^{\s*" + parser.XamlNamespacePrefix + @"Static\b" ) )
			{
				resolutionType = ResolutionType.StaticClassMember;
			}
			else if( Regex.IsMatch( objectString, @"^{\s*" + parser.XamlNamespacePrefix + @"Null\b" ) )
			{
				resolutionType = ResolutionType.Null;
			}
			else if( Regex.IsMatch( objectString, @"^{\s*ComponentResourceKey\b" ) )
			{
				resolutionType = ResolutionType.ComponentResourceKey;
			}
			else if( Regex.IsMatch( objectString, @"^{\s*StaticResource\b" ) )
			{
				resolutionType = ResolutionType.StaticResource;
			}
			else if( Regex.IsMatch( objectString, @"^{\s*RelativeSource\b" ) )
			{
				resolutionType = ResolutionType.RelativeSource;
			}

			// A cached value is served only when the parser has a dictionary.
			ResolutionKey key = new ResolutionKey( objectString, resolutionType );
			if( ( parser.ResolutionDictionary != null ) && parser.ResolutionDictionary.ContainsKey( key ) )
			{
				result = parser.ResolutionDictionary[ key ];
			}
			else
			{
				// Null and None fall through without a case and leave the result null.
				switch( resolutionType )
				{
					case ResolutionType.String:
						result = objectString;
						break;
					case ResolutionType.StaticClassMember:
						result = ResolveStaticClassMemberReference( objectString, parser );
						break;
					case ResolutionType.ComponentResourceKey:
						result = ResolveComponentResourceKeyReference( objectString, parser );
						break;
					case ResolutionType.Type:
						result = ResolveTypeReference( objectString, parser );
						break;
					case ResolutionType.StaticResource:
						result = ResolveStaticResourceReference( objectString, parser );
						break;
					case ResolutionType.RelativeSource:
						result = ResolveRelativeSourceReference( objectString, parser );
						break;
				}

				// Nulls and placeholders are not cached, so a resource missing now is looked up
				// again on the next attempt.
				if( ( result != null ) && ( !( result is StaticResourceExtension ) ) && ( parser.ResolutionDictionary != null ) )
				{
					parser.ResolutionDictionary[ key ] = result;
				}
			}

			return result;
		}

		/// <summary>
		/// Only a StaticResourceExtension is looked up again; any other markup extension is
		/// returned as it is.
		/// </summary>
		private static object ResolveObjectReference( MarkupExtension reference, SimplePathParser parser )
		{
			object retVal = reference;
			if( reference is StaticResourceExtension )
			{
				retVal = ResolveStaticResourceReference( reference as StaticResourceExtension, parser );
			}
			return retVal;
		}

		/// <summary>
		/// Parses RelativeSource text into a RelativeSource. The text may have braces and the
		/// RelativeSource keyword, Self, TemplatedParent or PreviousData, or FindAncestor with an
		/// ancestor type and an optional level, named or positional.
		/// </summary>
		private static RelativeSource ResolveRelativeSourceReference( string relativeSourceString, SimplePathParser parser )
		{
			RelativeSource result = null;

			if( Regex.IsMatch( relativeSourceString.Trim(), @"^{" ) )
			{
				relativeSourceString = relativeSourceString.Substring( relativeSourceString.IndexOf( @"{" ) + 1 ).Trim();
				relativeSourceString = relativeSourceString.Substring( 0, FindClosingParentheticalMarker( '{', -1, relativeSourceString ) ).Trim();
			}

			if( Regex.IsMatch( relativeSourceString, @"\s*RelativeSource\b" ) )
			{
				relativeSourceString = relativeSourceString.Substring( relativeSourceString.IndexOf( @"RelativeSource" ) + "RelativeSource".Length ).Trim();
			}

			// The mode words are matched anywhere in the text, so Self is chosen if it appears,
			// even before the FindAncestor handling.
			if( Regex.IsMatch( relativeSourceString, @"\bSelf\b" ) )
			{
				result = new RelativeSource( RelativeSourceMode.Self );
			}
			else if( Regex.IsMatch( relativeSourceString, @"\bTemplatedParent\b" ) )
			{
				result = new RelativeSource( RelativeSourceMode.TemplatedParent );
			}
			else if( Regex.IsMatch( relativeSourceString, @"\bPreviousData\b" ) )
			{
				result = new RelativeSource( RelativeSourceMode.PreviousData );
			}
			else
			{
				Type type = null;
				int level = -1;

				// Everything that is not one of those three modes is handled as FindAncestor, with
				// or without the keyword.
				if( Regex.IsMatch( relativeSourceString, @"\s*FindAncestor\b" ) )
				{
					relativeSourceString = relativeSourceString.Substring( relativeSourceString.IndexOf( "FindAncestor" ) + "FindAncestor".Length ).Trim();
				}

				// A leading comma is added so the type is always found after the first comma;
				// "ListBox" becomes ",ListBox".
				if( ( relativeSourceString.Length > 0 ) && ( relativeSourceString[ 0 ] != ',' ) )
				{
					relativeSourceString = @"," + relativeSourceString;
				}

				string typeString = relativeSourceString;

				// Example: ", ListBox, 2" has no AncestorType=, so the text after the first comma
				// is "ListBox, 2", cut at its comma to "ListBox".
				if( Regex.IsMatch( typeString, @"\s*AncestorType\b\s*=" ) )
				{
					Match match = Regex.Match( typeString, @"\s*AncestorType\b\s*=" );
					typeString = typeString.Substring( match.Index + match.Length ).Trim();
				}
				else
				{
					int typeStringDelimPos = NonEnclosedIndexOf( typeString, ',' );
					if( typeStringDelimPos > -1 )
					{
						typeString = typeString.Substring( typeStringDelimPos + 1 ).Trim();
					}
				}

				if( typeString.Contains( "," ) )
				{
					typeString = typeString.Substring( 0, typeString.IndexOf( ',' ) ).Trim();
				}

				// A prefixed Type extension around the type is unwrapped to the type name inside
				// it.
				if( Regex.IsMatch( typeString, @"\b" + parser.XamlNamespacePrefix + @"Type\b" ) )
				{
					typeString = typeString.Substring( typeString.IndexOf( parser.XamlNamespacePrefix + @"Type" ) + ( parser.XamlNamespacePrefix + @"Type" ).Length ).Trim();
					typeString = typeString.Substring( 0, FindClosingParentheticalMarker( '{', -1, typeString ) ).Trim();
				}

				type = ResolveObjectReference( typeString, ResolutionType.Type, parser ) as Type;

				if( type != null )
				{
					string levelString = string.Empty;

					// The level comes from AncestorLevel= or from after the second top-level
					// comma; in ", ListBox, 2" that gives "2".
					if( Regex.IsMatch( relativeSourceString, @"\s*AncestorLevel\b\s*=" ) )
					{
						Match match = Regex.Match( relativeSourceString, @"\s*AncestorLevel\b\s*=" );
						levelString = relativeSourceString.Substring( match.Index + match.Length );
					}
					else
					{
						int levelDelimPos = NonEnclosedIndexOf( relativeSourceString, ',', ( NonEnclosedIndexOf( relativeSourceString, ',' ) + 1 ) );
						if( levelDelimPos > -1 )
						{
							levelString = relativeSourceString.Substring( levelDelimPos + 1 ).Trim();
						}
					}

					if( levelString.Contains( "," ) )
					{
						levelString = levelString.Substring( 0, levelString.IndexOf( ',' ) ).Trim();
					}

					if( levelString != string.Empty )
					{
						// A non-integer level makes Int32Converter throw.
						level = (int)new Int32Converter().ConvertFromString( levelString );
					}

					result = new RelativeSource( RelativeSourceMode.FindAncestor );
					result.AncestorType = type;

					if( level != -1 )
					{
						result.AncestorLevel = level;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Asks the parser first; when it returns null, searches resources upward from the target,
		/// if the target is a FrameworkElement or FrameworkContentElement, and otherwise returns
		/// null.
		/// </summary>
		private static object ResolveResourceReference( object resourceKey, SimplePathParser parser )
		{
			object result = parser.ResolveStaticResource( resourceKey );

			if( result == null )
			{
				if( parser.TargetObject is FrameworkElement )
				{
					result = ( parser.TargetObject as FrameworkElement ).TryFindResource( resourceKey );
				}
				else if( parser.TargetObject is FrameworkContentElement )
				{
					result = ( parser.TargetObject as FrameworkContentElement ).TryFindResource( resourceKey );
				}
			}

			return result;
		}

		private static object ResolveStaticClassMemberReference( string staticMemberString, SimplePathParser parser )
		{
			if( Regex.IsMatch( staticMemberString, @"^{" ) )
			{
				staticMemberString = staticMemberString.Substring( staticMemberString.IndexOf( @"{" ) + 1 ).Trim();
				staticMemberString = staticMemberString.Substring( 0, FindClosingParentheticalMarker( '{', -1, staticMemberString ) ).Trim();
			}

			if( staticMemberString.Contains( parser.XamlNamespacePrefix + @"Static" ) )
			{
				staticMemberString = staticMemberString.Substring( staticMemberString.IndexOf( parser.XamlNamespacePrefix + @"Static" ) + ( parser.XamlNamespacePrefix + @"Static" ).Length ).Trim();
			}

			// The member text left after stripping the braces and prefixed Static keyword is
			// handed to StaticExtension, which resolves it with the parser's service provider.
			return new StaticExtension( staticMemberString ).ProvideValue( parser.Provider );
		}

		/// <summary>
		/// Resolves "{StaticResource key}" text to the resource object, or to a
		/// StaticResourceExtension placeholder when the resource cannot be found yet. The key is
		/// read as a string unless it holds a nested brace reference.
		/// </summary>
		private static object ResolveStaticResourceReference( string resourceExtensionString, SimplePathParser parser )
		{
			object retVal = null;

			string subString = resourceExtensionString.Trim();
			object resourceKey = null;

			if( Regex.IsMatch( subString, @"^{" ) )
			{
				subString = subString.Substring( subString.IndexOf( @"{" ) + 1 ).Trim();
				subString = subString.Substring( 0, FindClosingParentheticalMarker( '{', -1, subString ) ).Trim();
			}

			if( Regex.IsMatch( subString, @"\s*StaticResource" ) )
			{
				subString = subString.Substring( subString.IndexOf( "StaticResource" ) + "StaticResource".Length ).Trim();
			}

			// With a nested brace the kind is None, so only a recognized extension such as a
			// prefixed Type yields a key; anything else gives null.
			resourceKey = ResolveObjectReference( subString, ( ( subString.Contains( @"{" ) ) ? ResolutionType.None : ResolutionType.String ), parser );

			// A key that cannot be built is a parse error rather than a pending lookup.
			if( resourceKey == null )
			{
				throw new SimplePathException( string.Format( ErrorMessages.GetMessage( "UnsupportedKeyInCalculatedValue" ), subString ) );
			}

			// A key equal to the empty string skips the lookup and goes straight to a placeholder.
			if( !( resourceKey is string ) || ( string.Empty.CompareTo( resourceKey ) != 0 ) )
			{
				retVal = ResolveResourceReference( resourceKey, parser );
			}

			// The placeholder marks the attribute unresolved, which triggers the retry through the
			// attached parser.
			if( retVal == null )
			{
				retVal = new StaticResourceExtension( resourceKey );
			}
			return retVal;
		}

		/// <summary>
		/// Retries the lookup for a placeholder from an earlier pass and returns that placeholder
		/// again if still not found.
		/// </summary>
		private static object ResolveStaticResourceReference( StaticResourceExtension reference, SimplePathParser parser )
		{
			object result = ResolveResourceReference( reference.ResourceKey, parser );

			if( result == null )
			{
				result = reference;
			}

			return result;
		}

		/// <summary>
		/// Empty text gives null, which counts as resolved with no typecast.
		/// </summary>
		private static object ResolveTypecastAbbreviation( string typecastString, SimplePathParser parser )
		{
			object retVal = null;
			if( !string.IsNullOrEmpty( typecastString ) )
			{
				retVal = ResolveObjectReference( typecastString, ResolutionType.Type, parser );
			}
			return retVal;
		}

		/// <summary>
		/// Resolves a type name through three sources in order, and throws SimplePathException when
		/// all fail.
		/// </summary>
		private static Type ResolveTypeReference( string typeName, SimplePathParser parser )
		{
			Type retVal = null;

			string typeString = typeName.Trim();

			if( Regex.IsMatch( typeString, @"^{\s*" + parser.XamlNamespacePrefix + @"Type\b" ) )
			{
				typeString = typeString.Substring( typeString.IndexOf( "Type" ) + "Type".Length ).Trim();
				typeString = typeString.Substring( 0, FindClosingParentheticalMarker( '{', -1, typeString ) ).Trim();
			}

			// The parser's own type resolution is tried first, which can handle namespace-prefixed
			// names.
			retVal = parser.ResolveType( typeString );

			if( retVal == null )
			{
				// The reflection lookup ignores case and does not throw when the type is missing.
				retVal = Type.GetType( typeString, false, true );
			}

			if( retVal == null )
			{
				// Last, C# keyword aliases are accepted in any case, so "Int" and "int" both give
				// Int32.
				switch( typeString.ToLower() )
				{
					case "bool":
						retVal = typeof( bool );
						break;
					case "byte":
						retVal = typeof( byte );
						break;
					case "sbyte":
						retVal = typeof( sbyte );
						break;
					case "char":
						retVal = typeof( char );
						break;
					case "decimal":
						retVal = typeof( decimal );
						break;
					case "double":
						retVal = typeof( double );
						break;
					case "float":
						retVal = typeof( float );
						break;
					case "int":
						retVal = typeof( int );
						break;
					case "uint":
						retVal = typeof( uint );
						break;
					case "long":
						retVal = typeof( long );
						break;
					case "ulong":
						retVal = typeof( ulong );
						break;
					case "object":
						retVal = typeof( object );
						break;
					case "short":
						retVal = typeof( short );
						break;
					case "ushort":
						retVal = typeof( ushort );
						break;
					case "string":
						retVal = typeof( string );
						break;
					default:
						throw new SimplePathException( string.Format( ErrorMessages.GetMessage( "UnrecognizedTypeReference" ), typeName ) );
				}
			}

			return retVal;
		}

		/// <summary>
		/// These overloads fill in defaults: typecastType falls back to targetType, and
		/// throwOnError is false unless given.
		/// </summary>
		protected internal static bool TryAdvancedConversionIfNecessary( object value, out object result, Type targetType, Type typecastType )
		{
			return TryAdvancedConversionIfNecessary( value, out result, targetType, typecastType, false );
		}
		protected internal static bool TryAdvancedConversionIfNecessary( object value, out object result, Type targetType )
		{
			return TryAdvancedConversionIfNecessary( value, out result, targetType, targetType, false );
		}

		protected internal static bool TryAdvancedConversionIfNecessary( object value, out object result, Type targetType, bool throwOnError )
		{
			return TryAdvancedConversionIfNecessary( value, out result, targetType, targetType, throwOnError );
		}

		/// <summary>
		/// Tries to turn value into an instance of targetType and returns whether result is one; it
		/// returns true when targetType is null. Errors are traced, or rethrown when throwOnError
		/// is set.
		/// </summary>
		protected internal static bool TryAdvancedConversionIfNecessary( object value, out object result, Type targetType, Type typecastType, bool throwOnError )
		{
			result = value;

			try
			{
				// UnsetValue is passed through untouched, and with a non-null target it makes the
				// method return false.
				if( ( targetType != null ) && ( result != DependencyProperty.UnsetValue ) )
				{
					// A null value is converted only for value types, where it becomes the type's
					// default; for a reference target it stays null and the method returns false.
					if( ( result != null ) || targetType.IsValueType )
					{
						// A value already of the target type is left as is.
						if( !targetType.IsInstanceOfType( result ) )
						{
							if( typecastType == null )
							{
								typecastType = targetType;
							}

							if( value != null )
							{
								Type resultType = value.GetType();
								string stringResult = null;

								// Example: value "3" with target int. The int converter can
								// convert from string, so result becomes 3 and the fallbacks below
								// are skipped.
								if( !ConvertViaTypeConverter( value, ref result, targetType, typecastType, resultType, ref stringResult ) )
								{
									// When no converter reached the target directly but one
									// produced a string, that string is given to the target type's
									// own converter; a failure there is ignored and the fallback
									// below is tried.
									if( stringResult != null )
									{
										try
										{
											ConvertViaTypeConverter( stringResult, ref result, targetType, targetType, typeof( string ), ref stringResult );
										}
										catch( Exception )
										{
										}
									}
								}
							}

							// Last fallback: a default instance for null on a value type,
							// otherwise Convert.ChangeType, which throws when no conversion
							// exists.
							if( !targetType.IsInstanceOfType( result ) )
							{
								if( ( result == null ) && targetType.IsValueType )
								{
									result = Activator.CreateInstance( targetType );
								}
								else
								{
									result = Convert.ChangeType( result, targetType );
								}
							}
						}
					}
				}
			}
			catch( Exception e )
			{
				if( throwOnError )
				{
					throw;
				}
				SimpleBinding.TraceOutput( string.Format( ErrorMessages.GetMessage( "AdvancedConversionFailed" ), e.ToString() ) );
			}

			// The result reports success by type, not by whether an exception happened.
			return ( ( targetType == null ) || targetType.IsInstanceOfType( result ) );
		}

		/// <summary>
		/// Tries converters listed for typecastType and returns true once one yields an instance of
		/// targetType. On failure it may leave a string form of the value in stringResult for the
		/// caller to retry with; it only reports true or false and never throws for a missing
		/// converter.
		/// </summary>
		private static bool ConvertViaTypeConverter( object value, ref object result, Type targetType, Type typecastType, Type convertFrom, ref string stringResult )
		{
			// When the type carries no TypeConverterAttribute, a name is built in
			// System.ComponentModel from the type name, such as Int32Converter for int, in the
			// assembly that holds DoubleConverter; Type.GetType returns null when no such class
			// exists.
			TypeConverterAttribute[] attributes = typecastType.GetCustomAttributes( typeof( TypeConverterAttribute ), true ) as TypeConverterAttribute[];
			if( ( attributes == null ) || ( attributes.Length == 0 ) )
			{
				attributes = new TypeConverterAttribute[] { new TypeConverterAttribute( @"System.ComponentModel." + typecastType.Name + "Converter, " + Assembly.GetAssembly( typeof( DoubleConverter ) ).FullName ) };
			}

			if( attributes != null && attributes.Length != 0 )
			{
				foreach( TypeConverterAttribute converterAttribute in attributes )
				{
					Type converterType = Type.GetType( converterAttribute.ConverterTypeName );
					if( converterType != null )
					{
						ConstructorInfo constructor = converterType.GetConstructor( new Type[] { } );
						if( constructor != null )
						{
							TypeConverter converter = constructor.Invoke( null ) as TypeConverter;
							if( converter != null )
							{
								object tempResult = null;

								// With no separate typecast the converter converts from the
								// value's type; otherwise it must convert to the target, or at
								// least to a string.
								if( targetType == typecastType )
								{
									if( converter.CanConvertFrom( convertFrom ) )
									{
										tempResult = converter.ConvertFrom( value );
									}
								}
								else if( converter.CanConvertTo( targetType ) )
								{
									// The string is taken only once, from the first converter that
									// can produce it.
									tempResult = converter.ConvertTo( value, targetType );
								}
								else if( ( stringResult == null ) && converter.CanConvertTo( typeof( string ) ) )
								{
									stringResult = converter.ConvertToString( value );
								}

								// A null or wrong-typed result moves on to the next converter in
								// the list.
								if( targetType.IsInstanceOfType( tempResult ) )
								{
									result = tempResult;
									return true;
								}
							}
						}
					}
				}
			}

			// If no typecast converter gave a string, the value's own type converter is asked for
			// one; with several converters, the last one that can convert to string supplies it.
			if( stringResult == null )
			{
				Type objType = value.GetType();
				attributes = objType.GetCustomAttributes( typeof( TypeConverterAttribute ), true ) as TypeConverterAttribute[];
				if( ( attributes == null ) || ( attributes.Length == 0 ) )
				{
					attributes = new TypeConverterAttribute[] { new TypeConverterAttribute( @"System.ComponentModel." + objType.Name + "Converter, " + Assembly.GetAssembly( typeof( DoubleConverter ) ).FullName ) };
				}

				if( attributes != null && attributes.Length != 0 )
				{
					foreach( TypeConverterAttribute converterAttribute in attributes )
					{
						Type converterType = Type.GetType( converterAttribute.ConverterTypeName );
						if( converterType != null )
						{
							ConstructorInfo constructor = converterType.GetConstructor( new Type[] { } );
							if( constructor != null )
							{
								TypeConverter converter = constructor.Invoke( null ) as TypeConverter;
								if( converter != null && converter.CanConvertTo( typeof( string ) ) )
								{
									stringResult = converter.ConvertToString( value );
								}
							}
						}
					}
				}
			}

			return false;
		}

		#region Utility Functions
		/// <summary>
		/// Null-safe equality delegating to Equals; the object casts avoid recursing into this
		/// operator.
		/// </summary>
		public static bool operator ==( SimplePath sp1, SimplePath sp2 )
		{
			if( (object)sp1 == null )
			{
				return ( (object)sp2 == null );
			}
			if( (object)sp2 == null )
			{
				return ( (object)sp1 == null );
			}
			return sp1.Equals( sp2 );
		}

		public static bool operator !=( SimplePath sp1, SimplePath sp2 )
		{
			return !( sp1 == sp2 );
		}

		/// <summary>
		/// Combines the same fields as Equals, using 1 for each null; the path string is not part
		/// of equality.
		/// </summary>
		public override int GetHashCode()
		{
			return ( _converter == null ? 1 : _converter.GetHashCode() ) ^
				( _converterParameter == null ? 1 : _converterParameter.GetHashCode() ) ^
				( _path == null ? 1 : _path.GetHashCode() ) ^
				( _source == null ? 1 : _source.GetHashCode() ) ^
				_sourceKind.GetHashCode() ^
				( _typecast == null ? 1 : _typecast.GetHashCode() ) ^
				( _xPath == null ? 1 : _xPath.GetHashCode() );
		}

		/// <summary>
		/// Compares the object fields by reference and XPath as a string; two instances parsed
		/// separately from the same text count as equal only when they hold the same converter,
		/// parameter, path and source objects.
		/// </summary>
		public override bool Equals( object o )
		{
			SimplePath sp = o as SimplePath;
			return ( ( sp != (SimplePath)null ) &&
				( ( sp._converter == _converter ) &&
					( sp._converterParameter == _converterParameter ) &&
					( sp._path == _path ) &&
					( sp._source == _source ) &&
					( sp._sourceKind == _sourceKind ) &&
					( sp._typecast == _typecast ) &&
					( sp._xPath == _xPath ) ) );
		}
		#endregion

		protected internal bool IsResolved
		{
			get
			{
				return _isResolved;
			}
		}

		/// <summary>
		/// The returned instance may still be partly unresolved, since ProvideValue only traces
		/// what it could not find.
		/// </summary>
		internal static SimplePath FromPath( string simplePath, IServiceProvider serviceProvider )
		{
			return new SimplePath( simplePath ).ProvideValue( serviceProvider ) as SimplePath;
		}

		/// <summary>
		/// Runs one resolution pass with the given parser. Each resolved attribute is copied into
		/// its field and removed from the parser's table, so only the unresolved entries remain for
		/// a later pass with another parser.
		/// </summary>
		protected internal void ResolveSimplePath( SimplePathParser parser )
		{
			// An empty string has nothing to parse and is treated as resolved.
			if( string.IsNullOrEmpty( _sPath ) )
			{
				_isResolved = true;
			}

			//once resolved, the simple path doesn't need to inspect the rootelementparser again
			if( !_isResolved )
			{
				// The fields below are filled even when this returns false, so parts found on this
				// pass are kept.
				_isResolved = ParseSimplePath( _sPath, parser );

				if( parser.BindingAttributes.ContainsResolvedAttribute( SimplePathAttributeKind.Path ) )
				{
					string propertyPathStr = parser.BindingAttributes[ SimplePathAttributeKind.Path ].Value as string;

					//The next 4 lines ares only to handle a special case where, inside a binding, the property
					//is a transform, like "TransformGroup.Children[0].Angle"
					//The following code could be replaced with "_path = new PropertyPath(propertyPathStr);"
					//but the transform functionality would be diminished.
					ITypeDescriptorContext typeContext = parser.Provider as ITypeDescriptorContext;
					// The provider may itself be the type descriptor context or supply one as a
					// service; without either, the path is converted with no context.
					if( typeContext == null )
					{
						typeContext = parser.Provider.GetService( typeof( ITypeDescriptorContext ) ) as ITypeDescriptorContext;
					}

					if( typeContext != null )
					{
						_path = PropertyPathConverter.ConvertFromString( typeContext, propertyPathStr ) as PropertyPath;
					}
					else
					{
						_path = PropertyPathConverter.ConvertFromString( propertyPathStr ) as PropertyPath;
					}
					// Removing moved entries keeps the table holding only what a later pass still
					// has to resolve.
					parser.BindingAttributes.Remove( SimplePathAttributeKind.Path );
				}

				if( parser.BindingAttributes.ContainsResolvedAttribute( SimplePathAttributeKind.XPath ) )
				{
					string xpathStr = parser.BindingAttributes[ SimplePathAttributeKind.XPath ].Value as string;
					_xPath = xpathStr;
					parser.BindingAttributes.Remove( SimplePathAttributeKind.XPath );
				}

				if( parser.BindingAttributes.ContainsResolvedAttribute( SimplePathAttributeKind.Converter ) )
				{
					_converter = parser.BindingAttributes[ SimplePathAttributeKind.Converter ].Value as IValueConverter;
					parser.BindingAttributes.Remove( SimplePathAttributeKind.Converter );
				}

				if( parser.BindingAttributes.ContainsResolvedAttribute( SimplePathAttributeKind.ConverterParameter ) )
				{
					_converterParameter = parser.BindingAttributes[ SimplePathAttributeKind.ConverterParameter ].Value;
					parser.BindingAttributes.Remove( SimplePathAttributeKind.ConverterParameter );
				}

				if( parser.BindingAttributes.ContainsResolvedAttribute( SimplePathAttributeKind.Typecast ) )
				{
					_typecast = parser.BindingAttributes[ SimplePathAttributeKind.Typecast ].Value as Type;
					parser.BindingAttributes.Remove( SimplePathAttributeKind.Typecast );
				}

				if( parser.BindingAttributes.ContainsResolvedAttribute( SimplePathAttributeKind.Source ) )
				{
					_source = parser.BindingAttributes[ SimplePathAttributeKind.Source ].Value;
					// The SourceKind entry added by ParseSimplePath is read together with the
					// source, and both are removed together.
					_sourceKind = (SimpleBindingSourceKind)parser.BindingAttributes[ SimplePathAttributeKind.SourceKind ].Value;
					parser.BindingAttributes.Remove( SimplePathAttributeKind.Source );
					parser.BindingAttributes.Remove( SimplePathAttributeKind.SourceKind );
				}
			}
		}

		/// <summary>
		/// Inherited attached property: a SimplePathParser set on an element is seen by its
		/// descendants, which is how ProvideValue finds a parser for its second attempt.
		/// </summary>
		public static readonly DependencyProperty ParserProperty = DependencyProperty.RegisterAttached( "Parser", typeof( SimplePathParser ), typeof( DependencyObject ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.Inherits ) );
	}
}
