/*
 * Produces the end and begin marked-content operators that move a content stream from one nesting
 * of scopes to another. Both scopes are expanded into outermost-first chains, the shared prefix
 * stays open, and only the differing tails are closed and reopened. The operators are yielded
 * lazily, so nothing is computed until the result is enumerated.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal static class MarkedContentScopeWalker
    {
        /// <summary>
        /// Index 0 ends up as the outermost scope; a null scope gives an empty chain.
        /// </summary>
        private static List<MarkedContentScope> BuildScopeChain(MarkedContentScope scope)
        {
            var chain = new List<MarkedContentScope>();
            for (var current = scope; current != null; current = current.Parent)
                chain.Add(current);

            chain.Reverse();
            return chain;
        }

        internal static IEnumerable<PageContentOperator> TransitionToScope(MarkedContentScope currentScope, MarkedContentScope targetScope)
        {
            if (currentScope == targetScope)
                yield break;

            var currentScopeChain = BuildScopeChain(currentScope);
            var targetScopeChain = BuildScopeChain(targetScope);

            // Scopes are compared by reference; e.g. current A>B>C and target A>D give a common
            // depth of 1, so two end operators close C and B, then D is begun.
            int commonDepth = 0;
            while (commonDepth < currentScopeChain.Count
                && commonDepth < targetScopeChain.Count
                && currentScopeChain[commonDepth] == targetScopeChain[commonDepth])
            {
                ++commonDepth;
            }

            for (int i = currentScopeChain.Count - 1; i >= commonDepth; --i)
                yield return EndMarkedContentOperator.Instance;

            // Each reopened scope keeps its original form: a reference by property list name, an
            // inline dictionary, or a bare tag.
            for (int i = commonDepth; i < targetScopeChain.Count; ++i)
            {
                MarkedContentScope scopeToOpen = targetScopeChain[i];
                if (scopeToOpen.PropertyListName != null)
                    yield return new BeginPropertiesMarkedContentOperator(scopeToOpen.Name, new NameToken(scopeToOpen.PropertyListName));
                else if (!scopeToOpen.Properties.IsNull)
                    yield return new BeginPropertiesMarkedContentOperator(scopeToOpen.Name, scopeToOpen.Properties.Entries);
                else
                    yield return new BeginMarkedContentOperator(scopeToOpen.Name);
            }
        }
    }
}
