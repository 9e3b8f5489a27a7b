using System;
using System.Collections.Generic;

namespace InterOp.Model.Summary
{
    /// <summary>
    /// Used to store summary information about the index metrics
    /// </summary>
    public class LaneIndexSummary
    {
        /// <summary>
        /// Number representing the flow cell lane
        /// </summary>
        public int LaneNumber { get; set; }

        /// <summary>
        /// Indexing Summary containing a total read count, total pf read count, percentage of the total reads mapped, mapped read CV, minimum and maximum percentage of mapped reads for a given index, and maximum mismatch percentage
        /// </summary>
        public IndexingSummary IndexingSummary { get; set; }

        /// <summary>
        /// List of merged indexCounts based on the Index1 and Index2 actual sequence
        /// </summary>
        public List<IndexingCount> IndexingCounts { get; set; }

        /// <summary>
        /// List of a set of the sums of rows of indexes that have a unique seq1 and seq2
        /// </summary>
        public List<float> MappedReads { get; set; }
    }

    /// <summary>
    /// Used to store summary information about the indexing
    /// </summary>
    public class IndexingSummary
    {
        /// <summary>
        /// These are plain backing fields with no validation. Counts and fractions are stored
        /// exactly as given.
        /// </summary>
        private int _totalReads;
        private int _totalPfReads;
        private float _totalFractionMappedReads;
        private float _mappedReadsCv;
        private float _minMappedReads;
        private float _maxMappedReads;

        /// <summary>
        /// Total reads of a lane
        /// </summary>
        public int TotalReads
        {
            get { return _totalReads; }
            set { _totalReads = value; }
        }
        
        /// <summary>
        /// Total pass filter reads of a lane
        /// </summary>
        public int TotalPFReads
        {
            get { return _totalPfReads; }
            set { _totalPfReads = value; }
        }

        /// <summary>
        /// Total fraction of pass filter reads of a lane that mapped to an index
        /// </summary>
        public float TotalFractionMappedReads
        {
            get { return _totalFractionMappedReads; }
            set { _totalFractionMappedReads = value; }
        }

        /// <summary>
        /// Coefficient for variation of metrics
        /// </summary>
        public float MappedReadsCV
        {
            get { return _mappedReadsCv; }
            set { _mappedReadsCv = value; }
        }

        /// <summary>
        /// Minimum pass filter reads that mapped to an index
        /// </summary>
        public float MinMappedReads
        {
            get { return _minMappedReads; }
            set { _minMappedReads = value; }
        }

        /// <summary>
        /// Maximum pass filter reads that map to an index
        /// </summary>
        public float MaxMappedReads
        {
            get { return _maxMappedReads; }
            set { _maxMappedReads = value; }
        }
    }

    /// <summary>
    /// Group of indexing metrics that are based on the unique 1st Index sequencing
    /// </summary>
    public class IndexingCount
    {
        /// <summary>
        /// Same pass-through pattern as IndexingSummary. Nothing checks that Index1, Index2 or the
        /// sample fields are non-null.
        /// </summary>
        private int _id;
        private string _index1;
        private string _index2;
        private float _fractionMapped;
        private uint _count;
        private string _sampleId;
        private string _projectName;
        /// <summary>
        /// Id: Unique Number represenation the index of all index1 sequences with an actual index, 0-->N where N is the total unique index1/index2
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        
        /// <summary>
        /// Index: actual index sequence nucleotides
        /// </summary>
        public string Index1
        {
            get { return _index1; }
            set { _index1 = value; }
        }

        /// <summary>
        /// Index2: actual index sequence nucleotides
        /// </summary>
        public string Index2
        {
            get { return _index2; }
            set { _index2 = value; }
        }

        /// <summary>
        /// Percentage of how many index reads mapped to index1 unique ID
        /// </summary>
        public float FractionMapped
        {
            get { return _fractionMapped; }
            set { _fractionMapped = value; }
        }

        /// <summary>
        /// Sum of mapped pf clusters
        /// </summary>
        public uint Count
        {
            get { return _count; }
            set { _count = value; }
        }

        /// <summary>
        /// Sample Id associated with this index
        /// </summary>
        public string SampleID
        {
            get { return _sampleId; }
            set { _sampleId = value; }
        }

        /// <summary>
        /// Project name associated with this index
        /// </summary>
        public string ProjectName
        {
            get { return _projectName; }
            set { _projectName = value; }
        }
    }
}
