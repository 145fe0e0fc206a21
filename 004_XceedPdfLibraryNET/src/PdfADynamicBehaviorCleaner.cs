/*
 * Strips dynamic behaviour from PDF object dictionaries but keeps simple navigation.
 * CleanCatalogDictionary and CleanPageDictionary edit the passed maps in place. Both remove
 * additional-actions and JS entries, and any action entry that fails the allow-list. The catalog
 * then loses its JavaScript name tree and any disallowed open action, and a page loses its
 * multimedia annotations. CleanToken instead builds cleaned copies, recursing through
 * dictionaries, arrays and stream dictionaries. Every action decision goes through
 * IsAllowedAction, which follows indirect references through the document's object finder and
 * keeps a visited set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET {
  internal static class PdfADynamicBehaviorCleaner {
    /// <summary>
    /// Runs the shared owner cleanup first, then the catalog-only steps; each step edits
    /// catalogDictionary in place and returns quietly when its key is missing.
    /// </summary>
    internal static void CleanCatalogDictionary( PdfDocument document, IDictionary<NameToken, IToken> catalogDictionary ) {
      CleanOwnerDictionary( document, catalogDictionary );
      IToken namesToken;
      if( document != null && catalogDictionary != null
        && catalogDictionary.TryGetValue( NameToken.Names, out namesToken ) == true
        && namesToken is IndirectObjectReferenceToken ) {
        IDictionary<NameToken, IToken> referencedNames = ResolveDictionary( document, namesToken );
        if( referencedNames != null && referencedNames.ContainsKey( NameToken.JavaScript ) == true )
          catalogDictionary[NameToken.Names] = new DictionaryToken( new Dictionary<NameToken, IToken>( referencedNames ) );
      }
      RemoveJavaScriptNameTree( catalogDictionary );
      RemoveUnsupportedOpenAction( document, catalogDictionary );
    }

    /// <summary>
    /// Page counterpart: after the shared owner cleanup, filters this page's Annots array.
    /// </summary>
    internal static void CleanPageDictionary( PdfDocument document, IDictionary<NameToken, IToken> pageDictionary ) {
      CleanOwnerDictionary( document, pageDictionary );
      RemoveUnsupportedAnnotations( document, pageDictionary );
    }

    /// <summary>
    /// A null dictionary is ignored. Additional-actions and JS entries are removed unconditionally.
    /// The action entry survives only when IsAllowedAction accepts it, so a GoTo action stays while
    /// any type outside the allow-list is dropped.
    /// </summary>
    internal static void CleanOwnerDictionary( PdfDocument document, IDictionary<NameToken, IToken> dictionary ) {
      if( dictionary == null )
        return;

      dictionary.Remove( NameToken.AdditionalActions );
      dictionary.Remove( NameToken.JS );

      IToken actionToken;
      if( dictionary.TryGetValue( NameToken.Action_Dict, out actionToken ) == true
        && IsAllowedAction( document, actionToken ) == false ) {
        dictionary.Remove( NameToken.Action_Dict );
      }
    }

    /// <summary>
    /// Returns a cleaned copy rather than editing the token. Null yields null, which is also how
    /// null items disappear from a cleaned array. Tokens that are not dictionaries, arrays or
    /// streams, including indirect references, are returned as they are, so objects reached only
    /// through a reference are not cleaned here.
    /// </summary>
    internal static IToken CleanToken( PdfDocument document, IToken token ) {
      if( token == null )
        return null;

      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
        return CleanDictionaryToken( document, dictionaryToken );

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null ) {
        return new ArrayToken( arrayToken.Data
          .Select( item => CleanToken( document, item ) )
          .Where( item => item != null )
          .ToList() );
      }

      StreamToken streamToken = token as StreamToken;
      if( streamToken != null ) {
        // The stream's dictionary is wrapped so it passes through the same key filtering; the
        // stream's data is passed on to the new stream token unchanged.
        DictionaryToken cleanedDictionary = ( DictionaryToken )CleanDictionaryToken( document, new DictionaryToken( streamToken.StreamDictionary ) );
        return new StreamToken( cleanedDictionary.Data, streamToken.Data );
      }

      return token;
    }

    /// <summary>
    /// Builds a new map instead of removing from the original, so the source token is not altered.
    /// Kept values are cleaned recursively, so nested action entries are filtered at every depth.
    /// </summary>
    private static IToken CleanDictionaryToken( PdfDocument document, DictionaryToken dictionaryToken ) {
      if( dictionaryToken == null )
        throw new ArgumentNullException( "dictionaryToken" );

      var cleanedData = new Dictionary<NameToken, IToken>();
      foreach( KeyValuePair<NameToken, IToken> entry in dictionaryToken.Data ) {
        if( entry.Key.Equals( NameToken.AdditionalActions ) || entry.Key.Equals( NameToken.JS ) )
          continue;

        // An action entry that fails the allow-list is left out entirely, not replaced with a
        // cleaned version.
        if( entry.Key.Equals( NameToken.Action_Dict ) && IsAllowedAction( document, entry.Value ) == false )
          continue;

        cleanedData[entry.Key] = CleanToken( document, entry.Value );
      }

      return new DictionaryToken( cleanedData );
    }

    private static void RemoveJavaScriptNameTree( IDictionary<NameToken, IToken> catalogDictionary ) {
      if( catalogDictionary == null )
        return;

      IToken namesToken;
      if( catalogDictionary.TryGetValue( NameToken.Names, out namesToken ) == false )
        return;

      DictionaryToken namesDictionary = namesToken as DictionaryToken;
      if( namesDictionary == null )
        return;

      // The Names dictionary is copied before its JavaScript entry is removed, then written back
      // as a new token. If JavaScript was its only entry, the whole Names key is removed instead
      // of leaving an empty dictionary. A Names value that is not an inline dictionary returns
      // earlier without change.
      var namesData = new Dictionary<NameToken, IToken>( namesDictionary.Data );
      namesData.Remove( NameToken.JavaScript );
      if( namesData.Count == 0 ) {
        catalogDictionary.Remove( NameToken.Names );
        return;
      }

      catalogDictionary[NameToken.Names] = new DictionaryToken( namesData );
    }

    /// <summary>
    /// An open action may be either a destination or an action. Destinations (array, name or
    /// string) are always kept, and an action, inline or by reference, is kept only if allowed. Any
    /// other value is removed.
    /// </summary>
    private static void RemoveUnsupportedOpenAction( PdfDocument document, IDictionary<NameToken, IToken> catalogDictionary ) {
      if( catalogDictionary == null )
        return;

      IToken openActionToken;
      if( catalogDictionary.TryGetValue( NameToken.OpenAction, out openActionToken ) == false )
        return;

      if( IsDestinationToken( openActionToken ) == true )
        return;

      IndirectObjectReferenceToken openActionReference = openActionToken as IndirectObjectReferenceToken;
      if( openActionReference != null && document != null
        && IsDestinationToken( document.ObjectFinder.GetIndirectObject( openActionReference.Data )?.Data ) == true )
        return;

      if( IsAllowedAction( document, openActionToken ) == true )
        return;

      catalogDictionary.Remove( NameToken.OpenAction );
    }

    /// <summary>
    /// Only an inline Annots array is filtered. Example: three annotations, one with subtype Movie,
    /// leave a two-item array. If all three were multimedia, the Annots key is removed. If none
    /// were, the original array token stays in place.
    /// </summary>
    private static void RemoveUnsupportedAnnotations( PdfDocument document, IDictionary<NameToken, IToken> pageDictionary ) {
      if( pageDictionary == null )
        return;

      IToken annotationsToken;
      if( pageDictionary.TryGetValue( NameToken.Annots, out annotationsToken ) == false )
        return;

      ArrayToken annotationsArray = annotationsToken as ArrayToken;
      if( annotationsArray == null )
        return;

      var keptAnnotations = new List<IToken>();
      foreach( IToken annotationToken in annotationsArray.Data ) {
        if( IsUnsupportedAnnotation( document, annotationToken ) == false )
          keptAnnotations.Add( annotationToken );
      }

      if( keptAnnotations.Count == 0 ) {
        pageDictionary.Remove( NameToken.Annots );
        return;
      }

      if( keptAnnotations.Count != annotationsArray.Data.Count )
        pageDictionary[NameToken.Annots] = new ArrayToken( keptAnnotations );
    }

    /// <summary>
    /// Annotations that cannot be resolved to a dictionary, or that lack a name-typed Subtype,
    /// count as supported and are kept.
    /// </summary>
    private static bool IsUnsupportedAnnotation( PdfDocument document, IToken annotationToken ) {
      IDictionary<NameToken, IToken> annotationDictionary = ResolveDictionary( document, annotationToken );
      if( annotationDictionary == null )
        return false;

      IToken subtypeToken;
      if( annotationDictionary.TryGetValue( NameToken.Subtype, out subtypeToken ) == false )
        return false;

      NameToken subtype = subtypeToken as NameToken;
      if( subtype == null )
        return false;

      return subtype.Equals( NameToken.Movie )
        || subtype.Equals( NameToken.Sound )
        || subtype.Equals( NameToken.Screen )
        || subtype.Equals( NameToken.RichMedia )
        || subtype.Equals( NameToken.ThreeD );
    }

    /// <summary>
    /// Accepts an inline dictionary or a reference resolved through the document's object finder. A
    /// reference to a missing or non-dictionary object gives null, and so does every other token
    /// type.
    /// </summary>
    private static IDictionary<NameToken, IToken> ResolveDictionary( PdfDocument document, IToken token ) {
      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
        return dictionaryToken.Data;

      IndirectObjectReferenceToken indirectReference = token as IndirectObjectReferenceToken;
      if( indirectReference != null )
        return ( document.ObjectFinder.GetIndirectObject( indirectReference.Data )?.Data as DictionaryToken )?.Data;

      return null;
    }

    /// <summary>
    /// Each top-level check starts with an empty visited set, so the set guards only one chain of
    /// references.
    /// </summary>
    private static bool IsAllowedAction( PdfDocument document, IToken actionToken ) {
      return IsAllowedAction( document, actionToken, new HashSet<IndirectObjectReference>() );
    }

    /// <summary>
    /// A missing Next passes; a single action or each action of an array must be allowed.
    /// </summary>
    private static bool IsAllowedNextAction( PdfDocument document, IDictionary<NameToken, IToken> actionDictionary, ISet<IndirectObjectReference> visited ) {
      IToken nextToken;
      if( actionDictionary.TryGetValue( NameToken.Next, out nextToken ) == false )
        return true;

      ArrayToken nextArray = nextToken as ArrayToken;
      if( nextArray == null )
        return IsAllowedAction( document, nextToken, visited );

      return nextArray.Data.All( nextActionToken => IsAllowedAction( document, nextActionToken, visited ) );
    }

    private static bool IsAllowedAction( PdfDocument document, IToken actionToken, ISet<IndirectObjectReference> visited ) {
      IndirectObjectReferenceToken indirectReference = actionToken as IndirectObjectReferenceToken;
      if( indirectReference != null ) {
        // Without a document, references cannot be resolved, so they are rejected.
        if( document == null )
          return false;
        // HashSet.Add returns false for a reference already seen. A chain that loops back, such as
        // 5 0 R resolving to 5 0 R, therefore ends as not allowed instead of recursing forever.
        if( visited.Add( indirectReference.Data ) == false )
          return false;

        ObjectToken objectToken = document.ObjectFinder.GetIndirectObject( indirectReference.Data );
        // A missing object gives null data, which falls through to the non-dictionary rejection
        // below.
        return IsAllowedAction( document, objectToken?.Data, visited );
      }

      DictionaryToken actionDictionary = actionToken as DictionaryToken;
      if( actionDictionary == null )
        return false;

      IToken subtypeToken;
      // An action dictionary without a name-valued type entry is rejected.
      if( actionDictionary.Data.TryGetValue( NameToken.Action_Subtype, out subtypeToken ) == false )
        return false;

      NameToken actionType = subtypeToken as NameToken;
      if( actionType == null )
        return false;

      // Go-to, remote go-to and URI actions are accepted when every action in their Next entry
      // is, without looking at their other entries.
      if( actionType.Equals( NameToken.GoTo )
        || actionType.Equals( NameToken.GoToR )
        || actionType.Equals( NameToken.Link_URI ) ) {
        return IsAllowedNextAction( document, actionDictionary.Data, visited );
      }

      // Named actions pass only when their name is one of the four page-navigation names; a
      // missing or non-name name entry rejects the action.
      if( actionType.Equals( NameToken.Named ) ) {
        IToken nameToken;
        if( actionDictionary.Data.TryGetValue( NameToken.Action_Name, out nameToken ) == true ) {
          NameToken actionName = nameToken as NameToken;
          if( actionName != null )
            return IsAllowedNamedAction( actionName ) && IsAllowedNextAction( document, actionDictionary.Data, visited );
        }

        return false;
      }

      return false;
    }

    /// <summary>
    /// C# string == is an ordinal, case-sensitive comparison, so "nextpage" is rejected.
    /// </summary>
    private static bool IsAllowedNamedAction( NameToken actionName ) {
      return actionName.Data == "NextPage"
        || actionName.Data == "PrevPage"
        || actionName.Data == "FirstPage"
        || actionName.Data == "LastPage";
    }

    /// <summary>
    /// Used only for the open action: any array, name or string counts as a destination without
    /// checking its content.
    /// </summary>
    private static bool IsDestinationToken( IToken token ) {
      return token is ArrayToken || token is NameToken || token is StringToken;
    }
  }
}
