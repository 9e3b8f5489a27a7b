/*
 * Returns a fixed list of QScoreBin entries for an instrument type and a bin count. MiSeq gets its
 * own six-entry table, and any other type picks one of seven tables by numBins from 1 to 7. Each
 * call builds a new list from literal values, with no shared state.
 */
using System;
using System.Collections.Generic;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;

namespace InterOp.Logic
{
    public class LegacyBinning
    {
        /// <summary>
        /// Function to populate the legacy binning scheme
        /// </summary>
        /// <param name="type">Instrument Type</param>
        /// <param name="numBins">Number of Bins</param>
        /// <returns>Mapping of the legacy binning</returns>
        public static List<QScoreBin> GetBinningSchemes(InstrumentType type, int numBins)
        {
            var binning = new List<QScoreBin>();
            // MiSeq is tested first, so numBins is ignored for it.
            if (type == InstrumentType.MiSeq)
            {
                // In every table the first two arguments of successive entries cover an unbroken
                // span (0-9, 10-19, 20-24, ...), and the third always falls inside its own entry's
                // span.
                binning.Add(new QScoreBin(0, 9, 8));
                binning.Add(new QScoreBin(10, 19, 13));
                binning.Add(new QScoreBin(20, 24, 22));
                binning.Add(new QScoreBin(25, 29, 27));
                binning.Add(new QScoreBin(30, 34, 32));
                binning.Add(new QScoreBin(35, 39, 37));
            }
            else if (numBins == 7)
            {
                binning.Add(new QScoreBin(0, 9, 6));
                binning.Add(new QScoreBin(10, 19, 15));
                binning.Add(new QScoreBin(20, 24, 22));
                binning.Add(new QScoreBin(25, 29, 27));
                binning.Add(new QScoreBin(30, 34, 33));
                binning.Add(new QScoreBin(35, 39, 37));
                binning.Add(new QScoreBin(40, 49, 40));
            }
            else if (numBins == 6)
            {
                binning.Add(new QScoreBin(0, 9, 7));
                binning.Add(new QScoreBin(10, 19, 16));
                binning.Add(new QScoreBin(20, 26, 24));
                binning.Add(new QScoreBin(27, 29, 29));
                binning.Add(new QScoreBin(30, 34, 33));
                binning.Add(new QScoreBin(35, 49, 38));
            }
            else if (numBins == 5)
            {
                binning.Add(new QScoreBin(0, 9, 7));
                binning.Add(new QScoreBin(10, 19, 16));
                binning.Add(new QScoreBin(20, 29, 25));
                binning.Add(new QScoreBin(30, 34, 33));
                binning.Add(new QScoreBin(35, 49, 38));
            }
            else if (numBins == 4)
            {
                binning.Add(new QScoreBin(0, 9, 7));
                binning.Add(new QScoreBin(10, 29, 20));
                binning.Add(new QScoreBin(30, 34, 33));
                binning.Add(new QScoreBin(35, 49, 38));
            }
            else if (numBins == 3)
            {
                binning.Add(new QScoreBin(0, 9, 7));
                binning.Add(new QScoreBin(10, 29, 20));
                binning.Add(new QScoreBin(30, 49, 36));
            }
            else if (numBins == 2)
            {
                binning.Add(new QScoreBin(0, 27, 13));
                binning.Add(new QScoreBin(28, 49, 35));
            }
            else if(numBins == 1)
            {
                // The single bin spans 0 to 50, while the other non-MiSeq tables end at 49 and the
                // MiSeq one ends at 39.
                binning.Add(new QScoreBin(0, 50, 20));
            }
            // Any numBins outside 1 to 7 for a non-MiSeq type yields an empty list rather than an
            // error.
            return binning;
        }

    }
}
