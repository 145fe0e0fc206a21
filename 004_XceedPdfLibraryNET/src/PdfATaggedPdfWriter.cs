/*
 * Records the links between page content and structure elements for a tagged PDF, and hands out
 * the numeric keys that tie them together. Each content owner gets one key, and each
 * marked-content item added to it is given the next slot in that key's list. Each object added by
 * reference gets its own key, which maps to a single structure element. Both kinds of key come
 * from one shared counter. Writers later read the ordered element entries and the parent-tree
 * entries to emit the structure tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PdfATaggedPdfWriter
  {
    private readonly PdfDocument m_document;
    /// <summary>
    /// Shared counter for both content-owner keys and object keys, so a key is never used in both
    /// m_parentTree and m_objectReferenceParentTree.
    /// </summary>
    private int m_nextStructParents = 0;
    /// <summary>
    /// Lets repeated marks on the same owner reuse its key instead of allocating a new one.
    /// </summary>
    private readonly Dictionary<IndirectObjectReference, int> m_structParentsByContentOwner = new();
    /// <summary>
    /// For each owner key, the list index of a structure element is the MCID returned for it.
    /// </summary>
    private readonly Dictionary<int, List<IndirectObjectReference>> m_parentTree = new();
    /// <summary>
    /// Object keys map to exactly one structure element rather than to a list.
    /// </summary>
    private readonly Dictionary<int, IndirectObjectReference> m_objectReferenceParentTree = new();
    private readonly List<StructureElementEntry> m_structureElements = new();

    internal PdfATaggedPdfWriter( PdfDocument document )
    {
      m_document = document ?? throw new ArgumentNullException( nameof( document ) );

      // The three references are taken from the document once, at construction, and stay fixed for
      // the writer's lifetime.
      StructTreeRootReference = m_document.GetNewIndirectObjectReference();
      DocumentElementReference = m_document.GetNewIndirectObjectReference();
      ParentTreeReference = m_document.GetNewIndirectObjectReference();
    }

    internal IndirectObjectReference DocumentElementReference
    {
      get;
    }

    /// <summary>
    /// Equals the number of keys handed out so far; for example, after two distinct owners and one
    /// object reference it is 3.
    /// </summary>
    internal int ParentTreeNextKey
    {
      get
      {
        return m_nextStructParents;
      }
    }

    internal IndirectObjectReference ParentTreeReference
    {
      get;
    }

    internal IndirectObjectReference StructTreeRootReference
    {
      get;
    }

    internal MarkedContentReference AddMarkedContentReference( IndirectObjectReference contentOwner, string structureType, string alternateDescription = null )
    {
      if ( string.IsNullOrEmpty( structureType ) )
        throw new ArgumentException( "The structure type cannot be null or empty.", nameof( structureType ) );

      // The first call for an owner creates its key and an empty list, and later calls reuse both;
      // a null owner throws inside this helper.
      int structParents = GetOrCreateStructParents( contentOwner );
      List<IndirectObjectReference> parentTreeEntries = m_parentTree[structParents];
      IndirectObjectReference structureElement = m_document.GetNewIndirectObjectReference();
      // The MCID is the list length before the add, so MCIDs per owner run 0, 1, 2; a third mark
      // on the same owner gets MCID 2, and entries[2] is its element.
      int contentItemIndex = parentTreeEntries.Count;
      parentTreeEntries.Add( structureElement );
      m_structureElements.Add( new StructureElementEntry( contentOwner, structureElement, structureType, structParents, contentItemIndex, null, alternateDescription ) );

      return new MarkedContentReference( structParents, contentItemIndex );
    }

    internal readonly struct MarkedContentReference
    {
      internal MarkedContentReference( int structParents, int mcid )
      {
        StructParents = structParents;
        MCID = mcid;
      }

      internal int StructParents
      {
        get;
      }

      internal int MCID
      {
        get;
      }
    }

    /// <summary>
    /// Sorted by key, then MCID; object entries have a null MCID treated as 0, and OrderBy is
    /// stable, so ties keep insertion order.
    /// </summary>
    internal IEnumerable<StructureElementEntry> GetStructureElements()
    {
      return m_structureElements
          .OrderBy( entry => entry.ParentTreeKey )
          .ThenBy( entry => entry.MCID ?? 0 );
    }

    internal bool TryGetStructParents( IndirectObjectReference contentOwner, out int structParents )
    {
      return m_structParentsByContentOwner.TryGetValue( contentOwner, out structParents );
    }

    /// <summary>
    /// Lazily yields every owner key with an array of its elements first, then every object key
    /// with a single reference; the two groups are not merged into one ascending key sequence.
    /// </summary>
    internal IEnumerable<KeyValuePair<int, IToken>> GetParentTreeEntries()
    {
      foreach ( var entry in m_parentTree )
      {
        var references = entry.Value
            .Select( r => (IToken)new IndirectObjectReferenceToken( r ) )
            .ToList();
        yield return new KeyValuePair<int, IToken>( entry.Key, new ArrayToken( references ) );
      }

      foreach ( var entry in m_objectReferenceParentTree )
        yield return new KeyValuePair<int, IToken>( entry.Key, new IndirectObjectReferenceToken( entry.Value ) );
    }

    internal int AddObjectReference( IndirectObjectReference pageReference, IndirectObjectReference objectReference, string structureType )
    {
      if ( pageReference == null )
        throw new ArgumentNullException( nameof( pageReference ) );
      if ( objectReference == null )
        throw new ArgumentNullException( nameof( objectReference ) );
      if ( string.IsNullOrEmpty( structureType ) )
        throw new ArgumentException( "The structure type cannot be null or empty.", nameof( structureType ) );

      // Draws from the same counter as owner keys, so an object key never clashes with an owner
      // key.
      int structParents = m_nextStructParents++;
      IndirectObjectReference structureElement = m_document.GetNewIndirectObjectReference();

      m_objectReferenceParentTree.Add( structParents, structureElement );
      m_structureElements.Add( new StructureElementEntry( pageReference, structureElement, structureType, structParents, null, objectReference, null ) );

      return structParents;
    }

    internal void AddObjectReferenceToDictionary( IDictionary<NameToken, IToken> dictionary, IndirectObjectReference pageReference, IndirectObjectReference objectReference, string structureType )
    {
      if ( dictionary == null )
        throw new ArgumentNullException( nameof( dictionary ) );

      int structParents = AddObjectReference( pageReference, objectReference, structureType );
      // Overwrites any StructParent value already present in the dictionary.
      dictionary[NameToken.StructParent] = new NumberToken( structParents );
    }

    private int GetOrCreateStructParents( IndirectObjectReference contentOwner )
    {
      if ( contentOwner == null )
        throw new ArgumentNullException( nameof( contentOwner ) );

      if ( m_structParentsByContentOwner.TryGetValue( contentOwner, out int structParents ) )
        return structParents;

      structParents = m_nextStructParents++;
      m_structParentsByContentOwner.Add( contentOwner, structParents );
      m_parentTree.Add( structParents, new List<IndirectObjectReference>() );

      return structParents;
    }
  }

  /// <summary>
  /// Holds one structure element; marked-content entries carry an MCID and no ObjectReference,
  /// while object entries carry an ObjectReference and no MCID or alternate description.
  /// </summary>
  internal readonly struct StructureElementEntry
  {
    internal StructureElementEntry(
        IndirectObjectReference contentOwner,
        IndirectObjectReference structureElement,
        string structureType,
        int parentTreeKey,
        int? mcid,
        IndirectObjectReference objectReference,
        string alternateDescription )
    {
      ContentOwner = contentOwner;
      StructureElement = structureElement;
      StructureType = structureType;
      ParentTreeKey = parentTreeKey;
      MCID = mcid;
      ObjectReference = objectReference;
      AlternateDescription = alternateDescription;
    }

    internal string AlternateDescription
    {
      get;
    }

    internal IndirectObjectReference ContentOwner
    {
      get;
    }

    internal int? MCID
    {
      get;
    }

    internal IndirectObjectReference ObjectReference
    {
      get;
    }

    internal int ParentTreeKey
    {
      get;
    }

    internal IndirectObjectReference StructureElement
    {
      get;
    }

    internal string StructureType
    {
      get;
    }
  }
}
