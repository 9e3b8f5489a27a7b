using System;
using System.Collections.Generic;

namespace Ralnedex.InterOp.Common
{
	/// <summary>
	/// VersionStringComparer.Compare returns 1 if "x" is > "y", -1 if "x" is < "y", otherwise 0 if they are equal.
	/// Use like:
    ///		List<String> AvailableSoftwareVersions = new List<String> { "2.0.2.52", "2.0.0.52", "2.1.4.56", "3.1.9.62", "2.1.9.60", "2.1.5.43" };
    ///		int NumberOfSignificantSegmentsForOurVersionStrings = 4;       // e.g., 2.0.2.52 
    ///
    ///		AvailableSoftwareVersions.Sort(new VersionStringComparer(NumberOfSignificantSegmentsForOurVersionStrings))
	/// </summary>
    public class VersionStringComparer : IComparer<string>
    {
        private int _numberOfSignificantSegments;

        public VersionStringComparer(int numberOfSignificantSegments)
        {
            _numberOfSignificantSegments = numberOfSignificantSegments;
        }

        public int Compare(string x, string y)
        {
            bool isMoreOrSame1 = Utilities.IsActualVersionA_AtLeast_TargetVersionB(x, y, _numberOfSignificantSegments, false, false);
            bool isMoreOrSame2 = Utilities.IsActualVersionA_AtLeast_TargetVersionB(y, x, _numberOfSignificantSegments, false, false);
            if (isMoreOrSame1 == isMoreOrSame2)
            {  return 0;  }	// x == y
            if (isMoreOrSame2)
            {  return -1;  }  // x less than y
            return 1;   // x more than y
        }
    }
    
}
