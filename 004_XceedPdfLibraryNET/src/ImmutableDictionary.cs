/*
 * Keeps an immutable key-value map in an AVL tree ordered by the comparer's hash code of each key,
 * and chains keys that share a hash code in a list on one node. Add, SetItem and Remove rebuild
 * only the nodes on the path to the affected node and return a new dictionary that shares every
 * untouched subtree. The entry count travels through the recursive Insert and Remove calls by
 * reference and changes only where a key is really added or dropped. Enumeration walks the tree in
 * ascending hash order using an explicit stack.
 */
namespace Xceed.PdfLibrary.NET
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Thread safe immutable implementation of a dictionary based on an AVL Tree.
  /// </summary>
  /// <typeparam name="TKey">Type used for keys.</typeparam>
  /// <typeparam name="TValue">Type used for values.</typeparam>
  internal sealed class ImmutableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
  {
    /// <summary>
    /// This is the shared empty instance with the default comparer. Create and SetRoot hand it back
    /// whenever the comparer is that same default.
    /// </summary>
    internal static readonly ImmutableDictionary<TKey, TValue> Empty
      = new ImmutableDictionary<TKey, TValue>( EqualityComparer<TKey>.Default );

    private ImmutableDictionary( IEqualityComparer<TKey> comparer )
      : this( null, 0, comparer )
    {
    }

    /// <summary>
    /// Every instance is built here. A null comparer is refused because all hashing and key
    /// matching go through it.
    /// </summary>
    private ImmutableDictionary( Node root, int count, IEqualityComparer<TKey> comparer )
    {
      if( comparer == null )
      {
        throw new ArgumentNullException( nameof( comparer ) );
      }

      this.Root = root;
      this.Count = count;
      this.Comparer = comparer;
    }

    public int Count { get; }

    public bool IsEmpty => this.Count <= 0;

    private Node Root { get; }

    private IEqualityComparer<TKey> Comparer { get; }

    public static ImmutableDictionary<TKey, TValue> Create( IEqualityComparer<TKey> comparer )
    {
      comparer = comparer ?? EqualityComparer<TKey>.Default;

      // Comparers are compared by reference. Passing null or EqualityComparer<TKey>.Default, which
      // is a cached instance, reuses Empty, while any other comparer object gets a fresh empty
      // dictionary.
      return ImmutableDictionary<TKey, TValue>.Empty.Comparer != comparer
        ? new ImmutableDictionary<TKey, TValue>( comparer )
        : ImmutableDictionary<TKey, TValue>.Empty;
    }

    public ImmutableDictionary<TKey, TValue> Add( TKey key, TValue value )
    {
      // For a value-type TKey this test is always false, so only reference or nullable keys can
      // raise the exception.
      if( key == null )
      {
        throw new ArgumentNullException( nameof( key ) );
      }

      var count = this.Count;
      // With overwrite false, an existing key makes Node.Insert throw ArgumentException, so the
      // count only grows by one for a new key.
      var newRoot = this.Insert( key, value, overwrite: false, count: ref count );

      return this.SetRoot( newRoot, count );
    }

    public ImmutableDictionary<TKey, TValue> SetItem( TKey key, TValue value )
    {
      if( key == null )
      {
        throw new ArgumentNullException( nameof( key ) );
      }

      var count = this.Count;
      // With overwrite true, an existing key keeps the count and a new key adds one. Either way
      // new path nodes are built, so SetItem always returns a new instance.
      var newRoot = this.Insert( key, value, overwrite: true, count: ref count );

      return this.SetRoot( newRoot, count );
    }

    public ImmutableDictionary<TKey, TValue> Remove( TKey key )
    {
      if( key == null )
      {
        throw new ArgumentNullException( nameof( key ) );
      }

      var count = this.Count;
      // For an absent key, every SetLeft, SetRight and Balance on the way up returns its own node.
      // The root is then unchanged and SetRoot returns this dictionary.
      var newRoot = this.Remove( key, ref count );

      return this.SetRoot( newRoot, count );
    }

    /// <summary>
    /// Because this goes through SetRoot, clearing an already empty dictionary returns that same
    /// dictionary.
    /// </summary>
    public ImmutableDictionary<TKey, TValue> Clear() => this.SetRoot( root: null, count: 0 );

    public bool ContainsKey( TKey key ) => this.TryGetValue( key, out var _ );

    public bool TryGetValue( TKey key, out TValue value )
    {
      if( key == null )
      {
        throw new ArgumentNullException( nameof( key ) );
      }

      Node current = this.Root;
      IEqualityComparer<TKey> comparer = this.Comparer;

      // The hash code selects the node, and only that node's list is searched with
      // comparer.Equals, so colliding keys still resolve separately.
      var hashCode = comparer.GetHashCode( key );

      while( current != null )
      {
        // int.CompareTo orders hash codes as signed integers. Insert and Remove use the same
        // ordering, and the search depends on it.
        int comparison = hashCode.CompareTo( current.HashCode );

        if( comparison == 0 )
        {
          // A hash match ends the search. Insert never creates a second node for a hash code, so a
          // key missing from this list is missing from the tree.
          return current.Head.TryGetValue( key, comparer, out value );
        }

        current = ( comparison < 0 ) ? current.Left : current.Right;
      }

      value = default;

      return false;
    }

    public TValue this[ TKey key ]
    {
      get
      {
        if( !this.TryGetValue( key, out var value ) )
        {
          throw new KeyNotFoundException();
        }

        return value;
      }
    }

    /// <summary>
    /// This dictionary's root never changes, so each enumerator sees exactly these contents,
    /// whatever later operations produce.
    /// </summary>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => new Enumerator( root: this.Root );

    private static Node Insert( Node node, TKey key, TValue value, int hashCode,
     IEqualityComparer<TKey> comparer, bool overwrite, ref int count )
    {
      if( node == null )
      {
        // A null child means no node holds this hash code yet. A leaf with a one-entry list is
        // created and the count rises by one.
        count++;

        return new Node(
          new ValueList( key, value ),
          hashCode );
      }

      var comparison = hashCode.CompareTo( node.HashCode );

      if( comparison == 0 )
      {
        // An equal hash code goes into the existing node's list instead of a new node, which keeps
        // one node per hash code.
        return node.Insert( key, value, comparer, overwrite, ref count );
      }

      if( comparison < 0 )
      {
        var newLeft = ImmutableDictionary<TKey, TValue>.Insert(
          node.Left, key, value, hashCode, comparer, overwrite, ref count );

        // When the child is unchanged, SetLeft returns the node itself. Balance rotates only if
        // the heights now differ by more than one.
        return node.SetLeft( newLeft ).Balance();
      }

      var newRight = ImmutableDictionary<TKey, TValue>.Insert(
        node.Right, key, value, hashCode, comparer, overwrite, ref count );

      return node.SetRight( newRight ).Balance();
    }

    private static Node Remove( Node node, TKey key, int hashCode, IEqualityComparer<TKey> comparer, ref int count )
    {
      if( node == null )
      {
        // The hash code is not in this subtree, so the key is absent and the count stays as it
        // was.
        return null;
      }

      var comparison = hashCode.CompareTo( node.HashCode );

      if( comparison == 0 )
      {
        // Keys sharing the same hash code are kept in the node's value list and told apart by the comparer.
        return node.Remove( key, comparer, ref count );
      }

      if( comparison < 0 )
      {
        var newLeft = ImmutableDictionary<TKey, TValue>.Remove( node.Left, key, hashCode, comparer, ref count );

        return node.SetLeft( newLeft ).Balance();
      }

      var newRight = ImmutableDictionary<TKey, TValue>.Remove( node.Right, key, hashCode, comparer, ref count );

      return node.SetRight( newRight ).Balance();
    }

    private Node Insert( TKey key, TValue value, bool overwrite, ref int count )
    {
      IEqualityComparer<TKey> comparer = this.Comparer;
      var hashCode = comparer.GetHashCode( key );

      var newRoot = ImmutableDictionary<TKey, TValue>.Insert(
        this.Root, key, value, hashCode, comparer, overwrite, ref count );

      return newRoot;
    }

    private Node Remove( TKey key, ref int count )
    {
      IEqualityComparer<TKey> comparer = this.Comparer;
      var hashCode = comparer.GetHashCode( key );

      var newRoot = ImmutableDictionary<TKey, TValue>.Remove( this.Root, key, hashCode, comparer, ref count );

      return newRoot;
    }

    /// <summary>
    /// Comparing roots by reference lets operations that changed nothing return this. An empty
    /// result goes through Create, so dictionaries with the default comparer end up sharing Empty.
    /// </summary>
    private ImmutableDictionary<TKey, TValue> SetRoot( Node root, int count )
      => this.Root == root ? this : ( root == null ? ImmutableDictionary<TKey, TValue>.Create( this.Comparer ) : new ImmutableDictionary<TKey, TValue>( root, count, this.Comparer ) );

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

    /// <summary>
    /// A node is immutable and its height is fixed at construction, so every change builds new
    /// nodes through SetLeft, SetRight or SetHead.
    /// </summary>
    private sealed class Node
    {
      internal Node( ValueList head, int hashCode, Node left = null, Node right = null )
      {
        if( head == null )
        {
          throw new ArgumentNullException( nameof( head ) );
        }

        this.Head = head;
        this.HashCode = hashCode;
        this.Left = left;
        this.Right = right;
        // A missing child counts as height 0. For example, a node whose only child is a leaf has
        // height 2.
        this.Height = 1 + Math.Max( left?.Height ?? 0, right?.Height ?? 0 );
      }

      internal ValueList Head { get; }

      internal int HashCode { get; }

      internal Node Left { get; }

      internal Node Right { get; }

      private int Height { get; }

      /// <summary>
      /// A positive value means the right subtree is taller. Balance rotates when the value is
      /// outside the range -1 to 1.
      /// </summary>
      private int BalanceFactor => ( this.Right?.Height ?? 0 ) - ( this.Left?.Height ?? 0 );

      /// <summary>
      /// Returning this for an identical child keeps unchanged paths reference-equal, which Remove
      /// and SetRoot rely on to detect no change.
      /// </summary>
      internal Node SetLeft( Node node ) => this.Left != node ? new Node( this.Head, this.HashCode, left: node, this.Right ): this;

      internal Node SetRight( Node node ) => this.Right != node ? new Node( this.Head, this.HashCode, this.Left, right: node ): this;

      internal Node Balance() => Node.Balance( this );

      internal Node Insert( TKey key, TValue value, IEqualityComparer<TKey> comparer, bool overwrite, ref int count )
      {
        if( overwrite )
        {
          // Replace returns the same list when the key is absent and a new list when the key is
          // present. Only the second case returns early, without counting a new key.
          var resultValues = this.Head.Replace( key, value, comparer );

          if( this.Head != resultValues )
          {
            return this.SetHead( resultValues );
          }
        }
        else
        {
          if( this.Head.Contains( key, comparer ) )
          {
            throw new ArgumentException( message: "Duplicate key.", paramName: nameof( key ) );
          }
        }

        count++;

        // Reaching this line with overwrite true means Replace found no match, so values is the
        // current list and the new key goes in front of it. For example, a list [A] plus a
        // colliding key B becomes [B, A].
        var values = overwrite ? this.Head.Replace( key, value, comparer ) : this.Head;

        return this.SetHead( new ValueList( key, value, values ) );
      }

      internal Node Remove( TKey key, IEqualityComparer<TKey> comparer, ref int count )
      {
        // ValueList.Remove returns its own instance when the key is missing, the tail when the
        // first entry matches, and a rebuilt prefix otherwise.
        var values = this.Head.Remove( key, comparer );

        if( this.Head == values )
        {
          return this; // nothing changed (key not present)
        }

        count--;

        if( values != null )
        {
          return this.SetHead( values );
        }

        return Node.Join( this.Left, this.Right ); // no value left; join the subtrees in place of this node
      }

      private static Node Balance( Node node )
      {
        var result = node;

        // A node passed in from Join can be far out of balance, so one rotation may not bring the
        // factor into range and the loop repeats.
        while( true )
        {
          var balanceFactor = result.BalanceFactor;

          if( balanceFactor < -1 )
          {
            // For example, a node with hash 3, a left child 1 and that child's right child 2 gives
            // factors of -2 and +1. Child 1 is first rotated so that 2 becomes the left child, and
            // the right rotation then gives 2 with children 1 and 3.
            if( result.Left.BalanceFactor > 0 )
            {
              result = result.SetLeft( result.Left.RotateLeft() );
            }

            result = result.RotateRight();
          }
          else if( balanceFactor > 1 )
          {
            // This is the mirror case: a right-heavy node whose right child leans left needs a
            // double rotation.
            if( result.Right.BalanceFactor < 0 )
            {
              result = result.SetRight( result.Right.RotateRight() );
            }

            result = result.RotateLeft();
          }
          else
          {
            break;
          }
        }

        return result;
      }

      private static Node Join( Node left, Node right )
      {
        if( left == null )
        {
          return right;
        }

        if( right == null )
        {
          return left;
        }

        // Left is hung under the leftmost path of right, which keeps hash order because every code
        // in left is below every code in right. Each node is rebalanced on the way back up.
        var result = right.SetLeft( Node.Join( left, right.Left ) );

        return result.Balance();
      }

      private Node SetHead( ValueList head ) => this.Head != head ? new Node( head, this.HashCode, this.Left, this.Right ) : this;

      /// <summary>
      /// The right child becomes the subtree root, with this node as its left child taking over
      /// that child's former left subtree. Both nodes are rebuilt, so their heights are recomputed.
      /// </summary>
      private Node RotateLeft() => this.Right.SetLeft( this.SetRight( this.Right.Left ) );

      private Node RotateRight() => this.Left.SetRight( this.SetLeft( this.Left.Right ) );
    }

    /// <summary>
    /// An immutable singly linked list holds the entries whose keys share one hash code. Edits copy
    /// only the entries before the changed one and share the rest.
    /// </summary>
    private sealed class ValueList
    {
      internal ValueList( TKey key, TValue value, ValueList next = null )
      {
        this.Key = key;
        this.Value = value;
        this.Next = next;
      }

      internal TKey Key { get; }

      internal TValue Value { get; }

      internal ValueList Next { get; }

      internal bool Contains( TKey key, IEqualityComparer<TKey> comparer )
        => this.TryGetValue( key, comparer, out var _ );

      internal bool TryGetValue( TKey key, IEqualityComparer<TKey> comparer, out TValue value )
        => ValueList.TryGetValue( this, key, comparer, out value );

      internal ValueList Replace( TKey key, TValue value, IEqualityComparer<TKey> comparer )
      {
        // The key and value passed in replace the stored pair at the same position in the list.
        if( comparer.Equals( key, this.Key ) )
        {
          return new ValueList( key, value, this.Next );
        }

        var newNext = this.Next?.Replace( key, value, comparer );

        // When no later entry matched, the list is returned unchanged. Node.Insert uses this to
        // tell a replacement from a new key.
        return this.Next == newNext
          ? this
          : new ValueList( this.Key, this.Value, newNext );
      }

      internal ValueList Remove( TKey key, IEqualityComparer<TKey> comparer )
      {
        if( comparer.Equals( key, this.Key ) )
        {
          // The tail may be null, which tells Node.Remove that the node has no entries left.
          return this.Next;
        }

        var newNext = this.Next?.Remove( key, comparer );

        return this.Next == newNext
          ? this
          : new ValueList( this.Key, this.Value, newNext );
      }

      private static bool TryGetValue( ValueList heads, TKey key, IEqualityComparer<TKey> comparer, out TValue value )
      {
        // This is a linear scan, so its cost grows with the number of keys sharing one hash code.
        for( ValueList current = heads; current != null; current = current.Next )
        {
          if( comparer.Equals( key, current.Key ) )
          {
            value = current.Value;

            return true;
          }
        }

        value = default;

        return false;
      }
    }

    /// <summary>
    /// Performs an in-order traversal using a stack of nodes still to visit, and yields every entry
    /// of a node's list before moving to the next node.
    /// </summary>
    private sealed class Enumerator : IEnumerator<KeyValuePair<TKey, TValue>>
    {
      private readonly Node m_root;
      private ValueList m_currentValue;
      private bool m_prepared;

      private Stack<Node> m_nextNodes = new Stack<Node>();

      internal Enumerator( Node root )
      {
        this.m_root = root;
      }

      /// <summary>
      /// The finalizer and Dispose both call Clear, where Interlocked.Exchange lets only the first
      /// call take effect.
      /// </summary>
      ~Enumerator() => this.Clear();

      public KeyValuePair<TKey, TValue> Current
      {
        get
        {
          // Before the first MoveNext, and after MoveNext has returned false, there is no current
          // entry, so this throws InvalidOperationException.
          var current = this.m_currentValue ?? throw new InvalidOperationException();

          return new KeyValuePair<TKey, TValue>( current.Key, current.Value );
        }
      }

      object System.Collections.IEnumerator.Current => this.Current;

      public bool MoveNext()
      {
        // After Dispose the stack is null, so this throws ObjectDisposedException.
        var nextNodes = this.m_nextNodes ?? throw new ObjectDisposedException( nameof( Enumerator ) );

        if( !this.m_prepared )
        {
          this.m_prepared = true;
          // The stack is filled on first use with the root's left spine, so the first pop is the
          // node with the smallest hash code.
          ImmutableDictionary<TKey, TValue>.Enumerator.PushNextNodes( nextNodes, this.m_root );
        }

        // The rest of the current node's list is consumed before another node is popped.
        this.m_currentValue = this.m_currentValue?.Next;

        while( this.m_currentValue == null )
        {
          if( nextNodes.Count <= 0 )
          {
            return false;
          }

          var current = nextNodes.Pop();
          // The left spine of the popped node's right subtree is pushed so that larger hash codes
          // follow it. For example, with root 2 and children 1 and 3, the stack starts as 2, 1 and
          // nodes come out as 1, 2, 3.
          ImmutableDictionary<TKey, TValue>.Enumerator.PushNextNodes( nextNodes, current.Right );
          this.m_currentValue = current.Head;
        }

        return true;
      }

      public void Reset()
      {
        // The next MoveNext restarts from the root. After Dispose the stack stays null, so
        // MoveNext still throws.
        this.m_nextNodes?.Clear();
        this.m_currentValue = null;
        this.m_prepared = false;
      }

      public void Dispose()
      {
        this.Clear();
        GC.SuppressFinalize( this );
      }

      private static void PushNextNodes( Stack<Node> nextNodes, Node startAt )
      {
        for( Node current = startAt; current != null; current = current.Left )
        {
          nextNodes.Push( current );
        }
      }

      private void Clear()
      {
        if( System.Threading.Interlocked.Exchange( ref this.m_nextNodes, null ) != null )
        {
          this.m_currentValue = null;
          // With the entry dropped and preparation marked done, Current throws and MoveNext cannot
          // refill the stack.
          this.m_prepared = true;
        }
      }
    }
  }
}
