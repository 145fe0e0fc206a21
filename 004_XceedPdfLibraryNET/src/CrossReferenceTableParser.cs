/*
 * Finds the startxref offset near the end of the file, then reads cross-reference sections
 * starting at that offset. Each section is either a classic table that starts with "xref" and is
 * followed by a trailer, or a cross-reference stream object; every entry is stored in a
 * CrossReferenceTable. The first trailer met is the one kept. GetCrossReferenceTable follows each
 * Prev offset to older sections. UpdateCrossReferenceTable resets the index and reads only the
 * single section at the new startxref, and passes an updating flag down to where entries are
 * inserted. A set of visited offsets and a bounds check keep offset loops and out-of-range offsets
 * from running unchecked.
 */
namespace Xceed.PdfLibrary.NET;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static class CrossReferenceTableParser
{
  /// <summary>
  /// Only the last 200 bytes are searched for startxref; a file shorter than that is searched from
  /// its start.
  /// </summary>
  private const long EndingStartXRefSearchRange = 200;

  internal static CrossReferenceTable GetCrossReferenceTable(DocumentScanner scanner)
  {
    if (scanner == null)
      throw new ArgumentNullException(nameof(scanner));

    var crossReferenceTableIndex = GetCrossReferenceTableIndex(scanner);

    var table = new CrossReferenceTable(crossReferenceTableIndex);

    // The table object is filled in place by the parse that follows.
    ParseXRefTables(ref table, scanner);

    return table;
  }

  internal static void UpdateCrossReferenceTable(DocumentScanner scanner, ref CrossReferenceTable crossReferenceTable)
  {
    if (crossReferenceTable == null)
      throw new ArgumentNullException(nameof(crossReferenceTable));

    // The new startxref offset replaces the stored index before parsing, so the update starts from
    // the newest section.
    crossReferenceTable.SetIndex(GetCrossReferenceTableIndex(scanner));

    ParseXRefTables(ref crossReferenceTable, scanner, true);
  }

  private static void ParseXRefTables(ref CrossReferenceTable crossReferenceTable, DocumentScanner scanner, bool isUpdating = false)
  {
    if (crossReferenceTable == null)
      throw new ArgumentNullException(nameof(crossReferenceTable));

    if (scanner == null)
      throw new ArgumentNullException(nameof(scanner));

    var seenIndices = new HashSet<long>();
    var index = crossReferenceTable.Index;
    // An offset of 0 or below ends the walk; -1 is the value written to stop it.
    while (index > 0)
    {
      if (index >= scanner.InputBytes.Length)
        throw new InvalidDataException("Cross-reference offset is outside the PDF.");
      // Offsets already read are recorded, so a Prev chain that points back to an earlier section
      // throws instead of looping forever.
      if (!seenIndices.Add(index))
        throw new InvalidDataException("Cycle in the PDF cross-reference tables.");

      scanner.Seek(index);

      if (!scanner.MoveNext())
        throw new InvalidDataException("No cross-reference table at the specified offset.");

      if (IsXRefToken(scanner.CurrentToken))
      {
        ParseXRefTable(scanner, crossReferenceTable, isUpdating);

        // ParseXRefTable stops on the first token that is not a table entry, which is expected to
        // be the trailer keyword.
        var node = GetTrailerDictionaryToken(scanner);

        var dict = node.Data;
        // Sections are read newest first, so only the first trailer found is kept and older
        // trailers are ignored.
        if (crossReferenceTable.Trailer == null)
          crossReferenceTable.Trailer = dict;
        // Prev is followed only on a full read; in update mode, or when Prev is missing or not a
        // number, the walk ends after this section.
        if (!isUpdating && dict.TryGetValue(NameToken.Prev, out IToken prevToken) && prevToken is NumberToken prevIndex)
          index = (long)prevIndex.Data;
        else
          index = -1;
      }
      else if (scanner.CurrentToken is NumberToken)
      {
        // A leading number is taken as the start of an indirect object header, so the section is
        // read as a cross-reference stream; the method seeks back to the same offset itself.
        ParseStreamTable(scanner, crossReferenceTable, index, out long prevStreamIndex, out var dict);
        if (crossReferenceTable.Trailer == null)
          crossReferenceTable.Trailer = dict;

        index = isUpdating ? -1 : prevStreamIndex;
      }
      else
        throw new InvalidDataException("PDF XRef Table is not starting with xref or a number.");
    }
  }

  private static bool IsXRefToken(IToken token) =>
    token is OperatorToken op && op.Data == "xref";

  private static bool IsInUseOrFreeEntry(IToken token) =>
    token is OperatorToken operatorToken &&
    (operatorToken.Data == "n" || operatorToken.Data == "f");

  private static long GetCrossReferenceTableIndex(DocumentScanner scanner)
  {
    if (scanner == null)
      throw new ArgumentNullException(nameof(scanner));

    var pdfLength = scanner.InputBytes.Length;
    // A 1000-byte file is searched from offset 800; a 150-byte file is searched from 0.
    var searchRange = pdfLength < EndingStartXRefSearchRange ? 0 : pdfLength - EndingStartXRefSearchRange;
    long startxrefIndex = scanner.GetIndexOf("startxref", searchRange);

    if (startxrefIndex < 0)
      throw new InvalidDataException("Can't find startxref in PDF Document.");

    scanner.Seek(startxrefIndex);
    // The first MoveNext lands on the startxref keyword and the next one on the offset number that
    // follows it.
    scanner.MoveNext();

    if (!(scanner.CurrentToken is OperatorToken))
      throw new InvalidOperationException("startxref Token was not found.");

    scanner.MoveNext();

    if (scanner.CurrentToken is NumberToken value)
      return (long)value.Data;
    throw new InvalidOperationException("Value Token was not found for startxref.");
  }

  private static DictionaryToken GetTrailerDictionaryToken(DocumentScanner scanner)
  {
    if (scanner == null)
      throw new ArgumentNullException(nameof(scanner));

    // Only the token kind is checked, not that its text is "trailer".
    if (!(scanner.CurrentToken is OperatorToken))
      throw new InvalidOperationException("trailer Token was not found.");

    scanner.MoveNext();

    if (!(scanner.CurrentToken is DictionaryToken dictionaryToken))
      throw new InvalidOperationException("Can't find DictionaryToken in FileTrailer.");

    return dictionaryToken;
  }

  private static void ParseXRefTable(DocumentScanner scanner, CrossReferenceTable crossReferenceTable, bool isUpdating = false)
  {
    if (scanner == null)
      throw new ArgumentNullException(nameof(scanner));

    if (crossReferenceTable == null)
      throw new ArgumentNullException(nameof(crossReferenceTable));

    // Steps past "xref" to the first subsection header, which holds the starting object number and
    // the entry count; the count is type-checked only, and entries are read until a token that
    // does not belong in a table.
    scanner.MoveNext();

    if (!(scanner.CurrentToken is NumberToken objectIndex))
      throw new InvalidDataException("Cross Reference Table should start with a number.");

    scanner.MoveNext();

    if (!(scanner.CurrentToken is NumberToken))
      throw new InvalidDataException("Cross Reference Table object count is invalid.");

    long nextObjectNumber = (long)objectIndex.Data;
    var tableReferences = new List<IToken>();
    // The loop groups tokens by line, relying on end-of-line tokens to split entries.
    while (scanner.MoveNext(false))
    {
      if (scanner.CurrentToken is EndOfLineToken)
      {
        // Three tokens form an entry line of offset, generation and n or f. nextObjectNumber is
        // passed by reference, so its value after the call is the one the next entry uses.
        if (tableReferences.Count == 3)
        {
          crossReferenceTable.AddOrUpdateIndirectObjectReference(tableReferences, ref nextObjectNumber, isUpdating);
        }
        else if (tableReferences.Count == 2)
        {
          if (!(tableReferences[0] is NumberToken num))
            throw new InvalidDataException("Cross Reference Table should start with a number.");

          if (!(tableReferences[1] is NumberToken))
            throw new InvalidDataException("Cross Reference Table object count is invalid.");

          nextObjectNumber = (long)num.Data;
        }
        // Lines with any other token count, such as blank lines, are dropped without effect.
        tableReferences.Clear();
      }
      else if (scanner.CurrentToken is NumberToken || IsInUseOrFreeEntry(scanner.CurrentToken))
        tableReferences.Add(scanner.CurrentToken);
      else
        break;
    }
  }

  private static void ParseStreamTable(DocumentScanner scanner, CrossReferenceTable crossReferenceTable, long crossReferenceTableIndex, out long previous, out IDictionary<NameToken, IToken> trailer)
  {
    if (scanner == null)
      throw new ArgumentNullException(nameof(scanner));

    if (crossReferenceTable == null)
      throw new ArgumentNullException(nameof(crossReferenceTable));

    previous = -1;
    trailer = null;

    // Seeks back to the section offset and reads the whole indirect object so the stream and its
    // dictionary are available.
    scanner.Seek(crossReferenceTableIndex);
    scanner.MoveNextObject();

    if (scanner.CurrentToken is ObjectToken ot && ot.Data is StreamToken st)
    {
      var decodedData = st.Decode();

      trailer = st.StreamDictionary;

      if (st.StreamDictionary.TryGetValue(NameToken.Prev, out IToken prevToken) &&
        prevToken is NumberToken prevIndex)
      {
        previous = (long)prevIndex.Data;
      }

      var fieldSizes = GetFieldSizes(st.StreamDictionary);
      // The widths are summed as long so huge W values cannot overflow; W [1 2 1] gives 4-byte
      // entries.
      long entryLengthLong = fieldSizes.Sum(width => (long)width);
      if (fieldSizes.Any(width => width < 0) || entryLengthLong == 0 || entryLengthLong > int.MaxValue)
        throw new InvalidDataException("Invalid cross-reference entry width.");
      int entryLength = (int)entryLengthLong;
      // Trailing bytes shorter than one entry are ignored; 10 decoded bytes with 4-byte entries
      // give 2 entries.
      int numberOfEntries = decodedData.Length / entryLength;
      // The entry count caps how many object numbers are produced, so the loop never copies past
      // the decoded data.
      var objectNumbers = GetObjectNumbers(st.StreamDictionary, numberOfEntries);
      if (objectNumbers.Count == 0)
        return;

      int dataOffset = 0;

      byte[] entryData = new byte[entryLength];
      for (int objectIndex = 0; objectIndex < objectNumbers.Count; objectIndex++)
      {
        Array.Copy(decodedData, dataOffset, entryData, 0, entryLength);

        int type = 0;

        // A zero-width type field means every entry defaults to type 1.
        if (fieldSizes[0] == 0)
          type = 1;
        else
        {
          byte[] typeArray = new byte[fieldSizes[0]];

          Array.Copy(entryData, 0, typeArray, 0, fieldSizes[0]);

          for (int i = 0; i < typeArray.Length; i++)
            type = type + ((typeArray[i] & 0xff) << (((typeArray.Length - i - 1) * 8)));
        }

        if (type == 0) // Free entry
        {
          // A type 0 entry is stored as not in use, with offset -1 and the decoded field narrowed
          // to ushort as its generation.
          byte[] nearestFreeObject = new byte[fieldSizes[2]];

          Array.Copy(entryData, fieldSizes[0] + fieldSizes[1], nearestFreeObject, 0, fieldSizes[2]);

          int nearestFreeObjectValue = 0;

          for (int i = 0; i < nearestFreeObject.Length; i++)
            nearestFreeObjectValue = nearestFreeObjectValue + ((nearestFreeObject[i] & 0xff) << (((nearestFreeObject.Length - i - 1) * 8)));

          crossReferenceTable.AddIndirectObjectReference(objectNumbers[objectIndex], (ushort)nearestFreeObjectValue, -1, false);
        }
        else if (type == 1) // In use entry
        {
          // For a type 1 entry the second field is the byte offset and the third is the
          // generation.
          byte[] offsetArray = new byte[fieldSizes[1]];

          Array.Copy(entryData, fieldSizes[0], offsetArray, 0, fieldSizes[1]);

          int offsetData = 0;

          for (int i = 0; i < offsetArray.Length; i++)
            offsetData = offsetData + ((offsetArray[i] & 0xff) << (((offsetArray.Length - i - 1) * 8)));

          byte[] genArray = new byte[fieldSizes[2]];

          Array.Copy(entryData, fieldSizes[0] + fieldSizes[1], genArray, 0, fieldSizes[2]);

          int genData = 0;

          for (int i = 0; i < genArray.Length; i++)
            genData = genData + ((genArray[i] & 0xff) << (((genArray.Length - i - 1) * 8)));

          // The ushort cast keeps only the low 16 bits of the generation.
          crossReferenceTable.AddIndirectObjectReference(objectNumbers[objectIndex], (ushort)genData, offsetData, true);
        }
        else if (type == 2) // Compressed Object
        {
          // For a type 2 entry the second field is the number of the object stream holding the
          // object.
          byte[] streamObjNumBytes = new byte[fieldSizes[1]];

          Array.Copy(entryData, fieldSizes[0], streamObjNumBytes, 0, fieldSizes[1]);

          int streamObjNum = 0;

          for (int i = 0; i < streamObjNumBytes.Length; i++)
            streamObjNum = streamObjNum + ((streamObjNumBytes[i] & 0xff) << (((streamObjNumBytes.Length - i - 1) * 8)));

          // The object stream number is stored negated with generation 0, so stream 12 is recorded
          // with offset -12.
          crossReferenceTable.AddIndirectObjectReference(objectNumbers[objectIndex], 0, -streamObjNum, true);
        }
        else
          throw new NotSupportedException("Type for object is not supported.");

        // Advances exactly one entry, matching the copy at the top of the loop.
        dataOffset += entryLength;
      }
    }
    else
      throw new InvalidDataException("Object's Data read is not a StreamToken; can't parse the CrossReference StreamTable.");
  }

  private static int[] GetFieldSizes(IDictionary<NameToken, IToken> streamDictionary)
  {
    if (streamDictionary == null)
      throw new ArgumentNullException(nameof(streamDictionary));

    if (!streamDictionary.TryGetValue(NameToken.W, out IToken wToken))
      throw new InvalidDataException("Can't find W in stream dictionary.");

    if (!(wToken is ArrayToken wArray))
      throw new InvalidDataException("Token for W in stream dictionary must be an ArrayToken.");

    if (wArray.Length != 3)
      throw new InvalidDataException("ArrayToken for W in stream dictionary must have a length of 3.");

    if (!wArray.Data.All(item => item is NumberToken))
      throw new InvalidDataException("All items in the W stream dictionary must be number tokens.");

    // Each W width goes through ReadXRefInteger, so a fractional or negative width throws here.
    return wArray.Data.Select(ReadXRefInteger).ToArray();
  }

  private static int ReadXRefInteger(IToken token)
  {
    // Accepts only whole numbers in 0 through int.MaxValue; 3.0 gives 3, while 2.5, -1 and NaN all
    // throw.
    if (!(token is NumberToken number) || double.IsNaN(number.Data) ||
      number.Data < 0 || number.Data > int.MaxValue || number.Data != Math.Truncate(number.Data))
    {
      throw new InvalidDataException("Expected a non-negative cross-reference integer.");
    }

    return (int)number.Data;
  }

  private static List<int> GetObjectNumbers(IDictionary<NameToken, IToken> streamDictionary, int maximumEntryCount)
  {
    if (streamDictionary == null)
      throw new ArgumentNullException(nameof(streamDictionary));

    if (!streamDictionary.TryGetValue(NameToken.Size, out IToken sizeToken))
      throw new InvalidDataException("Can't find Size in stream dictionary.");

    int totalEntries = ReadXRefInteger(sizeToken);
    var objectNumbers = new List<int>();

    if (streamDictionary.TryGetValue(NameToken.Index, out IToken indexToken))
    {
      if (!(indexToken is ArrayToken indexArray))
        throw new InvalidDataException("Token for Index in stream dictionary must be an ArrayToken.");

      if (indexArray.Length % 2 != 0)
        throw new InvalidDataException("Token for Index in stream dictionary must have a pair number of values.");

      // Index holds pairs of first object number and count; [0 3 10 2] yields 0, 1, 2, 10, 11.
      for (int i = 0; i < indexArray.Length; i += 2)
      {
        int objectNumber = ReadXRefInteger(indexArray[i]);
        int objectCount = ReadXRefInteger(indexArray[i + 1]);

        // Each subsection must end within Size, computed in long to avoid overflow, and the
        // running total may not exceed the decoded entry count.
        if (objectNumber + (long)objectCount > totalEntries ||
          objectCount > maximumEntryCount - objectNumbers.Count)
        {
          throw new InvalidDataException("Invalid cross-reference subsection bounds.");
        }

        for (int j = 0; j < objectCount; j++)
          objectNumbers.Add(objectNumber + j);
      }
    }
    else
    {
      // Without Index the stream covers objects 0 through Size - 1, and Size may not exceed the
      // number of decoded entries.
      if (totalEntries > maximumEntryCount)
        throw new InvalidDataException("Cross-reference size exceeds the decoded entry count.");

      for (int i = 0; i < totalEntries; i++)
        objectNumbers.Add(i);
    }

    return objectNumbers;
  }
}
