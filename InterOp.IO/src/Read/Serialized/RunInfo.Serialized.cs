/*
 * XML serialization shapes for a run description document. `RunInfo` is the root: it holds a
 * `Version` attribute and one `Run` element. `Run` carries the read list, the flowcell layout, the
 * image channels and the image dimensions. `XmlSerializer` leaves any int attribute that is absent
 * at 0 and any element that is absent at null. `ModelMapper` turns these objects into model types
 * and handles those defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace InterOp.IO.Read.Serialized
{
    /// <summary>
    /// Layout counts come from attributes, so a count missing from the XML reads as 0 rather than
    /// failing deserialization.
    /// </summary>
    public class Flowcell
    {
        [XmlAttribute("LaneCount")]
        public int LaneCount { get; set; }

        [XmlAttribute("SurfaceCount")]
        public int SurfaceCount { get; set; }

        [XmlAttribute("SwathCount")]
        public int SwathCount { get; set; }

        [XmlAttribute("TileCount")]
        public int TileCount { get; set; }

        [XmlAttribute("SectionPerLane")]
        public int SectionPerLane { get; set; }

        [XmlAttribute("LanePerSection")]
        public int LanePerSection { get; set; }

        [XmlElement("TileSet")]
        public TileSet TileSet { get; set; }
    }

    public class TileSet
    {
        [XmlAttribute("TileNamingConvention")]
        public string TileNamingConvention { get; set; }

        [XmlArray("Tiles")]
        [XmlArrayItem("Tile", typeof(string))]
        public List<String> Tiles { get; set; }
    }

    public class Read
    {
        [XmlAttribute("Number")]
        public int Number { get; set; }

        [XmlAttribute("NumCycles")]
        public int NumCycles { get; set; }

        /// <summary>
        /// This is kept as text rather than bool; `ModelMapper` treats it as indexed only when the
        /// trimmed, upper-cased value equals "Y".
        /// </summary>
        [XmlAttribute("IsIndexedRead")]
        public string IsIndexedRead { get; set; }
    }

    public class RunInfo
    {
        [XmlAttribute("Version")]
        public int Version { get; set; }

        [XmlElement("Run")]
        public Run Run { get; set; }
    }

    public class Run
    {
        [XmlAttribute("Id")]
        public string Id { get; set; }

        [XmlAttribute("Number")]
        public int Number { get; set; }

        /// <summary>
        /// This is a plain string element, separate from the `Flowcell` layout type held in
        /// `FlowcellLayout`.
        /// </summary>
        [XmlElement("Flowcell")]
        public string Flowcell { get; set; }

        [XmlElement("Instrument")]
        public string Instrument { get; set; }

        [XmlElement("Date")]
        public string Date { get; set; }

        [XmlArray("Reads")]
        [XmlArrayItem("Read")]
        public List<Read> Reads { get; set; }

        [XmlElement("FlowcellLayout")]
        public Flowcell FlowcellLayout { get; set; }

        /// <summary>
        /// There is no `XmlArray` name here, so the wrapper element defaults to "ImageChannels" and
        /// each item is read from a "Name" child.
        /// </summary>
        [XmlArrayItem(ElementName = "Name", NestingLevel = 0)]
        public List<string> ImageChannels { get; set; }

        /// <summary>
        /// This is null when the element is absent, and `ModelMapper` then maps it to a null
        /// `ImageDimension`.
        /// </summary>
        [XmlElement("ImageDimensions")]
        public ImageDimensions ImageDimensions { get; set; }
    }

    public class ImageDimensions
    {
        [XmlAttribute("Width")]
        public int Width { get; set; }

        [XmlAttribute("Height")]
        public int Height { get; set; }
    }
}
