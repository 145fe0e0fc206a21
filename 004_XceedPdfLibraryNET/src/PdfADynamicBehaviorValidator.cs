/*
 * Reports interactive or scripted content that a PDF/A file must not carry, unless cleanup will
 * remove dynamic behaviour. It checks generated date and number form fields, then the catalog,
 * each page and its annotations, the AcroForm field tree and the outline tree. Each of those four
 * walks scans a dictionary for additional actions, JavaScript and an action entry, then validates
 * the action subtype. Indirect references are resolved through a per-walk visited set. Unsupported
 * content becomes an error message, while structurally unusable entries throw
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfADynamicBehaviorValidator
  {
    internal static void ValidateNoDynamicBehavior( PdfStandardValidationContext context )
    {
      if( context.SaveOptions.PdfWriteCleanupOptions.RemoveDynamicBehavior )
        return;

      ValidateGeneratedFormFields( context );

      // Each walk receives its own visited set, so a reference resolved during one walk can still
      // be resolved in the next.
      ValidateCatalog( new HashSet<IndirectObjectReference>(), context );
      ValidatePages( new HashSet<IndirectObjectReference>(), context );
      ValidateAcroForm( new HashSet<IndirectObjectReference>(), context );
      ValidateOutlines( new HashSet<IndirectObjectReference>(), context );
    }

    /// <summary>
    /// Only applies once form field values have been created; date and number fields each add an
    /// error because writing them adds JavaScript additional actions.
    /// </summary>
    private static void ValidateGeneratedFormFields( PdfStandardValidationContext context )
    {
      if( !context.Document.IsFormFieldsValueCreated() )
        return;

      foreach( FormField formField in context.Document.FormFields )
      {
        if( formField is DateTimeFormField
          || formField is NumberFormField )
        {
          context.AddError( "PDF/A output does not support form field '" + formField.Name + "' because it writes JavaScript additional actions." );
        }
      }
    }

    private static void ValidateCatalog( ISet<IndirectObjectReference> visited, PdfStandardValidationContext context )
    {
      var catalogDictionary = context.Document.Catalog.RootDictionary;
      ValidateDictionaryActions( catalogDictionary, "catalog", visited, context );

      IToken openActionToken;
      // An OpenAction that is an array, name or string is treated as a destination and skipped;
      // anything else must resolve to a valid action.
      if( catalogDictionary.TryGetValue( NameToken.OpenAction, out openActionToken )
        && !IsDestinationToken( openActionToken ) )
      {
        ValidateAction( openActionToken, "catalog OpenAction", visited, context );
      }

      IToken namesToken;
      // The Names dictionary is resolved and checked for a JavaScript key; if it cannot be
      // resolved, the null-conditional makes the test false and no error is added.
      if( catalogDictionary.TryGetValue( NameToken.Names, out namesToken )
        && ResolveDictionary( context.Document, namesToken, visited )?.ContainsKey( NameToken.JavaScript ) == true )
      {
        context.AddError( "PDF/A output does not support document-level JavaScript name trees." );
      }
    }

    private static void ValidatePages( ISet<IndirectObjectReference> visited, PdfStandardValidationContext context )
    {
      foreach( Page page in context.Document.Pages )
      {
        var pageDictionary = page.PageTreeNode.Dictionary;
        ValidateDictionaryActions( pageDictionary, "page", visited, context );

        IToken annotsToken;
        if( !pageDictionary.TryGetValue( NameToken.Annots, out annotsToken ) )
          continue;

        // Annots must resolve to an array, and each entry to a dictionary, or the walk throws
        // rather than reporting an error.
        ArrayToken annotationsArray = ResolveArrayToken( context.Document, annotsToken, visited );
        if( annotationsArray == null )
          throw new InvalidOperationException( "PDF/A output found invalid page annotations array." );

        foreach( IToken annotationToken in annotationsArray.Data )
        {
          IDictionary<NameToken, IToken> annotationDictionary = ResolveDictionary( context.Document, annotationToken, visited );
          if( annotationDictionary == null )
            throw new InvalidOperationException( "PDF/A output found invalid annotation dictionary." );

          ValidateAnnotation( annotationDictionary, visited, context );
        }
      }
    }

    /// <summary>
    /// Checks the annotation's own actions, then rejects the multimedia subtypes listed below; a
    /// missing or non-name Subtype ends the check without error.
    /// </summary>
    private static void ValidateAnnotation( IDictionary<NameToken, IToken> annotationDictionary, ISet<IndirectObjectReference> visited, PdfStandardValidationContext context )
    {
      if( annotationDictionary == null )
        throw new ArgumentNullException( "annotationDictionary" );

      ValidateDictionaryActions( annotationDictionary, "annotation", visited, context );

      IToken subtypeToken;
      NameToken subtype;
      if( !annotationDictionary.TryGetValue( NameToken.Subtype, out subtypeToken )
        || ( subtype = subtypeToken as NameToken ) == null )
      {
        return;
      }

      if( subtype.Equals( NameToken.Movie )
        || subtype.Equals( NameToken.Sound )
        || subtype.Equals( NameToken.Screen )
        || subtype.Equals( NameToken.RichMedia )
        || subtype.Equals( NameToken.ThreeD ) )
      {
        context.AddError( "PDF/A output does not support '" + subtype.Data + "' annotations." );
      }
    }

    private static void ValidateAcroForm( ISet<IndirectObjectReference> visited, PdfStandardValidationContext context )
    {
      IDictionary<NameToken, IToken> acroFormDictionary = context.Document.Catalog.FormFieldsDictionary;
      if( acroFormDictionary == null )
        return;

      ValidateDictionaryActions( acroFormDictionary, "AcroForm", visited, context );

      IToken fieldsToken;
      if( !acroFormDictionary.TryGetValue( NameToken.Fields, out fieldsToken ) )
        return;

      // An unresolvable Fields entry throws; each field is walked recursively through its Kids.
      ArrayToken fieldsArray = ResolveArrayToken( context.Document, fieldsToken, visited );
      if( fieldsArray == null )
        throw new InvalidOperationException( "PDF/A output found invalid AcroForm fields array." );

      foreach( IToken fieldToken in fieldsArray.Data )
      {
        ValidateFormField( fieldToken, visited, context );
      }
    }

    /// <summary>
    /// Each field and every descendant in Kids must resolve to a dictionary; their actions are
    /// checked at each level.
    /// </summary>
    private static void ValidateFormField( IToken fieldToken, ISet<IndirectObjectReference> visited, PdfStandardValidationContext context )
    {
      IDictionary<NameToken, IToken> fieldDictionary = ResolveDictionary( context.Document, fieldToken, visited );
      if( fieldDictionary == null )
        throw new InvalidOperationException( "PDF/A output found invalid form field dictionary." );

      ValidateDictionaryActions( fieldDictionary, "form field", visited, context );

      IToken kidsToken;
      if( !fieldDictionary.TryGetValue( NameToken.Kids, out kidsToken ) )
        return;

      ArrayToken kidsArray = ResolveArrayToken( context.Document, kidsToken, visited );
      if( kidsArray == null )
        throw new InvalidOperationException( "PDF/A output found invalid form field Kids array." );

      foreach( IToken kid in kidsArray.Data )
      {
        ValidateFormField( kid, visited, context );
      }
    }

    private static void ValidateOutlines( ISet<IndirectObjectReference> visited, PdfStandardValidationContext context )
    {
      IDictionary<NameToken, IToken> bookmarksDictionary = context.Document.Catalog.BookmarksDictionary;
      if( bookmarksDictionary == null )
        return;

      IToken firstToken;
      if( bookmarksDictionary.TryGetValue( NameToken.First, out firstToken ) )
      {
        ValidateOutlineItem( firstToken, visited, context );
      }
    }

    /// <summary>
    /// Visits the outline tree depth-first, descending through First and then moving on through
    /// Next, both recursively.
    /// </summary>
    private static void ValidateOutlineItem( IToken outlineToken, ISet<IndirectObjectReference> visited, PdfStandardValidationContext context )
    {
      IDictionary<NameToken, IToken> outlineDictionary = ResolveDictionary( context.Document, outlineToken, visited );
      if( outlineDictionary == null )
        throw new InvalidOperationException( "PDF/A output found invalid outline dictionary." );

      ValidateDictionaryActions( outlineDictionary, "outline", visited, context );

      IToken firstToken;
      if( outlineDictionary.TryGetValue( NameToken.First, out firstToken ) )
      {
        ValidateOutlineItem( firstToken, visited, context );
      }

      IToken nextToken;
      if( outlineDictionary.TryGetValue( NameToken.Next, out nextToken ) )
      {
        ValidateOutlineItem( nextToken, visited, context );
      }
    }

    /// <summary>
    /// Reports the presence of an AA or JS key without examining its content, then validates the A
    /// entry as an action when present.
    /// </summary>
    private static void ValidateDictionaryActions( IDictionary<NameToken, IToken> dictionary, string source, ISet<IndirectObjectReference> visited, PdfStandardValidationContext context )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      if( dictionary.ContainsKey( NameToken.AdditionalActions ) )
      {
        context.AddError( "PDF/A output does not support additional actions in " + source + "." );
      }

      if( dictionary.ContainsKey( NameToken.JS ) )
      {
        context.AddError( "PDF/A output does not support JavaScript in " + source + "." );
      }

      IToken aToken;
      if( dictionary.TryGetValue( NameToken.Action_Dict, out aToken ) )
      {
        ValidateAction( aToken, source, visited, context );
      }
    }

    /// <summary>
    /// A GoTo, GoToR or Link_URI subtype passes; Named passes only for the four page-navigation
    /// names; any other subtype adds an error naming it. An action that cannot be resolved, or has
    /// no name subtype, throws instead.
    /// </summary>
    private static void ValidateAction( IToken actionToken, string source, ISet<IndirectObjectReference> visited, PdfStandardValidationContext context )
    {
      IndirectObjectReferenceToken actionReference = actionToken as IndirectObjectReferenceToken;
      if( actionReference != null && visited.Contains( actionReference.Data ) )
        return;

      IDictionary<NameToken, IToken> actionDictionary = ResolveDictionary( context.Document, actionToken, visited );
      if( actionDictionary == null )
        throw new InvalidOperationException( "PDF/A output found invalid action in " + source + "." );

      IToken subtypeToken;
      NameToken subtype;
      if( !actionDictionary.TryGetValue( NameToken.Action_Subtype, out subtypeToken )
        || ( subtype = subtypeToken as NameToken ) == null )
      {
        throw new InvalidOperationException( "PDF/A output found action without a valid subtype in " + source + "." );
      }

      IToken nextToken;
      if( actionDictionary.TryGetValue( NameToken.Next, out nextToken ) )
      {
        ArrayToken nextArray = nextToken as ArrayToken;
        if( nextArray == null )
        {
          IndirectObjectReferenceToken nextReference = nextToken as IndirectObjectReferenceToken;
          var nextObject = nextReference == null ? null : context.Document.ObjectFinder.GetIndirectObject( nextReference.Data );
          nextArray = nextObject == null ? null : nextObject.Data as ArrayToken;
        }

        if( nextArray == null )
        {
          ValidateAction( nextToken, source, visited, context );
        }
        else
        {
          foreach( IToken nextActionToken in nextArray.Data )
          {
            ValidateAction( nextActionToken, source, visited, context );
          }
        }
      }

      if( subtype.Equals( NameToken.GoTo )
        || subtype.Equals( NameToken.GoToR )
        || subtype.Equals( NameToken.Link_URI ) )
      {
        return;
      }

      if( subtype.Equals( NameToken.Named ) )
      {
        IToken nameToken;
        NameToken actionName;
        if( actionDictionary.TryGetValue( NameToken.Action_Name, out nameToken )
          && ( actionName = nameToken as NameToken ) != null
          && IsAllowedNamedAction( actionName ) )
        {
          return;
        }

        context.AddError( "PDF/A output does not support named action in " + source + "." );
        return;
      }

      context.AddError( "PDF/A output does not support action subtype '" + subtype.Data + "' in " + source + "." );
    }

    /// <summary>
    /// Ordinal comparison, so the names must match exactly, including case.
    /// </summary>
    private static bool IsAllowedNamedAction( NameToken actionName )
    {
      return string.Compare( actionName.Data, "NextPage", StringComparison.Ordinal ) == 0
        || string.Compare( actionName.Data, "PrevPage", StringComparison.Ordinal ) == 0
        || string.Compare( actionName.Data, "FirstPage", StringComparison.Ordinal ) == 0
        || string.Compare( actionName.Data, "LastPage", StringComparison.Ordinal ) == 0;
    }

    /// <summary>
    /// Returns a direct dictionary's data or follows one indirect reference to a dictionary. A
    /// reference already in visited, a missing object, a non-dictionary object, or any other token
    /// type gives null, and a reference is recorded before it is looked up.
    /// </summary>
    private static IDictionary<NameToken, IToken> ResolveDictionary( PdfDocument document, IToken token, ISet<IndirectObjectReference> visited )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );
      if( visited == null )
        throw new ArgumentNullException( "visited" );

      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
        return dictionaryToken.Data;

      IndirectObjectReferenceToken reference = token as IndirectObjectReferenceToken;
      if( reference != null )
      {
        if( visited.Contains( reference.Data ) )
          return null;

        visited.Add( reference.Data );
        var indirectObject = document.ObjectFinder.GetIndirectObject( reference.Data );
        DictionaryToken indirectDictionary = indirectObject == null ? null : indirectObject.Data as DictionaryToken;
        if( indirectDictionary == null )
          return null;

        return indirectDictionary.Data;
      }

      return null;
    }

    /// <summary>
    /// Same resolution as ResolveDictionary but for arrays: a direct array is returned as is, and a
    /// reference resolves at most once per visited set.
    /// </summary>
    private static ArrayToken ResolveArrayToken( PdfDocument document, IToken token, ISet<IndirectObjectReference> visited )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );
      if( visited == null )
        throw new ArgumentNullException( "visited" );

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null )
        return arrayToken;

      IndirectObjectReferenceToken reference = token as IndirectObjectReferenceToken;
      if( reference != null )
      {
        if( visited.Contains( reference.Data ) )
          return null;

        visited.Add( reference.Data );
        var indirectObject = document.ObjectFinder.GetIndirectObject( reference.Data );
        return indirectObject == null ? null : indirectObject.Data as ArrayToken;
      }

      return null;
    }

    /// <summary>
    /// These token types are the ones treated as explicit or named destinations rather than action
    /// dictionaries.
    /// </summary>
    private static bool IsDestinationToken( IToken token )
    {
      return token is ArrayToken || token is NameToken || token is StringToken;
    }
  }
}
