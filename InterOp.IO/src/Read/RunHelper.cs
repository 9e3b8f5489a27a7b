/*
 * Collects the loading steps for a run: one routine per metric kind pulls a stream from an
 * IMetricsSource, parses it with InterOpStreamReader and stores the resulting set on RunMetrics,
 * flagging whether a source stream existed. LoadAllMetrics packages these routines as a list of
 * actions for a caller to run in turn. LoadRunParameters and LoadRunInfo fill RunMetrics.Run from
 * the two run description XML files. The two Update methods fill gaps afterwards and depend on
 * that earlier work: image channels need the instrument type from LoadRunParameters, and tile
 * naming needs the flowcell from LoadRunInfo plus loaded tile or extraction metrics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using InterOp.IO.Read.Source;
using InterOp.IO.Utils;
using InterOp.Model;
using InterOp.Model.Enums;

namespace InterOp.IO.Read
{
  /// <summary>
  /// Steps of InterOpStreamReader.LoadRunData: the run description files, and one loader per metric kind
  /// of IMetricsSource. Each loader stores its set on RunMetrics and reports bytes read through onLoad.
  /// </summary>
  public static class RunHelper
  {
    /// <summary>
    /// The default list of loaders, one per metric kind of IMetricsSource.
    /// </summary>
    public static List<Action<RunMetrics, IMetricsSource>> LoadAllMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      // Each entry captures only onLoad; the RunMetrics and source it fills are the ones passed
      // when the action is invoked, so the list can be built once and run against any pair.
      return new List<Action<RunMetrics, IMetricsSource>>
      {
        (r, s) => LoadExtractionMetrics(r, s, onLoad),
        (r, s) => LoadCorrectedIntMetrics(r, s, onLoad),
        (r, s) => LoadQualityMetrics(r, s, onLoad),
        (r, s) => LoadQualityMetricsByLane(r, s, onLoad),
        (r, s) => LoadCollapsedQualityMetrics(r, s, onLoad),
        (r, s) => LoadErrorMetrics(r, s, onLoad),
        (r, s) => LoadEmpiricalPhasingMetrics(r, s, onLoad),
        (r, s) => LoadRegistrationMetrics(r, s, onLoad),
        (r, s) => LoadPfGridMetrics(r, s, onLoad),
        (r, s) => LoadControlMetrics(r, s, onLoad),
        (r, s) => LoadIndexMetrics(r, s, onLoad),
        (r, s) => LoadTileMetrics(r, s, onLoad),
        (r, s) => LoadEventMetrics(r, s, onLoad),
        (r, s) => LoadColorMatrixMetrics(r, s, onLoad),
        (r, s) => LoadFwhmGridMetrics(r, s, onLoad),
        (r, s) => LoadImageMetrics(r, s, onLoad),
        (r, s) => LoadDistortionCurves(r, s, onLoad)
      };
    }

    public static void LoadExtractionMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      // The stream may be null when the source has no such data; it is passed to the reader as is.
      var stream = metricsSource.GetExtractionMetrics();
      runMetrics.ExtractionData = InterOpStreamReader.LoadExtractionMetrics(stream, onLoad);
      // Set after the assignment so the flag lands on the set just stored; it records whether a
      // source stream existed, which separates a missing source from one that produced no records.
      // The same pattern repeats in each loader below.
      runMetrics.ExtractionData.DataSourceExists = stream != null;
    }

    public static void LoadCorrectedIntMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetCorrectedIntMetrics();
      runMetrics.CorrectedIntensityData = InterOpStreamReader.LoadCorrectedIntMetrics(stream, onLoad);
      runMetrics.CorrectedIntensityData.DataSourceExists = stream != null;
    }

    public static void LoadQualityMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetQMetrics();
      runMetrics.QscoreData = InterOpStreamReader.LoadQualityMetrics(stream, onLoad);
      runMetrics.QscoreData.DataSourceExists = stream != null;
    }

    public static void LoadQualityMetricsByLane(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      // The by-lane stream is parsed by the same reader as the full quality metrics, so both sets
      // have the same type.
      var stream = metricsSource.GetQMetricsCollapsedByLane();
      runMetrics.QscoreByLaneData = InterOpStreamReader.LoadQualityMetrics(stream, onLoad);
      runMetrics.QscoreByLaneData.DataSourceExists = stream != null;
    }

    public static void LoadCollapsedQualityMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetQMetricsCollapsed2030();
      runMetrics.CollapsedQScoreData = InterOpStreamReader.LoadCollapsedQualityMetrics(stream, onLoad);
      runMetrics.CollapsedQScoreData.DataSourceExists = stream != null;
    }

    public static void LoadErrorMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetErrorMetrics();
      runMetrics.ErrorData = InterOpStreamReader.LoadErrorMetrics(stream, onLoad);
      runMetrics.ErrorData.DataSourceExists = stream != null;
    }

    public static void LoadEmpiricalPhasingMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetEmpiricalPhasingMetrics();
      runMetrics.EmpiricalPhasingData = InterOpStreamReader.LoadEmpiricalPhasingMetrics(stream, onLoad);
      runMetrics.EmpiricalPhasingData.DataSourceExists = stream != null;
    }

    public static void LoadRegistrationMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetRegistrationMetrics();
      runMetrics.RegistrationData = InterOpStreamReader.LoadRegistrationMetrics(stream, onLoad);
      runMetrics.RegistrationData.DataSourceExists = stream != null;
    }

    public static void LoadPfGridMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetPfGridMetrics();
      runMetrics.PfGridData = InterOpStreamReader.LoadPfGridMetrics(stream, onLoad);
      runMetrics.PfGridData.DataSourceExists = stream != null;
    }

    public static void LoadControlMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetControlMetrics();
      runMetrics.ControlData = InterOpStreamReader.LoadControlMetrics(stream, onLoad);
      runMetrics.ControlData.DataSourceExists = stream != null;
    }

    public static void LoadIndexMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetIndexMetrics();
      runMetrics.IndexData = InterOpStreamReader.LoadIndexMetrics(stream, onLoad);
      runMetrics.IndexData.DataSourceExists = stream != null;
    }

    public static void LoadTileMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetTileMetrics();
      runMetrics.TileMetricData = InterOpStreamReader.LoadTileMetrics(stream, onLoad);
      runMetrics.TileMetricData.DataSourceExists = stream != null;
    }

    public static void LoadEventMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetEventMetrics();
      runMetrics.EventData = InterOpStreamReader.LoadEventMetrics(stream, onLoad);
      runMetrics.EventData.DataSourceExists = stream != null;
    }

    public static void LoadColorMatrixMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetColorMatrixMetrics();
      runMetrics.ColorMatrixData = InterOpStreamReader.LoadColorMatrixMetrics(stream, onLoad);
      runMetrics.ColorMatrixData.DataSourceExists = stream != null;
    }

    public static void LoadFwhmGridMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetFwhmGridMetrics();
      runMetrics.FwhmGridData = InterOpStreamReader.LoadFwhmGridMetrics(stream, onLoad);
      runMetrics.FwhmGridData.DataSourceExists = stream != null;
    }

    public static void LoadImageMetrics(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      var stream = metricsSource.GetImageMetrics();
      runMetrics.ImageData = InterOpStreamReader.LoadImageMetrics(stream, onLoad);
      runMetrics.ImageData.DataSourceExists = stream != null;
    }

    public static void LoadDistortionCurves(RunMetrics runMetrics, IMetricsSource metricsSource, Action<int> onLoad)
    {
      // Unlike the other loaders, this one sets no DataSourceExists flag; it only stores the
      // parsed curves.
      runMetrics.DistortionData = InterOpStreamReader.LoadDistortionCurves(metricsSource.GetDistortionCurves(), onLoad);
    }

    /// <summary>
    /// Reads the experiment name, chemistry and instrument type from RunParameters.xml. The stream is
    /// closed when done.
    /// </summary>
    public static void LoadRunParameters(Stream stream, RunMetrics runMetrics)
    {
      var document = new XmlDocument();
      // The using block disposes the caller's stream once the XML is parsed, so the stream cannot
      // be reused after this call.
      using (stream)
      {
        document.Load(stream);
      }
      var run = runMetrics.Run;
      run.ExperimentName = document.GetValueFromXml("ExperimentName");
      run.Chemistry = document.GetValueFromXml("Chemistry");
      // The control software names the instrument, e.g. "MiSeq Control Software"; the longest
      // matching instrument name wins.
      var application = document.GetValueFromXml("ApplicationName");
      // Every InstrumentType name found anywhere in the application name, ignoring case, is a
      // candidate, and the longest one wins, so a longer name is preferred over a shorter name it
      // contains. Ties in length keep enum declaration order because OrderByDescending is stable.
      var instrument = Enum.GetNames(typeof(InstrumentType))
        .Where(name => application.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
        .OrderByDescending(name => name.Length)
        .FirstOrDefault();
      // With no match the instrument is Unknown; otherwise the matched name is parsed back into
      // its enum value.
      run.InstrumentType = instrument == null ? InstrumentType.Unknown : (InstrumentType)Enum.Parse(typeof(InstrumentType), instrument);
    }

    /// <summary>
    /// Maps RunInfo.xml onto the run: name, instrument, date, reads, flowcell layout, image channels
    /// and image size. A missing Reads or FlowcellLayout section leaves that part null.
    /// </summary>
    public static void LoadRunInfo(Stream stream, RunMetrics runMetrics)
    {
      // Deserialization fills every field of the serialized run; only the parts mapped below reach
      // the model.
      var runInfo = stream.Deserialize<Serialized.RunInfo>();
      var serializedRun = runInfo.Run;
      var run = runMetrics.Run;
      run.Name = serializedRun.Id;
      run.InstrumentName = serializedRun.Instrument;
      run.Date = serializedRun.Date;
      run.Reads = serializedRun.Reads != null ? ModelMapper.Map(serializedRun.Reads) : null;
      // Barcode and image channels have no home without a mapped flowcell, so they are set only
      // when FlowcellLayout is present.
      run.Flowcell = serializedRun.FlowcellLayout != null ? ModelMapper.Map(serializedRun.FlowcellLayout) : null;
      if (run.Flowcell != null)
      {
        run.Flowcell.Barcode = serializedRun.Flowcell;
        run.Flowcell.ImageChannels = serializedRun.ImageChannels;
      }
      // Image dimensions are mapped even when the Reads or FlowcellLayout sections are missing.
      run.ImageDimensions = ModelMapper.Map(serializedRun.ImageDimensions);
    }

    /// <summary>
    /// Used when RunInfo.xml names no image channels: two-channel instruments image red and green,
    /// the others the four bases.
    /// </summary>
    public static void UpdateImageChannelsFromRunParameters(RunMetrics runMetrics)
    {
      // Requires Run.Flowcell to be non-null and InstrumentType to be set by LoadRunParameters
      // first; only NextSeq gets the two channels, and every other type, Unknown included, gets
      // four.
      runMetrics.Run.Flowcell.ImageChannels = runMetrics.Run.InstrumentType == InstrumentType.NextSeq
        ? new List<string> { "red", "green" }
        : new List<string> { "a", "c", "g", "t" };
    }

    /// <summary>
    /// Used when RunInfo.xml names no tile naming convention: the number of digits of the tile
    /// numbers read decides, e.g. 1101 is four digit and 11101 five digit.
    /// </summary>
    public static void UpdateTileNamingMethodFromData(RunMetrics runMetrics)
    {
      // Tile metrics are searched first and extraction metrics second, so the first tile of either
      // set decides; both sets must already be loaded.
      var tile = runMetrics.TileMetricData.AllMetrics.Select(m => m.Tile)
        .Concat(runMetrics.ExtractionData.AllMetrics.Select(m => m.Tile))
        .FirstOrDefault();
      // An empty result gives 0, which leaves TileNamingMethod unchanged; Flowcell is only touched
      // past this point.
      if (tile == 0) return;

      // Worked example: tile 1101 has 4 digits and gives FourDigit, 11101 has 5 and gives
      // FiveDigit, and 101 has 3 and gives Absolute.
      var digits = tile.ToString().Length;
      runMetrics.Run.Flowcell.TileNamingMethod = digits == 4 ? TileNamingMethod.FourDigit
        : digits == 5 ? TileNamingMethod.FiveDigit
        : TileNamingMethod.Absolute;
    }
  }
}
