/*
 * Describes one run's setup: names, instrument type, control lane, flowcell, reads, image size,
 * and RFID data and barcodes for flowcell, bottle and reagent kit.
 */
using System;
using System.Collections.Generic;
using InterOp.Model.Metrics;
using InterOp.Model.Enums;

namespace InterOp.Model
{
    public class Run
    {
        public string Name { get; set; }
        public string ExperimentName { get; set; }
        public string InstrumentName { get; set; }
        public InstrumentType InstrumentType { get; set; }
        public string Date { get; set; }        
        public string Chemistry { get; set; }
        public int ControlLane { get; set; }
        public Flowcell Flowcell { get; set; }
        public List<Read> Reads { get; set; }
        public ImageDimension ImageDimensions { get; set; }
        public RfidMetadata FlowcellRfidMetadata { get; set; }
        public RfidMetadata BottleRfidMetadata { get; set; }
        public RfidMetadata ReagentKitRfidMetadata { get; set; }
        public string BottleBarcode { get; set; }
        public string ReagentKitBarcode { get; set; }

        /// <summary>
        /// Flowcell, Reads and ImageDimensions start non-null so callers can fill them directly;
        /// the three RfidMetadata properties and all strings stay null until set.
        /// </summary>
        public Run()
        {
            this.Flowcell = new Flowcell();
            Reads = new List<Read>();
            ImageDimensions = new ImageDimension();
        }
    }

    public class RfidMetadata
    {
        /// <summary>
        /// A DateTime field left unassigned holds DateTime.MinValue.
        /// </summary>
        public DateTime ExpirationDate;
        public string PartNumber;
        public string SerialNumber;
    }

    public class ImageDimension
    {
        public int Width;
        public int Height;
    }

}
