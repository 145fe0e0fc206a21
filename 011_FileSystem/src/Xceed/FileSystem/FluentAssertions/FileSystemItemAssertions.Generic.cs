/*
 * Defines the assertions shared by every file system item: existence, name and full name, direct
 * or indirect parent folder, support for each timestamp and for attributes, and equivalence to
 * another item. Each method reads what it needs from the subject, sets the reason and condition on
 * the current assertion chain and fails with a message. The constraint methods return the self
 * type so calls can be chained, and the parent and support checks also expose the value they found
 * through Which. The static constructor registers the item formatter, so items in failure messages
 * are described rather than printed as default text.
 */
using System;
using System.IO;
using FluentAssertions;
using FluentAssertions.Execution;
using FluentAssertions.Primitives;

namespace Xceed.FileSystem.FluentAssertions
{
  /// <summary>
  /// The self-type parameter lets every chained call return the most derived assertion class.
  /// </summary>
  public class FileSystemItemAssertions<TSubject, TFileSystemItemAssertions>
    : ReferenceTypeAssertions<TSubject, TFileSystemItemAssertions>
    where TSubject : FileSystemItem
    where TFileSystemItemAssertions : FileSystemItemAssertions<TSubject, TFileSystemItemAssertions>
  {
    /// <summary>
    /// Runs once for each closed generic type, before its first instance is built, so item
    /// descriptions are in place for the first failure message.
    /// </summary>
    static FileSystemItemAssertions()
    {
      FileSystemItemValueFormatter.Register();
    }

    public FileSystemItemAssertions(
    TSubject subject,
    AssertionChain assertionChain
    )
    : base( subject, assertionChain )
    {
    }

    protected override string Identifier => "FileSystemItem";

    public StringAssertions HaveName
    {
      get
      {
        AssertionChain chain = this.CurrentAssertionChain;

        string name = this.Subject.Name;

        // The postfix is set before the string assertions take the chain, so their failures name
        // the subject's Name.
        chain.WithCallerPostfix( ".Name" );

        return new StringAssertions( name, chain );
      }
    }

    public StringAssertions HaveFullName
    {
      get
      {
        AssertionChain chain = this.CurrentAssertionChain;

        string fullName = this.Subject.FullName;

        chain.WithCallerPostfix( ".FullName" );

        return new StringAssertions( fullName, chain );
      }
    }

    [CustomAssertion]
    public AndConstraint<TFileSystemItemAssertions> Exist( string because = "", params object[] becauseArgs )
    {
      var item = this.Subject;
      var currentAssertionChain = this.CurrentAssertionChain;

      // The failure message formats the item through the registered formatter, which states
      // whether it exists and gives its full name.
      currentAssertionChain
      .ForCondition( item.Exists )
      .BecauseOf( because, becauseArgs )
      .FailWith( "Expected {context:Name} to exist{reason}, but {0} does not.", item );

      return new AndConstraint<TFileSystemItemAssertions>( (TFileSystemItemAssertions)this );
    }

    [CustomAssertion]
    public AndConstraint<TFileSystemItemAssertions> NotExist( string because = "", params object[] becauseArgs )
    {
      var item = this.Subject;
      var currentAssertionChain = this.CurrentAssertionChain;

      currentAssertionChain
      .ForCondition( !item.Exists )
      .BecauseOf( because, becauseArgs )
      .FailWith( "Expected {context:Name} to not exist{reason}, but {0} does.", item );

      return new AndConstraint<TFileSystemItemAssertions>( (TFileSystemItemAssertions)this );
    }

    /// <summary>
    /// Walks up from the subject's parent until a folder IsSameAs the expected one or the root is
    /// passed; a null folder instead requires the subject to be a root item.
    /// </summary>
    public AndWhichConstraint<TFileSystemItemAssertions, AbstractFolder> BeChildOf( AbstractFolder folder, string because = "", params object[] becauseArgs )
    {
      var item = this.Subject;
      var chain = this.CurrentAssertionChain;

      var parentFolder = item.ParentFolder;

      // The reason is set before either branch, so the {reason} placeholder in the failure message
      // is filled.
      chain.BecauseOf( because, becauseArgs );

      if( folder != null )
      {
        // Example: for an item in /a/b with folder /a, the walk starts at b, finds no match, moves
        // to /a and stops; with folder /c it runs past the root and ends at null.
        while( parentFolder != null )
        {
          if( parentFolder.IsSameAs( folder ) )
          {
            break;
          }

          parentFolder = parentFolder.ParentFolder;
        }

        // parentFolder is non-null only when the loop broke on a match, so it alone decides
        // success.
        chain.ForCondition( parentFolder != null );
        chain.FailWith( "Expected {context:ParentFolder} to be a direct or indirect child of {0}{reason}, but it is not.", folder );
      }
      else
      {
        // With folder null, this passes only when the item has no parent at all.
        chain.ForCondition( parentFolder == folder );
        chain.FailWith( "Expected {context:ParentFolder} to be a root folder{reason}, but it is a child of {0}.", parentFolder );
      }

      // Which is the matched ancestor (null if none matched) when a folder is given, or the item's
      // actual parent when folder is null.
      return new AndWhichConstraint<TFileSystemItemAssertions, AbstractFolder>( (TFileSystemItemAssertions)this, parentFolder, chain );
    }

    /// <summary>
    /// Unlike BeChildOf, only the immediate parent is compared; a null folder again means the item
    /// must be a root.
    /// </summary>
    public AndWhichConstraint<TFileSystemItemAssertions, AbstractFolder> BeDirectChildOf( AbstractFolder folder, string because = "", params object[] becauseArgs )
    {
      var item = this.Subject;
      var chain = this.CurrentAssertionChain;

      var parentFolder = item.ParentFolder;

      chain.BecauseOf( because, becauseArgs );

      if( folder != null )
      {
        // The null test comes first, so a root item fails the check instead of calling IsSameAs on
        // null.
        chain.ForCondition( parentFolder != null && parentFolder.IsSameAs( folder ) );
        chain.FailWith( "Expected {context:ParentFolder} to be a child of {0}{reason}, but it is a child of {1}.", folder, parentFolder );
      }
      else
      {
        chain.ForCondition( parentFolder == folder );
        chain.FailWith( "Expected {context:ParentFolder} to be a root folder{reason}, but it is a child of {0}.", parentFolder );
      }

      // Which is the immediate parent, whether or not it matched.
      return new AndWhichConstraint<TFileSystemItemAssertions, AbstractFolder>( (TFileSystemItemAssertions)this, parentFolder, chain );
    }

    /// <summary>
    /// Fails when the item reports no last write time; otherwise Which gives that value, and the
    /// postfix names it in failures of later Which assertions.
    /// </summary>
    public AndWhichConstraint<TFileSystemItemAssertions, DateTime> SupportLastWriteDateTime( string because = "", params object[] becauseArgs )
    {
      var item = this.Subject;
      var chain = this.CurrentAssertionChain;

      var supportLastWriteDateTime = item.HasLastWriteDateTime;

      chain.BecauseOf( because, becauseArgs );
      chain.ForCondition( supportLastWriteDateTime );
      chain.FailWith( "Expected {context} to support the LastWriteDateTime property, but it is does not." );

      return new AndWhichConstraint<TFileSystemItemAssertions, DateTime>( (TFileSystemItemAssertions)this, item.LastWriteDateTime, chain, ".LastWriteDateTime" );
    }

    /// <summary>
    /// Same pattern as SupportLastWriteDateTime, applied to the last access time.
    /// </summary>
    public AndWhichConstraint<TFileSystemItemAssertions, DateTime> SupportLastAccessDateTime( string because = "", params object[] becauseArgs )
    {
      var item = this.Subject;
      var chain = this.CurrentAssertionChain;

      var supportLastAccessDateTime = item.HasLastAccessDateTime;

      chain.BecauseOf( because, becauseArgs );
      chain.ForCondition( supportLastAccessDateTime );
      chain.FailWith( "Expected {context} to support the LastAccessDateTime property, but it is does not." );

      return new AndWhichConstraint<TFileSystemItemAssertions, DateTime>( (TFileSystemItemAssertions)this, item.LastAccessDateTime, chain, ".LastAccessDateTime" );
    }

    /// <summary>
    /// Same pattern as SupportLastWriteDateTime, applied to the creation time.
    /// </summary>
    public AndWhichConstraint<TFileSystemItemAssertions, DateTime> SupportCreationDateTime( string because = "", params object[] becauseArgs )
    {
      var item = this.Subject;
      var chain = this.CurrentAssertionChain;

      var supportCreationDateTime = item.HasCreationDateTime;

      chain.BecauseOf( because, becauseArgs );
      chain.ForCondition( supportCreationDateTime );
      chain.FailWith( "Expected {context} to support the CreationDateTime property, but it is does not." );

      return new AndWhichConstraint<TFileSystemItemAssertions, DateTime>( (TFileSystemItemAssertions)this, item.CreationDateTime, chain, ".CreationDateTime" );
    }

    /// <summary>
    /// Same pattern as the timestamp checks; Which gives the item's System.IO FileAttributes.
    /// </summary>
    public AndWhichConstraint<TFileSystemItemAssertions, FileAttributes> SupportAttributes( string because = "", params object[] becauseArgs )
    {
      var item = this.Subject;
      var chain = this.CurrentAssertionChain;

      var supportAttributes = item.HasAttributes;

      chain.BecauseOf( because, becauseArgs );
      chain.ForCondition( supportAttributes );
      chain.FailWith( "Expected {context} to support the Attributes property, but it is does not." );

      return new AndWhichConstraint<TFileSystemItemAssertions, FileAttributes>( (TFileSystemItemAssertions)this, item.Attributes, chain, ".Attributes" );
    }

    /// <summary>
    /// Equivalence means the library's IsSameAs on the two items, not reference equality; a null
    /// expected item fails through Guard first.
    /// </summary>
    [CustomAssertion]
    public AndConstraint<TFileSystemItemAssertions> BeEquivalentTo( FileSystemItem expectedItem, string because = "", params object[] becauseArgs )
    {
      var item = this.Subject;
      var chain = this.CurrentAssertionChain;

      // The returned chain is continued with Then, so when expectedItem is null the equivalence
      // failure is not reported on top of the null failure.
      chain = Guard.FailIfNull( expectedItem == null, expectedItem, nameof( expectedItem ), chain, because, becauseArgs );

      var isEquivalent = item.IsSameAs( expectedItem );

      chain.ForCondition( isEquivalent );
      // The subject is passed as {1}, so the message shows the descriptions of both items.
      chain.FailWith( "Expected {context} to be equivalent to {0}{reason}, but it is {1}.", expectedItem, item );

      return new AndConstraint<TFileSystemItemAssertions>( (TFileSystemItemAssertions)this );
    }

    /// <summary>
    /// Mirror of BeEquivalentTo: passes only when IsSameAs returns false.
    /// </summary>
    [CustomAssertion]
    public AndConstraint<TFileSystemItemAssertions> NotBeEquivalentTo( FileSystemItem expectedItem, string because = "", params object[] becauseArgs )
    {
      var item = this.Subject;
      var chain = this.CurrentAssertionChain;

      chain = Guard.FailIfNull( expectedItem == null, expectedItem, nameof( expectedItem ), chain, because, becauseArgs );

      var isEquivalent = item.IsSameAs( expectedItem );

      chain.ForCondition( !isEquivalent );
      chain.FailWith( "Expected {context} to not be equivalent to {0}{reason}, but it is.", expectedItem );

      return new AndConstraint<TFileSystemItemAssertions>( (TFileSystemItemAssertions)this );
    }
  }
}
