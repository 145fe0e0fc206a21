/*
 * Builds a tree of page tree nodes by resolving each indirect reference through an object finder,
 * reading its dictionary and recursively creating a child for every reference in its Kids array.
 * The internal constructor that takes an object finder starts a fresh visited set at depth 0, and
 * the private constructor carries both down the whole descent. A repeated reference anywhere in
 * the tree, or nesting deeper than the limit, aborts construction with InvalidDataException. The
 * constructor that takes a dictionary directly stores it as given and does not resolve kids. Count
 * and IsPage only read the finished tree.
 */
namespace Xceed.PdfLibrary.NET;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal class PageTreeNode
{
  /// <summary>
  /// Root is depth 0 and the check throws only when depth exceeds this value, so a node at depth 64
  /// is accepted and one at depth 65 throws.
  /// </summary>
  const int MaximumPageTreeDepth = 64;

  // Constructors

  internal PageTreeNode(IObjectFinder objectFinder, IndirectObjectReference indirectObjectReference, PageTreeNode parent = null) :
    this(objectFinder, indirectObjectReference, parent, new HashSet<IndirectObjectReference>(), 0)
  {
  }

  internal PageTreeNode(IndirectObjectReference indirectObjectReference, Dictionary<NameToken, IToken> dict, PageTreeNode parent = null)
  {
    Dictionary = dict;
    ObjectReference = indirectObjectReference;
    Parent = parent;
  }

  private PageTreeNode(IObjectFinder objectFinder, IndirectObjectReference indirectObjectReference, PageTreeNode parent, HashSet<IndirectObjectReference> visited, int depth)
  {
    if (objectFinder == null)
      throw new ArgumentNullException(nameof(objectFinder));
    if (depth > MaximumPageTreeDepth)
      throw new InvalidDataException("PDF page tree exceeds the maximum depth.");
    // The visited set is shared by the whole tree, not only one branch, so the same reference
    // listed under two different parents also throws, not just a true cycle.
    if (indirectObjectReference == null || !visited.Add(indirectObjectReference))
      throw new InvalidDataException("Missing or repeated reference in the PDF page tree.");

    if (!(objectFinder.GetIndirectObject(indirectObjectReference)?.Data is DictionaryToken dict))
      throw new InvalidDataException("Page tree object must be a dictionary.");

    Dictionary = dict.Data;
    ObjectReference = indirectObjectReference;
    Parent = parent;

    // Runs last, so Dictionary and Parent are already set when children are built with this node
    // as their parent.
    SetKids(objectFinder, visited, depth);
  }

  // Properties

  /// <summary>
  ///Returns the count of Kids recursively.
  /// </summary>
  internal int Count
  {
    get
    {
      // Counts every descendant, but not this node itself; a root with two kids that each have one
      // kid gives 2 + 2 = 4.
      int kidCount = 0;
      foreach (PageTreeNode kid in Kids)
      {
        kidCount++;
        kidCount += kid.Count;
      }

      return kidCount;
    }
  }

  internal IDictionary<NameToken, IToken> Dictionary { get; private set; }

  internal IList<PageTreeNode> Kids { get; private set; }

  internal PageTreeNode Parent { get; private set; }

  internal IndirectObjectReference ObjectReference
  {
    get;
  }

  // Methods

  /// <summary>
  /// Returns True if Dictionary key "Type" == "Page",
  /// False otherwise.
  /// </summary>
  internal bool IsPage()
  {
    if (Dictionary.TryGetValue(NameToken.Type, out IToken paramToken))
    {
      var name = paramToken as NameToken;
      var res = name?.Equals(NameToken.Page);
      // res is a nullable bool that is null when the Type value is not a NameToken, which also
      // ends up returning false.
      return res == true ? true : false;
    }

    return false;
  }

  // Reflection
  public override string ToString()
  {
    return string.Join(", ", Dictionary.Select(x => $"<{x.Key}, {x.Value}>"));
  }

  // Private Methods

  void SetKids(IObjectFinder objectFinder, HashSet<IndirectObjectReference> visited, int depth)
  {
    // Set to an empty list first, so a node without a Kids entry is a leaf with Count 0 rather
    // than a null list.
    Kids = new List<PageTreeNode>();
    if (Dictionary.TryGetValue(NameToken.Kids, out IToken kidsToken))
    {
      if (!(kidsToken is ArrayToken kidsArray))
        throw new InvalidDataException("kidsToken must be an ArrayToken.");

      foreach (var kidToken in kidsArray.Data)
      {
        if (!(kidToken is IndirectObjectReferenceToken kid))
          throw new InvalidDataException("kidToken must be an IndirectObjectReferenceToken.");

        // Each level adds one to depth, and the shared visited set is passed on unchanged.
        Kids.Add(new PageTreeNode(objectFinder, kid.Data, this, visited, depth + 1));
      }
    }
  }
}
