/*
 * Finds a phrase among the characters of PDF text objects and rewrites those objects to replace
 * matches or to delete characters. The search walks segments in order and carries its
 * partial-match state across segment and text object boundaries. It yields TextMatch records that
 * hold page characters. Editing then consumes those characters in the same order, sharing progress
 * through context.MatchIndex and context.StartingMatchSegment, and lays out the text before, in
 * place of and after each match. Later steps can shift segments of other text objects on the same
 * line by the width change, or remove characters while inserting negative position adjustments so
 * that the rest of the line stays in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Stateless helpers; the only values these methods write to the UpdateTextObjectsContext are
  /// MatchIndex and StartingMatchSegment, which carry match progress between calls.
  /// </summary>
  internal static class TextObjectTransformer
  {
    /// <summary>
    /// Returns null only when options is null, and otherwise a list that may be empty. Matching
    /// runs character by character over every accessible segment in document order. Because the
    /// partial-match state below survives segment and text object boundaries, a phrase split across
    /// several segments or text objects is still found.
    /// </summary>
    internal static IEnumerable<TextMatch> FindTextMatches( TextSearchOptions options, IEnumerable<TextObject> textObjects, UpdateTextObjectsContext context )
    {
      var textMatches = new List<TextMatch>();

      if( options == null )
        return null;

      // One graphics state is threaded through all segments. Each segment overwrites its matrices
      // and style, and ExtractCharacters advances the state by ref as it reads each string.
      var graphicsState = GraphicsState.Default;

      // matchIndex is the position in target of the next character to match; the list holds the
      // characters matched so far, each paired with its segment's text matrix, and the rectangle
      // is their union.
      var matchIndex = 0;

      var matchPageCharacters = new List<Tuple<PageCharacter, Matrix>>();
      var matchPageCharacterBounds = Rectangle.Empty;

      // Ensure that the target string is never string.Empty
      var target = options.MatchCase ? options.Text : options.Text.ToLower();
      var firstCharacterToMatch = target[ 0 ];

      foreach( var textObject in textObjects )
      {
        // The text object's page transform, taken through context.UserSpace, becomes the current
        // transformation matrix for every segment of this object.
        var userToPageSpace = textObject.PageTransform.ToUserSpace( context.UserSpace );

        foreach( var textSegment in textObject.Segments.OfType<TextSegmentObject>() )
        {
          // A segment whose marked content is not view accessible breaks any match in progress, so
          // a phrase never joins text on both sides of hidden content.
          if( !MarkedContentVisibility.IsViewAccessible( textSegment.MarkedContentScope ) )
          {
            matchIndex = 0;
            matchPageCharacters.Clear();
            matchPageCharacterBounds = Rectangle.Empty;
            continue;
          }

          var textStyle = textSegment.TextStyle;

          graphicsState = graphicsState.SetCurrentTransformationMatrix( userToPageSpace )
                                       .SetTextMatrix( textSegment.TextMatrix )
                                       .SetTextLineMatrix( textSegment.TextLineMatrix )
                                       .ApplyTextStyleAndRotation( textStyle, context.FontProvider, context.ObjReferenceContext );

          // All strings of the segment are gathered first, because right-to-left text must be
          // reordered over the whole segment before matching.
          var characters = new List<PageCharacter>();

          foreach( var textString in textSegment.TextStrings )
          {
            var textStringPageCharacters = PageCharacterExtractor.ExtractCharacters( textObject, textSegment, textString, textStyle, context.PageSpace, ref graphicsState );

            characters.AddRange( textStringPageCharacters );
          }

          // Characters come in logical order for left-to-right text and in visual order when any
          // character is right-to-left.
          var searchCharacters = GetSegmentSearchOrder( characters ).Select( character => Tuple.Create( character, textSegment.TextMatrix ) ).ToList();
          for( int searchIndex = 0; searchIndex < searchCharacters.Count; searchIndex++ )
          {
            var currentCharacter = searchCharacters[ searchIndex ].Item1;
            var currentValue = currentCharacter.Value;

            // Skip empty characters
            if( string.IsNullOrEmpty( currentValue ) )
              continue;

            // Only the first UTF-16 unit of a character's value is compared, lowercased when case
            // is ignored, so each page character advances the target by at most one position.
            var currentCharacterString = options.MatchCase ? currentValue[ 0 ] : currentValue.ToLower()[ 0 ];

            // If we have stopped matching
            if( currentCharacterString != target[ matchIndex ] )
            {
              // On a mismatch where the target expects whitespace, the page may break the line
              // instead of storing a space. For target "hello world", with "hello" ending one line
              // and "world" starting the next, the 'w' moves matchIndex from 5 to 6 and then
              // matches below.
              TrySkipMissingWrappedWhitespace( options, target, currentCharacter, matchPageCharacters, ref matchIndex );
            }

            // Check if the current character matches the target string
            if( currentCharacterString == target[ matchIndex ] )
            {
              matchIndex++;
              matchPageCharacters.Add( searchCharacters[ searchIndex ] );
              matchPageCharacterBounds = Rectangle.Union( matchPageCharacterBounds, currentCharacter.Bounds );

              // If entire target string matches
              if( matchIndex == target.Length )
              {
                // A complete match counts only if the area and text style filters in options
                // accept it. Either way the state is reset so that the search continues after it,
                // and matches never overlap.
                if( options.IsAreaMatching( matchPageCharacters ) && options.IsTextStyleMatching( matchPageCharacters ) )
                {
                  var firstPageCharacterTextStyle = matchPageCharacters[ 0 ].Item1.TextStyle;

                  // If only one TextStyle instance is encountered, we return that TextStyle as the TextMatches TextStyle
                  var matchTextStyle = matchPageCharacters.All( matchPageCharacter => matchPageCharacter.Item1.TextStyle == firstPageCharacterTextStyle ) ? firstPageCharacterTextStyle : null;

                  // The paired text matrices are dropped here; the TextMatch keeps the characters,
                  // the shared style or null, and the union bounds.
                  textMatches.Add( new TextMatch( matchPageCharacters.Select( pageChar => pageChar.Item1 ).ToList(), matchTextStyle, matchPageCharacterBounds ) );
                }

                // Reset matching
                matchIndex = 0;
                matchPageCharacters.Clear();
                matchPageCharacterBounds = Rectangle.Empty;
              }
            }
            // Restart matching
            else
            {
              // Any other mismatch discards the partial match and starts again from the first
              // target character at the partial match's second character, so the characters after
              // it, the current one included, are searched again; "aab" is found in "aaab".
              if( matchPageCharacters.Count > 0 )
                searchCharacters.InsertRange( searchIndex + 1, matchPageCharacters.Skip( 1 ).Concat( new[] { searchCharacters[ searchIndex ] } ).ToList() );

              matchIndex = 0;
              matchPageCharacters.Clear();
              matchPageCharacterBounds = Rectangle.Empty;
            }
          }
        }
      }

      return textMatches;
    }

    /// <summary>
    /// Applies each match in turn to the list of text items, rebuilding the whole list for each
    /// match so that later matches see the result of earlier ones. Items that are not text segments
    /// pass through unchanged. Returns null when the object has no items. Otherwise it returns a
    /// new text object with the same page transform and clipping path and no marked content scope.
    /// </summary>
    internal static TextObject GetTextObjectAfterTextEdit( TextObject textObject, IEnumerable<TextMatch> textMatches, TextEditRequest request, UpdateTextObjectsContext context, TextEditOptions options )
    {
      var textItems = textObject.Segments.ToList();

      foreach( var textMatch in textMatches )
      {
        // characterOriginalStyle holds the running horizontal shift, in TranslateX units, that
        // AddUpdatedTextSegmentObjects adds to segments placed after a replacement on the same
        // line.
        var characterOriginalStyle = 0.0;

        TextSegmentObject lastUpdatedOriginalTextSegment = null;

        // Materialised once because ConsumeMatchSlice indexes it repeatedly through
        // context.MatchIndex.
        var textMatchPageCharacters = textMatch.PageCharacters as IList<PageCharacter> ?? textMatch.PageCharacters.ToList();
        var textMatchWidth = textMatch.Bounds.Width;
        // For right-to-left matches the slice start and end indexes are swapped, and the flag is
        // passed on to GetTextToWrite.
        var isRTL = textMatch.Text.HasRtlCharacters();
        // A match completes when context.MatchIndex reaches this count of UTF-16 units in the
        // matched text.
        var targetLength = textMatch.Text.Length;

        var updatedItems = new List<ITextItem>();

        for( var i = 0; i < textItems.Count; ++i )
        {
          var segment = textItems[ i ] as TextSegmentObject;
          if( segment == null )
          {
            // If the text item is not a text segment, we just add it to the updated text items
            updatedItems.Add( textItems[ i ] );
            continue;
          }

          // If new line, reset offset to 0
          if( lastUpdatedOriginalTextSegment != null && Math.Abs( lastUpdatedOriginalTextSegment.TextLineMatrix.TranslateY - segment.TextLineMatrix.TranslateY ) > 0.25 * segment.TextStyle.FontSize )
          {
            characterOriginalStyle = 0.0;
          }

          // Splits this segment's strings into those before the match, the replacement segments
          // (present only when the match completes here) and those after it; context.MatchIndex
          // carries progress into the next segment.
          var segmentReplacementResult = ExtractSegmentReplacementResult( segment, textMatch, textMatchPageCharacters, request, options, context, isRTL, targetLength );

          AddUpdatedTextSegmentObjects( updatedItems, segmentReplacementResult.LeadingTextStringObjects, segmentReplacementResult.ReplacementTextSegmentObjects, segmentReplacementResult.TrailingTextStringObjects, segment, segmentReplacementResult.HasCompletedMatch, ref characterOriginalStyle, options, context, textMatchWidth );
          lastUpdatedOriginalTextSegment = segment;
        }

        // The list is replaced only after the loop, so the loop always iterates the list from
        // before this match.
        if( textItems.Count > 0 )
          textItems = new List<ITextItem>( updatedItems );
      }

      // Cleared so that a match left unfinished here leaves no starting segment behind for the
      // next call.
      context.StartingMatchSegment = null;

      return textItems.Count > 0
        ? new TextObject( textObject.PageTransform, null, textObject.ClippingPath, new System.Collections.ObjectModel.ReadOnlyCollection<ITextItem>( textItems ) )
        : null;
    }

    /// <summary>
    /// Compares the old and new versions of one text object and measures how much wider or narrower
    /// the changed segments became. It then shifts the segments of the other text objects that sit
    /// on the same line, to the right of the change. Returns an old/new pair for each text object
    /// it altered, and an empty list when no segment changed or the width stayed the same.
    /// </summary>
    internal static IList<Tuple<TextObject, TextObject>> OffsetNextTextObjects( System.Collections.ObjectModel.ReadOnlyCollection<TextObject> textObjects, TextObject oldTextObject, TextObject newTextObject, UpdateTextObjectsContext context )
    {
      var updates = new List<Tuple<TextObject, TextObject>>();
      var modifiedStart = 0;
      var oldModifiedEnd = 0;
      var newModifiedEnd = 0;

      // Trims the common leading and trailing segments, leaving modifiedStart..oldModifiedEnd in
      // the old object and modifiedStart..newModifiedEnd in the new one.
      GetModifiedSegmentIndexes( oldTextObject, newTextObject, ref modifiedStart, ref oldModifiedEnd, ref newModifiedEnd );

      var oldTextSegments = oldTextObject.Segments.OfType<TextSegmentObject>().ToArray();
      var newTextSegments = newTextObject.Segments.OfType<TextSegmentObject>().ToArray();

      if( modifiedStart >= oldTextSegments.Length || modifiedStart >= newTextSegments.Length )
        return updates;

      // The first changed old segment fixes the reference line and the reference x position. At
      // font size 10, segments whose line Y differs by more than 2.5 are treated as lying on
      // another line.
      var anchorSegment = oldTextSegments[ modifiedStart ];
      var offsetXReference = anchorSegment.TextLineMatrix.TranslateX;
      var offsetYReference = anchorSegment.TextLineMatrix.TranslateY;
      var lineTolerance = 0.25 * anchorSegment.TextStyle.FontSize;

      var modifiedBounds = Rectangle.Empty;

      // Bounds of the changed range in each version; only their widths are compared below.
      for( var segmentIndex = modifiedStart; segmentIndex <= newModifiedEnd; ++segmentIndex )
        modifiedBounds = modifiedBounds.Union( GetTextSegmentBounds( newTextSegments[ segmentIndex ], context ) );

      var originalModifiedBounds = Rectangle.Empty;

      for( var segmentIndex = modifiedStart; segmentIndex <= oldModifiedEnd; ++segmentIndex )
        originalModifiedBounds = originalModifiedBounds.Union( GetTextSegmentBounds( oldTextSegments[ segmentIndex ], context ) );

      // Positive when the edit widened the text. For an old region 40 wide and a new one 55 wide,
      // following segments move 15 to the right; in the reverse case they move 15 to the left.
      var horizontalOffset = modifiedBounds.Width.Sanitize() - originalModifiedBounds.Width.Sanitize();

      if( horizontalOffset == 0 )
        return updates;

      foreach( var textObject in textObjects )
      {
        // The edited object itself is skipped; only the other text objects are shifted.
        if( ReferenceEquals( textObject, oldTextObject ) || ReferenceEquals( textObject, newTextObject ) )
          continue;

        var updatedItems = new List<ITextItem>( textObject.Segments.Count );

        var isModifiedObject = false;

        for( var itemIndex = 0; itemIndex < textObject.Segments.Count; ++itemIndex )
        {
          var segment = textObject.Segments[ itemIndex ] as TextSegmentObject;

          if( segment == null )
          {
            updatedItems.Add( textObject.Segments[ itemIndex ] );
            continue;
          }

          if( !ShouldOffsetSegment( segment, offsetYReference, offsetXReference, lineTolerance ) )
          {
            updatedItems.Add( segment );
            continue;
          }

          isModifiedObject = true;

          // Only the X translation of the text matrix moves; the line matrix, style and strings
          // are reused.
          var newTextMatrix = segment.TextMatrix.SetTranslateX( segment.TextMatrix.TranslateX + horizontalOffset );
          var updatedSegment = new TextSegmentObject( segment.TextLineMatrix, newTextMatrix, segment.TextStyle, segment.MarkedContentScope, new System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject>( segment.TextStrings ) );

          updatedItems.Add( updatedSegment );
        }

        // Objects without a shifted segment produce no pair, so callers replace only the objects
        // listed in the result.
        if( isModifiedObject )
        {
          var updatedTextObject = new TextObject( textObject.PageTransform, null, textObject.ClippingPath, new System.Collections.ObjectModel.ReadOnlyCollection<ITextItem>( updatedItems ) );
          updates.Add( new Tuple<TextObject, TextObject>( textObject, updatedTextObject ) );
        }
      }
      return updates;
    }

    /// <summary>
    /// Removes the given characters from their strings and inserts a negative position adjustment
    /// in their place, so later characters on the line keep their positions. Throws when any
    /// character is null or belongs to another text object, and returns the same instance when
    /// nothing is removed. Unlike the edit path, the result keeps the object's marked content
    /// scope.
    /// </summary>
    internal static TextObject GetTextObjectAfterCharacterRemoval( TextObject textObject, IList<PageCharacter> charactersToRemove )
    {
      if( textObject == null )
        throw new ArgumentNullException( "textObject" );

      if( charactersToRemove == null )
        throw new ArgumentNullException( "charactersToRemove" );

      if( charactersToRemove.Any( c => c == null || !ReferenceEquals( c.TextObject, textObject ) ) )
        throw new ArgumentException( "All characters must belong to the supplied text object.", "charactersToRemove" );

      if( charactersToRemove.Count == 0 )
        return textObject;

      // Characters are grouped by segment and then by string instance, so only segments and
      // strings that lose characters are rebuilt; all others are reused as they are.
      var charactersBySegment = charactersToRemove.GroupBy( c => c.TextSegment ).ToDictionary( group => group.Key, group => group.ToList() );
      var updatedItems = new List<ITextItem>( textObject.Segments.Count );
      var hasModifiedSegment = false;

      foreach( var textItem in textObject.Segments )
      {
        var segment = textItem as TextSegmentObject;
        if( segment == null || !charactersBySegment.TryGetValue( segment, out var segmentCharactersToRemove ) )
        {
          updatedItems.Add( textItem );
          continue;
        }

        var updatedTextStrings = new List<TextStringObject>();
        var hasRemovedText = false;
        var charactersByTextString = segmentCharactersToRemove
          .ToLookup( c => c.TextString, TextStringReferenceComparer.Instance );

        foreach( var textString in segment.TextStrings )
        {
          // Duplicates that share a start index collapse to one. Sorting by start index lets the
          // loop below copy the kept bytes in a single left-to-right pass.
          var textStringCharactersToRemove = charactersByTextString[ textString ]
            .GroupBy( c => c.TextStringStartIndex )
            .Select( group => group.First() )
            .OrderBy( c => c.TextStringStartIndex )
            .ToList();

          if( textStringCharactersToRemove.Count == 0 )
          {
            updatedTextStrings.Add( textString );
            continue;
          }

          hasRemovedText = true;

          // An existing position adjustment on the string is kept as its own element, ahead of the
          // split pieces.
          if( textString.Offset.HasValue )
            updatedTextStrings.Add( new TextStringObject( textString.Offset ) );

          // previousEndIndex is the first byte not yet copied. pendingRemovalOffset sums the
          // adjustments of removed characters that touch each other with no kept bytes between
          // them.
          var previousEndIndex = 0;
          double? pendingRemovalOffset = null;

          foreach( var characterToRemove in textStringCharactersToRemove )
          {
            var keepLength = characterToRemove.TextStringStartIndex - previousEndIndex;
            if( keepLength > 0 )
            {
              // The pending adjustment is written before the next kept bytes, so it sits exactly
              // where the removed characters were.
              if( pendingRemovalOffset.HasValue )
              {
                updatedTextStrings.Add( new TextStringObject( pendingRemovalOffset ) );
                pendingRemovalOffset = null;
              }

              AddUnchangedTextBytes( updatedTextStrings, textString, previousEndIndex, keepLength );
            }

            // Trace for codes ABCDE, one byte each, removing B and C: A is copied, and the
            // adjustments of B and C add into one pending value, which is written before DE. The
            // result is A, one offset, DE.
            pendingRemovalOffset = ( pendingRemovalOffset ?? 0.0 ) + GetCharacterRemovalOffset( characterToRemove );
            previousEndIndex = characterToRemove.TextStringEndIndex;
          }

          if( pendingRemovalOffset.HasValue )
            updatedTextStrings.Add( new TextStringObject( pendingRemovalOffset ) );

          // Copies the tail after the last removed character; AddUnchangedTextBytes adds nothing
          // when the length is zero.
          AddUnchangedTextBytes( updatedTextStrings, textString, previousEndIndex, textString.CharacterCodes.Data.Length - previousEndIndex );
        }

        if( !hasRemovedText )
        {
          updatedItems.Add( segment );
          continue;
        }

        hasModifiedSegment = true;
        updatedItems.Add( new TextSegmentObject( segment.TextLineMatrix, segment.TextMatrix, segment.TextStyle, segment.MarkedContentScope, updatedTextStrings.AsReadOnly() ) );
      }

      if( !hasModifiedSegment )
        return textObject;

      return new TextObject( textObject.PageTransform, textObject.MarkedContentScope, textObject.ClippingPath, updatedItems.AsReadOnly() );
    }

    /// <summary>
    /// Returns the list unchanged when no character holds right-to-left text. Otherwise characters
    /// with empty values are dropped and the rest are reordered by Bidi.GetStyledVisualOrder. Its
    /// result is used as indexes into the filtered list, so matching follows the visual order of
    /// mixed-direction text.
    /// </summary>
    private static IEnumerable<PageCharacter> GetSegmentSearchOrder( List<PageCharacter> characters )
    {
      if( characters is null )
        throw new ArgumentNullException( nameof( characters ) );

      var containsRtlCharacters = characters.Any( character => character.Value.HasRtlCharacters() );
      if( !containsRtlCharacters )
        return characters;

      var searchableCharacters = characters.Where( character => !string.IsNullOrEmpty( character.Value ) ).ToList();
      var visualOrder = Bidi.GetStyledVisualOrder( searchableCharacters.Select( character => character.Value ).ToList(), true );

      return visualOrder.Select( index => searchableCharacters[ index ] );
    }

    /// <summary>
    /// Maps NaN and infinities to zero, so a non-finite measurement counts as no width in sums,
    /// comparisons and offsets.
    /// </summary>
    private static double Sanitize( this double value )
    {
      return double.IsNaN( value ) || double.IsInfinity( value ) ? 0.0 : value;
    }

    /// <summary>
    /// Measures one segment on its own, starting from the default graphics state and applying only
    /// the segment's text matrices and style. Returns the union of the extracted character bounds.
    /// No page transform is set here, and a segment without characters yields Rectangle.Empty.
    /// </summary>
    private static Rectangle GetTextSegmentBounds( TextSegmentObject textSegment, UpdateTextObjectsContext context )
    {
      var graphicsState = GraphicsState.Default;

      var textSegmentBounds = Rectangle.Empty;

      var textStyle = textSegment.TextStyle;

      graphicsState = graphicsState.SetTextMatrix( textSegment.TextMatrix )
                                   .SetTextLineMatrix( textSegment.TextLineMatrix )
                                   .ApplyTextStyleAndRotation( textStyle, context.FontProvider, context.ObjReferenceContext );

      foreach( var textString in textSegment.TextStrings )
      {
        var textStringPageCharacters = PageCharacterExtractor.ExtractCharacters( null, textSegment, textString, textStyle, context.PageSpace, ref graphicsState );

        foreach( var characterPageBounds in textStringPageCharacters )
          textSegmentBounds = textSegmentBounds.Union( characterPageBounds.Bounds );
      }

      return textSegmentBounds;
    }

    /// <summary>
    /// Rescales replacement segments so that their total measured width becomes boundsWidth, then
    /// lays them end to end from the first segment's X by measuring each rescaled segment. Returns
    /// an unchanged copy when the measured width is zero or no scaling is needed.
    /// </summary>
    private static IList<TextSegmentObject> FitTextSegmentsInBounds( IList<TextSegmentObject> textSegmentObjects, double boundsWidth, UpdateTextObjectsContext context )
    {
      if( textSegmentObjects.Count <= 0 )
        return textSegmentObjects;

      var targetWidth = boundsWidth;
      var measuredWidth = textSegmentObjects.Sum( textSegmentObject => MeasureTextSegmentWidth( textSegmentObject, context ) );

      if( measuredWidth == 0 )
        return textSegmentObjects.ToList();

      var fitFactors = ComputeFitFactors( measuredWidth, targetWidth );

      if( fitFactors.FontSizeFactor == 1.0 && fitFactors.HorizontalScalingFactor == 1.0 )
        return textSegmentObjects.ToList();

      var fittedSegments = new List<TextSegmentObject>( textSegmentObjects.Count );
      var startX = textSegmentObjects[ 0 ].TextMatrix.TranslateX;
      var result = 0.0;

      foreach( var textSegmentObject in textSegmentObjects )
      {
        var textStyle = textSegmentObject.TextStyle
          .SetFontSize( textSegmentObject.TextStyle.FontSize * fitFactors.FontSizeFactor )
          .SetHorizontalScaling( textSegmentObject.TextStyle.HorizontalScaling * fitFactors.HorizontalScalingFactor );

        var fittedSegment = new TextSegmentObject( textSegmentObject.TextLineMatrix, textSegmentObject.TextMatrix.SetTranslateX( startX + result ), textStyle, textSegmentObject.MarkedContentScope, new System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject>( textSegmentObject.TextStrings ) );
        fittedSegments.Add( fittedSegment );

        result += MeasureTextSegmentWidth( fittedSegment, context );
      }

      return fittedSegments;
    }

    /// <summary>
    /// Splits the target/measured ratio between horizontal scaling and font size. For measured
    /// width 100, target 90 gives a ratio of 0.9, which is inside 0.8 to 1.2, so only horizontal
    /// scaling becomes 0.9. Target 50 gives 0.5, so only the font size is halved. Target 150 gives
    /// 1.5, so the font grows by the cap of 1.2 and horizontal scaling covers the rest: 150 / 120 =
    /// 1.25.
    /// </summary>
    private static FitFactors ComputeFitFactors( double measuredWidth, double targetWidth )
    {
      if( measuredWidth == 0 )
        return new FitFactors( 1.0, 1.0 );

      var widthFactor = targetWidth / measuredWidth;
      var horizontalScalingFactor = 1.0;
      var fontSizeFactor = 1.0;

      if( widthFactor == 1 )
        return new FitFactors( fontSizeFactor, horizontalScalingFactor );
      if( widthFactor >= 0.8 && widthFactor <= 1.2 )
        horizontalScalingFactor = widthFactor;
      else if( widthFactor < 1 )
        fontSizeFactor = widthFactor;
      else if( widthFactor <= 1.2 )
        horizontalScalingFactor = widthFactor;
      else
      {
        fontSizeFactor = Math.Min( widthFactor, 1.2 );
        var adjustedWidth = measuredWidth * fontSizeFactor;
        horizontalScalingFactor = targetWidth / adjustedWidth;
      }

      return new FitFactors( fontSizeFactor, horizontalScalingFactor );
    }

    /// <summary>
    /// Turns a slice from ConsumeMatchSlice into an ascending byte range. A start of -1 (no matched
    /// character in the string) becomes 0, and a right-to-left slice such as start 6, end 2 is
    /// swapped to 2 and 6.
    /// </summary>
    private static void OrderRanges( ref int startRange, ref int endRange )
    {
      startRange = Math.Max( 0, startRange );

      if( startRange > endRange )
      {
        var temp = endRange;
        endRange = startRange;
        startRange = temp;
      }
    }

    /// <summary>
    /// Copies length bytes from startIndex of the string's character codes; the range must lie
    /// inside the data, or Array.Copy throws.
    /// </summary>
    private static byte[] GetCharacterCodesFromTextString( TextStringObject textString, int startIndex, int length )
    {
      var data = textString.CharacterCodes.Data;
      var replacementData = new byte[ length ];
      Array.Copy( data, startIndex, replacementData, 0, length );

      return replacementData;
    }

    /// <summary>
    /// Walks one segment's strings, letting ConsumeMatchSlice take the matched characters from
    /// each. What remains is sorted into leading strings before the match and trailing strings
    /// after it. Bytes between a slice's start and end are dropped, because the replacement
    /// segments take their place.
    /// </summary>
    private static SegmentReplacementResult ExtractSegmentReplacementResult( TextSegmentObject segment, TextMatch textMatch, IList<PageCharacter> textMatchPageCharacters, TextEditRequest request, TextEditOptions options, UpdateTextObjectsContext context, bool isRTL, int targetLength )
    {
      var textStringObjects = segment.TextStrings;
      var leadingTextStringObjects = new List<TextStringObject>( textStringObjects.Count );
      var replacementTextSegmentObjects = new List<TextSegmentObject>();
      var trailingTextStringObjects = new List<TextStringObject>( textStringObjects.Count );
      var isMatchCompleted = false;

      foreach( var textString in textStringObjects )
      {
        var matchSliceResult = ConsumeMatchSlice( textString, segment, textMatch, textMatchPageCharacters, request, options, context, isRTL, targetLength );

        var startRange = matchSliceResult.StartRange;
        var endRange = matchSliceResult.EndRange;
        isMatchCompleted |= matchSliceResult.HasCompletedMatch;
        replacementTextSegmentObjects.AddRange( matchSliceResult.ReplacementTextSegmentObjects );

        OrderRanges( ref startRange, ref endRange );

        // A string holding no matched characters goes to the trailing side once the match has
        // completed or produced replacements in this segment, and to the leading side before that.
        if( startRange == 0 && endRange == 0 )
        {
          if( isMatchCompleted || replacementTextSegmentObjects.Count > 0 )
            trailingTextStringObjects.Add( textString );
          else
            leadingTextStringObjects.Add( textString );
        }
        else if( startRange > 0 )
        {
          // The match starts inside the string, so the bytes before it stay leading with the
          // original position adjustment. For codes "Hello World" with the match "World" at 6 to
          // 11, "Hello " is kept and nothing trails.
          var updatedTextString = new TextStringObject( new FontCharacterCodes( GetCharacterCodesFromTextString( textString, 0, startRange ), false ), textString.Offset );
          leadingTextStringObjects.Add( updatedTextString );

          if( textString.CharacterCodes.Data.Length > endRange )
          {
            var trailingTextString = new TextStringObject( new FontCharacterCodes( GetCharacterCodesFromTextString( textString, endRange, textString.CharacterCodes.Data.Length - endRange ), false ) );
            trailingTextStringObjects.Add( trailingTextString );
          }
        }
        else if( endRange > 0 )
        {
          // The match starts at the first byte, so only the bytes after its end survive, as a
          // trailing string without an adjustment.
          if( textString.CharacterCodes.Data.Length > endRange )
          {
            var trailingTextString = new TextStringObject( new FontCharacterCodes( GetCharacterCodesFromTextString( textString, endRange, textString.CharacterCodes.Data.Length - endRange ), false ) );
            trailingTextStringObjects.Add( trailingTextString );
          }
        }
      }

      return new SegmentReplacementResult( leadingTextStringObjects, replacementTextSegmentObjects, trailingTextStringObjects, isMatchCompleted );
    }

    /// <summary>
    /// Consumes the match characters at context.MatchIndex that belong to this exact string
    /// instance, and stops at the first one that does not. A five-character match whose first three
    /// characters lie in one string and last two in the next is consumed three, then two. On
    /// completion it builds the replacement segments, resets context.MatchIndex to 0 and reports
    /// the match as completed.
    /// </summary>
    private static MatchSliceResult ConsumeMatchSlice( TextStringObject currentTextString, TextSegmentObject segment, TextMatch textMatch, IList<PageCharacter> textMatchPageCharacters, TextEditRequest request, TextEditOptions options, UpdateTextObjectsContext context, bool isRTL, int targetLength )
    {
      var startRange = -1;
      var endRange = 0;
      var replacementTextSegmentObjects = new List<TextSegmentObject>();
      var isMatchCompleted = false;

      while( context.MatchIndex < textMatchPageCharacters.Count )
      {
        if( !ReferenceEquals( textMatchPageCharacters[ context.MatchIndex ].TextString, currentTextString ) )
          break;

        if( startRange == -1 )
        {
          // The first consumed character anchors the slice and, if no earlier string did, the
          // segment where the replacement will be placed. Right-to-left text takes the end index
          // as the start and the start index as the end; OrderRanges later swaps them back.
          startRange = isRTL ? textMatchPageCharacters[ context.MatchIndex ].TextStringEndIndex : textMatchPageCharacters[ context.MatchIndex ].TextStringStartIndex;

          if( context.StartingMatchSegment == null )
            context.StartingMatchSegment = segment;
        }

        endRange = isRTL ? textMatchPageCharacters[ context.MatchIndex ].TextStringStartIndex : textMatchPageCharacters[ context.MatchIndex ].TextStringEndIndex;
        context.MatchIndex += 1;

        if( context.MatchIndex == targetLength )
        {
          // The replacement text and style come from the request, and options.FallbackFont is
          // passed on to the font-run split.
          var writingText = request.GetTextToWrite( textMatch.Text, isRTL );
          var segmentTextStyle = request.GetTextStyleToWrite( segment.TextStyle );
          _ = segmentTextStyle.Font;
          var fallbackFont = options.FallbackFont;
          replacementTextSegmentObjects.AddRange( CreateReplacementTextSegments( writingText, segmentTextStyle, fallbackFont, context.StartingMatchSegment, context ) );

          isMatchCompleted = true;
          context.MatchIndex = 0;
          break;
        }
      }

      return new MatchSliceResult( startRange, endRange, replacementTextSegmentObjects, isMatchCompleted );
    }

    /// <summary>
    /// Builds one segment per font run, all on the starting segment's line. Each run's X is
    /// advanced by the measured width of the runs before it, so mixed-font text is laid out end to
    /// end.
    /// </summary>
    private static IEnumerable<TextSegmentObject> CreateReplacementTextSegments( string text, TextStyle baseTextStyle, Font fallbackFont, TextSegmentObject startingSegment, UpdateTextObjectsContext context )
    {
      var textFontRuns = GetTextFontRuns( text, baseTextStyle.Font, fallbackFont );
      var replacementTextSegmentObjects = new List<TextSegmentObject>( textFontRuns.Count );
      var advanceWidth = 0.0;

      foreach( var textFontRun in textFontRuns )
      {
        var replacementTextStyle = baseTextStyle.SetFont( textFontRun.Font );
        var replacementTextString = TextStringObject.Create( textFontRun.Font, textFontRun.Text );
        var replacementTextSegment = new TextSegmentObject( startingSegment.TextLineMatrix, startingSegment.TextMatrix.SetTranslateX( startingSegment.TextMatrix.TranslateX + advanceWidth ), replacementTextStyle, startingSegment.MarkedContentScope, new System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject>( new List<TextStringObject>() { replacementTextString } ) );
        replacementTextSegmentObjects.Add( replacementTextSegment );
        advanceWidth += MeasureTextSegmentWidth( replacementTextSegment, context );
      }

      return replacementTextSegmentObjects;
    }

    /// <summary>
    /// Groups consecutive characters that StringHelper.ResolveFontForCharacter maps to the same
    /// font instance. If "ab" resolves to the primary font, the next two characters to the fallback
    /// font and "c" to the primary again, three runs result. Null or empty text gives no runs.
    /// </summary>
    private static List<TextFontRun> GetTextFontRuns( string text, Font primaryFont, Font fallbackFont )
    {
      var textFontRuns = new List<TextFontRun>();

      if( string.IsNullOrEmpty( text ) )
        return textFontRuns;

      var runText = new System.Text.StringBuilder();
      Font runFont = null;

      foreach( var character in text )
      {
        var characterFont = StringHelper.ResolveFontForCharacter( character, primaryFont, fallbackFont );

        if( runFont == null || ReferenceEquals( runFont, characterFont ) )
        {
          runFont = characterFont;
          runText.Append( character );
          continue;
        }

        textFontRuns.Add( new TextFontRun( runText.ToString(), runFont ) );
        runText.Clear();
        runText.Append( character );
        runFont = characterFont;
      }

      if( runText.Length > 0 )
        textFontRuns.Add( new TextFontRun( runText.ToString(), runFont ) );

      return textFontRuns;
    }

    /// <summary>
    /// Multipliers for font size and horizontal scaling; 1.0 and 1.0 leave the style as it is.
    /// </summary>
    private readonly struct FitFactors
    {
      internal FitFactors( double fontSizeFactor, double horizontalScalingFactor )
      {
        this.FontSizeFactor = fontSizeFactor;
        this.HorizontalScalingFactor = horizontalScalingFactor;
      }

      internal double FontSizeFactor { get; }

      internal double HorizontalScalingFactor { get; }
    }

    /// <summary>
    /// Pieces of one segment that AddUpdatedTextSegmentObjects lays out before, in place of and
    /// after the match.
    /// </summary>
    private readonly struct SegmentReplacementResult
    {
      internal SegmentReplacementResult( IList<TextStringObject> leadingTextStringObjects, IList<TextSegmentObject> replacementTextSegmentObjects, IList<TextStringObject> trailingTextStringObjects, bool hasCompletedMatch )
      {
        this.LeadingTextStringObjects = leadingTextStringObjects;
        this.ReplacementTextSegmentObjects = replacementTextSegmentObjects;
        this.TrailingTextStringObjects = trailingTextStringObjects;
        this.HasCompletedMatch = hasCompletedMatch;
      }

      internal bool HasCompletedMatch { get; }

      internal IList<TextStringObject> LeadingTextStringObjects { get; }

      internal IList<TextSegmentObject> ReplacementTextSegmentObjects { get; }

      internal IList<TextStringObject> TrailingTextStringObjects { get; }
    }

    /// <summary>
    /// Byte range of one string covered by the match, plus any replacement segments built when the
    /// match ended in it; StartRange is -1 when the string held none of the match.
    /// </summary>
    private readonly struct MatchSliceResult
    {
      internal MatchSliceResult( int startRange, int endRange, IList<TextSegmentObject> replacementTextSegmentObjects, bool hasCompletedMatch )
      {
        this.StartRange = startRange;
        this.EndRange = endRange;
        this.ReplacementTextSegmentObjects = replacementTextSegmentObjects;
        this.HasCompletedMatch = hasCompletedMatch;
      }

      internal int EndRange { get; }

      internal bool HasCompletedMatch { get; }

      internal IList<TextSegmentObject> ReplacementTextSegmentObjects { get; }

      internal int StartRange { get; }
    }

    /// <summary>
    /// A piece of text together with the font chosen for it.
    /// </summary>
    private readonly struct TextFontRun
    {
      internal TextFontRun( string text, Font font )
      {
        this.Text = text;
        this.Font = font;
      }

      internal Font Font { get; }

      internal string Text { get; }
    }

    /// <summary>
    /// Compares strings by identity, so the lookup in GetTextObjectAfterCharacterRemoval groups
    /// characters by the exact string instance they were read from, regardless of any value
    /// equality the type defines.
    /// </summary>
    private sealed class TextStringReferenceComparer : IEqualityComparer<TextStringObject>
    {
      internal static readonly TextStringReferenceComparer Instance = new TextStringReferenceComparer();

      public bool Equals( TextStringObject x, TextStringObject y )
      {
        return ReferenceEquals( x, y );
      }

      public int GetHashCode( TextStringObject obj )
      {
        return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode( obj );
      }
    }

    /// <summary>
    /// Width of the segment's measured bounds, with non-finite values counted as zero.
    /// </summary>
    private static double MeasureTextSegmentWidth( TextSegmentObject textSegmentObject, UpdateTextObjectsContext context )
    {
      return GetTextSegmentBounds( textSegmentObject, context ).Width.Sanitize();
    }

    /// <summary>
    /// Moves a group of segments so that the first starts at translateX while keeping their
    /// relative spacing; segments at 100 and 130 moved to 50 end up at 50 and 80.
    /// </summary>
    private static IList<TextSegmentObject> OffsetTextSegments( IList<TextSegmentObject> textSegmentObjects, double translateX )
    {
      if( textSegmentObjects.Count <= 0 )
        return textSegmentObjects;

      var offsetSegments = new List<TextSegmentObject>( textSegmentObjects.Count );
      var originalStartX = textSegmentObjects[ 0 ].TextMatrix.TranslateX;

      foreach( var textSegmentObject in textSegmentObjects )
      {
        offsetSegments.Add( new TextSegmentObject(
          textSegmentObject.TextLineMatrix,
          textSegmentObject.TextMatrix.SetTranslateX( textSegmentObject.TextMatrix.TranslateX - originalStartX + translateX ),
          textSegmentObject.TextStyle,
          textSegmentObject.MarkedContentScope,
          new System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject>( textSegmentObject.TextStrings ) ) );
      }

      return offsetSegments;
    }

    /// <summary>
    /// Writes the pieces of one segment to updatedItems in order: leading text at the segment's own
    /// X plus segmentOffset, then the replacement, then the trailing text. Replacement and trailing
    /// text are positioned from context.StartingMatchSegment, so they follow the line of the
    /// segment where the match began.
    /// </summary>
    private static double AddUpdatedTextSegmentObjects( IList<ITextItem> updatedItems, IList<TextStringObject> leadingTextStringObjects, IList<TextSegmentObject> replacementTextSegmentObjects, IList<TextStringObject> trailingTextStringObjects, TextSegmentObject segment, bool hasCompletedMatch, ref double segmentOffset, TextEditOptions options, UpdateTextObjectsContext context, double textMatchWidth )
    {
      var leadingTextWidth = 0.0;
      var replacementTextWidth = 0.0;

      if( leadingTextStringObjects.Count > 0 )
      {
        var leadingTextSegment = new TextSegmentObject( segment.TextLineMatrix, segment.TextMatrix.SetTranslateX( segment.TextMatrix.TranslateX + segmentOffset ), segment.TextStyle, segment.MarkedContentScope, new System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject>( leadingTextStringObjects ) );
        updatedItems.Add( leadingTextSegment );
        leadingTextWidth = MeasureTextSegmentWidth( leadingTextSegment, context );
      }

      if( hasCompletedMatch )
      {
        var replacementStartX = leadingTextWidth + segmentOffset;
        // The replacement starts at the starting segment's X plus the leading width and the
        // running shift.
        var repositionedReplacementTextSegmentObjects = OffsetTextSegments( replacementTextSegmentObjects, context.StartingMatchSegment.TextMatrix.TranslateX + replacementStartX );

        // In bounding box mode the replacement is squeezed or stretched to the original match
        // width.
        if( options.LayoutMode == EditLayoutMode.PreserveBoundingBoxWidth )
          repositionedReplacementTextSegmentObjects = FitTextSegmentsInBounds( repositionedReplacementTextSegmentObjects, textMatchWidth, context );

        foreach( var repositionedReplacementTextSegmentObject in repositionedReplacementTextSegmentObjects )
        {
          updatedItems.Add( repositionedReplacementTextSegmentObject );
          replacementTextWidth += MeasureTextSegmentWidth( repositionedReplacementTextSegmentObject, context );
        }
      }

      if( trailingTextStringObjects.Count > 0 )
      {
        // Reflow places the trailing text after the actual replacement width. The other modes keep
        // the original match width, so text after the match does not move.
        var trailingSegmentOffset = options.LayoutMode == EditLayoutMode.ReflowFollowingTextOnSameLine
          ? leadingTextWidth + replacementTextWidth + segmentOffset
          : leadingTextWidth + textMatchWidth + segmentOffset;

        var trailingTextSegment = new TextSegmentObject(
          context.StartingMatchSegment.TextLineMatrix,
          context.StartingMatchSegment.TextMatrix.SetTranslateX( context.StartingMatchSegment.TextMatrix.TranslateX + trailingSegmentOffset ),
          segment.TextStyle,
          segment.MarkedContentScope,
          new System.Collections.ObjectModel.ReadOnlyCollection<TextStringObject>( trailingTextStringObjects ) );

        updatedItems.Add( trailingTextSegment );
      }

      if( hasCompletedMatch )
      {
        // For a match 40 wide replaced by text 55 wide, segmentOffset grows by 15, and every later
        // segment on the same line moves 15 to the right.
        if( options.LayoutMode == EditLayoutMode.ReflowFollowingTextOnSameLine )
          segmentOffset += replacementTextWidth - textMatchWidth;

        // Cleared so the next match anchors on its own starting segment.
        context.StartingMatchSegment = null;
      }

      return replacementTextWidth;
    }

    /// <summary>
    /// Trims the equivalent segments shared at the start and end of both objects. For old A B C D
    /// and new A X Y C D, start becomes 1, oldEnd 1 and newEnd 2. When the objects are equivalent
    /// throughout, both ends fall below start.
    /// </summary>
    private static void GetModifiedSegmentIndexes( TextObject oldTextObject, TextObject newTextObject, ref int start, ref int oldEnd, ref int newEnd )
    {
      var oldTextSegments = oldTextObject.Segments.OfType<TextSegmentObject>().ToArray();
      var newTextSegments = newTextObject.Segments.OfType<TextSegmentObject>().ToArray();

      start = 0;
      while( start < oldTextSegments.Length && start < newTextSegments.Length && AreEquivalent( oldTextSegments[ start ], newTextSegments[ start ] ) )
        start++;

      oldEnd = oldTextSegments.Length - 1;
      newEnd = newTextSegments.Length - 1;

      while( oldEnd >= start && newEnd >= start && AreEquivalent( oldTextSegments[ oldEnd ], newTextSegments[ newEnd ] ) )
      {
        oldEnd--;
        newEnd--;
      }
    }

    /// <summary>
    /// Segments match when both matrices and the style compare equal with ==, and the strings are
    /// equal element by element under the element type's default equality; a null segment never
    /// matches.
    /// </summary>
    private static bool AreEquivalent( TextSegmentObject a, TextSegmentObject b )
    {
      if( a == null || b == null )
        return false;

      return a.TextLineMatrix == b.TextLineMatrix
        && a.TextMatrix == b.TextMatrix
        && a.TextStyle == b.TextStyle
        && a.TextStrings.SequenceEqual(b.TextStrings);
    }

    /// <summary>
    /// True for segments on the reference line within lineTolerance that start strictly to the
    /// right of the reference. With tolerance 3 and reference Y 700, a segment at Y 702 qualifies
    /// and one at Y 704 does not.
    /// </summary>
    private static bool ShouldOffsetSegment( TextSegmentObject segment, double referenceY, double referenceX, double lineTolerance )
    {
      if( segment == null )
        throw new ArgumentNullException( nameof( segment ) );

      // Verify vertical distance against tolerance
      if( Math.Abs( segment.TextLineMatrix.TranslateY - referenceY ) > lineTolerance )
        return false;

      // Exclude segments located before or at the reference horizontal position
      return segment.TextMatrix.TranslateX > referenceX;
    }

    /// <summary>
    /// Lets a match continue across a line break where the page stores no whitespace. It succeeds
    /// only when the target expects whitespace at matchIndex and at least one character is already
    /// matched. The current character must also equal the first non-whitespace target character
    /// after that point, and WordExtractor.IsNewLine must place it on a new line relative to the
    /// last matched character. On success matchIndex jumps past the whitespace; otherwise it is
    /// left alone.
    /// </summary>
    private static bool TrySkipMissingWrappedWhitespace( TextSearchOptions options, string target, PageCharacter currentCharacter, IList<Tuple<PageCharacter, Matrix>> matchPageCharacters, ref int matchIndex )
    {
      if( matchIndex >= target.Length || !char.IsWhiteSpace( target[ matchIndex ] ) || matchPageCharacters.Count == 0 )
        return false;

      var nextTargetIndex = matchIndex;

      while( nextTargetIndex < target.Length && char.IsWhiteSpace( target[ nextTargetIndex ] ) )
        nextTargetIndex++;

      // Whitespace at the end of the target cannot be skipped this way.
      if( nextTargetIndex >= target.Length )
        return false;

      var currentValue = currentCharacter.Value;
      if( string.IsNullOrEmpty( currentValue ) )
        return false;

      var currentCharacterString = options.MatchCase ? currentValue[ 0 ] : char.ToLowerInvariant( currentValue[ 0 ] );
      if( currentCharacterString != target[ nextTargetIndex ] )
        return false;

      var previousCharacter = matchPageCharacters[ matchPageCharacters.Count - 1 ].Item1;
      // Rotated text uses X as the line coordinate, and other text uses Y.
      var currentCoordinate = previousCharacter.IsRotated ? previousCharacter.PdfLocation.X : previousCharacter.PdfLocation.Y;

      if( !WordExtractor.IsNewLine( currentCharacter, previousCharacter, currentCoordinate ) )
        return false;

      matchIndex = nextTargetIndex;
      return true;
    }

    /// <summary>
    /// Appends bytes of the original string as a new string with the same string flag but no
    /// position adjustment; zero or negative lengths add nothing.
    /// </summary>
    private static void AddUnchangedTextBytes( IList<TextStringObject> output, TextStringObject original, int startIndex, int length )
    {
      if( output == null )
        throw new ArgumentNullException( nameof( output ) );

      if( original == null )
        throw new ArgumentNullException( nameof( original ) );

      if( length <= 0 )
        return;

      var data = GetCharacterCodesFromTextString( original, startIndex, length );
      var isString = original.CharacterCodes.IsString;
      output.Add( new TextStringObject( new FontCharacterCodes( data, isString ) ) );
    }

    /// <summary>
    /// Returns the adjustment that takes the place of a removed character, in thousandths of text
    /// space units as PDF TJ arrays use them. Being negative, it moves later glyphs forward by the
    /// character's advance. A glyph width of 500 with 1000 units per em at font size 10 gives -500,
    /// and a character spacing of 1 adds 0.1, giving -600.
    /// </summary>
    private static double GetCharacterRemovalOffset( PageCharacter character )
    {
      if( character == null )
        throw new ArgumentNullException( nameof( character ) );

      var textStyle = character.TextStyle;
      var font = textStyle.Font;
      var width = font.GetCharacterWidth( character.CharacterCode ) / font.GetUnitsPerEm();

      if( textStyle.FontSize > 0 )
      {
        // Word spacing applies only when the code maps to a single space. Spacing is divided by
        // the font size to match the glyph width's scale, and a font size of zero or less skips
        // the spacing.
        var wordSpacing = font.TryGetUnicode( character.CharacterCode, out var unicodeText ) && unicodeText == " " ? textStyle.WordSpacing : 0;
        width += ( textStyle.CharacterSpacing + wordSpacing ) / textStyle.FontSize;
      }

      return -1000.0 * width;
    }
  }
}
