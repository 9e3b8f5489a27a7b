namespace InterOp.Plot.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class PlotSeries
    {
        /// <summary>
        /// TypeEnum has a corresponding string name that is shared with the javascript so the custom charts know how to display them. 
        /// It is stored in an <see cref="Enum"/> value so it is easy to change to all possible "types" in one place.
        /// </summary>
        public SeriesType TypeEnum { get; set; }

        /// <summary>
        /// Serialized form of TypeEnum, so renaming an enum member changes what the client
        /// receives.
        /// </summary>
        [DataMember]
        public string Type { get { return this.TypeEnum.ToString(); } }

        [DataMember]
        public string Title { get; set; }

        public List<SeriesDataPoint> DataPoints { get; set; }
        
        [DataMember]
        public string Color { get; set; }

        /// <summary>
        /// Built on each read; series types without a field map serialize as null.
        /// </summary>
        [DataMember]
        public SeriesDataFields Fields
        {
            get
            {
                switch (this.TypeEnum)
                {
                    case SeriesType.Candlestick:
                        return new CandlestickFields();
                    case SeriesType.Line:
                        return new PointFields();
                    case SeriesType.Bar:
                        return new BarFields();
                    default:
                        return null;
                }
            }
        }

        [DataMember]
        public List<object[]> Data { get; set; }

        [DataMember]
        public List<string> Options { get; set; }

        public PlotSeries()
        {
            this.DataPoints = new List<SeriesDataPoint>();
            this.Data = new List<object[]>();
            this.Options = new List<string>();
        }

        /// <summary>
        /// Adds the point's Data array itself, so later changes to the point also show in Data.
        /// </summary>
        public void Add(SeriesDataPoint dataPoint)
        {
            this.DataPoints.Add(dataPoint);
            this.Data.Add(dataPoint.Data);
        }
    }
}
