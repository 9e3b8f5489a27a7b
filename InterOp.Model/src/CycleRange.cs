using System;
using System.Xml.Serialization;

namespace InterOp.Model
{
    /// <summary>
    /// Range of cycles
    /// </summary>
    public class CycleRange
    {
        /// <summary>
        /// Gets or sets the first cycle number of the range..
        /// </summary>
        /// <value>The first cycle.</value>
        public int FirstCycle { get; set; }

        /// <summary>
        /// Gets or sets the last cycle number of the range.
        /// </summary>
        /// <value>The last cycle.</value>
        public int LastCycle { get; set; }
    }

    /// <summary>
    /// Encapsulates a cycle in the run.
    /// </summary>
    public class Read : CycleRange
    {
        /// <summary>
        /// Gets or sets the number of the read..
        /// </summary>
        /// <value>The number.</value>
        [XmlAttribute("Read")]
        public int Number { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is indexed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is indexed; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute("ReadType")]
        public bool IsIndexed { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Read() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="readNumber">Read number</param>
        /// <param name="firstCycle">First cycle number in the range</param>
        /// <param name="lastCycle">Last cycle number in the range</param>
        /// <param name="isIndex">Read is an index</param>
        public Read(int readNumber, int firstCycle, int lastCycle, bool isIndex)
        {
            // No check that firstCycle is at most lastCycle. The derived counts clamp to zero
            // instead.
            Number = readNumber;
            FirstCycle = firstCycle;
            LastCycle = lastCycle;
            IsIndexed = isIndex;
        }

        #region calculated properties
        /// <summary>
        /// Gets the total cycles.
        /// </summary>
        /// <value>The total cycles.</value>
        [XmlIgnore]
        public int TotalCycles  { get { return Math.Max(LastCycle - FirstCycle + 1, 0); } }

        /// <summary>
        /// Gets the useable cycles.
        /// </summary>
        /// <value>The useable cycles.</value>
        [XmlAttribute("NumCycles")]
        public int UseableCycles { get { return Math.Max(LastCycle - FirstCycle, 0); } }
        #endregion
    }

}
