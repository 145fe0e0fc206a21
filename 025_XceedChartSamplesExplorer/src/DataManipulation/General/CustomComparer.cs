/*
 * Orders FillEffect objects by the sum of their fill color's red, green and blue components, so
 * sorting with this comparer puts fills with lower channel sums first.
 */
using System.Collections;
using System.Drawing;

using Xceed.Chart.Standard;

namespace Xceed.Chart.Samples.Explorer.DataManipulation.General
{
    public class CustomComparer : IComparer
    {
        public int Compare(object a, object b)
        {
            FillEffect fillEffect1 = (FillEffect)a;
            FillEffect fillEffect2 = (FillEffect)b;

            int fillColorSum1;
            int fillColorSum2;

            // Alpha is ignored and each sum lies in 0..765, so pure red (255,0,0) and pure blue
            // (0,0,255) both sum to 255 and compare equal.
            fillColorSum1 = fillEffect1.Color.R + fillEffect1.Color.G + fillEffect1.Color.B;
            fillColorSum2 = fillEffect2.Color.R + fillEffect2.Color.G + fillEffect2.Color.B;

            if (fillColorSum1 < fillColorSum2)
                return -1;
            else 
                if (fillColorSum1 > fillColorSum2)
                    return 1;

            return 0;
        }
    }
}
