/*
 * Checks the tagged-content structure of a PDF and reports every problem through context.AddError,
 * each message starting with the profile name. Validate runs the mark-info and /Lang checks first,
 * then resolves the structure tree root, and stops if the root is missing or is not a dictionary.
 * It then checks the root's entries, flattens the /ParentTree number tree into an integer-keyed
 * map, resolves /RoleMap, and puts these into one TaggedPdfValidationState that the later passes
 * share. The structure walk records each MCID claim it finds, and the content-stream pass then
 * reads those claims, so the walk must finish before that pass starts.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
	/// <summary>
	/// Has no static fields; all data for one run lives in the TaggedPdfValidationState built by
	/// Validate, so separate calls do not affect each other.
	/// </summary>
	internal static class PdfATaggedPdfValidator
	{
		internal static void Validate( PdfStandardValidationContext context )
		{
			// The /MarkInfo and /Lang checks do not depend on the structure tree, so they still
			// report when the tree is absent.
			ValidateMarkInfo( context );
			ValidateLanguageEntries( context );
			IDictionary<NameToken, IToken> structTreeRoot;
			IndirectObjectReference structTreeRootReference;
			// Returns false only when /StructTreeRoot is missing or does not resolve to a
			// dictionary. A direct (non-reference) root still returns true, with a null reference.
			if( !TryResolveStructTreeRoot( context, out structTreeRoot, out structTreeRootReference ) )
				return;

			ValidateStructureTreeRoot( structTreeRoot, context );
			// The parent tree is flattened once here and ValidateParentTreeNextKey, the structure
			// walk and the content pass all read it. If it is absent or broken the map is empty,
			// not null.
			IDictionary<int, IToken> parentTree = ResolveParentTree( structTreeRoot, context );
			IDictionary<NameToken, IToken> roleMap = ResolveRoleMap( structTreeRoot, context );
			PdfATaggedPdfValidator.TaggedPdfValidationState state = new PdfATaggedPdfValidator.TaggedPdfValidationState( context, roleMap, parentTree );
			// Must run after ResolveParentTree because it compares against the keys collected
			// there.
			ValidateParentTreeNextKey( structTreeRoot, state );
			ValidateStructureElements( structTreeRoot, state, structTreeRootReference );
			// Must run after ValidateStructureElements: it checks content MCIDs against the
			// McidClaims that the structure walk filled in.
			ValidateContentMarkedContentIdentifiers( state );
		}

		/// <summary>
		/// Checks only the shape of a tag: hyphen-separated subtags of 1 to 8 characters, letters
		/// only in the first subtag and letters or digits after it. For example "en-US" and
		/// "x-klingon1" pass, "en--US" fails at the second hyphen, "en-" fails at the end and
		/// "abcdefghi" fails at its ninth letter.
		/// </summary>
		internal static bool IsValidLanguageIdentifier( string value )
		{
			if( value == null )
				return false;

			// An empty string is accepted, so an empty /Lang passes as "language unknown".
			if( value.Length == 0 )
				return true;

			bool inPrimarySubtag = true;
			int subtagLength = 0;
			for( int i = 0; i < value.Length; i++ )
			{
				char c = value[i];
				if( c == '-' )
				{
					// A leading hyphen or two hyphens in a row mean an empty subtag.
					if( subtagLength == 0 )
						return false;

					inPrimarySubtag = false;
					subtagLength = 0;
					continue;
				}

				// The first subtag allows only letters; once any hyphen has been seen, digits are
				// allowed too.
				if( !( inPrimarySubtag ? IsAsciiLetter( c ) : IsAsciiLetterOrDigit( c ) ) )
					return false;

				subtagLength++;
				if( subtagLength > 8 )
					return false;
			}

			// Rejects a trailing hyphen, which leaves the last subtag empty.
			return subtagLength > 0;
		}

		/// <summary>
		/// Adds exactly one error on the first failing step: no /MarkInfo entry, an entry that is
		/// not a dictionary, no /Marked key, or a /Marked that is not the boolean true. A /Marked
		/// that is an integer 1 or a name also fails.
		/// </summary>
		private static void ValidateMarkInfo( PdfStandardValidationContext context )
		{
			if( context == null )
				throw new ArgumentNullException( "context" );

			IToken markInfoToken;
			if( !context.Document.Catalog.RootDictionary.TryGetValue( NameToken.MarkInfo, out markInfoToken ) )
			{
				context.AddError( context.GetProfileName() + " requires the catalog to contain a /MarkInfo dictionary with /Marked true." );
				return;
			}

			// ResolveDictionary accepts an inline dictionary or one indirect reference to a
			// dictionary. Any other token gives null.
			IDictionary<NameToken, IToken> markInfo = ResolveDictionary( context.Document, markInfoToken );
			if( markInfo == null )
			{
				context.AddError( context.GetProfileName() + " requires the catalog /MarkInfo entry to be a dictionary." );
				return;
			}

			IToken markedToken;
			if( !markInfo.TryGetValue( NameToken.Marked, out markedToken ) )
			{
				context.AddError( context.GetProfileName() + " requires the catalog /MarkInfo dictionary to contain /Marked true." );
				return;
			}

			BooleanToken marked = markedToken as BooleanToken;
			if( ( marked == null ) || ( marked.Data == false ) )
			{
				context.AddError( context.GetProfileName() + " requires the catalog /MarkInfo dictionary to contain /Marked true." );
			}
		}

		/// <summary>
		/// A direct dictionary under /StructTreeRoot gets an error for not being indirect but is
		/// still used. structTreeRootReference then stays null, so later the /P entries of
		/// top-level elements cannot be compared with a parent.
		/// </summary>
		private static bool TryResolveStructTreeRoot( PdfStandardValidationContext context, out IDictionary<NameToken, IToken> structTreeRoot, out IndirectObjectReference structTreeRootReference )
		{
			if( context == null )
				throw new ArgumentNullException( "context" );

			structTreeRoot = null;
			structTreeRootReference = null;
			IToken structTreeRootToken;
			if( !context.Document.Catalog.RootDictionary.TryGetValue( NameToken.StructTreeRoot, out structTreeRootToken ) )
			{
				context.AddError( context.GetProfileName() + " requires the catalog to contain a /StructTreeRoot dictionary." );
				return false;
			}

			IndirectObjectReferenceToken structTreeRootReferenceToken = structTreeRootToken as IndirectObjectReferenceToken;
			if( structTreeRootReferenceToken == null )
			{
				context.AddError( context.GetProfileName() + " requires the catalog /StructTreeRoot entry to be an indirect reference." );
			}
			else
			{
				structTreeRootReference = structTreeRootReferenceToken.Data;
			}

			// Resolves even when the indirect check above failed, so one malformed root can give
			// both the "indirect" and the "dictionary" errors.
			structTreeRoot = ResolveDictionary( context.Document, structTreeRootToken );
			if( structTreeRoot == null )
			{
				context.AddError( context.GetProfileName() + " requires the catalog /StructTreeRoot entry to be a dictionary." );
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs five independent shape checks on the root. None of them stops the others, so one
		/// root can collect several errors.
		/// </summary>
		private static void ValidateStructureTreeRoot( IDictionary<NameToken, IToken> structTreeRoot, PdfStandardValidationContext context )
		{
			ValidateStructureTreeRootType( structTreeRoot, context );
			ValidateStructureTreeRootKids( structTreeRoot, context );
			ValidateStructureTreeRootRoleMap( structTreeRoot, context );
			ValidateStructureTreeRootParentTree( structTreeRoot, context );
			ValidateStructureTreeRootIdTree( structTreeRoot, context );
		}

		private static void ValidateStructureTreeRootType( IDictionary<NameToken, IToken> structTreeRoot, PdfStandardValidationContext context )
		{
			if( structTreeRoot == null )
				throw new ArgumentNullException( "structTreeRoot" );
			if( context == null )
				throw new ArgumentNullException( "context" );

			IToken typeToken;
			// A missing /Type and a wrong /Type give different messages, but both are errors.
			if( !structTreeRoot.TryGetValue( NameToken.Type, out typeToken ) )
			{
				context.AddError( context.GetProfileName() + " requires structure tree root /Type entry to be defined." );
				return;
			}

			NameToken type = typeToken as NameToken;
			if( ( type == null ) || !type.Equals( NameToken.StructTreeRoot ) )
			{
				context.AddError( context.GetProfileName() + " requires the structure tree root /Type entry to be /StructTreeRoot." );
			}
		}

		private static void ValidateStructureTreeRootKids( IDictionary<NameToken, IToken> structTreeRoot, PdfStandardValidationContext context )
		{
			if( structTreeRoot == null )
				throw new ArgumentNullException( "structTreeRoot" );
			if( context == null )
				throw new ArgumentNullException( "context" );

			IToken kidsToken;
			if( !structTreeRoot.TryGetValue( NameToken.StructureKids, out kidsToken ) )
			{
				context.AddError( context.GetProfileName() + " requires the structure tree root dictionary to contain /K." );
				return;
			}

			ArrayToken kidsArray = kidsToken as ArrayToken;
			// For an array only emptiness is checked here. Each element of the array is checked
			// later by ValidateStructureElements.
			if( kidsArray != null )
			{
				if( kidsArray.Length == 0 )
				{
					context.AddError( context.GetProfileName() + " requires the structure tree root /K array to contain at least one structure element." );
				}
				return;
			}

			IDictionary<NameToken, IToken> structureElement;
			// A non-array /K must be a single dictionary, inline or through one indirect
			// reference.
			if( !TryResolveDictionary( context.Document, kidsToken, out structureElement ) )
			{
				context.AddError( context.GetProfileName() + " requires the structure tree root /K entry to be a structure element dictionary or an array of structure element dictionaries." );
			}
		}

		/// <summary>
		/// Each /RoleMap key is checked on its own. A key that is already a standard type is an
		/// error, and so is a value that is not a name. Otherwise the chain from the value must end
		/// at a standard type: /Heading -&gt; /MyH -&gt; /H1 passes, /A -&gt; /B -&gt; /A fails.
		/// </summary>
		private static void ValidateStructureTreeRootRoleMap( IDictionary<NameToken, IToken> structTreeRoot, PdfStandardValidationContext context )
		{
			if( structTreeRoot == null )
				throw new ArgumentNullException( "structTreeRoot" );
			if( context == null )
				throw new ArgumentNullException( "context" );

			IToken roleMapToken;
			if( !structTreeRoot.TryGetValue( NameToken.RoleMap, out roleMapToken ) )
				return;

			IDictionary<NameToken, IToken> roleMap;
			if( !TryResolveDictionary( context.Document, roleMapToken, out roleMap ) )
			{
				context.AddError( context.GetProfileName() + " requires the structure tree root /RoleMap entry to be a dictionary when present." );
				return;
			}

			foreach( KeyValuePair<NameToken, IToken> roleMapEntry in roleMap )
			{
				// The continue skips the value checks, so a remapped standard type gives only this
				// one error.
				if( IsStandardStructureType( roleMapEntry.Key.Data ) )
				{
					context.AddError( context.GetProfileName() + " requires /RoleMap not to remap standard structure type /" + roleMapEntry.Key.Data + "." );
					continue;
				}

				NameToken roleMapValue = roleMapEntry.Value as NameToken;
				if( roleMapValue == null )
				{
					context.AddError( context.GetProfileName() + " requires /RoleMap entry /" + roleMapEntry.Key.Data + " to map to a structure type name." );
					continue;
				}

				// The whole role map is passed so that mapping chains longer than one step are
				// followed.
				if( !ResolvesToStandardStructureType( roleMapValue.Data, roleMap ) )
				{
					context.AddError( context.GetProfileName() + " requires /RoleMap entry /" + roleMapEntry.Key.Data + " to resolve to a standard structure type." );
				}
			}
		}

		/// <summary>
		/// Checks only that /ParentTree is a dictionary when present. Its nodes and entries are
		/// walked by ResolveParentTree and CollectNumberTreeEntries.
		/// </summary>
		private static void ValidateStructureTreeRootParentTree( IDictionary<NameToken, IToken> structTreeRoot, PdfStandardValidationContext context )
		{
			if( structTreeRoot == null )
				throw new ArgumentNullException( "structTreeRoot" );
			if( context == null )
				throw new ArgumentNullException( "context" );

			IToken parentTreeToken;
			if( !structTreeRoot.TryGetValue( NameToken.ParentTree, out parentTreeToken ) )
				return;

			IDictionary<NameToken, IToken> parentTree;
			if( !TryResolveDictionary( context.Document, parentTreeToken, out parentTree ) )
			{
				context.AddError( context.GetProfileName() + " requires the structure tree root /ParentTree entry to be a number tree dictionary when present." );
			}
		}

		/// <summary>
		/// Only the /IDTree shape is checked; its entries are not read anywhere in this class.
		/// </summary>
		private static void ValidateStructureTreeRootIdTree( IDictionary<NameToken, IToken> structTreeRoot, PdfStandardValidationContext context )
		{
			if( structTreeRoot == null )
				throw new ArgumentNullException( "structTreeRoot" );
			if( context == null )
				throw new ArgumentNullException( "context" );

			IToken idTreeToken;
			if( !structTreeRoot.TryGetValue( NameToken.IDTree, out idTreeToken ) )
				return;

			IDictionary<NameToken, IToken> idTree;
			if( !TryResolveDictionary( context.Document, idTreeToken, out idTree ) )
			{
				context.AddError( context.GetProfileName() + " requires the structure tree root /IDTree entry to be a name tree dictionary when present." );
			}
		}

		/// <summary>
		/// The parent expected for top-level elements is the root's indirect reference, or null
		/// when the root was given directly.
		/// </summary>
		private static void ValidateStructureElements( IDictionary<NameToken, IToken> structTreeRoot, PdfATaggedPdfValidator.TaggedPdfValidationState state, IndirectObjectReference structTreeRootReference )
		{
			if( structTreeRoot == null )
				throw new ArgumentNullException( "structTreeRoot" );

			IToken kidsToken;
			if( !structTreeRoot.TryGetValue( NameToken.StructureKids, out kidsToken ) )
				return;

			ValidateStructureElementRootKids( kidsToken, state, structTreeRootReference );
		}

		/// <summary>
		/// Accepts /K as an array of elements or as a single element token, the same shapes that
		/// ValidateStructureElementRootKids allows.
		/// </summary>
		private static void ValidateStructureElementRootKids( IToken kidsToken, PdfATaggedPdfValidator.TaggedPdfValidationState state, IndirectObjectReference expectedParent )
		{
			ArrayToken kidsArray = kidsToken as ArrayToken;
			if( kidsArray != null )
			{
				foreach( IToken kid in kidsArray.Data )
				{
					ValidateStructureElementToken( kid, state, expectedParent );
				}

				return;
			}

			ValidateStructureElementToken( kidsToken, state, expectedParent );
		}

		/// <summary>
		/// Resolves the token and passes it on together with the original token, so the next
		/// overload can still see whether the element was indirect.
		/// </summary>
		private static void ValidateStructureElementToken( IToken token, PdfATaggedPdfValidator.TaggedPdfValidationState state, IndirectObjectReference expectedParent )
		{
			if( state == null )
				throw new ArgumentNullException( "state" );

			IDictionary<NameToken, IToken> element;
			if( !TryResolveDictionary( state.Context.Document, token, out element ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires structure element references to resolve to dictionaries." );
				return;
			}

			ValidateStructureElementToken( token, element, state, expectedParent );
		}

		/// <summary>
		/// Only indirect elements get an identity. They go into VisitedStructureElements, and a
		/// second visit reports the reuse and does not descend again, so cycles through indirect /K
		/// references end. Inline elements keep a null identity, so their own MCID kids are
		/// reported and their children's /P values are not compared.
		/// </summary>
		private static void ValidateStructureElementToken( IToken token, IDictionary<NameToken, IToken> element, PdfATaggedPdfValidator.TaggedPdfValidationState state, IndirectObjectReference expectedParent )
		{
			if( state == null )
				throw new ArgumentNullException( "state" );

			IndirectObjectReference currentStructureElement = null;
			IndirectObjectReferenceToken indirectToken = token as IndirectObjectReferenceToken;
			if( indirectToken != null )
			{
				currentStructureElement = indirectToken.Data;
				if( !state.VisitedStructureElements.Add( indirectToken.Data ) )
				{
					state.Context.AddError( string.Format( "{0} structure element {1} is referenced more than once in the structure hierarchy.", state.Context.GetProfileName(), indirectToken.Data ) );
					return;
				}
			}

			ValidateStructureElementDictionary( element, state, currentStructureElement, expectedParent );
		}

		/// <summary>
		/// Checks one element in a fixed order: optional /Type, then /S, then /P, then its kids
		/// (recursively), then /Lang. A failed check adds an error but does not stop the later
		/// ones.
		/// </summary>
		private static void ValidateStructureElementDictionary( IDictionary<NameToken, IToken> element, PdfATaggedPdfValidator.TaggedPdfValidationState state, IndirectObjectReference currentStructureElement, IndirectObjectReference expectedParent )
		{
			if( element == null )
				throw new ArgumentNullException( "element" );
			if( state == null )
				throw new ArgumentNullException( "state" );

			IToken typeToken;
			if( element.TryGetValue( NameToken.Type, out typeToken ) )
			{
				NameToken type = typeToken as NameToken;
				if( ( type == null ) || !type.Equals( NameToken.StructElem ) )
				{
					state.Context.AddError( state.Context.GetProfileName() + " requires a structure element /Type entry, when present, to be /StructElem." );
				}
			}

			IToken structureTypeToken;
			NameToken structureType = null;
			if( element.TryGetValue( NameToken.StructureType, out structureTypeToken ) )
			{
				structureType = structureTypeToken as NameToken;
			}

			// An /S that is present but is not a name is treated the same as a missing /S.
			if( structureType == null )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires every structure element to contain an /S structure type name." );
			}
			else if( !ResolvesToStandardStructureType( structureType.Data, state.RoleMap ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires structure type /" + structureType.Data + " to be a standard structure type or to map to one through /RoleMap." );
			}

			IToken parentToken;
			IndirectObjectReferenceToken parentReference = null;
			if( element.TryGetValue( NameToken.StructureParent, out parentToken ) )
			{
				parentReference = parentToken as IndirectObjectReferenceToken;
			}

			if( parentReference == null )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires every structure element to contain a /P parent indirect reference." );
			}
			else if( ( expectedParent != null ) && !parentReference.Data.Equals( expectedParent ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires every structure element /P entry to reference its actual parent in the structure hierarchy." );
			}

			IToken kidsToken;
			if( element.TryGetValue( NameToken.StructureKids, out kidsToken ) )
			{
				// The kids get this element's own reference as their expected parent, or null if
				// this element is inline.
				ValidateStructureElementKids( kidsToken, state, currentStructureElement, element );
			}

			ValidateLanguageEntry( element, state.Context, "structure element dictionary" );
		}

		/// <summary>
		/// Same array-or-single handling as the root's /K, but each kid may also be a
		/// marked-content item rather than an element.
		/// </summary>
		private static void ValidateStructureElementKids( IToken kidsToken, PdfATaggedPdfValidator.TaggedPdfValidationState state, IndirectObjectReference currentStructureElement, IDictionary<NameToken, IToken> currentElement )
		{
			ArrayToken kidsArray = kidsToken as ArrayToken;
			if( kidsArray != null )
			{
				foreach( IToken kidToken in kidsArray.Data )
				{
					ValidateStructureElementKid( kidToken, state, currentStructureElement, currentElement );
				}

				return;
			}

			ValidateStructureElementKid( kidsToken, state, currentStructureElement, currentElement );
		}

		/// <summary>
		/// Tells the kind of a kid apart in this order: a number is a direct MCID, a dictionary
		/// typed /MCR or /OBJR is a content or object reference, and any other token that resolves
		/// to a dictionary is taken as a child element. A dictionary without /Type therefore falls
		/// through to the child-element path.
		/// </summary>
		private static void ValidateStructureElementKid( IToken kidToken, PdfATaggedPdfValidator.TaggedPdfValidationState state, IndirectObjectReference currentStructureElement, IDictionary<NameToken, IToken> currentElement )
		{
			if( state == null )
				throw new ArgumentNullException( "state" );

			NumberToken markedContentIdentifier = kidToken as NumberToken;
			if( markedContentIdentifier != null )
			{
				int mcid;
				// Numbers such as -1 or 2.5 give an error here and are not checked against the
				// parent tree.
				if( !TryReadNonNegativeInteger( markedContentIdentifier, out mcid ) )
				{
					state.Context.AddError( state.Context.GetProfileName() + " requires marked-content identifiers in structure element /K entries to be non-negative integers." );
					return;
				}

				ValidateDirectMarkedContentIdentifier( currentElement, state, currentStructureElement, mcid );
				return;
			}

			DictionaryToken markedContentReference = kidToken as DictionaryToken;
			if( markedContentReference != null )
			{
				if( IsMarkedContentReference( markedContentReference.Data ) )
				{
					ValidateMarkedContentReference( markedContentReference.Data, state, currentStructureElement );
					return;
				}

				if( IsObjectReference( markedContentReference.Data ) )
				{
					ValidateObjectReference( markedContentReference.Data, state, currentStructureElement );
					return;
				}
			}

			IDictionary<NameToken, IToken> childStructureElement;
			if( TryResolveDictionary( state.Context.Document, kidToken, out childStructureElement ) )
			{
				ValidateStructureElementToken( kidToken, childStructureElement, state, currentStructureElement );
				return;
			}

			state.Context.AddError( state.Context.GetProfileName() + " requires structure element /K entries to be structure elements, MCID integers, /MCR dictionaries, or /OBJR dictionaries." );
		}

		/// <summary>
		/// A direct MCID is tied to the page in the element's own /Pg. For example, element 12 0 R
		/// with /Pg pointing to a page whose /StructParents is 3 and with /K 5 requires entry 5 of
		/// the /ParentTree array at key 3 to be 12 0 R.
		/// </summary>
		private static void ValidateDirectMarkedContentIdentifier( IDictionary<NameToken, IToken> element, PdfATaggedPdfValidator.TaggedPdfValidationState state, IndirectObjectReference currentStructureElement, int mcid )
		{
			if( element == null )
				throw new ArgumentNullException( "element" );
			if( state == null )
				throw new ArgumentNullException( "state" );

			// The parent tree can only point to indirect elements, so an inline element cannot own
			// MCIDs.
			if( currentStructureElement == null )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires structure elements with marked-content references to be indirect objects." );
				return;
			}

			IToken pageToken;
			IndirectObjectReferenceToken pageReference = null;
			if( element.TryGetValue( NameToken.Pg, out pageToken ) )
			{
				pageReference = pageToken as IndirectObjectReferenceToken;
			}

			if( pageReference == null )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires structure elements with direct MCID /K entries to contain an indirect /Pg reference." );
				return;
			}

			IDictionary<NameToken, IToken> page;
			IToken structParentsToken;
			int structParents;
			// Short-circuiting means page is read only after it resolved, and structParents only
			// after the key was found.
			if( !TryResolveDictionary( state.Context.Document, pageReference, out page )
				|| !page.TryGetValue( NameToken.StructParents, out structParentsToken )
				|| !TryReadNonNegativeInteger( structParentsToken, out structParents ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires the page referenced by structure element /Pg to contain a non-negative integer /StructParents." );
				return;
			}

			ValidateParentTreeMcid( structParents, mcid, currentStructureElement, "direct MCID", state );
		}

		/// <summary>
		/// Recognises an /MCR only by an explicit /Type; without it the result is false.
		/// </summary>
		private static bool IsMarkedContentReference( IDictionary<NameToken, IToken> dictionary )
		{
			if( dictionary == null )
				throw new ArgumentNullException( "dictionary" );

			IToken typeToken;
			if( dictionary.TryGetValue( NameToken.Type, out typeToken ) )
			{
				NameToken type = typeToken as NameToken;
				return ( type != null ) && type.Equals( NameToken.MCR );
			}

			return false;
		}

		/// <summary>
		/// Same rule as IsMarkedContentReference, for /OBJR.
		/// </summary>
		private static bool IsObjectReference( IDictionary<NameToken, IToken> dictionary )
		{
			if( dictionary == null )
				throw new ArgumentNullException( "dictionary" );

			IToken typeToken;
			if( dictionary.TryGetValue( NameToken.Type, out typeToken ) )
			{
				NameToken type = typeToken as NameToken;
				return ( type != null ) && type.Equals( NameToken.OBJR );
			}

			return false;
		}

		/// <summary>
		/// The owner of the MCID is the /Stm stream's dictionary when /Stm is present, otherwise
		/// the page in /Pg. That owner's /StructParents picks the parent-tree array that is then
		/// indexed by /MCID.
		/// </summary>
		private static void ValidateMarkedContentReference( IDictionary<NameToken, IToken> mcr, PdfATaggedPdfValidator.TaggedPdfValidationState state, IndirectObjectReference currentStructureElement )
		{
			if( mcr == null )
				throw new ArgumentNullException( "mcr" );
			if( state == null )
				throw new ArgumentNullException( "state" );

			IToken mcidToken;
			int mcid;
			if( !mcr.TryGetValue( NameToken.MCID, out mcidToken ) || !TryReadNonNegativeInteger( mcidToken, out mcid ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires /MCR dictionaries to contain a non-negative integer /MCID." );
				return;
			}

			IToken stmOwnToken;
			// /StmOwn is only checked for being an indirect reference. A bad /StmOwn adds an error
			// but the check goes on.
			if( mcr.TryGetValue( NameToken.StmOwn, out stmOwnToken ) && !( stmOwnToken is IndirectObjectReferenceToken ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires /MCR /StmOwn, when present, to be an indirect object reference." );
			}

			IDictionary<NameToken, IToken> owner = null;
			IToken streamToken;
			// When /Stm is present it takes the place of /Pg, even if /Pg is present too.
			if( mcr.TryGetValue( NameToken.Stm, out streamToken ) )
			{
				StreamToken stream;
				if( !TryResolveStream( state.Context.Document, streamToken, out stream ) )
				{
					state.Context.AddError( state.Context.GetProfileName() + " requires /MCR /Stm to resolve to a stream." );
					return;
				}

				owner = stream.StreamDictionary;
			}
			else
			{
				IToken pageToken;
				// /Pg must be an indirect reference token; an inline page dictionary gets the
				// "either /Pg or /Stm" error.
				if( !mcr.TryGetValue( NameToken.Pg, out pageToken ) || !( pageToken is IndirectObjectReferenceToken ) )
				{
					state.Context.AddError( state.Context.GetProfileName() + " requires /MCR dictionaries to contain either /Pg or /Stm." );
					return;
				}

				if( !TryResolveDictionary( state.Context.Document, pageToken, out owner ) )
				{
					state.Context.AddError( state.Context.GetProfileName() + " requires /MCR /Pg to resolve to a page dictionary." );
					return;
				}
			}

			IToken structParentsToken;
			int structParents;
			if( !owner.TryGetValue( NameToken.StructParents, out structParentsToken ) || !TryReadNonNegativeInteger( structParentsToken, out structParents ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires the content stream referenced by /MCR to contain a non-negative integer /StructParents." );
				return;
			}

			ValidateParentTreeMcid( structParents, mcid, currentStructureElement, "MCR", state );
		}

		/// <summary>
		/// An /OBJR links its element to an annotation or other object through that object's
		/// /StructParent. The parent-tree value at that key must be a single reference, not an
		/// array.
		/// </summary>
		private static void ValidateObjectReference( IDictionary<NameToken, IToken> objr, PdfATaggedPdfValidator.TaggedPdfValidationState state, IndirectObjectReference currentStructureElement )
		{
			if( objr == null )
				throw new ArgumentNullException( "objr" );
			if( state == null )
				throw new ArgumentNullException( "state" );

			IToken objToken;
			IndirectObjectReferenceToken objectReference;
			if( !objr.TryGetValue( NameToken.Obj, out objToken ) || ( ( objectReference = objToken as IndirectObjectReferenceToken ) == null ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires /OBJR dictionaries to contain an indirect /Obj reference." );
				return;
			}

			IDictionary<NameToken, IToken> referencedObject;
			if( !TryResolveDictionary( state.Context.Document, objectReference, out referencedObject ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires /OBJR /Obj to resolve to a dictionary." );
				return;
			}

			IToken structParentToken;
			int structParent;
			if( !referencedObject.TryGetValue( NameToken.StructParent, out structParentToken ) || !TryReadNonNegativeInteger( structParentToken, out structParent ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires objects referenced by /OBJR to contain a non-negative integer /StructParent." );
				return;
			}

			IToken pageToken;
			// A bad /Pg here adds an error but does not stop the parent-tree check below.
			if( objr.TryGetValue( NameToken.Pg, out pageToken ) && !( pageToken is IndirectObjectReferenceToken ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires /OBJR /Pg, when present, to be an indirect page reference." );
			}

			ValidateParentTreeReference( structParent, currentStructureElement, "OBJR", state );
		}

		/// <summary>
		/// Used for /OBJR. The parent-tree value must be one indirect reference equal to the
		/// element that owns the /OBJR; an array at that key fails.
		/// </summary>
		private static void ValidateParentTreeReference( int key, IndirectObjectReference expectedStructureElement, string source, PdfATaggedPdfValidator.TaggedPdfValidationState state )
		{
			if( state == null )
				throw new ArgumentNullException( "state" );

			if( expectedStructureElement == null )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires " + source + " parent-tree validation to reference an indirect structure element." );
				return;
			}

			IToken parentTreeValue;
			if( !state.ParentTree.TryGetValue( key, out parentTreeValue ) )
			{
				state.Context.AddError( string.Format( "{0} requires /ParentTree to contain key {1} for {2}.", state.Context.GetProfileName(), key, source ) );
				return;
			}

			IndirectObjectReferenceToken parentTreeReference = parentTreeValue as IndirectObjectReferenceToken;
			if( ( parentTreeReference == null ) || !parentTreeReference.Data.Equals( expectedStructureElement ) )
			{
				state.Context.AddError( string.Format( "{0} requires /ParentTree key {1} to reference the owning structure element.", state.Context.GetProfileName(), key ) );
			}
		}

		/// <summary>
		/// Used for direct MCIDs and /MCR. The value at key structParents must be an array, and its
		/// entry at index mcid must reference the owning element. For example, key 2 holding [10 0
		/// R 11 0 R] with MCID 1 expects 11 0 R.
		/// </summary>
		private static void ValidateParentTreeMcid( int structParents, int mcid, IndirectObjectReference expectedStructureElement, string source, PdfATaggedPdfValidator.TaggedPdfValidationState state )
		{
			if( state == null )
				throw new ArgumentNullException( "state" );

			if( expectedStructureElement == null )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires " + source + " parent-tree validation to reference an indirect structure element." );
				return;
			}

			IToken parentTreeValue;
			if( !state.ParentTree.TryGetValue( structParents, out parentTreeValue ) )
			{
				state.Context.AddError( string.Format( "{0} requires /ParentTree to contain /StructParents key {1}.", state.Context.GetProfileName(), structParents ) );
				return;
			}

			ArrayToken parentTreeArray = parentTreeValue as ArrayToken;
			// An MCID equal to or beyond the array length has no entry; for example MCID 2 with a
			// two-element array fails.
			if( ( parentTreeArray == null ) || ( mcid >= parentTreeArray.Length ) )
			{
				state.Context.AddError( string.Format( "{0} requires /ParentTree key {1} to contain an array entry for MCID {2}.", state.Context.GetProfileName(), structParents, mcid ) );
				return;
			}

			IndirectObjectReferenceToken parentTreeReference = parentTreeArray[mcid] as IndirectObjectReferenceToken;
			if( ( parentTreeReference == null ) || !parentTreeReference.Data.Equals( expectedStructureElement ) )
			{
				state.Context.AddError( string.Format( "{0} requires /ParentTree key {1}, MCID {2}, to reference the owning structure element.", state.Context.GetProfileName(), structParents, mcid ) );
			}

			// The claim is recorded even after a mismatch error, because it records what the
			// structure tree says. ValidateParentTreeContainsMcid later looks up the element the
			// parent tree names, so a mismatched claim does not satisfy it.
			state.McidClaims.Add( new PdfATaggedPdfValidator.ParentTreeMcidClaim( structParents, mcid, expectedStructureElement ) );
		}

		/// <summary>
		/// Follows /RoleMap from name to name until it reaches a name that has no mapping, then
		/// tests that name against the standard list. With {/Heading: /H1}, "Heading" maps to "H1",
		/// which is unmapped and standard, so the result is true. A repeated name (a cycle) or a
		/// mapping whose value is not a name returns false, as does a null or empty name.
		/// </summary>
		private static bool ResolvesToStandardStructureType( string structureType, IDictionary<NameToken, IToken> roleMap )
		{
			HashSet<string> seen = new HashSet<string>();
			while( !string.IsNullOrEmpty( structureType ) )
			{
				IToken mappedToken;
				// The lookup creates a new NameToken, so it depends on NameToken equality being by
				// name value.
				if( ( roleMap != null ) && roleMap.TryGetValue( new NameToken( structureType ), out mappedToken ) )
				{
					NameToken mappedType;
					if( !seen.Add( structureType ) || ( ( mappedType = mappedToken as NameToken ) == null ) )
						return false;

					structureType = mappedType.Data;
					continue;
				}

				return IsStandardStructureType( structureType );
			}

			return false;
		}

		/// <summary>
		/// The built-in structure type names; a switch on strings compares them case-sensitively,
		/// so "p" or "document" do not match.
		/// </summary>
		private static bool IsStandardStructureType( string structureType )
		{
			switch( structureType )
			{
			case "Document":
			case "BibEntry":
			case "Part":
			case "Sect":
			case "Span":
			case "TOCI":
			case "Note":
			case "Code":
			case "Link":
			case "Ruby":
			case "Form":
			case "Art":
			case "Div":
			case "TOC":
			case "Lbl":
			case "BlockQuote":
			case "Caption":
			case "Private":
			case "Warichu":
			case "Formula":
			case "Index":
			case "Annot":
			case "LBody":
			case "TBody":
			case "Table":
			case "THead":
			case "TFoot":
			case "Quote":
			case "NonStruct":
			case "Reference":
			case "H1":
			case "H2":
			case "H3":
			case "H4":
			case "H5":
			case "H6":
			case "LI":
			case "TR":
			case "TH":
			case "TD":
			case "RB":
			case "RT":
			case "WT":
			case "RP":
			case "WP":
			case "Figure":
			case "H":
			case "L":
			case "P":
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Returns null when /RoleMap is absent or does not resolve.
		/// ValidateStructureTreeRootRoleMap has already reported the bad shape, so no second error
		/// is added here.
		/// </summary>
		private static IDictionary<NameToken, IToken> ResolveRoleMap( IDictionary<NameToken, IToken> structTreeRoot, PdfStandardValidationContext context )
		{
			if( structTreeRoot == null )
				throw new ArgumentNullException( "structTreeRoot" );
			if( context == null )
				throw new ArgumentNullException( "context" );

			IToken roleMapToken;
			if( !structTreeRoot.TryGetValue( NameToken.RoleMap, out roleMapToken ) )
				return null;

			IDictionary<NameToken, IToken> roleMap;
			if( TryResolveDictionary( context.Document, roleMapToken, out roleMap ) )
				return roleMap;

			return null;
		}

		/// <summary>
		/// Checks the catalog /Lang, then for each page the /Lang in property lists reachable from
		/// its resources and in its inline BDC/DP dictionaries. visitedXObjects is shared by all
		/// pages, so an XObject used on several pages is inspected once.
		/// </summary>
		private static void ValidateLanguageEntries( PdfStandardValidationContext context )
		{
			if( context == null )
				throw new ArgumentNullException( "context" );

			ValidateLanguageEntry( context.Document.Catalog.RootDictionary, context, "catalog" );
			HashSet<IndirectObjectReference> visitedXObjects = new HashSet<IndirectObjectReference>();
			foreach( Page page in context.Document.Pages )
			{
				ValidateResourceLanguageEntries( page.ObjectReference, context, visitedXObjects );
				ValidateInlineMarkedContentLanguageEntries( page.PageContentOperators, string.Format( "page {0}", page.ObjectReference ), context );
			}
		}

		/// <summary>
		/// A missing /Lang is fine. A present one must be a literal or hex string that
		/// IsValidLanguageIdentifier accepts. The source text only names the location in the error
		/// message.
		/// </summary>
		private static void ValidateLanguageEntry( IDictionary<NameToken, IToken> dictionary, PdfStandardValidationContext context, string source )
		{
			if( dictionary == null )
				throw new ArgumentNullException( "dictionary" );
			if( context == null )
				throw new ArgumentNullException( "context" );

			IToken languageToken;
			if( !dictionary.TryGetValue( NameToken.Lang, out languageToken ) )
				return;

			string language;
			if( !TryGetTextString( languageToken, out language ) || !IsValidLanguageIdentifier( language ) )
			{
				context.AddError( context.GetProfileName() + " requires the /Lang entry in the " + source + " to be an empty text string or a valid RFC 3066 language tag." );
			}
		}

		private static bool IsAsciiLetter( char c )
		{
			return ( ( c >= 'A' ) && ( c <= 'Z' ) ) || ( ( c >= 'a' ) && ( c <= 'z' ) );
		}

		private static bool IsAsciiLetterOrDigit( char c )
		{
			return IsAsciiLetter( c ) || ( ( c >= '0' ) && ( c <= '9' ) );
		}

		/// <summary>
		/// Recurses into each XObject's own resources. The visited check comes before the
		/// recursion, so cycles of XObjects referring to each other end. Only XObjects that
		/// FormObjectDictionary.TryCreate accepts have their content parsed for inline property
		/// lists, but the resources of every XObject are walked.
		/// </summary>
		private static void ValidateResourceLanguageEntries( IndirectObjectReference resourceContext, PdfStandardValidationContext context, ISet<IndirectObjectReference> visitedXObjects )
		{
			if( context == null )
				throw new ArgumentNullException( "context" );
			if( visitedXObjects == null )
				throw new ArgumentNullException( "visitedXObjects" );

			ResourceRepository resources = context.Document.ResourceRepository;
			foreach( KeyValuePair<ResourceKey, MarkedContentPropertiesDictionary> markedContentProperty in resources.GetMarkedContentProperties( resourceContext ) )
			{
				// Entries whose IsNull is set are skipped without an error here.
				if( !markedContentProperty.Value.IsNull )
				{
					ValidateLanguageEntry( markedContentProperty.Value.Entries, context, string.Format( "marked-content property list {0} in {1}", markedContentProperty.Key.Name, resourceContext ) );
				}
			}

			foreach( KeyValuePair<ResourceKey, XObject> xObject in resources.GetXObjects( resourceContext ) )
			{
				XObject resource = xObject.Value;
				if( !visitedXObjects.Add( resource.ObjectReference ) )
					continue;

				ValidateResourceLanguageEntries( resource.ObjectReference, context, visitedXObjects );

				FormObjectDictionary formDictionary;
				if( FormObjectDictionary.TryCreate( resource.StreamToken.StreamDictionary, out formDictionary ) )
				{
					ValidateInlineMarkedContentLanguageEntries( PageContentOperatorExtractor.FromStream( resource.StreamToken ), string.Format( "XObject {0}", resource.ObjectReference ), context );
				}
			}
		}

		/// <summary>
		/// Reads the property operand of BDC and DP operators. Only inline dictionaries are checked
		/// here. A name operand refers to a resource property list, and those are checked by
		/// ValidateResourceLanguageEntries.
		/// </summary>
		private static void ValidateInlineMarkedContentLanguageEntries( IEnumerable<PageContentOperator> operators, string source, PdfStandardValidationContext context )
		{
			foreach( PageContentOperator pageOperator in operators )
			{
				IToken propertiesToken = null;
				BeginPropertiesMarkedContentOperator beginProperties = pageOperator as BeginPropertiesMarkedContentOperator;
				if( beginProperties != null )
				{
					propertiesToken = beginProperties.Properties;
				}
				else
				{
					PropertiesMarkedContentPointOperator markedPoint = pageOperator as PropertiesMarkedContentPointOperator;
					if( markedPoint != null )
					{
						propertiesToken = markedPoint.Properties;
					}
				}

				DictionaryToken properties = propertiesToken as DictionaryToken;
				if( properties != null )
				{
					ValidateLanguageEntry( properties.Data, context, "inline marked-content property list in " + source );
				}
			}
		}

		/// <summary>
		/// Returns an empty map instead of null when /ParentTree is absent or unresolvable. Later
		/// lookups then report "missing key" errors and do not throw.
		/// </summary>
		private static IDictionary<int, IToken> ResolveParentTree( IDictionary<NameToken, IToken> structTreeRoot, PdfStandardValidationContext context )
		{
			if( structTreeRoot == null )
				throw new ArgumentNullException( "structTreeRoot" );

			Dictionary<int, IToken> result = new Dictionary<int, IToken>();
			IToken parentTreeToken;
			if( !structTreeRoot.TryGetValue( NameToken.ParentTree, out parentTreeToken ) )
				return result;

			IDictionary<NameToken, IToken> parentTreeRoot;
			if( !TryResolveDictionary( context.Document, parentTreeToken, out parentTreeRoot ) )
				return result;

			// Passes the original token, not the resolved root, so that an indirect root goes into
			// the visited set and a cycle back to it is detected.
			CollectNumberTreeEntries( parentTreeToken, context, result, new HashSet<IndirectObjectReference>() );
			return result;
		}

		/// <summary>
		/// Flattens a number tree depth-first into result, reading /Nums and /Kids of the same node
		/// when both are present. Indirect nodes go into visited, so a node reached twice is
		/// reported as a cycle and not walked again.
		/// </summary>
		private static void CollectNumberTreeEntries( IToken treeToken, PdfStandardValidationContext context, IDictionary<int, IToken> result, ISet<IndirectObjectReference> visited )
		{
			if( context == null )
				throw new ArgumentNullException( "context" );
			if( result == null )
				throw new ArgumentNullException( "result" );
			if( visited == null )
				throw new ArgumentNullException( "visited" );

			IndirectObjectReferenceToken indirectReference = treeToken as IndirectObjectReferenceToken;
			if( ( indirectReference != null ) && !visited.Add( indirectReference.Data ) )
			{
				context.AddError( context.GetProfileName() + " requires /ParentTree number tree dictionaries not to contain cycles." );
				return;
			}

			IDictionary<NameToken, IToken> tree;
			if( !TryResolveDictionary( context.Document, treeToken, out tree ) )
			{
				context.AddError( context.GetProfileName() + " requires /ParentTree number tree nodes to resolve to dictionaries." );
				return;
			}

			IToken numsToken;
			if( tree.TryGetValue( NameToken.Nums, out numsToken ) )
			{
				ArrayToken nums = numsToken as ArrayToken;
				if( nums == null )
				{
					context.AddError( context.GetProfileName() + " requires /ParentTree /Nums, when present, to be an array." );
				}
				else
				{
					// For an odd length the loop below uses only complete pairs: [0 a 1 b 2] adds
					// keys 0 and 1 and drops the lone 2.
					if( ( nums.Length % 2 ) != 0 )
					{
						context.AddError( context.GetProfileName() + " requires /ParentTree /Nums arrays to contain key/value pairs." );
					}

					for( int i = 0; i + 1 < nums.Length; i += 2 )
					{
						int key;
						if( !TryReadNonNegativeInteger( nums[i], out key ) )
						{
							context.AddError( context.GetProfileName() + " requires /ParentTree /Nums keys to be non-negative integers." );
						}
						else if( result.ContainsKey( key ) )
						{
							// On a duplicate key the first value stays, whether it came from this
							// node or from an earlier node.
							context.AddError( string.Format( "{0} requires /ParentTree key {1} to be unique.", context.GetProfileName(), key ) );
						}
						else
						{
							result.Add( key, nums[i + 1] );
						}
					}
				}
			}

			IToken kidsToken;
			if( tree.TryGetValue( NameToken.Kids, out kidsToken ) )
			{
				ArrayToken kids = kidsToken as ArrayToken;
				if( kids == null )
				{
					context.AddError( context.GetProfileName() + " requires /ParentTree /Kids, when present, to be an array." );
					// A non-array /Kids stops this node, but the /Nums entries read above remain
					// in result.
					return;
				}

				foreach( IToken kid in kids.Data )
				{
					CollectNumberTreeEntries( kid, context, result, visited );
				}
			}
		}

		/// <summary>
		/// Accepts an inline stream or one indirect reference to a stream. The null-conditional
		/// gives false when the object cannot be found.
		/// </summary>
		private static bool TryResolveStream( PdfDocument document, IToken token, out StreamToken stream )
		{
			stream = token as StreamToken;
			if( stream != null )
				return true;

			IndirectObjectReferenceToken indirectReference = token as IndirectObjectReferenceToken;
			if( indirectReference != null )
			{
				stream = document.ObjectFinder.GetIndirectObject( indirectReference.Data )?.Data as StreamToken;
				return stream != null;
			}

			return false;
		}

		/// <summary>
		/// An absent /ParentTreeNextKey is fine. A present one must be greater than every collected
		/// key: with keys {0, 3, 7}, a value of 7 fails and 8 passes.
		/// </summary>
		private static void ValidateParentTreeNextKey( IDictionary<NameToken, IToken> structTreeRoot, PdfATaggedPdfValidator.TaggedPdfValidationState state )
		{
			if( structTreeRoot == null )
				throw new ArgumentNullException( "structTreeRoot" );

			IToken nextKeyToken;
			if( !structTreeRoot.TryGetValue( NameToken.ParentTreeNextKey, out nextKeyToken ) )
				return;

			int nextKey;
			if( !TryReadNonNegativeInteger( nextKeyToken, out nextKey ) )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires /ParentTreeNextKey, when present, to be a non-negative integer." );
				return;
			}

			// Starting at -1 means any non-negative value passes when the parent tree is empty.
			int maximumKey = -1;
			foreach( int parentTreeKey in state.ParentTree.Keys )
			{
				if( parentTreeKey > maximumKey )
				{
					maximumKey = parentTreeKey;
				}
			}

			if( nextKey <= maximumKey )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires /ParentTreeNextKey to be greater than every existing /ParentTree key." );
			}
		}

		/// <summary>
		/// The content-side pass. For each page it scans the page's operators with the page
		/// dictionary as owner of /StructParents, then scans the forms reachable from the page's
		/// resources.
		/// </summary>
		private static void ValidateContentMarkedContentIdentifiers( PdfATaggedPdfValidator.TaggedPdfValidationState state )
		{
			if( state == null )
				throw new ArgumentNullException( "state" );

			foreach( Page page in state.Context.Document.Pages )
			{
				IDictionary<NameToken, IToken> ownerDictionary;
				// The page reference is wrapped in a token so the shared resolver can be reused. A
				// page that does not resolve is skipped, but its XObjects are still scanned.
				if( TryResolveDictionary( state.Context.Document, new IndirectObjectReferenceToken( page.ObjectReference ), out ownerDictionary ) )
				{
					ValidateMarkedContentIdentifiers( page.PageContentOperators, page.ObjectReference, ownerDictionary, state, string.Format( "page {0}", page.ObjectReference ) );
				}

				ValidateXObjectMarkedContentIdentifiers( page.ObjectReference, state );
			}
		}

		/// <summary>
		/// Uses state.VisitedXObjects, which lives for the whole run, so a form reached from
		/// several pages or nested forms is scanned once and cycles end.
		/// </summary>
		private static void ValidateXObjectMarkedContentIdentifiers( IndirectObjectReference resourceContext, PdfATaggedPdfValidator.TaggedPdfValidationState state )
		{
			if( state == null )
				throw new ArgumentNullException( "state" );

			foreach( KeyValuePair<ResourceKey, XObject> xObject in state.Context.Document.ResourceRepository.GetXObjects( resourceContext ) )
			{
				XObject resource = xObject.Value;
				if( !state.VisitedXObjects.Add( resource.ObjectReference ) )
					continue;

				FormObjectDictionary formDictionary;
				if( FormObjectDictionary.TryCreate( resource.StreamToken.StreamDictionary, out formDictionary ) )
				{
					// A form's /StructParents is read from its own stream dictionary, which is why
					// that dictionary is passed as the owner.
					ValidateMarkedContentIdentifiers( PageContentOperatorExtractor.FromStream( resource.StreamToken ), resource.ObjectReference, resource.StreamToken.StreamDictionary, state, string.Format( "XObject {0}", resource.ObjectReference ) );
				}

				ValidateXObjectMarkedContentIdentifiers( resource.ObjectReference, state );
			}
		}

		/// <summary>
		/// Scans one content stream, tracking BMC/BDC/EMC nesting. For each BDC or DP whose
		/// properties hold an /MCID, the MCID must be a non-negative integer and unique in this
		/// stream, the owner must have /StructParents, and the parent tree and McidClaims must
		/// agree. mcidsInSource is per call, so the same MCID may appear again in a different page
		/// or form.
		/// </summary>
		private static void ValidateMarkedContentIdentifiers( IEnumerable<PageContentOperator> operators, IndirectObjectReference resourceContext, IDictionary<NameToken, IToken> ownerDictionary, PdfATaggedPdfValidator.TaggedPdfValidationState state, string source )
		{
			if( state == null )
				throw new ArgumentNullException( "state" );

			int markedContentDepth = 0;
			HashSet<int> mcidsInSource = new HashSet<int>();
			foreach( PageContentOperator pageOperator in operators )
			{
				// BDC raises the depth and then continues below to have its properties checked;
				// only EMC leaves the iteration here.
				if( pageOperator is BeginMarkedContentOperator || pageOperator is BeginPropertiesMarkedContentOperator )
				{
					markedContentDepth++;
				}
				else if( pageOperator is EndMarkedContentOperator )
				{
					// An EMC with nothing open is reported and ignored, so the depth never goes
					// negative.
					if( markedContentDepth == 0 )
					{
						state.Context.AddError( state.Context.GetProfileName() + " requires marked-content sequences in " + source + " to be properly nested." );
						continue;
					}

					markedContentDepth--;
					continue;
				}

				IToken propertiesToken = null;
				BeginPropertiesMarkedContentOperator beginProperties = pageOperator as BeginPropertiesMarkedContentOperator;
				if( beginProperties != null )
				{
					propertiesToken = beginProperties.Properties;
				}
				else
				{
					PropertiesMarkedContentPointOperator markedPoint = pageOperator as PropertiesMarkedContentPointOperator;
					if( markedPoint != null )
					{
						propertiesToken = markedPoint.Properties;
					}
				}

				if( propertiesToken == null )
					continue;

				// Resolve takes either an inline dictionary or a name looked up in the resources
				// of resourceContext.
				MarkedContentPropertiesDictionary dictionary = MarkedContentPropertiesDictionary.Resolve( propertiesToken, state.Context.Document.ResourceRepository, resourceContext );
				if( dictionary.IsNull )
				{
					// Only a name that fails to resolve is reported. Other operands that give a
					// null dictionary are skipped without an error.
					if( propertiesToken is NameToken )
					{
						state.Context.AddError( state.Context.GetProfileName() + " requires marked-content property resources in " + source + " to resolve." );
					}

					continue;
				}

				IToken mcidToken;
				// Marked content without /MCID is not tied to the structure tree and is not
				// checked further.
				if( !dictionary.Entries.TryGetValue( NameToken.MCID, out mcidToken ) )
					continue;

				int mcid;
				if( !TryReadNonNegativeInteger( mcidToken, out mcid ) )
				{
					state.Context.AddError( state.Context.GetProfileName() + " requires marked-content /MCID entries in " + source + " to be non-negative integers." );
					continue;
				}

				// A duplicate is reported once per repeat and not checked against the parent tree,
				// so the first occurrence's result stands.
				if( !mcidsInSource.Add( mcid ) )
				{
					state.Context.AddError( string.Format( "{0} requires MCID {1} in {2} to be unique within its content stream.", state.Context.GetProfileName(), mcid, source ) );
					continue;
				}

				IToken structParentsToken;
				int structParents;
				if( !ownerDictionary.TryGetValue( NameToken.StructParents, out structParentsToken ) || !TryReadNonNegativeInteger( structParentsToken, out structParents ) )
				{
					state.Context.AddError( string.Format( "{0} requires {1} containing MCID {2} to have a non-negative integer /StructParents.", state.Context.GetProfileName(), source, mcid ) );
					continue;
				}

				ValidateParentTreeContainsMcid( structParents, mcid, source, state );
			}

			// Any BMC/BDC still open at the end of the stream is reported once, whatever the
			// number left open.
			if( markedContentDepth != 0 )
			{
				state.Context.AddError( state.Context.GetProfileName() + " requires marked-content sequences in " + source + " to be closed." );
			}
		}

		/// <summary>
		/// Checks the parent tree from the content side. For page /StructParents 2 with MCID 4,
		/// entry 4 of the array at key 2 must be a reference, say 15 0 R, and the structure walk
		/// must have recorded that 15 0 R lists MCID 4 for StructParents 2 in its /K. This catches
		/// entries that point to an element that does not actually contain the content.
		/// </summary>
		private static void ValidateParentTreeContainsMcid( int structParents, int mcid, string source, PdfATaggedPdfValidator.TaggedPdfValidationState state )
		{
			if( state == null )
				throw new ArgumentNullException( "state" );

			IToken parentTreeValue;
			ArrayToken parentTreeArray;
			if( !state.ParentTree.TryGetValue( structParents, out parentTreeValue ) || ( ( parentTreeArray = parentTreeValue as ArrayToken ) == null ) || mcid >= parentTreeArray.Length )
			{
				state.Context.AddError( string.Format( "{0} requires /ParentTree key {1} to contain a structure element reference for MCID {2} in {3}.", state.Context.GetProfileName(), structParents, mcid, source ) );
				return;
			}

			IndirectObjectReferenceToken structureElementReference = parentTreeArray[mcid] as IndirectObjectReferenceToken;
			if( structureElementReference == null )
			{
				state.Context.AddError( string.Format( "{0} requires /ParentTree key {1} to contain a structure element reference for MCID {2} in {3}.", state.Context.GetProfileName(), structParents, mcid, source ) );
				return;
			}

			// A claim matches only when all three values are equal, so a claim from a different
			// page or form with the same MCID does not count.
			if( !state.McidClaims.Contains( new PdfATaggedPdfValidator.ParentTreeMcidClaim( structParents, mcid, structureElementReference.Data ) ) )
			{
				state.Context.AddError( string.Format( "{0} requires /ParentTree key {1}, MCID {2}, to reference a structure element whose /K contains that marked-content item.", state.Context.GetProfileName(), structParents, mcid ) );
			}
		}

		/// <summary>
		/// Holds the data for one run that the structure walk and the content pass share. RoleMap
		/// may be null; ParentTree may not. VisitedStructureElements belongs to the structure walk
		/// and VisitedXObjects to the content pass, so the two do not interfere.
		/// </summary>
		private sealed class TaggedPdfValidationState
		{
			internal TaggedPdfValidationState( PdfStandardValidationContext context, IDictionary<NameToken, IToken> roleMap, IDictionary<int, IToken> parentTree )
			{
				Context = context ?? throw new ArgumentNullException( "context" );
				RoleMap = roleMap;
				ParentTree = parentTree ?? throw new ArgumentNullException( "parentTree" );
				VisitedStructureElements = new HashSet<IndirectObjectReference>();
				VisitedXObjects = new HashSet<IndirectObjectReference>();
				McidClaims = new HashSet<PdfATaggedPdfValidator.ParentTreeMcidClaim>();
			}

			internal PdfStandardValidationContext Context { get; private set; }

			/// <summary>
			/// Written by ValidateParentTreeMcid during the structure walk and read by
			/// ValidateParentTreeContainsMcid during the content pass.
			/// </summary>
			internal ISet<PdfATaggedPdfValidator.ParentTreeMcidClaim> McidClaims { get; private set; }

			internal IDictionary<int, IToken> ParentTree { get; private set; }

			internal IDictionary<NameToken, IToken> RoleMap { get; private set; }

			internal ISet<IndirectObjectReference> VisitedStructureElements { get; private set; }

			internal ISet<IndirectObjectReference> VisitedXObjects { get; private set; }
		}

		/// <summary>
		/// A value key used in McidClaims: one (StructParents, Mcid, element) triple stating that
		/// an element's /K holds that marked-content item.
		/// </summary>
		private struct ParentTreeMcidClaim : IEquatable<PdfATaggedPdfValidator.ParentTreeMcidClaim>
		{
			internal ParentTreeMcidClaim( int structParents, int mcid, IndirectObjectReference structureElement )
			{
				StructParents = structParents;
				Mcid = mcid;
				StructureElement = structureElement;
			}

			private int Mcid { get; }

			private IndirectObjectReference StructureElement { get; }

			private int StructParents { get; }

			/// <summary>
			/// The element is compared with object.Equals, so matching depends on how
			/// IndirectObjectReference defines equality, and two null elements count as equal.
			/// </summary>
			public bool Equals( PdfATaggedPdfValidator.ParentTreeMcidClaim other )
			{
				return ( StructParents == other.StructParents )
					&& ( Mcid == other.Mcid )
					&& object.Equals( StructureElement, other.StructureElement );
			}

			public override bool Equals( object obj )
			{
				return ( obj is PdfATaggedPdfValidator.ParentTreeMcidClaim ) && Equals( (PdfATaggedPdfValidator.ParentTreeMcidClaim)obj );
			}

			/// <summary>
			/// Combines the same three fields that Equals compares, with a null element counting as
			/// 0. For StructParents 2 and Mcid 4 the value before the element is
			/// ((17*31+2)*31+4)*31 = 508493, and the element's hash code is added to it.
			/// </summary>
			public override int GetHashCode()
			{
				int hashCode = 17;
				hashCode = ( hashCode * 31 ) + StructParents.GetHashCode();
				hashCode = ( hashCode * 31 ) + Mcid.GetHashCode();
				hashCode = ( hashCode * 31 ) + ( StructureElement?.GetHashCode() ?? 0 );
				return hashCode;
			}
		}

		/// <summary>
		/// Follows at most one indirect reference. A missing object, or an object whose data is not
		/// a DictionaryToken, gives null, as does any other kind of token.
		/// </summary>
		internal static IDictionary<NameToken, IToken> ResolveDictionary( PdfDocument document, IToken token )
		{
			if( document == null )
				throw new ArgumentNullException( "document" );

			DictionaryToken dictionaryToken = token as DictionaryToken;
			if( dictionaryToken != null )
				return dictionaryToken.Data;

			IndirectObjectReferenceToken indirectReference = token as IndirectObjectReferenceToken;
			if( indirectReference != null )
			{
				DictionaryToken indirectDictionary = document.ObjectFinder.GetIndirectObject( indirectReference.Data )?.Data as DictionaryToken;
				return indirectDictionary?.Data;
			}

			return null;
		}

		internal static bool TryResolveDictionary( PdfDocument document, IToken token, out IDictionary<NameToken, IToken> dictionary )
		{
			dictionary = ResolveDictionary( document, token );
			return ( dictionary != null );
		}

		/// <summary>
		/// Accepts both literal and hex string tokens and returns their Data unchanged.
		/// </summary>
		internal static bool TryGetTextString( IToken token, out string value )
		{
			StringToken stringToken = token as StringToken;
			if( stringToken != null )
			{
				value = stringToken.Data;
				return true;
			}

			HexadecimalToken hexToken = token as HexadecimalToken;
			if( hexToken != null )
			{
				value = hexToken.Data;
				return true;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Accepts only whole numbers from 0 to int.MaxValue, so the cast cannot overflow or lose a
		/// fraction. For example 3.0 gives 3, while 2.5, -1 and 3000000000 give false with value 0.
		/// </summary>
		internal static bool TryReadNonNegativeInteger( IToken token, out int value )
		{
			NumberToken number = token as NumberToken;
			if( ( number != null ) && ( number.Data >= 0.0 ) && ( number.Data <= int.MaxValue ) && ( Math.Truncate( number.Data ) == number.Data ) )
			{
				value = (int)number.Data;
				return true;
			}

			value = 0;
			return false;
		}
	}
}
