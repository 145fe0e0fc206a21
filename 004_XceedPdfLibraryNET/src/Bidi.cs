/*
 * Converts text from logical to visual order for bidirectional display and replaces Arabic letters
 * with their joined presentation forms. Reordering splits the Form C normalized text into text
 * elements and folds bracketed Latin islands into single elements. It then picks a base direction,
 * types and resolves each element, groups equal types into runs, and reverses right-to-left runs
 * and, for a right-to-left base, the run sequence. Shaping reads the shared static letter table,
 * either directly in logical order or on reordered text, where FinalizeArabicCharacters places it
 * between two reorder passes. GetStyledVisualOrder yields an index permutation instead of a
 * string.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
    internal static class Bidi
    {
        private enum RunTypeExtract
        {
            Rtl,
            Digit,
            Latin,
            Whitespace,
            Other
        }

        /// <summary>
        /// Direction class of a cluster; Neutral is only transient, since ResolveNeutrals replaces
        /// every Neutral with Ltr or Rtl.
        /// </summary>
        private enum RunType
        {
            Neutral = 0,
            Ltr = 1,
            Rtl = 2
        }

        /// <summary>
        /// Initial means the letter joins only the letter after it logically, Final only the one
        /// before, Medial both.
        /// </summary>
        private enum Form
        {
            Isolated,
            Final,
            Initial,
            Medial
        }

        /// <summary>
        /// The four presentation forms of one base letter; '\0' marks a form the letter lacks,
        /// which is how the join checks find letters that never connect forward.
        /// </summary>
        private struct ArabicForms
        {
            public char Isolated;
            public char Final;
            public char Initial;
            public char Medial;

            public ArabicForms(char isolated, char final, char initial, char medial)
            {
                this.Isolated = isolated;
                this.Final = final;
                this.Initial = initial;
                this.Medial = medial;
            }
        }

        /// <summary>
        /// A maximal stretch of consecutive clusters sharing one resolved type; its list is
        /// reversed in place for Rtl runs and reordered by the terminator fixes.
        /// </summary>
        private sealed class Run
        {
            public RunType Type;
            public List<string> Clusters;
        }

        /// <summary>
        /// Keyed by base letter; letters such as alef, dal, reh and waw have only isolated and
        /// final forms, so they accept a join from the previous letter but break the chain to the
        /// next, and hamza has only an isolated form.
        /// </summary>
        private static readonly Dictionary<char, ArabicForms> Map = new Dictionary<char, ArabicForms>
        {
            { 'ء', new ArabicForms('ﺀ', '\0', '\0', '\0') },
            { 'آ', new ArabicForms('ﺁ', 'ﺂ', '\0', '\0') },
            { 'أ', new ArabicForms('ﺃ', 'ﺄ', '\0', '\0') },
            { 'ؤ', new ArabicForms('ﺅ', 'ﺆ', '\0', '\0') },
            { 'إ', new ArabicForms('ﺇ', 'ﺈ', '\0', '\0') },
            { 'ئ', new ArabicForms('ﺉ', 'ﺊ', 'ﺋ', 'ﺌ') },
            { 'ا', new ArabicForms('ﺍ', 'ﺎ', '\0', '\0') },
            { 'ب', new ArabicForms('ﺏ', 'ﺐ', 'ﺑ', 'ﺒ') },
            { 'ة', new ArabicForms('ﺓ', 'ﺔ', '\0', '\0') },
            { 'ت', new ArabicForms('ﺕ', 'ﺖ', 'ﺗ', 'ﺘ') },
            { 'ث', new ArabicForms('ﺙ', 'ﺚ', 'ﺛ', 'ﺜ') },
            { 'ج', new ArabicForms('ﺝ', 'ﺞ', 'ﺟ', 'ﺠ') },
            { 'ح', new ArabicForms('ﺡ', 'ﺢ', 'ﺣ', 'ﺤ') },
            { 'خ', new ArabicForms('ﺥ', 'ﺦ', 'ﺧ', 'ﺨ') },
            { 'د', new ArabicForms('ﺩ', 'ﺪ', '\0', '\0') },
            { 'ذ', new ArabicForms('ﺫ', 'ﺬ', '\0', '\0') },
            { 'ر', new ArabicForms('ﺭ', 'ﺮ', '\0', '\0') },
            { 'ز', new ArabicForms('ﺯ', 'ﺰ', '\0', '\0') },
            { 'س', new ArabicForms('ﺱ', 'ﺲ', 'ﺳ', 'ﺴ') },
            { 'ش', new ArabicForms('ﺵ', 'ﺶ', 'ﺷ', 'ﺸ') },
            { 'ص', new ArabicForms('ﺹ', 'ﺺ', 'ﺻ', 'ﺼ') },
            { 'ض', new ArabicForms('ﺽ', 'ﺾ', 'ﺿ', 'ﻀ') },
            { 'ط', new ArabicForms('ﻁ', 'ﻂ', 'ﻃ', 'ﻄ') },
            { 'ظ', new ArabicForms('ﻅ', 'ﻆ', 'ﻇ', 'ﻈ') },
            { 'ع', new ArabicForms('ﻉ', 'ﻊ', 'ﻋ', 'ﻌ') },
            { 'غ', new ArabicForms('ﻍ', 'ﻎ', 'ﻏ', 'ﻐ') },
            { 'ف', new ArabicForms('ﻑ', 'ﻒ', 'ﻓ', 'ﻔ') },
            { 'ق', new ArabicForms('ﻕ', 'ﻖ', 'ﻗ', 'ﻘ') },
            { 'ك', new ArabicForms('ﻙ', 'ﻚ', 'ﻛ', 'ﻜ') },
            { 'ل', new ArabicForms('ﻝ', 'ﻞ', 'ﻟ', 'ﻠ') },
            { 'م', new ArabicForms('ﻡ', 'ﻢ', 'ﻣ', 'ﻤ') },
            { 'ن', new ArabicForms('ﻥ', 'ﻦ', 'ﻧ', 'ﻨ') },
            { 'ه', new ArabicForms('ﻩ', 'ﻪ', 'ﻫ', 'ﻬ') },
            { 'و', new ArabicForms('ﻭ', 'ﻮ', '\0', '\0') },
            { 'ى', new ArabicForms('ﻯ', 'ﻰ', '\0', '\0') },
            { 'ي', new ArabicForms('ﻱ', 'ﻲ', 'ﻳ', 'ﻴ') }
        };

        /// <summary>
        /// True if any char falls in the Hebrew or Arabic ranges of IsRtlChar; Enumerable.Any
        /// throws on null text.
        /// </summary>
        internal static bool HasRtlCharacters(this string text)
        {
            return text.Any(c => IsRtlChar(c));
        }

        internal static bool HasArabicCharacters(string text)
        {
            return text.Any(c => IsArabicLetter(c));
        }

        /// <summary>
        /// Null or empty input comes back as is, otherwise the result is built from the Form C
        /// normalized string; isRendering only picks which terminator fix runs for a right-to-left
        /// base.
        /// </summary>
        internal static string LogicalToVisualCore(string input, bool isRendering = false)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            input = input.Normalize(NormalizationForm.FormC);

            var clusters = GetTextElements(input);
            // A merged island starts with its bracket, so it is typed Neutral, takes its direction
            // from its neighbours, and keeps its inner order because a single cluster is never
            // reversed internally, so "(A4)" inside Arabic text stays readable.
            clusters = MergeParenthesizedLatinIslands(clusters);

            if (clusters.Count == 0)
                return input;

            // Base direction is a majority vote of first chars: more RTL clusters than
            // Latin-letter or digit clusters gives Rtl, a tie gives Ltr. Arabic-Indic digits lie
            // in the Arabic block and also pass char.IsDigit, so they add to both counts.
            int rtlC = clusters.Count(c => IsRtlChar(c[0]));
            int ltrC = clusters.Count(c => IsLatinLetter(c[0]) || char.IsDigit(c[0]));
            RunType baseDir = (rtlC > ltrC) ? RunType.Rtl : RunType.Ltr;

            // A left-to-right string with no RTL char needs no reordering and is returned
            // normalized.
            if (baseDir != RunType.Rtl && !clusters.Any(c => IsRtlChar(c[0])))
                return input;

            var types = clusters.Select(GetClusterType).ToArray();
            // Neutrals are resolved in place from the nearest strong neighbours;
            // GetStyledVisualOrder runs the same two steps in the opposite order.
            ResolveNeutrals(types, baseDir);
            ForceNumericPunctuationToLtr(clusters, types);

            var runs = BuildRuns(clusters, types);

            // Only RTL runs reverse their clusters; numbers and Latin words keep reading order
            // inside their runs.
            foreach (var r in runs)
                if (r.Type == RunType.Rtl)
                    r.Clusters.Reverse();

            // The string is emitted left to right, so for a right-to-left paragraph the first
            // logical run must come last. Example: logical "سلام 15." has 4 RTL and 2 digit
            // clusters, the space between Rtl and Ltr resolves to Rtl, runs become ["سلام
            // "]["15."], and after reversal ["15."][" مالس"].
            if (baseDir == RunType.Rtl)
            {
                runs.Reverse();
                if (isRendering)
                    FixNumberTerminatorsInRuns(runs);
                else
                    FixLeadingTerminatorsInLtrRuns(runs);
            }

            var sb = new StringBuilder(input.Length);
            foreach (var r in runs)
                foreach (var c in r.Clusters)
                    sb.Append(c);
            return sb.ToString();
        }

        internal static string LogicalToVisualForExtraction(string input)
        {
            return LogicalToVisualCore(input, false);
        }

        internal static string LogicalToVisualForRendering(string input)
        {
            input = input.Trim('\r');
            return LogicalToVisualCore(input, true);
        }

        /// <summary>
        /// Reorders, shapes on the visual order, then reorders again. For purely Arabic text every
        /// cluster, including spaces and the shaped forms, resolves to Rtl and forms one run, so
        /// the two reversals cancel and the shaped letters come out in logical order.
        /// </summary>
        internal static string FinalizeArabicCharacters(string text)
        {
            if (HasArabicCharacters(text))
            {
                text = LogicalToVisualForRendering(text);
                text = ConnectArabicCharacters(text);
                text = LogicalToVisualForRendering(text);
            }
            return text;
        }

        /// <summary>
        /// Shapes without reordering: each element's first char is looked up, its neighbours are
        /// the first chars of the adjacent elements, and only that char is replaced, so combining
        /// marks stay in place. Any neighbour not in the table breaks the join. Example: "با" gives
        /// beh Initial and alef Final, while "اب" leaves both isolated because alef has no initial
        /// form.
        /// </summary>
        internal static string ShapeArabicInLogicalOrder(string text)
        {
            if (!HasArabicCharacters(text))
                return text;

            // Start offsets of each text element, so combining marks between two letters never
            // count as a neighbour.
            int[] indices = StringInfo.ParseCombiningCharacters(text);
            char[] shaped = text.ToCharArray();

            for (int i = 0; i < indices.Length; i++)
            {
                char current = text[indices[i]];

                if (!Map.ContainsKey(current))
                    continue;

                char previous = i > 0 ? text[indices[i - 1]] : '\0';
                char next = i + 1 < indices.Length ? text[indices[i + 1]] : '\0';

                bool joinsPrevious = i > 0 && CanJoinLogicalPair(previous, current);
                bool joinsNext = i + 1 < indices.Length && CanJoinLogicalPair(current, next);

                Form form = joinsPrevious ? (joinsNext ? Form.Medial : Form.Final)
                                          : (joinsNext ? Form.Initial : Form.Isolated);

                if (TryGetShapedChar(current, form, out char shapedChar))
                    shaped[indices[i]] = shapedChar;
            }

            return new string(shaped);
        }

        /// <summary>
        /// Only the first letter decides; digits, spaces and punctuation are skipped, and text with
        /// no letter counts as left to right.
        /// </summary>
        internal static bool IsStyledParagraphRtl(string text)
        {
            foreach (var c in text)
            {
                if (char.IsLetter(c))
                    return IsRtlChar(c);
            }
            return false;
        }

        /// <summary>
        /// Position k of the result holds the index of the cluster drawn k-th from the left. Every
        /// cluster must be non-empty, since its first char is read.
        /// </summary>
        internal static int[] GetStyledVisualOrder(List<string> clusters, bool rtlBase)
        {
            if (clusters == null)
                throw new System.ArgumentNullException("clusters");

            var baseDir = rtlBase ? RunType.Rtl : RunType.Ltr;

            // Unlike GetClusterType, any letter outside the RTL ranges counts as Ltr here, not
            // just ASCII, and digits are tested before the RTL check.
            var types = clusters.Select(delegate (string cluster)
            {
                char c = cluster[0];

                if (char.IsDigit(c))
                    return RunType.Ltr;

                if (char.IsLetter(c))
                    return IsRtlChar(c) ? RunType.Rtl : RunType.Ltr;

                return RunType.Neutral;
            }).ToArray();

            // Runs before ResolveNeutrals, while punctuation next to a digit is still Neutral, so
            // "3.5" in Arabic text stays one LTR run instead of splitting at the dot.
            ForceNumericPunctuationToLtr(clusters, types);
            ResolveNeutrals(types, baseDir);

            // Starts from the base-direction order: identity for LTR, fully reversed for RTL.
            var order = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Range(0, clusters.Count));

            if (rtlBase)
                System.Array.Reverse(order);

            int runStart = 0;
            while (runStart < types.Length)
            {
                int runEnd = runStart + 1;
                while (runEnd < types.Length && types[runEnd] == types[runStart])
                    runEnd++;

                // Runs opposite to the base were reversed by the step above and are flipped back.
                // In the reversed array a logical run [runStart, runEnd) starts at position
                // order.Length - runEnd. Example: 5 clusters, RTL base, LTR run at 1..2:
                // [4,3,2,1,0] becomes [4,3,1,2,0].
                if ((types[runStart] == RunType.Rtl) != rtlBase)
                {
                    int start = rtlBase ? (order.Length - runEnd) : runStart;
                    int count = runEnd - runStart;
                    System.Array.Reverse(order, start, count);
                }

                runStart = runEnd;
            }

            return order;
        }

        /// <summary>
        /// Reads the text as visual order, as FinalizeArabicCharacters passes it, so a letter's
        /// left neighbour is the one that follows it logically: joining only left gives Initial,
        /// only right gives Final. Presentation forms are not table keys, so already shaped letters
        /// pass through unchanged and break joins like any non-Arabic cluster.
        /// </summary>
        internal static string ConnectArabicCharacters(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var clusters = GetTextElements(text);
            if (clusters.Count == 0)
                return text;

            var baseChars = new char[clusters.Count];
            var isArabicBase = new bool[clusters.Count];

            for (int i = 0; i < clusters.Count; i++)
            {
                char c = clusters[i][0];
                isArabicBase[i] = IsArabicLetter(c) && Map.ContainsKey(c);
                baseChars[i] = c;
            }

            var sb = new StringBuilder(text.Length);

            for (int i = 0; i < clusters.Count; i++)
            {
                string original = clusters[i];

                if (!isArabicBase[i])
                {
                    sb.Append(original);
                    continue;
                }

                // The left cluster must accept a join (final or medial form) and this letter must
                // reach forward (initial or medial form).
                bool joinLeft =
                    i > 0 && isArabicBase[i - 1] &&
                    CanJoinToLeft(i - 1, clusters.Count, isArabicBase, baseChars) &&
                    CanJoinToRight(i, clusters.Count, isArabicBase, baseChars);

                // Mirror of the check above. Example: visual "اب" (logical beh then alef): alef
                // joins right and becomes Final, beh joins left and becomes Initial.
                bool joinRight =
                    i + 1 < clusters.Count && isArabicBase[i + 1] &&
                    CanJoinToLeft(i, clusters.Count, isArabicBase, baseChars) &&
                    CanJoinToRight(i + 1, clusters.Count, isArabicBase, baseChars);

                Form form = joinLeft
                    ? (joinRight ? Form.Medial : Form.Initial)
                    : (joinRight ? Form.Final : Form.Isolated);

                if (TryGetShapedChar(baseChars[i], form, out char shaped) && shaped != '\0')
                {
                    sb.Append(shaped);
                    // Keeps any marks that followed the base letter inside the same cluster.
                    if (original.Length > 1)
                        sb.Append(original, 1, original.Length - 1);
                }
                else
                {
                    sb.Append(original);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Example: "(A4)" or "[x_1]" becomes one cluster; "( A4)", "()", "(A4]" and an island with
        /// no closing bracket before the end stay separate.
        /// </summary>
        private static List<string> MergeParenthesizedLatinIslands(List<string> clusters)
        {
            if (clusters == null || clusters.Count == 0)
                return clusters;

            var merged = new List<string>(clusters.Count);

            int i = 0;
            while (i < clusters.Count)
            {
                string c = clusters[i];

                if (c.Length == 1 && IsOpenBracket(c[0]))
                {
                    char close = MatchingCloseBracket(c[0]);

                    int j = i + 1;
                    if (j < clusters.Count)
                    {
                        bool hasLatinDigit = false;
                        bool allowed = true;

                        while (j < clusters.Count)
                        {
                            string s = clusters[j];

                            if (s.Length == 1 && s[0] == close)
                                break;

                            if (IsWhitespaceCluster(s))
                            {
                                allowed = false;
                                break;
                            }

                            if (!IsLatinOrDigitCluster(s) && !IsAllowedMarkerCluster(s))
                            {
                                allowed = false;
                                break;
                            }

                            hasLatinDigit = true;
                            j++;
                        }

                        // Leaving the loop by reaching the end sets j to Count, which fails this
                        // test and keeps the clusters apart.
                        if (allowed && hasLatinDigit && j < clusters.Count && clusters[j].Length == 1 && clusters[j][0] == close)
                        {
                            var sb = new StringBuilder();
                            for (int k = i; k <= j; k++)
                                sb.Append(clusters[k]);

                            merged.Add(sb.ToString());
                            i = j + 1;
                            continue;
                        }
                    }
                }

                merged.Add(clusters[i]);
                i++;
            }

            return merged;
        }

        private static bool IsLatinOrDigitCluster(string cluster)
        {
            char ch = cluster[0];
            return char.IsDigit(ch) || IsLatinLetter(ch);
        }

        private static bool IsOpenBracket(char c) => c == '(' || c == '[' || c == '{';

        /// <summary>
        /// Returns '\0' for any other char; the only caller passes chars accepted by IsOpenBracket.
        /// </summary>
        private static char MatchingCloseBracket(char open)
        {
            if (open == '(') return ')';
            if (open == '[') return ']';
            if (open == '{') return '}';
            return '\0';
        }
        private static bool IsAllowedMarkerCluster(string cluster)
        {
            if (string.IsNullOrEmpty(cluster))
                return false;

            if (cluster.Length != 1)
                return false;

            char ch = cluster[0];

            return ch == '.' || ch == '-' || ch == '_' || ch == '+';
        }
        private static bool IsWhitespaceCluster(string cluster)
            => !string.IsNullOrEmpty(cluster) && char.IsWhiteSpace(cluster[0]);

        /// <summary>
        /// True when the letter at idx can be joined from the letter after it logically, i.e. it
        /// has a final or medial form.
        /// </summary>
        private static bool CanJoinToLeft(int idx, int count, bool[] isArabicBase, char[] baseChars)
        {
            if (idx < 0 || idx >= count || !isArabicBase[idx])
                return false;

            if (!Map.TryGetValue(baseChars[idx], out var forms))
                return false;

            return forms.Final != '\0' || forms.Medial != '\0';
        }

        /// <summary>
        /// True when the letter at idx can connect to the letter logically after it; alef, waw and
        /// the other letters without initial or medial forms return false.
        /// </summary>
        private static bool CanJoinToRight(int idx, int count, bool[] isArabicBase, char[] baseChars)
        {
            if (idx < 0 || idx >= count || !isArabicBase[idx])
                return false;

            if (!Map.TryGetValue(baseChars[idx], out var forms))
                return false;

            return forms.Initial != '\0' || forms.Medial != '\0';
        }

        /// <summary>
        /// A missing contextual form falls back to the isolated one, so a non-joining letter asked
        /// for Medial still yields a glyph; false when the letter is not a key or the chosen form
        /// is '\0'.
        /// </summary>
        private static bool TryGetShapedChar(char baseChar, Form form, out char shaped)
        {
            shaped = '\0';

            if (!Map.TryGetValue(baseChar, out var forms))
                return false;

            switch (form)
            {
                case Form.Isolated: shaped = forms.Isolated; break;
                case Form.Final: shaped = forms.Final != '\0' ? forms.Final : forms.Isolated; break;
                case Form.Initial: shaped = forms.Initial != '\0' ? forms.Initial : forms.Isolated; break;
                case Form.Medial: shaped = forms.Medial != '\0' ? forms.Medial : forms.Isolated; break;
                default: shaped = forms.Isolated; break;
            }

            return shaped != '\0';
        }

        /// <summary>
        /// Each element is a base char with its combining marks or a surrogate pair, which is why
        /// callers inspect only element [0].
        /// </summary>
        private static List<string> GetTextElements(string s)
        {
            var result = new List<string>();
            var it = StringInfo.GetTextElementEnumerator(s);
            while (it.MoveNext())
                result.Add(it.GetTextElement());
            return result;
        }

        /// <summary>
        /// Hebrew, Hebrew presentation forms and the Arabic ranges; other right-to-left scripts
        /// such as Syriac or Thaana are not treated as RTL.
        /// </summary>
        private static bool IsRtlChar(char c)
        {
            if ((c >= 0x0590 && c <= 0x05FF) ||
                (c >= 0xFB1D && c <= 0xFB4F) ||
                IsArabicLetter(c))
                return true;

            return false;
        }

        /// <summary>
        /// Arabic, Arabic Supplement, Arabic Extended-A and both Arabic presentation form blocks;
        /// Arabic-Indic digits and Arabic punctuation in U+0600–06FF match as well.
        /// </summary>
        private static bool IsArabicLetter(char c)
        {
            if ((c >= 0x0600 && c <= 0x06FF) ||
                (c >= 0x0750 && c <= 0x077F) ||
                (c >= 0x08A0 && c <= 0x08FF) ||
                (c >= 0xFB50 && c <= 0xFDFF) ||
                (c >= 0xFE70 && c <= 0xFEFF))
                return true;

            return false;
        }

        /// <summary>
        /// ASCII letters only; accented Latin letters are typed Neutral by GetClusterType.
        /// </summary>
        private static bool IsLatinLetter(char c) =>
            (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');

        /// <summary>
        /// '.' is also a sentence terminator, so a number's trailing dot can be moved by the
        /// terminator fixes.
        /// </summary>
        private static bool IsNumberPunctuation(char c) =>
            c == '.' || c == ',' || c == ':' || c == ';' || c == '/' || c == '\\';

        private static bool IsSentenceTerminator(char c)
            => c == '.' || c == '!' || c == '?' || c == '…';

        /// <summary>
        /// Only the first char decides, and digits, including Arabic-Indic digits, count as Ltr so
        /// a number keeps its reading order.
        /// </summary>
        private static RunType GetClusterType(string cluster)
        {
            char c = cluster[0];

            if (IsRtlChar(c) && !char.IsDigit(c))
                return RunType.Rtl;

            if (char.IsDigit(c) || IsLatinLetter(c))
                return RunType.Ltr;

            return RunType.Neutral;
        }

        /// <summary>
        /// Each neutral takes the direction its nearest strong neighbours share, the base direction
        /// when they differ or both are missing, or the one side present. Types are updated during
        /// the left-to-right scan, so resolved neutrals become strong left neighbours. Example:
        /// base Rtl, [Ltr, N, N, Rtl]: the first N sees different sides and becomes Rtl, so the
        /// second sees Rtl on both sides.
        /// </summary>
        private static void ResolveNeutrals(RunType[] types, RunType baseDir)
        {
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i] != RunType.Neutral)
                    continue;

                RunType? left = FindStrongLeft(types, i);
                RunType? right = FindStrongRight(types, i);

                if (left != null && right != null)
                    types[i] = left == right ? left.Value : baseDir;
                else if (left != null)
                    types[i] = left.Value;
                else if (right != null)
                    types[i] = right.Value;
                else
                    types[i] = baseDir;
            }
        }

        private static RunType? FindStrongLeft(RunType[] types, int i)
        {
            for (int j = i - 1; j >= 0; j--)
                if (types[j] == RunType.Rtl || types[j] == RunType.Ltr)
                    return types[j];
            return null;
        }

        private static RunType? FindStrongRight(RunType[] types, int i)
        {
            for (int j = i + 1; j < types.Length; j++)
                if (types[j] == RunType.Rtl || types[j] == RunType.Ltr)
                    return types[j];
            return null;
        }

        /// <summary>
        /// Touches only clusters still Neutral: number punctuation with a digit directly before or
        /// after becomes Ltr, so "12,5" or "10:30" stays one left-to-right run.
        /// </summary>
        private static void ForceNumericPunctuationToLtr(List<string> clusters, RunType[] types)
        {
            for (int i = 0; i < clusters.Count; i++)
            {
                if (types[i] != RunType.Neutral || !IsNumberPunctuation(clusters[i][0]))
                    continue;

                bool hasDigitBefore = i > 0 && char.IsDigit(clusters[i - 1][0]);
                bool hasDigitAfter = i + 1 < clusters.Count && char.IsDigit(clusters[i + 1][0]);

                if (hasDigitBefore || hasDigitAfter)
                    types[i] = RunType.Ltr;
            }
        }

        /// <summary>
        /// Consecutive clusters with equal type form one run; types needs one entry per cluster.
        /// </summary>
        private static List<Run> BuildRuns(List<string> clusters, RunType[] types)
        {
            var runs = new List<Run>();
            int i = 0;

            while (i < clusters.Count)
            {
                var type = types[i];
                var list = new List<string> { clusters[i] };
                i++;

                while (i < clusters.Count && types[i] == type)
                {
                    list.Add(clusters[i]);
                    i++;
                }

                runs.Add(new Run { Type = type, Clusters = list });
            }

            return runs;
        }

        /// <summary>
        /// Rendering fix for right-to-left paragraphs: in an LTR run containing a digit, trailing
        /// '.', '!', '?' or '…' that follow a digit, possibly after spaces, move to the front of
        /// the run. Example: runs ["15."][" مالس"] give ".15 مالس", putting the full stop at the
        /// paragraph's visual end on the left.
        /// </summary>
        private static void FixNumberTerminatorsInRuns(List<Run> runs)
        {
            foreach (var run in runs)
            {
                if (run.Type != RunType.Ltr || run.Clusters.Count < 2)
                    continue;

                if (!run.Clusters.Any(c => char.IsDigit(c[0])))
                    continue;

                int end = run.Clusters.Count - 1;

                int termStart = end;
                while (termStart >= 0 && IsSentenceTerminator(run.Clusters[termStart][0]))
                    termStart--;
                termStart++;

                // termStart 0 means the whole run is terminators and termStart past end means
                // there are none; both leave the run alone.
                if (termStart <= 0 || termStart > end)
                    continue;

                int prevIndex = termStart - 1;
                while (prevIndex >= 0 && char.IsWhiteSpace(run.Clusters[prevIndex][0]))
                    prevIndex--;

                if (prevIndex < 0 || !char.IsDigit(run.Clusters[prevIndex][0]))
                    continue;

                var term = run.Clusters.GetRange(termStart, end - termStart + 1);
                run.Clusters.RemoveRange(termStart, end - termStart + 1);
                run.Clusters.InsertRange(0, term);
            }
        }

        /// <summary>
        /// Extraction counterpart: leading terminators of an LTR run containing a digit move to its
        /// end, without any check for an adjacent digit, so ".15" becomes "15.".
        /// </summary>
        private static void FixLeadingTerminatorsInLtrRuns(List<Run> runs)
        {
            foreach (var run in runs)
            {
                if (run.Type != RunType.Ltr || run.Clusters.Count < 2)
                    continue;

                if (!run.Clusters.Any(c => char.IsDigit(c[0])))
                    continue;

                int start = 0;
                while (start < run.Clusters.Count && IsSentenceTerminator(run.Clusters[start][0]))
                    start++;

                if (start == 0)
                    continue;

                var leading = run.Clusters.GetRange(0, start);
                run.Clusters.RemoveRange(0, start);
                run.Clusters.AddRange(leading);
            }
        }

        /// <summary>
        /// Logical order: the earlier letter must reach forward (initial or medial form) and the
        /// later must accept a join (final or medial); any char not in the table gives false.
        /// </summary>
        private static bool CanJoinLogicalPair(char previous, char next)
        {
            if (!Map.TryGetValue(previous, out var prev) ||
                !Map.TryGetValue(next, out var cur))
                return false;

            return (prev.Initial != '\0' || prev.Medial != '\0') &&
                   (cur.Final != '\0' || cur.Medial != '\0');
        }
    }
}
