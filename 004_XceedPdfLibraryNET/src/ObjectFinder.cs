/*
 * Resolves indirect object references to parsed object tokens. It looks up their byte offsets in
 * the cross-reference table, seeks a scanner over the raw file bytes, and caches each result in a
 * dictionary keyed by reference. Init must run before any lookup and before SetEncryption, since
 * both use the scanner and table it stores. An object packed inside an object stream is reached
 * through a negative table entry that names the stream's object number. The stream is then
 * unpacked, and every member whose entry points back to it is cached at once. GetAllObjects and
 * IsIndirectObjectExists both go through GetIndirectObject, so they fill the cache as they run.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class ObjectFinder : IObjectFinder
  {
    #region Private Fields
    private DocumentScanner m_documentScanner;
    private CrossReferenceTable m_crossReferenceTable;
    /// <summary>
    /// Lookups and AddToCache add entries; only RemoveFromCache takes them out. The first token
    /// stored for a reference stays, since later adds skip keys that already exist.
    /// </summary>
    private readonly Dictionary<IndirectObjectReference, ObjectToken> m_cacheObjectTokens;
    #endregion

    #region Constructors
    internal ObjectFinder()
    {
      m_cacheObjectTokens = new Dictionary<IndirectObjectReference, ObjectToken>();
    }
    #endregion

    #region Internal Methods
    internal void Init(byte[] inputBytes, CrossReferenceTable crossReferenceTable)
    {
      // Calling Init again replaces the scanner and table but leaves the cached tokens in place.
      m_documentScanner = new DocumentScanner(inputBytes, crossReferenceTable);
      m_crossReferenceTable = crossReferenceTable;
    }

    internal void SetEncryption(Encryption encryption)
    {
      // m_documentScanner is null until Init has run.
      m_documentScanner.Encryption = encryption;
    }

    internal void AddToCache(ObjectToken objectToken)
    {
      if(objectToken == null)
        throw new ArgumentNullException("objectToken");

      // A reference that is already cached keeps its token; call RemoveFromCache first to replace
      // it.
      if(!m_cacheObjectTokens.ContainsKey(objectToken.IndirectObjectReference))
        m_cacheObjectTokens.Add(objectToken.IndirectObjectReference, objectToken);
    }

    internal void RemoveFromCache(IndirectObjectReference indirectObjectReference)
    {
      if(indirectObjectReference == null)
        throw new ArgumentNullException("indirectObjectReference");

      if(m_cacheObjectTokens.ContainsKey(indirectObjectReference))
        m_cacheObjectTokens.Remove(indirectObjectReference);
    }

    internal ObjectToken GetIndirectObject(IndirectObjectReference reference)
    {
      if(reference == null)
        return null;

      ObjectToken objectToken;
      if(m_cacheObjectTokens.TryGetValue(reference, out objectToken))
        return objectToken;

      if(m_crossReferenceTable == null)
        throw new InvalidOperationException("m_crossReferenceTable must exists before using it.");
      if(m_documentScanner == null)
        throw new InvalidOperationException("m_documentScanner must exists before using it.");

      long offset = 0;
      if(!m_crossReferenceTable.UsedIndirectObjectReferences.TryGetValue(reference, out offset))
        return null;

      // A negative entry means the object lives in an object stream whose object number is the
      // negated value. Example: -12 leads to the entry for object 12, generation 0, and the
      // scanner seeks to that stream instead.
      if(offset < 0)
      {
        var objectStreamReference = new IndirectObjectReference(-offset, 0);
        if(!m_crossReferenceTable.UsedIndirectObjectReferences.TryGetValue(objectStreamReference, out offset))
          return null;
      }

      // The scanner parses the first object at that offset. If the result is not an ObjectToken,
      // control falls through to the final throw.
      m_documentScanner.Seek(offset);
      m_documentScanner.MoveNextObject();

      var scannedObjectToken = m_documentScanner.CurrentToken as ObjectToken;
      if(scannedObjectToken != null)
      {
        var streamToken = scannedObjectToken.Data as StreamToken;
        if(streamToken != null)
        {
          // The parsed stream is the requested object itself, not a container, so it is cached and
          // returned without unpacking.
          if(scannedObjectToken.IndirectObjectReference.Equals(reference))
          {
            // We found the indirect object do not look in the object stream object.
            AddToCache(scannedObjectToken);
            return scannedObjectToken;
          }

          // An image stream is returned as it is, neither unpacked nor cached.
          if(ImageObjectDictionary.IsImageObjectDictionary(streamToken.StreamDictionary))
          {
            return scannedObjectToken;
          }

          // Any other stream is treated as an object stream. A member is cached only when its
          // table entry names this stream, and tokens already cached are kept.
          var streamObjects = GetStreamObjects(streamToken);
          if(streamObjects.Count > 0)
          {
            foreach(var streamObject in streamObjects)
            {
              if(IsCurrentObjectStreamReference(streamObject.IndirectObjectReference, scannedObjectToken.IndirectObjectReference) && !m_cacheObjectTokens.ContainsKey(streamObject.IndirectObjectReference))
              {
                m_cacheObjectTokens.Add(streamObject.IndirectObjectReference, streamObject);
              }
            }
          }
          else if(!m_cacheObjectTokens.ContainsKey(reference))
          {
            // With N missing or zero there are no members, so the stream itself is cached under
            // the requested reference.
            m_cacheObjectTokens.Add(reference, scannedObjectToken);
          }

          ObjectToken result;
          // If the requested object was not among the unpacked members, this lookup fails and the
          // method throws below.
          if(m_cacheObjectTokens.TryGetValue(reference, out result))
            return result;
        }
        else
        {
          // The object is cached under the requested reference even when the parsed object carries
          // a different one.
          if(!m_cacheObjectTokens.ContainsKey(reference))
          {
            m_cacheObjectTokens.Add(reference, scannedObjectToken);
          }

          return scannedObjectToken;
        }
      }

      throw new InvalidDataException("Can't find objectToken for reference " + reference);
    }

    /// <summary>
    /// This loads and caches the object as a side effect. It can throw InvalidDataException instead
    /// of returning false when a table entry leads to data that is not an object.
    /// </summary>
    internal bool IsIndirectObjectExists(IndirectObjectReference reference)
    {
      return GetIndirectObject(reference) != null;
    }

    #endregion

    #region private static methods
    private static IList<ObjectToken> GetStreamObjects(StreamToken streamToken)
    {
      if(streamToken == null)
        throw new ArgumentNullException("streamToken");

      // If N is missing or not a number, the count stays 0 and an empty list is returned.
      int objStmObjectCount = 0;
      IToken value;
      if(streamToken.StreamDictionary.TryGetValue(NameToken.N, out value))
      {
        var numberToken = value as NumberToken;
        if(numberToken != null)
          objStmObjectCount = (int)numberToken.Data;
      }

      var tokens = new List<ObjectToken>();
      if(objStmObjectCount == 0)
      {
        return tokens;
      }

      // The header of the decoded data holds N pairs of object number and offset.
      var documentScanner = new DocumentScanner(streamToken.Decode());
      var objectIndexInStream = new List<long>();
      // A first token that is not a number consumes only that token and still uses up one of the N
      // passes. A second token that is not a number throws.
      for(int i = 0; i < objStmObjectCount; i++)
      {
        documentScanner.MoveNext(true);

        var numberToken = documentScanner.CurrentToken as NumberToken;
        if(numberToken == null)
          continue;

        var objectNumber = (long)numberToken.Data;
        documentScanner.MoveNext(true);
        if(!(documentScanner.CurrentToken is NumberToken))
          throw new InvalidDataException("Stream object data should contain object number and object index in stream.");
        objectIndexInStream.Add(objectNumber);
      }

      // The offsets are discarded: objects are read one after another after the header and matched
      // to numbers by position, all as generation 0. Example: N 2 and header "5 0 6 14" pair
      // object 5 with the first value and object 6 with the second.
      foreach(long objectNumber in objectIndexInStream)
      {
        documentScanner.MoveNext(true); // Index is ignored.

        var objectReference = new IndirectObjectReference(objectNumber, 0);
        tokens.Add(new ObjectToken(objectReference, documentScanner.CurrentToken));
      }
      return tokens;
    }

    #endregion

    #region Private Methods
    private bool IsCurrentObjectStreamReference(IndirectObjectReference reference, IndirectObjectReference objectStreamReference)
    {
      if(reference == null)
        throw new ArgumentNullException("reference");
      if(objectStreamReference == null)
        throw new ArgumentNullException("objectStreamReference");

      long offset;
      if(!m_crossReferenceTable.UsedIndirectObjectReferences.TryGetValue(reference, out offset))
        return false;

      // Example: stream 12 with an entry of -12 gives true; a positive entry, or another stream's
      // number, gives false.
      return offset == -objectStreamReference.ObjectNumber;
    }
    #endregion

    #region IObjectFinder Members

    ObjectToken IObjectFinder.GetIndirectObject(IndirectObjectReference objectReference)
    {
      return GetIndirectObject(objectReference);
    }

    bool IObjectFinder.IsIndirectObjectExists(IndirectObjectReference objectReference)
    {
      return IsIndirectObjectExists(objectReference);
    }

    #endregion

    internal IEnumerable<ObjectToken> GetAllObjects()
    {
      if(m_crossReferenceTable == null)
        throw new InvalidOperationException("m_crossReferenceTable must exists before using it.");

      // Because of yield, the null check runs on the first MoveNext, not when the method is
      // called. References that resolve to null are skipped, but an exception from
      // GetIndirectObject ends the enumeration part way through.
      foreach(var indirectObjectReference in m_crossReferenceTable.UsedIndirectObjectReferences.Keys)
      {
        var objectToken = GetIndirectObject(indirectObjectReference);
        if(objectToken == null)
          continue;
        yield return objectToken;
      }
    }
  }
}
