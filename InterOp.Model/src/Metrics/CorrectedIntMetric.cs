using System;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Corrected integrity metric for measuring the quality of cycles. Note that the first cycle in the file is the 5'-most cycle for a clone. 
    /// </summary>
    public class CorrectedIntMetric : BaseCycleMetric
    {
        /// <summary>
        /// Average intensity for the cycle
        /// </summary>
        public ushort AverageCycleIntensity;

        /// <summary>
        /// Number of all corrected integrity measurements, with length of 4, one for each base before any correction for signal strength.
        /// </summary>
        public ushort[] CorrectedIntAll = new ushort[4];

        /// <summary>
        /// Number of corrected integrity base calls, with length of 4, one for each base.
        /// </summary>
        public ushort[] CorrectedIntCalled = new ushort[4];

        /// <summary>
        /// Count 5 counts, where index 0 is No Call, and indices 1-4 correspond to A,C,T,G corrected integrity calls.
        /// </summary>
        public uint[] CalledCounts = new uint[5];

        /// <summary>
        /// Signal to noise of the total cycle intensity for the all data at a specified cycle
        /// </summary>
        public float SignalToNoise = Single.NaN;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle number</param>
        public CorrectedIntMetric(int lane, int tile, int cycle) : base(lane, tile, cycle)
        {
        }

        /// <summary>
        /// Takes in a Base class nucleotide and returns the associated CorrectedIntAll value
        /// </summary>
        /// <param name="nucleotide">The base value whose CorrectedIntAll count is to be returned</param>
        /// <returns>Returns the CorrectedIntAll counts</returns>
        public ushort GetCorrectedIntAll(Enums.Base nucleotide)
        {
            // The enum is cast to int and used as a direct index into a 4-element array. Values
            // outside 0-3 throw IndexOutOfRangeException.
            return CorrectedIntAll[(int) nucleotide];
        }

        /// <summary>
        /// Takes in a Base class nucleotide and returns the associated CorrectedIntCalled value
        /// </summary>
        /// <param name="nucleotide">The base value whose CorrectedIntCalled count is to be returned</param>
        /// <returns>Returns the CorrectedIntCalled counts</returns>
        public ushort GetCorrectedIntCalled(Enums.Base nucleotide)
        {
            return CorrectedIntCalled[(int) nucleotide];
        }

        /// <summary>
        /// Takes in a Base class nucleotide and returns the associated CalledCounts value
        /// </summary>
        /// <param name="nucleotide">The base value whose CalledCounts count is to be returned</param>
        /// <returns>Returns the CalledCounts counts</returns>
        public uint GetCalledCounts(Enums.Base nucleotide)
        {
           // Shifted by one because slot 0 holds no-calls. Example: base value 2 reads
           // CalledCounts[3].
           return CalledCounts[(int) nucleotide + 1];
        }
        
        /// <summary>
        /// Returns the NoCalls count, i.e. CalledCounts[0]
        /// </summary>
        /// <returns>Returns the NoCalls value</returns>
        public uint GetNoCalls()
        {
            // Slot 0 of CalledCounts is reserved for no-calls.
            return CalledCounts[0];
        }
    }
}
