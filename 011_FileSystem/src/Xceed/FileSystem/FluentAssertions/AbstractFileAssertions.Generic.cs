/*
 * Adds file-only checks on top of the shared item assertions: empty or not by size, and a size
 * property that hands off to the library's numeric assertions. Each check reads Size once from the
 * subject and reports through the current assertion chain. It then returns the derived assertion
 * type so that calls can be chained.
 */
using FluentAssertions;
using FluentAssertions.Execution;
using FluentAssertions.Numeric;

namespace Xceed.FileSystem.FluentAssertions
{
  public class AbstractFileAssertions<TSubject, TAbstractFileAssertions>
    : FileSystemItemAssertions<TSubject, TAbstractFileAssertions>
    where TSubject : AbstractFile
    where TAbstractFileAssertions : AbstractFileAssertions<TSubject, TAbstractFileAssertions>
  {
    public AbstractFileAssertions(
    TSubject subject,
    AssertionChain assertionChain
    )
    : base( subject, assertionChain )
    {
    }

    protected override string Identifier => "AbstractFile";

    [CustomAssertion]
    public AndConstraint<TAbstractFileAssertions> BeEmpty( string because = "", params object[] becauseArgs )
    {
      long size = this.Subject.Size;

      // A size of zero or less counts as empty, so a 1-byte file fails and the message shows 1.
      CurrentAssertionChain
        .ForCondition( size <= 0 )
        .BecauseOf( because, becauseArgs )
        .FailWith( "Expected {context:Size} to be empty{reason}, but it has a size of {0}.", size );

      // The cast to the self type holds because of the generic constraint on
      // TAbstractFileAssertions.
      return new AndConstraint<TAbstractFileAssertions>( (TAbstractFileAssertions)this );
    }

    [CustomAssertion]
    public AndConstraint<TAbstractFileAssertions> NotBeEmpty( string because = "", params object[] becauseArgs )
    {
      long size = this.Subject.Size;

      CurrentAssertionChain
        .ForCondition( size > 0 )
        .BecauseOf( because, becauseArgs )
        .FailWith( "Expected {context:Size} to not be empty{reason}, but it has a size of {0}.", size );

      return new AndConstraint<TAbstractFileAssertions>( (TAbstractFileAssertions)this );
    }

    public NumericAssertions<long> HaveSize
    {
      get
      {
        AssertionChain chain = this.CurrentAssertionChain;

        long size = this.Subject.Size;

        // The postfix is added before the chain is handed over, so numeric failures name the
        // subject's Size rather than the subject itself.
        chain.WithCallerPostfix( ".Size" );

        return new NumericAssertions<long>( size, chain );
      }
    }
  }
}
