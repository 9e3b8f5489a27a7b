using System.Collections.Generic;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Each index sequence is associated with a unique key where each index sequence counted that corresponds with the key
    /// Stores a set of key value pairs of associated index sequences nucleotides and counts
    /// </summary>
    public class IndexMetric : BaseReadMetric
    {
        /// <summary>
        /// Gets or sets the index sequences
        /// </summary>
        public Dictionary<string,IndexInfo> Indexes;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="read">Read number</param>
        public IndexMetric(int lane, int tile, int read  ) : base( lane, tile, read )
        {
            // Starts empty, never null.
            Indexes = new Dictionary<string, IndexInfo>();
        }
    }

    /// <summary>
    /// Stores the count for the unique index sequence
    /// </summary>
    public class IndexInfo
    {
        /// <summary>
        /// Gets or sets the Index Sequnce
        /// </summary>
        public string IndexSeq { get; set; }

        /// <summary>
        /// Gets or sets the count
        /// </summary>
        public uint Count { get; set; }

        /// <summary>
        /// Gets or sets the Sample ID
        /// </summary>
        public string SampleId { get; set;  }

        /// <summary>
        /// Gets or sets the Sample Project
        /// </summary>
        public string SampleProject { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="indexSequence">Index sequence in nucleotides</param>
        /// <param name="sample">Sample Id</param>
        /// <param name="project">Project</param>
        public IndexInfo(string indexSequence, string sample, string project)
        {
            IndexSeq = indexSequence;
            // Count always starts at zero and is accumulated after construction.
            Count = 0;
            SampleId = sample;
            SampleProject = project;
        }
    }
}
