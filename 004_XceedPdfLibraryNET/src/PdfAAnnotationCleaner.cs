/*
 * Rewrites PDF object tokens so annotations and forms fit PDF/A rules. Page annotation arrays and
 * arbitrary tokens are rebuilt recursively, with each dictionary's values cleaned first. After
 * that, the dictionary's appearance subdictionary loses its rollover and down entries and any
 * NeedAppearances key is dropped. Annotation-like dictionaries are then forced to be printable and
 * neither NoView, Invisible, Hidden nor ToggleNoView, with opacity 1 and Normal blend mode. The
 * catalog and page entry points change the dictionaries they are given, while CleanToken returns
 * newly built tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfAAnnotationCleaner
  {
    /// <summary>
    /// Only an AcroForm value that is a DictionaryToken is edited, in place; any other token type
    /// under that key is left as it is.
    /// </summary>
    internal static void CleanCatalogDictionary(IDictionary<NameToken, IToken> catalogDictionary)
    {
      if (catalogDictionary == null)
        return;

      IToken acroFormToken;
      if (catalogDictionary.TryGetValue(NameToken.AcroForm, out acroFormToken) &&
          acroFormToken is DictionaryToken)
      {
        CleanAcroFormDictionary(((DictionaryToken)acroFormToken).Data);
      }
    }

    /// <summary>
    /// Rebuilds the Annots array. Dictionary entries are cleaned and normalized, other entries stay
    /// unchanged at their positions, and the new array replaces the old one. A page without Annots,
    /// or with a non-array value there, is left untouched.
    /// </summary>
    internal static void CleanPageDictionary(PdfDocument document, IDictionary<NameToken, IToken> pageDictionary)
    {
      if (pageDictionary == null)
        return;

      IToken annotsToken;
      if (!pageDictionary.TryGetValue(NameToken.Annots, out annotsToken))
        return;

      var arrayToken = annotsToken as ArrayToken;
      if (arrayToken == null)
        return;

      var cleanedAnnotations = new List<IToken>();
      foreach (IToken annotationToken in arrayToken.Data)
      {
        var annotationDictionary = annotationToken as DictionaryToken;
        cleanedAnnotations.Add(annotationDictionary == null ? annotationToken : CleanAnnotationDictionary(document, annotationDictionary));
      }

      pageDictionary[NameToken.Annots] = new ArrayToken(cleanedAnnotations);
    }

    /// <summary>
    /// Copies and cleans recursively. Dictionaries go through CleanDictionaryToken, arrays are
    /// rebuilt from cleaned items, and streams get a cleaned dictionary with their data kept. Any
    /// other token comes back as it is, and a null input gives null.
    /// </summary>
    internal static IToken CleanToken(PdfDocument document, IToken token)
    {
      if (token == null)
      {
        return null;
      }

      var dictionaryToken = token as DictionaryToken;
      if (dictionaryToken != null)
      {
        return CleanDictionaryToken(document, dictionaryToken);
      }

      var arrayToken = token as ArrayToken;
      if (arrayToken != null)
      {
        // Null results are dropped, so a null item disappears and the array shrinks by one.
        return new ArrayToken(arrayToken.Data.Select((item) => CleanToken(document, item)).Where((item) => item != null).ToList());
      }

      var streamToken = token as StreamToken;
      if (streamToken != null)
      {
        // The stream dictionary is wrapped in a temporary DictionaryToken so it goes through the
        // same cleaning as any other dictionary; the stream data is passed through unchanged.
        return new StreamToken(((DictionaryToken)CleanDictionaryToken(document, new DictionaryToken(streamToken.StreamDictionary))).Data, streamToken.Data);
      }

      return token;
    }

    /// <summary>
    /// Values are cleaned before this dictionary's own checks, so nested annotations and appearance
    /// dictionaries are already handled when the parent is examined.
    /// </summary>
    private static IToken CleanDictionaryToken(PdfDocument document, DictionaryToken dictionaryToken)
    {
      if (dictionaryToken == null)
        throw new ArgumentNullException("dictionaryToken");

      Dictionary<NameToken, IToken> cleanedDictionary = new Dictionary<NameToken, IToken>();

      foreach (KeyValuePair<NameToken, IToken> entry in dictionaryToken.Data)
      {
        cleanedDictionary[entry.Key] = CleanToken(document, entry.Value);
      }

      IToken token;
      // The AP value here is the token CleanToken just built for this entry, so the removal edits
      // the cleaned tree.
      if (cleanedDictionary.TryGetValue(NameToken.Appearance, out token) &&
          token is DictionaryToken)
      {
        CleanAppearanceDictionary(((DictionaryToken)token).Data);
      }

      // NeedAppearances is removed from every dictionary cleaned here, not only the AcroForm one.
      CleanAcroFormDictionary(cleanedDictionary);

      if (IsAnnotationDictionary(cleanedDictionary))
        NormalizeAnnotationDictionary(cleanedDictionary);

      return new DictionaryToken(cleanedDictionary);
    }

    private static void CleanAppearanceDictionary(IDictionary<NameToken, IToken> dictionary)
    {
      if (dictionary == null)
        throw new ArgumentNullException("dictionary");

      dictionary.Remove(NameToken.AppearanceRollover);
      dictionary.Remove(NameToken.AppearanceDown);
    }

    /// <summary>
    /// Page annotations are normalized even when they have neither a Type of Annot nor a listed
    /// Subtype. For those that do, CleanDictionaryToken has already normalized them, and doing it
    /// again gives the same values.
    /// </summary>
    private static DictionaryToken CleanAnnotationDictionary(PdfDocument document, DictionaryToken annotationDictionary)
    {
      DictionaryToken cleanedDictionary = (DictionaryToken)CleanDictionaryToken(document, annotationDictionary);
      NormalizeAnnotationDictionary(cleanedDictionary.Data);
      return cleanedDictionary;
    }

    private static void CleanAcroFormDictionary(IDictionary<NameToken, IToken> dictionary)
    {
      if (dictionary == null)
        return;

      dictionary.Remove(NameToken.NeedAppearances);
    }

    private static void NormalizeAnnotationDictionary(IDictionary<NameToken, IToken> dictionary)
    {
      if (dictionary == null)
        throw new ArgumentNullException("dictionary");

      // An F value is kept only when it is a whole number. A missing, non-numeric or fractional
      // value such as 2.5 starts from 0, so the result holds just the Print flag.
      int flags = 0;
      IToken flagsToken;
      NumberToken numberToken;
      if (dictionary.TryGetValue(NameToken.AnnotationFlags, out flagsToken))
      {
        numberToken = flagsToken as NumberToken;
        if (numberToken != null && numberToken.Data == Math.Truncate(numberToken.Data))
        {
          flags = (int)numberToken.Data;
        }
      }

      // Print is always set; NoView, Invisible, Hidden and ToggleNoView are always cleared; all
      // other bits of F are kept.
      flags |= (int)AnnotationFlags.Print;
      flags &= ~(int)AnnotationFlags.NoView;
      flags &= ~(int)( AnnotationFlags.Invisible | AnnotationFlags.Hidden | AnnotationFlags.ToggleNoView );
      dictionary[NameToken.AnnotationFlags] = new NumberToken(flags);

      IToken opacityToken;
      NumberToken opacityNumberToken;
      // CA and BM are rewritten only when present; a missing entry is not added. A CA that is not
      // a number, or not 1 (for example 0.5), becomes 1.
      if (dictionary.TryGetValue(NameToken.AnnotationOpacity, out opacityToken))
      {
        opacityNumberToken = opacityToken as NumberToken;
        if (opacityNumberToken == null || opacityNumberToken.Data != 1d)
          dictionary[NameToken.AnnotationOpacity] = new NumberToken(1d);
      }

      IToken blendModeToken;
      NameToken nameToken;
      if (dictionary.TryGetValue(NameToken.BlendMode, out blendModeToken))
      {
        nameToken = blendModeToken as NameToken;
        // A BM that is not a NameToken, or a name other than Normal, is replaced with Normal.
        if (nameToken == null || nameToken.Data != NameToken.BlendModeNormal.Data)
          dictionary[NameToken.BlendMode] = NameToken.BlendModeNormal;
      }
    }

    /// <summary>
    /// Counts a dictionary as an annotation when its Type is Annot, or else when its Subtype is one
    /// of the listed names. A missing Subtype, or one that is not a name, gives false.
    /// </summary>
    private static bool IsAnnotationDictionary(IDictionary<NameToken, IToken> dictionary)
    {
      if (dictionary == null)
        return false;

      IToken typeToken;
      if (dictionary.TryGetValue(NameToken.Type, out typeToken))
      {
        NameToken nameToken = typeToken as NameToken;
        if (nameToken != null && nameToken.Equals(NameToken.Annot))
          return true;
      }

      IToken subtypeToken;
      if (!dictionary.TryGetValue(NameToken.Subtype, out subtypeToken))
        return false;

      NameToken subtype = subtypeToken as NameToken;
      if (subtype == null)
        return false;

      return subtype.Equals(NameToken.Widget) ||
             subtype.Equals(NameToken.Link) ||
             subtype.Equals(NameToken.Text) ||
             subtype.Equals(NameToken.FileAttachment) ||
             subtype.Equals(NameToken.Movie) ||
             subtype.Equals(NameToken.Sound) ||
             subtype.Equals(NameToken.Screen) ||
             subtype.Equals(NameToken.RichMedia) ||
             subtype.Equals(NameToken.ThreeD) ||
             subtype.Equals(NameToken.Watermark);
    }
  }
}
