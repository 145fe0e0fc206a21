/*
 * Lets an assertion fail early when a required argument is null, and continues the chain with
 * Then.
 */
using FluentAssertions;
using FluentAssertions.Execution;

namespace Xceed.FileSystem.FluentAssertions
{
  internal static class Guard
  {
    public static AssertionChain FailIfNull( bool isNull, object subject, string name, AssertionChain chain, string because, params object[] becauseArgs )
    {
      chain = chain.ForCondition( !isNull );

      chain = chain
        .BecauseOf( because, becauseArgs )
        .FailWith( "Can't assert a {0} " + name, subject ).Then;

      return chain;
    }
  }
}
