/*
 * Reports whether one dot-separated version string is at least another by comparing them segment
 * by segment. Each segment is compared first by its leading digits as an integer, then, on a tie,
 * by the text after those digits. A negative segment count reverses both segment arrays, so the
 * comparison starts from the last segment. VersionStringComparer calls this twice, with the
 * arguments swapped, to build a three-way result.
 */
using System;

namespace Ralnedex.InterOp.Common
{
	/// <summary>
	/// Summary description for Utilities.
	/// </summary>
    public class Utilities
    {
        // if numberOfSignificantSegments is negative, we'll recognize that the *least* significant will be e.g., x.x.x.47 if -4
        public static bool IsActualVersionA_AtLeast_TargetVersionB(String actualVersionA, String featureVersionB, int numberOfSignificantSegments, bool okIfUndefinedVersionA, bool resultIfUndefinedVersionA)
        {
            // An undefined actual version either returns the caller's chosen result or throws; an
            // undefined feature version always throws.
            if (actualVersionA == null || actualVersionA.Length == 0)
            {
                if (okIfUndefinedVersionA) return resultIfUndefinedVersionA;
                throw new ArgumentException("The 'actualVersionA' argument to IsVersionA_IsAtLeast_VersionB() is undefined");
            }
            if (featureVersionB == null || featureVersionB.Length == 0)
            { throw new ArgumentException("The 'featureVersionB' argument to IsVersionA_IsAtLeast_VersionB() is undefined"); }
            
            string[] actualVersionA_segments = actualVersionA.ToLower().Split('.');
            string[] featureVersionB_segments = featureVersionB.ToLower().Split('.');
            
            if (numberOfSignificantSegments < 0)
            {
                Array.Reverse(actualVersionA_segments);
                Array.Reverse(featureVersionB_segments);
                numberOfSignificantSegments *= -1;
            }
            
            if (actualVersionA_segments.Length < numberOfSignificantSegments)
            { throw new ArgumentException(string.Format("IsVersionA_AtLeast_VersionB() actualVersionA '{0}' must have at least {1} segments", actualVersionA, numberOfSignificantSegments)); }
            if (featureVersionB_segments.Length < numberOfSignificantSegments)
            { throw new ArgumentException(string.Format("IsVersionA_AtLeast_VersionB() featureVersionB '{0}' must have at least {1} segments", featureVersionB, numberOfSignificantSegments)); }
            
            for(int k=0; k < numberOfSignificantSegments; ++k)
            {
                string actualVersionA_segm = actualVersionA_segments[k];
                string featureVersionB_segm = featureVersionB_segments[k];
                System.Text.StringBuilder actualVersionA_number = new System.Text.StringBuilder(5);
                System.Text.StringBuilder featureVersionB_number = new System.Text.StringBuilder(5);
                // Only leading digits form the number: "12b4" gives 12, with "b4" as trailing
                // text.
                foreach(char aChar in actualVersionA_segm)
                {
                    if (!char.IsDigit(aChar))
                        break;
                    actualVersionA_number.Append(aChar);
                }
                foreach(char aChar in featureVersionB_segm)
                {
                    if (!char.IsDigit(aChar))
                        break;
                    featureVersionB_number.Append(aChar);
                }
                // A segment with no leading digit, such as "b" or the empty segment in "1..2",
                // counts as undefined.
                if (actualVersionA_number.Length == 0)
                {
                    if (okIfUndefinedVersionA) return resultIfUndefinedVersionA;
                    throw new ArgumentException("Part of the 'actualVersionA' argument to IsVersionA_IsAtLeast_VersionB() is undefined");
                }
                if (featureVersionB_number.Length == 0)
                { throw new ArgumentException("Part of the 'featureVersionB' argument to IsVersionA_IsAtLeast_VersionB() is undefined"); }
                int actualVersionA_val = int.Parse(actualVersionA_number.ToString());
                int featureVersionB_val = int.Parse(featureVersionB_number.ToString());
                // The first segment whose numbers differ decides the result: 2.1 against 2.0
                // returns true.
                if (actualVersionA_val < featureVersionB_val) return false;
                if (actualVersionA_val > featureVersionB_val) return true;

                // well, they might have different alpha characters at the end (e.g., "a" vs. "aB4")
                string actualVersionA_trailing = actualVersionA_segm.Substring(actualVersionA_number.Length);
                string featureVersionB_trailing = featureVersionB_segm.Substring(featureVersionB_number.Length);
                // With equal numbers, the lowercased suffixes decide, so "3" falls below "3a".
                if (actualVersionA_trailing.CompareTo(featureVersionB_trailing) < 0) return false;
                if (actualVersionA_trailing.CompareTo(featureVersionB_trailing) > 0) return true;
            }
            // When every compared segment ties, the result is true, and it is also true when the
            // count is zero.
            return true;
        }
    }
}
