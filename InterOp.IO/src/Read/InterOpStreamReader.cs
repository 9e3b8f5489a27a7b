/*
 * Decodes the binary per-run metric files into in-memory metric sets, one static loader per file
 * kind, and assembles a whole run from them. Each loader checks that the stream exists and is long
 * enough for its header, and otherwise returns an empty set. It then reads a version byte and a
 * small header with a record length and sometimes grid or bin sizes. Records are read until the
 * stream ends or only a partial record is left; each is keyed by lane, tile and usually cycle, and
 * most loaders keep a running maximum cycle. Most loaders report the final stream position through
 * the readBytes callback. LoadRunData reads run parameters and run info first, then runs the
 * loader actions one after another or in parallel, infers the tile naming if needed and finishes
 * the model through RunMetricLogic.OnDataLoaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using InterOp.IO.Read.Source;
using InterOp.Logic;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;

namespace InterOp.IO.Read
{
  /// <summary>
  /// Has no fields: every member is static, and the loaders share no state except the metric set
  /// each one builds and returns.
  /// </summary>
  public class InterOpStreamReader
  {
    #region Metric Load Functions

    /// <summary>
    /// Header is four bytes: version, matrix size and a ushort record length. Each record holds
    /// lane, tile and cycle as ushorts at bytes 0, 2 and 4, followed by matrixSize floats. For
    /// example, a matrix size of 9 puts the floats at bytes 6 through 41, so records need at least
    /// 42 bytes.
    /// </summary>
    public static ColorMatrixMetricSet LoadColorMatrixMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new ColorMatrixMetricSet();

      // There won't be any metrics if the file is less than 4 bytes long  
      if (null == reader || reader.Length < 4)
      {
        // The early return leaves Version unset and does not call readBytes.
        return metricSet;
      }

      // Disposing the BinaryReader at the end of the using block also closes the caller's stream.
      using (var binaryReader = new BinaryReader((Stream)reader))
      {
        metricSet.Version = binaryReader.ReadByte();

        // Matrix size
        var matrixSize = binaryReader.ReadByte();
        // The record size comes from the header, not from matrixSize. The buffer is reused for
        // every record because each record is copied into a new metric.
        var dataLength = binaryReader.ReadUInt16();
        var record = new byte[dataLength];

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (bytesRead < record.Length)
          {
            // A trailing partial record is dropped. Reading it has already moved the stream to its
            // end, so the position reported below is the full length.
            break;
          }

          int lane = BitConverter.ToUInt16(record, 0);
          int tile = BitConverter.ToUInt16(record, 2);
          int cycle = BitConverter.ToUInt16(record, 4);

          var colorMatrixMetric = new ColorMatrixMetric(lane, tile, cycle)
          {
            ColorMatrix = new float[matrixSize]
          };

          for (int i = 0; i < matrixSize; ++i)
          {
            // Float i sits at byte 6 + 4*i, right after the six-byte lane/tile/cycle key.
            colorMatrixMetric.ColorMatrix[i] = BitConverter.ToSingle(record, 6 + i * 4);
          }

          metricSet.AddMetric(colorMatrixMetric);
          // MaxCycle is a running maximum over all records, so the order of the records does not
          // matter.
          metricSet.MaxCycle = Math.Max(metricSet.MaxCycle, cycle);
        }

        // Reports how many bytes were consumed. The long position is cast to int.
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }

    /// <summary>
    /// Lists the only distortion-file version the loader accepts. Any other version byte throws.
    /// </summary>
    private enum SupportedDistortionVersions
    {
      DistortionV1 = 0x01
    }

    /// <summary>
    /// Header is a version byte, then three uints: the record length, the X count and the Y count.
    /// Each record holds camera and channel bytes, a ushort curve type, then all X floats followed
    /// by all Y floats.
    /// </summary>
    public static RunDistortionSet LoadDistortionCurves(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new RunDistortionSet();

      // This works out to 1 + 3*4 = 13 bytes, the smallest stream that holds a full header.
      const uint HEADER_SIZE = sizeof(byte) + (sizeof(uint) * 3);

      // There won't be any metrics if the file is less than an empty header or empty data set size
      if (null == reader || reader.Length < (HEADER_SIZE))
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader((Stream)reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        if ((byte)SupportedDistortionVersions.DistortionV1 != metricSet.Version)
        {
          throw new Exception("Error - cannot read this version [" + metricSet.Version + "] of Distortion Curve file");
        }

        var length_of_a_pair = binaryReader.ReadUInt32();
        var n_pairs_x = binaryReader.ReadUInt32();
        var n_pairs_y = binaryReader.ReadUInt32();
        // The X count alone sizes both value arrays, so the two counts must be equal.
        if (n_pairs_x != n_pairs_y)
        {
          throw new Exception("X and Y array lengths do not match!");
        }
        // The record must hold the 4-byte prefix plus two floats per pair. For example, 10 pairs
        // need 4 + 2*10*4 = 84 bytes, and a declared length of 80 throws. The 2UL factor makes the
        // product ulong, so a large count cannot wrap around in uint arithmetic.
        if (length_of_a_pair < sizeof(uint) + 2UL * n_pairs_x * sizeof(float))
        {
          throw new Exception("Distortion curve record length [" + length_of_a_pair + "] is too short for " + n_pairs_x + " pairs");
        }
        // When the declared record is longer than the bytes that are left, the loader reports the
        // header-only position and returns a set that has a version but no curves. This also keeps
        // the buffer below from being sized beyond the data.
        if (length_of_a_pair > reader.Length - reader.Position)
        {
          // No complete record follows the header
          if (readBytes != null) readBytes((int)reader.Position);
          return metricSet;
        }

        // One buffer serves every record. Each curve gets its own X and Y arrays, so reusing the
        // buffer does not change curves already added.
        byte[] buffer = new byte[length_of_a_pair];
        while (reader.Position != reader.Length)
        {
          int bytes_read = binaryReader.Read(buffer, 0, buffer.Length);
          if (buffer.Length > bytes_read)
          {
            break;
          }
          // Byte 0 is the camera, byte 1 the channel, and bytes 2–3 the ushort that is cast to
          // DistortionType.
          var curve = new RunDistortion
          {
            Camera = buffer[0],
            Channel = buffer[1],
            Type = (DistortionType) BitConverter.ToUInt16(buffer, 2),
            XValues = new float[n_pairs_x],
            YValues = new float[n_pairs_x]
          };

          // The X values start right after the four-byte prefix. The Y values follow them
          // directly, so pos keeps advancing across both loops.
          int pos = 4; //packed into the initial value
          for (int i = 0; i < n_pairs_x; i++)
          {
            curve.XValues[i] = BitConverter.ToSingle(buffer, pos);
            pos += sizeof(float);
          }
          for (int i = 0; i < n_pairs_x; i++)
          {
            curve.YValues[i] = BitConverter.ToSingle(buffer, pos);
            pos += sizeof(float);
          }

          // Curves carry no cycle, so unlike the other loaders this one keeps no MaxCycle.
          metricSet.Add(curve);
        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }

    /// <summary>
    /// Header is six bytes: version, X grid count, Y grid count, channel count (matrixSize) and a
    /// ushort record length. Each record holds the lane/tile/cycle key, then a block of X*Y floats
    /// for every channel.
    /// </summary>
    public static FwhmGridMetricSet LoadFwhmGridMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new FwhmGridMetricSet();

      // There won't be any metrics if the file is less than 6 bytes long  
      if (null == reader || reader.Length < 6)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader((Stream)reader))
      {
        metricSet.Version = binaryReader.ReadByte();

        byte numberOfGridsX = binaryReader.ReadByte();
        byte numberOfGridsY = binaryReader.ReadByte();
        byte matrixSize = binaryReader.ReadByte();
        
        // The grid sizes are stored on the set so callers can interpret the flattened per-channel
        // arrays.
        metricSet.NumberOfGridsX = numberOfGridsX;
        metricSet.NumberOfGridsY = numberOfGridsY;

        var dataLength = binaryReader.ReadUInt16();
        var record = new byte[dataLength];

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (bytesRead < record.Length)
          {
            break;
          }

          int lane = BitConverter.ToUInt16(record, 0);
          int tile = BitConverter.ToUInt16(record, 2);
          int cycle = BitConverter.ToUInt16(record, 4);

          var fwhmMetric = new FwhmGridMetric(lane, tile, cycle)
          {
              Fwhm = new float[matrixSize][]
          };

          // recPos starts after the six-byte key and keeps advancing across all channels. Channel
          // i therefore starts at 6 + i*X*Y*4; with a 3×2 grid, channel 1 starts at byte 30.
          int recPos = 6;


          for (int i = 0; i < matrixSize; ++i) // Go through FWHM channels 
          {
            // Each channel is one flat array ordered by y row and then x, so the cell at (x, y) is
            // at index y*X + x.
            fwhmMetric.Fwhm[i] = new float[numberOfGridsX * numberOfGridsY];

            int curPos = 0;

            for (int k = 0; k < numberOfGridsY; ++k) // y bins
            {
              for (int j = 0; j < numberOfGridsX; ++j) // x bins
              {
                // Save current values
                fwhmMetric.Fwhm[i][curPos++] = BitConverter.ToSingle(record, recPos);
                recPos += sizeof(float);

              }
            }

          }

          metricSet.AddMetric(fwhmMetric);
          metricSet.MaxCycle = Math.Max(metricSet.MaxCycle, cycle);
        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }
    /// <summary>
    /// Reads versions 1 and 2. The header is the version, a one-byte record length and, for version
    /// 2 only, a scan count. Version 1 files have no scan count, so four scans are assumed.
    /// </summary>
    public static ImageMetricSet LoadImageMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new ImageMetricSet
      {
          MaxCycle = 0
      };
 
      // There won't be any metrics if the file is less than 2 bytes long  
      if (null == reader || reader.Length < 2)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        // Any version other than 1 or 2 throws before records are read.
        if (metricSet.Version != 1 && metricSet.Version != 2)
        {
          throw new Exception(string.Format("Error cannot read version [{0}] of image metrics file", metricSet.Version));
        }

        var dataLength = binaryReader.ReadByte();
        
        // This default of 4 applies only to version 1. Version 2 overwrites it from the header.
        byte scanNumber = 4;
        if (metricSet.Version == 2)
        {
          scanNumber = binaryReader.ReadByte();
        }

        var record = new byte[dataLength];
        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, dataLength);
          if (dataLength > bytesRead)
          {
            break;
          }

          var position = 0;

          int lane = BitConverter.ToUInt16(record, position);
          position += sizeof(ushort);
          int tile = BitConverter.ToUInt16(record, position);
          position += sizeof(ushort);
          int cycle = BitConverter.ToUInt16(record, position);
          position += sizeof(ushort);

          ImageMetric imageMetric;
          // A version 1 record carries a single scan, so later records for the same lane, tile and
          // cycle fill in the existing metric. A version 2 record carries every scan, so each
          // record creates a new metric.
          if (metricSet.Version == 1 && metricSet.HasMetric(lane, tile, cycle))
          {
            imageMetric = metricSet.GetMetric(lane, tile, cycle);
          }
          else
          {
            imageMetric = new ImageMetric(lane, tile, cycle)
            {
              MinContrast = new ushort[scanNumber],
              MaxContrast = new ushort[scanNumber]
            };
            metricSet.AddMetric(imageMetric);
          }

          switch (metricSet.Version)
          {
            case 1:
              // Version 1 layout: the scan index at byte 6, then the minimum at byte 8 and the
              // maximum at byte 10. The scan index is used directly as the array slot.
              int scan = BitConverter.ToUInt16(record, position);
              position += sizeof(ushort);
              imageMetric.MinContrast[scan] = BitConverter.ToUInt16(record, position);
              position += sizeof(ushort);
              imageMetric.MaxContrast[scan] = BitConverter.ToUInt16(record, position);
              break;
            case 2:
              // Version 2 stores all the minimums starting at byte 6 and then all the maximums.
              // With four scans, the minimums fill bytes 6–13 and the maximums start at byte 14.
              for (var scanCounter = 0; scanCounter < scanNumber; scanCounter++)
              {
                imageMetric.MinContrast[scanCounter] = BitConverter.ToUInt16(record, position + scanCounter * sizeof(ushort));
              }
              position += scanNumber * sizeof(ushort);
              for (var scanCounter = 0; scanCounter < scanNumber; scanCounter++)
              {
                imageMetric.MaxContrast[scanCounter] = BitConverter.ToUInt16(record, position + scanCounter * sizeof(ushort));
              }
              break;
            default:
              throw new Exception(string.Format("Version {0} of ImageMetrics not supported", metricSet.Version));
          }


          metricSet.MaxCycle = Math.Max(metricSet.MaxCycle, cycle);
        }

        if (readBytes != null)
        {
          readBytes((int)reader.Position);
        }
      }

      return metricSet;
    }
    #endregion

    /// <summary>
    /// Builds a RunMetrics from a metrics source. The metric list factory is called first, with the
    /// new empty model and the success callback. Run parameters and run info are then read, and
    /// only after that do the returned actions run. When no factory is given,
    /// RunHelper.LoadAllMetrics is used.
    /// </summary>
    public static RunMetrics LoadRunData(
        IMetricsSource metricsSource,
        Action<int> onLoadSuccess,
        bool loadInParallel,
        Func<RunMetrics, IMetricsSource, Action<int>, List<Action<RunMetrics, IMetricsSource>>> getMetricsToLoad = null
        )
    {
      #region Load in Steps
      var runMetricsData = new RunMetrics();

      if (getMetricsToLoad == null)
      {
        getMetricsToLoad = RunHelper.LoadAllMetrics;
      }

      var metricsToLoad = getMetricsToLoad(runMetricsData, metricsSource, onLoadSuccess);


      try
      {
        // The run parameters stream is optional: when it is null, that step is skipped. A missing
        // run info stream ends the load with an exception.
        var stream = metricsSource.GetRunParameters();
        using (var runInfoStream = metricsSource.GetRunInfo())
        {
          if (null == runInfoStream)
          {
            throw new Exception("No RunInfo.xml found - not a valid dataset");
          }

          // Load Run parameters - must happen before Run info because
          // Run info tells us which channels are actually being used
          if (null != stream)
          {
            RunHelper.LoadRunParameters(stream, runMetricsData);
          }

          // Load the Run Info, which contains the current metrics version and
          // The image channels
          RunHelper.LoadRunInfo(runInfoStream, runMetricsData);
        }


        // Update ImageChannels (from Run info) with the Instrument type from the Run parameters
        // These steps are separated here because loading Run Info requires that Run Parameters
        // be loaded FIRST.
        if ((runMetricsData.Run.Flowcell.ImageChannels == null) || 
          (runMetricsData.Run.Flowcell.ImageChannels.Count == 0))
        {
          RunHelper.UpdateImageChannelsFromRunParameters(runMetricsData);
        }
 
        // Loader actions run only after the run description is in place, so they can use the
        // flowcell and channel information.
        LoadMetricSets(runMetricsData, metricsSource, loadInParallel, metricsToLoad);
      }
      catch (Exception e)
      {
        // Any failure, including one from a loader action or an AggregateException from the
        // parallel path, is rethrown with the run name added. The original exception is kept as
        // the inner exception.
        throw new Exception(string.Format("Unable to load data for run {0}: {1}", runMetricsData.Run.Name, e.Message), e);
      }

      return runMetricsData;
      #endregion
    }

    /// <summary>
    /// Loads more metric sets into a run already loaded by LoadRunData, then finishes the model again.
    /// </summary>
    public static void LoadInterOps(RunMetrics runMetricsData, IMetricsSource metricsSource, bool loadInParallel,
        List<Action<RunMetrics, IMetricsSource>> metricsToLoad)
    {
      try
      {
        // Skips the run info and parameters steps. It only runs the extra loaders and then repeats
        // the finishing steps, wrapping errors the same way as LoadRunData.
        LoadMetricSets(runMetricsData, metricsSource, loadInParallel, metricsToLoad);
      }
      catch (Exception e)
      {
        throw new Exception(string.Format("Unable to load data for run {0}: {1}", runMetricsData.Run.Name, e.Message), e);
      }
    }

    /// <summary>
    /// Runs the loaders into the run, works out the tile naming if the run info left it unknown,
    /// then finishes the model.
    /// </summary>
    private static void LoadMetricSets(RunMetrics runMetricsData, IMetricsSource metricsSource, bool loadInParallel,
        List<Action<RunMetrics, IMetricsSource>> metricsToLoad)
    {
      // In parallel mode, all actions receive the same RunMetrics and source at the same time. If
      // any of them throws, Parallel.ForEach reports the failures as an AggregateException after
      // the loop.
      if (loadInParallel)
      {
        Parallel.ForEach(metricsToLoad, (metricToLoadAction) =>
        {
          metricToLoadAction(runMetricsData, metricsSource);
        });
      }
      else
      {
        foreach (var metricToLoadAction in metricsToLoad)
        {
          metricToLoadAction(runMetricsData, metricsSource);
        }
      }
      // Tile naming is inferred only after every action has run, because it is worked out from the
      // loaded data. It is skipped when run info already set a method.
      if (runMetricsData.Run.Flowcell.TileNamingMethod == TileNamingMethod.Unknown)
      {
        RunHelper.UpdateTileNamingMethodFromData(runMetricsData);
      }

      // Runs last, so it sees every metric set the actions produced.
      RunMetricLogic.OnDataLoaded(runMetricsData);
    }

    /// <summary>
    /// Header is the version and a one-byte record length. Versions 5 and 6 add a binning flag
    /// byte; when it is 1, a bin count and three tables of bin bytes follow, which this loader
    /// skips. Each record holds the key, two uints at bytes 6 and 10, a uint total at byte 14 and
    /// an optional float median at byte 18.
    /// </summary>
    public static CollapsedQScoreMetricSet LoadCollapsedQualityMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new CollapsedQScoreMetricSet();

      // There won't be any metrics if the file is less than 2 bytes long  
      if (null == reader || reader.Length < 2)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        var dataLength = binaryReader.ReadByte();

        // Because of the && short-circuit, the flag byte is consumed only for versions 5 and 6.
        // Other versions go straight to the records.
        if ((5 == metricSet.Version || 6 == metricSet.Version) && 1 == binaryReader.ReadByte())
        {
          // A header that stops inside the bin table returns the set with its version but no
          // records.
          if (reader.Length - reader.Position < 1)
            return metricSet;
          int nBins = binaryReader.ReadByte();
          if (reader.Length - reader.Position < nBins * 3)
            return metricSet;

          // The 3*nBins bytes are read only to move the stream past the bin table and onto the
          // first record.
          binaryReader.ReadBytes(nBins * 3);
        }

        var record = new byte[dataLength];

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (record.Length > bytesRead)
          {
            break;
          }
          int lane = BitConverter.ToUInt16(record, 0);
          int tile = BitConverter.ToUInt16(record, sizeof(short));
          int cycle = BitConverter.ToUInt16(record, 2 * sizeof(short));

          metricSet.AddMetric(new CollapsedQScoreMetric(lane, tile, cycle)
          {
            Over2030 = new uint[]
                        {
                          BitConverter.ToUInt32(record, 3 * sizeof(short)),
                          BitConverter.ToUInt32(record, 5 * sizeof(short))
                        },
            Total = BitConverter.ToUInt32(record, 7 * sizeof(short)),
            MedianQScore = record.Length >= (7 * sizeof(short) + sizeof(uint) + sizeof(float))
                           ? BitConverter.ToSingle(record, 7 * sizeof(short) + sizeof(uint))
                           : 0f
          });

          metricSet.MaxCycle = Math.Max(metricSet.MaxCycle, cycle);
        }
      }

      return metricSet;
    }

    /// <summary>
    /// Records have variable length: lane, tile and cycle, a ushort ID length and ID bytes, a
    /// ushort name length and name bytes, then a uint count. A record for a lane/tile/cycle already
    /// seen is merged into the same metric.
    /// </summary>
    public static ControlMetricSet LoadControlMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new ControlMetricSet();

      // There won't be any metrics if the file is less than 1 byte long  
      if (null == reader || reader.Length < 1)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        var utf8encoder = new System.Text.UTF8Encoding();

        while (reader.Position != reader.Length)
        {
          // Before each variable-length part, the loader checks that the record read so far fits
          // in the stream. It stops when it does not.
          var recordStart = (int)reader.Position;
          // This is the fixed part: five ushorts (lane, tile, cycle and both lengths) plus the
          // uint count, which is 14 bytes. For example, a 3-byte ID and a 5-byte name make a
          // 22-byte record.
          var recordLength = (5 * sizeof(ushort)) + sizeof(uint);
          if ((recordStart + recordLength) > reader.Length)
          {
            break;
          }
          var lane = binaryReader.ReadUInt16();
          var tile = binaryReader.ReadUInt16();
          var cycle = binaryReader.ReadUInt16();
          var siLen = binaryReader.ReadUInt16();

          recordLength += siLen;
          if ((recordStart + recordLength) > reader.Length)
          {
            break;
          }
          string sampleId = utf8encoder.GetString(binaryReader.ReadBytes(siLen), 0, siLen);
          var sdLen = binaryReader.ReadUInt16();

          recordLength += sdLen;
          if ((recordStart + recordLength) > reader.Length)
          {
            break;
          }
          // An empty name is stored as "NA", so all unnamed entries share that key.
          string sampleName = (sdLen == 0) ? "NA" : utf8encoder.GetString(binaryReader.ReadBytes(sdLen), 0, sdLen);
          var count = binaryReader.ReadUInt32();

          // Each distinct name is added to Indices once, when it is first seen.
          if (!metricSet.Indices.Contains(sampleName))
          {
            metricSet.Indices.Add(sampleName);
          }

          // Counts are nested by sample ID and then by name. If the same ID and name pair appears
          // again, the count assignment below replaces the earlier value.
          if (!metricSet.HasMetric(lane, tile, cycle))
          {
            var controlInfo = new ControlMetric(lane, tile, cycle)
            {
              ControlCounts = new Dictionary<string, Dictionary<string, uint>>
                                {
                                  { sampleId, new Dictionary<string, uint> { { sampleName, count } } }
                                }
            };
            metricSet.AddMetric(controlInfo);
          }
          else
          {
            var controlInfo = metricSet.GetMetric(lane, tile, cycle);
            Dictionary<string, uint> controlCounts;
            if (controlInfo.ControlCounts.ContainsKey(sampleId))
            {
              controlCounts = controlInfo.ControlCounts[sampleId];
            }
            else
            {
              controlCounts = new Dictionary<string, uint>();
              controlInfo.ControlCounts.Add(sampleId, controlCounts);
            }

            controlCounts[sampleName] = count;
          }
        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }
    /// <summary>
    /// Reads versions 1 to 3. Version 3 records hold the key, four called intensities at bytes 6–13
    /// and five uint counts at bytes 14–33. Versions 1 and 2 hold an average at byte 6, four
    /// all-cluster intensities, four called intensities and five counts ending at byte 44; version
    /// 2 adds a signal-to-noise float there.
    /// </summary>
    public static CorrectedIntMetricSet LoadCorrectedIntMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new CorrectedIntMetricSet
      {
          MaxCycle = 0
      };

      // There won't be any metrics if the file is less than 2 bytes long  
      if (null == reader || reader.Length < 2)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        if (1 != metricSet.Version && 2 != metricSet.Version && 3 != metricSet.Version)
        {
          throw new Exception("Error cannot read version [" + metricSet.Version + "] of corrected int metrics file");
        }

        var dataLength = binaryReader.ReadByte();
        var record = new byte[dataLength];

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (record.Length > bytesRead)
          {
            break;
          }
          int lane = BitConverter.ToUInt16(record, 0);
          int tile = BitConverter.ToUInt16(record, sizeof(ushort));
          int cycle = BitConverter.ToUInt16(record, 2 * sizeof(ushort));


          // The loops below write straight into the metric's arrays, so they rely on the
          // constructor having sized them: four intensities and five counts.
          var correctedIntMetrics = new CorrectedIntMetric(lane, tile, cycle);

          if (metricSet.Version == 3)
          {
            for (int baseCounter = 0; baseCounter < 4; baseCounter++)
            {
              // Skip bases 
              correctedIntMetrics.CorrectedIntCalled[baseCounter] = BitConverter.ToUInt16(record, 3 * sizeof(ushort) + (baseCounter * sizeof(ushort)));
            }

            for (int countCounter = 0; countCounter < 5; countCounter++)
            {
              // Skip counts base  
              correctedIntMetrics.CalledCounts[countCounter] = BitConverter.ToUInt32(record, 3 * sizeof(ushort) + (4 * sizeof(ushort)) + (countCounter * sizeof(uint)));
            }
          }
          else
          {

            // Bytes 6–7 hold the average intensity. The all-cluster intensities follow at byte 8
            // and the called intensities at byte 16.
            correctedIntMetrics.AverageCycleIntensity = BitConverter.ToUInt16(record, 3 * sizeof(ushort));
            for (int baseCounter = 0; baseCounter < 4; baseCounter++)
            {
              // Skip bases 
              correctedIntMetrics.CorrectedIntAll[baseCounter] = BitConverter.ToUInt16(record, 4 * sizeof(ushort) + (baseCounter * sizeof(ushort)));
            }

            for (int baseCounter = 0; baseCounter < 4; baseCounter++)
            {
              // Skip bases 
              correctedIntMetrics.CorrectedIntCalled[baseCounter] = BitConverter.ToUInt16(record, 8 * sizeof(ushort) + (baseCounter * sizeof(ushort)));
            }

            for (int countCounter = 0; countCounter < 5; countCounter++)
            {
              // Skip counts base  
              correctedIntMetrics.CalledCounts[countCounter] = BitConverter.ToUInt32(record, 12 * sizeof(ushort) + (countCounter * sizeof(uint)));
            }

            if (metricSet.Version == 2)
            {
              // Signal to noise at the end
              correctedIntMetrics.SignalToNoise = BitConverter.ToSingle(record, 12 * sizeof(ushort) + (5 * sizeof(uint)));
            }
          }

          metricSet.AddMetric(correctedIntMetrics);
          metricSet.MaxCycle = Math.Max(metricSet.MaxCycle, cycle);

        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }

    /// <summary>
    /// Loads the error metrics.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <param name="readBytes">The read bytes.</param>
    /// <returns>Returns the loaded Error Metric Set</returns>
    public static ErrorMetricSet LoadErrorMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var errorMetricSet = new ErrorMetricSet
      {
          MaxCycle = 0
      };

      // There won't be any metrics if the file is less than 2 bytes long  
      if (null == reader || reader.Length < 2)
      {
        return errorMetricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        errorMetricSet.Version = binaryReader.ReadByte();
        // Header is the version and a one-byte record length. Each record holds the key, the error
        // rate float at byte 6, and uint read error counts starting at byte 10.
        var dataLength = binaryReader.ReadByte();
        var record = new byte[dataLength];
        // Only version 2 counts are scaled by this factor. For example, a stored value of 7 is
        // loaded as 21.
        const uint ErrorRateMultiplier = 3;


        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (record.Length > bytesRead)
          {
            break;
          }
          int lane = BitConverter.ToUInt16(record, 0);
          int tile = BitConverter.ToUInt16(record, sizeof(short));
          int cycle = BitConverter.ToUInt16(record, sizeof(short) + sizeof(short));

          errorMetricSet.AddMetric(new ErrorMetric(lane, tile, cycle)
          {
              ErrorRate = BitConverter.ToSingle(record, 3 * sizeof(short)),
              ReadErrors = ToArray(10, errorMetricSet.Version >= 0x03 ? 5 : 3, record, 2 == errorMetricSet.Version ? ErrorRateMultiplier : 1 )
          });
          errorMetricSet.MaxCycle = Math.Max(errorMetricSet.MaxCycle, cycle);

        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return errorMetricSet;
    }

    /// <summary>
    /// Reads length consecutive uints starting at byte skip and multiplies each by multiplier. For
    /// example, skip 10 and length 3 read bytes 10–21.
    /// </summary>
    private static uint[] ToArray(int skip, int length, byte[] record, uint multiplier )
    {
      var results = new uint[length];
      for (int i = 0; i < results.Length ; i++)
      {
        results[i] = multiplier * BitConverter.ToUInt32(record, skip + i * sizeof(uint));
      }
      return results;
    }

    /// <summary>
    /// Version 1 only. Header is the version byte and an int32 record length. Each record holds a
    /// binary DateTime, ticks, lane, tile, cycle, an event type, an int value, a double in
    /// milliseconds and elapsed ticks, ending at byte 52.
    /// </summary>
    public static EventMetricSet LoadEventMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new EventMetricSet();

      // There won't be any metrics if the file is less than 5 bytes long  
      if (null == reader || reader.Length < 5)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        if (1 != metricSet.Version)
        {
          throw new Exception("Cannot read Event metric version " + metricSet.Version);
        }

        // The length is signed, so a negative or too-small value fails the minimum check below and
        // throws.
        var length = (int)binaryReader.ReadInt32();
        // 44 + 8 = 52 bytes, which is exactly where the last field, the ticks at byte 44, ends.
        const int MinEventRecordLength = 44 + sizeof(long);
        if (length < MinEventRecordLength)
        {
          throw new Exception("Invalid Event metric record length " + length);
        }
        // A record larger than the remaining data is not read. The header position of 5 is
        // reported and an empty set is returned.
        if (length > reader.Length - reader.Position)
        {
          // No complete record follows the header
          if (readBytes != null)
          {
            readBytes((int)reader.Position);
          }
          return metricSet;
        }
        var record = new byte[length];

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (bytesRead < record.Length)
          {
            break;
          }
          // Unlike the other loaders, the key fields here are int32 values at bytes 16, 20 and 24,
          // after the two 8-byte time fields.
          var lane = BitConverter.ToInt32(record, 16);
          var tile = BitConverter.ToInt32(record, 20);
          var cycle = BitConverter.ToInt32(record, 24);
          var eventType = (EventType)BitConverter.ToInt32(record, 28);
          var metric = new EventMetric(lane, tile, cycle, eventType)
          {
            PointTime = DateTime.FromBinary(BitConverter.ToInt64(record, 0)),
            PointTicks = BitConverter.ToInt64(record, 8),
            Value = BitConverter.ToInt32(record, 32),
            ElapsedMilliseconds = BitConverter.ToDouble(record, 36),
            ElapsedTicks = BitConverter.ToInt64(record, 44)
          };

          metricSet.AddMetric(metric);
          metricSet.MaxCycle = Math.Max(metricSet.MaxCycle, cycle);
        }

        if (readBytes != null)
        {
          readBytes((int)reader.Position);
        }
      }

      return metricSet;
    }

    /// <summary>
    /// Header is the version and a one-byte record length. Each record holds the key, four focus
    /// floats at bytes 6–21, four ushort intensities at bytes 22–29 and, for version 2 and later, a
    /// binary DateTime at byte 30.
    /// </summary>
    public static ExtractionMetricSet LoadExtractionMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new ExtractionMetricSet
      {
          MaxCycle = 0
      };

      // There won't be any metrics if the file is less than 2 bytes long  
      if (null == reader || reader.Length < 2)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        var dataLength = binaryReader.ReadByte();
        var record = new byte[dataLength];

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (record.Length > bytesRead)
          {
            break;
          }
          int lane = BitConverter.ToUInt16(record, 0);
          int tile = BitConverter.ToUInt16(record, sizeof(short));
          int cycle = BitConverter.ToUInt16(record, sizeof(short) + sizeof(short));

          metricSet.AddMetric(new ExtractionMetric(lane, tile, cycle)
                                 {
                                     FocusScores = new[]
                                                    {
                                                          SetNanToZero( BitConverter.ToSingle(record, 3 * sizeof(short))),  
                                                          SetNanToZero( BitConverter.ToSingle(record, 3 * sizeof(short) + sizeof(float))),  
                                                          SetNanToZero( BitConverter.ToSingle(record, 3 * sizeof(short) + 2 * sizeof(float))),  
                                                          SetNanToZero( BitConverter.ToSingle(record, 3 * sizeof(short) + 3 * sizeof(float)))
                                                        },
                                     Intensities = new[]
                                                    {
                                                      BitConverter.ToUInt16(record, 3 * sizeof(short) + 4 * sizeof(float)), 
                                                      BitConverter.ToUInt16(record,  4 * sizeof(short) + 4 * sizeof(float)), 
                                                      BitConverter.ToUInt16(record,  5 * sizeof(short) + 4 * sizeof(float)),
                                                      BitConverter.ToUInt16(record,  6 * sizeof(short) + 4 * sizeof(float))

                                                    },
                                     Time = (2 <= metricSet.Version) ? 
                                      DateTime.FromBinary(BitConverter.ToInt64(record, 
                                      3 * sizeof(short) + 4 * sizeof(float) + 4 * sizeof(ushort))) : DateTime.MinValue

                                 }
                                 );
          metricSet.MaxCycle = Math.Max(metricSet.MaxCycle, cycle);

        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }

    /// <summary>
    /// Replaces NaN with 0 so missing focus scores count as zero. All other values, including
    /// infinities, pass through unchanged.
    /// </summary>
    public static float SetNanToZero( float f)
    {
      return Single.IsNaN(f) ? 0.0f : f;
    }

    /// <summary>
    /// Records have variable length: lane, tile and cycle, then an ID length and ID, a uint count,
    /// a name length and name, and a project length and project. Entries for the same lane, tile,
    /// cycle and ID are summed.
    /// </summary>
    public static IndexMetricSet LoadIndexMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new IndexMetricSet();

      // There won't be any metrics if the file is less than 1 byte long  
      // Zero byte is okay - no cycles have been basecalled yet
      if (null == reader || reader.Length < 1)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();

        // Tracks the bytes consumed by complete records, starting after the version byte. It moves
        // forward only after a whole record has been read.
        int position = sizeof(byte);
        var utf8encoder = new System.Text.UTF8Encoding();

        while (reader.Position != reader.Length)
        {
          // This is the fixed part: five ushorts plus the uint count, 16 bytes in all. For
          // example, a 4-byte ID, a 6-byte name and an empty project make a 26-byte record.
          const int FIXED_RECORD_LENGTH = 1 * (2 + 2 + 2 + 2 + 4 + 2 + 2); // lane + tile + cycle, lenSampleId + count + lenSampleName + lenProjectName)
          var recordLength = FIXED_RECORD_LENGTH;
          if (position + recordLength > reader.Length)
          {
            break;
          }
          var lane = binaryReader.ReadUInt16();
          var tile = binaryReader.ReadUInt16();
          var cycle = binaryReader.ReadUInt16();
          var len_sample_id = binaryReader.ReadUInt16();

          // Add sample ID's length to the record's length            
          recordLength += len_sample_id;
          if (position + recordLength > reader.Length)
          {
            break;
          }
          // An empty ID becomes "NA", so every record without an ID shares that key.
          string sample_id = len_sample_id == 0 ? "NA" : utf8encoder.GetString(binaryReader.ReadBytes(len_sample_id), 0, len_sample_id);
          var count = binaryReader.ReadUInt32();
          var len_sample_name = binaryReader.ReadUInt16();

          // Add length of sample name to the record's length            
          recordLength += len_sample_name;
          if (position + recordLength > reader.Length)
          {
            break;
          }
          string sample_name = len_sample_name == 0 ? "NA" : utf8encoder.GetString(binaryReader.ReadBytes(len_sample_name), 0, len_sample_name);

          var len_project_name = binaryReader.ReadUInt16();
          recordLength += len_project_name;

          if (position + recordLength > reader.Length)
          {
            break;
          }
          string project_name = len_project_name == 0 ? "NA" : utf8encoder.GetString(binaryReader.ReadBytes(len_project_name), 0, len_project_name);

          position += recordLength;

          // Indices collects each distinct sample ID once, in the order first seen.
          if (!metricSet.Indices.Contains(sample_id))
          {
            metricSet.Indices.Add(sample_id);
          }

          var indexInfo = new IndexInfo(sample_id, sample_name, project_name)
          {
            Count = count
          };

          if (!metricSet.HasMetric(lane, tile, cycle))
          {
            var newIndex = new IndexMetric(lane, tile, cycle);
            newIndex.Indexes.Add(sample_id, indexInfo);
            metricSet.AddMetric(newIndex);
          }
          else
          {
            var existingIndex = metricSet.GetMetric(lane, tile, cycle);
            if (existingIndex.Indexes.ContainsKey(sample_id))
            {
              // A repeated ID under the same lane, tile and cycle adds to the existing count; for
              // example, 100 then 50 gives 150. The first record's name and project are kept.
              existingIndex.Indexes[sample_id].Count += count;
            }
            else
            {
              existingIndex.Indexes.Add(sample_id, indexInfo);
            }
          }
        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }

    /// <summary>
    /// Version 1 only. The 11-byte header is the version, a ushort record length, ushort X and Y
    /// bin counts and a float area. Each record holds lane and tile ushorts, then X*Y cluster
    /// counts followed by X*Y PF counts.
    /// </summary>
    public static PfGridMetricSet LoadPfGridMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new PfGridMetricSet();

      // There won't be any metrics if the file is less than 11 in size 
      if (null == reader || reader.Length < 11)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        if (1 != metricSet.Version)
        {
          throw new Exception("Error - cannot read this version [" + metricSet.Version + "] of PF grid metrics file");
        }

        var dataLength = binaryReader.ReadUInt16();

        metricSet.NumBinsX = binaryReader.ReadUInt16();
        metricSet.NumBinsY = binaryReader.ReadUInt16();
        // The area is stored on the set as read. Cluster counts are not scaled here.
        metricSet.LocsAreaInMm = binaryReader.ReadSingle();

        byte[] record = new byte[dataLength];

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (record.Length > bytesRead)
          {
            break;
          }
          var metric = new PfGridMetric((int)BitConverter.ToUInt16(record, 0), (int)BitConverter.ToUInt16(record, sizeof(short)))
          {
            // Both grids are sized from the header bin counts, so every record of the file has the
            // same shape.
            ClusterCount = new uint[metricSet.NumBinsX, metricSet.NumBinsY],
            PfClusterCount = new uint[metricSet.NumBinsX, metricSet.NumBinsY],
          };

          for (var m = 0; m < metricSet.NumBinsX; ++m) // x
          {
            for (int n = 0; n < metricSet.NumBinsY; ++n) // y
            {
              // Counts are stored with x as the outer index: cell (m, n) is at 4 + 4*(m*Y + n).
              // With X=2 and Y=3, cell (1, 2) is at byte 24.
              metric.ClusterCount[m, n] = BitConverter.ToUInt32(record, 2 * sizeof(short) + sizeof(uint) * (m * metricSet.NumBinsY + n));
            }
          }

          for (var m = 0; m < metricSet.NumBinsX; ++m) // x
          {
            for (int n = 0; n < metricSet.NumBinsY; ++n) // y
            {
              // The PF grid starts right after the full cluster grid. With X=2 and Y=3, cell (1,
              // 2) is at 4 + 4*(6 + 5) = 48.
              metric.PfClusterCount[m, n] = BitConverter.ToUInt32(record, 2 * sizeof(short) + sizeof(uint) * (metricSet.NumBinsX * metricSet.NumBinsY + m * metricSet.NumBinsY + n));
            }
          }

          // These metrics carry only lane and tile, so MaxCycle is not tracked.
          metricSet.AddMetric(metric);
        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }

    /// <summary>
    /// Version 1 only. Each record holds the key, a phasing float at byte 6 and a prephasing float
    /// at byte 10.
    /// </summary>
    public static EmpiricalPhasingMetricSet LoadEmpiricalPhasingMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new EmpiricalPhasingMetricSet
      {
          MaxCycle = 0
      };


      // There won't be any metrics if the file is less than 2 bytes long  
      if (null == reader || reader.Length < 2)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        if (1 != metricSet.Version)
        {
          throw new Exception("Error - cannot read this version [" + metricSet.Version + "] of empirical phasing metrics file");
        }

        var dataLength = binaryReader.ReadByte();
        var record = new byte[dataLength];

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (record.Length > bytesRead)
          {
            break;
          }
          ushort lane = BitConverter.ToUInt16(record, 0);
          ushort tile = BitConverter.ToUInt16(record, sizeof(short));
          ushort cycle = BitConverter.ToUInt16(record, sizeof(short) + sizeof(short));

          var metric = new EmpiricalPhasingMetric(lane, tile, cycle)
          {
            Phasing = BitConverter.ToSingle(record, 3 * sizeof(short)),
            Prephasing = BitConverter.ToSingle(record, 3 * sizeof(short) + sizeof(float))
          };

          metricSet.AddMetric(metric);
          metricSet.MaxCycle = Math.Max(metricSet.MaxCycle, cycle);
        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }

    /// <summary>
    /// Reads versions 3 to 6, with 50 histogram bins by default. Versions 5 and 6 may add a bin
    /// table after the header. How the histogram is laid out in a record depends on the version and
    /// on whether bins were defined.
    /// </summary>
    public static QScoreMetricSet LoadQualityMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new QScoreMetricSet
      {
          MaxCycle = 0
      };

      // There won't be any metrics if the file is less than 3 bytes long  
      if (null == reader || reader.Length < 3)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        if (3 != metricSet.Version && 4 != metricSet.Version && 5 != metricSet.Version && 6 != metricSet.Version)
        {
          throw new Exception("Error - cannot read this version [" + metricSet.Version + "] of q metrics file");
        }

        var dataLength = binaryReader.ReadByte();
        var record = new byte[dataLength];
        var numBins = 50;

        // As in the collapsed loader, the flag byte is consumed only for versions 5 and 6. A value
        // of 1 means a bin count and three byte tables follow.
        if ((5 == metricSet.Version || 6 == metricSet.Version) && 1 == binaryReader.ReadByte())
        {
          // A bin table cut short returns the set with its version, and bin count read so far, but
          // no records.
          if (reader.Length - reader.Position < 1)
            return metricSet;
          numBins = binaryReader.ReadByte();
          if (reader.Length - reader.Position < numBins * 3)
            return metricSet;
          // The first table supplies each bin's constructor byte. The next two tables fill Upper
          // and Value in the same bin order.
          metricSet.QScoreBins = new List<QScoreBin>( numBins);
          for (ushort i = 0; i < numBins; ++i)
          {
            metricSet.QScoreBins.Add(new QScoreBin(binaryReader.ReadByte(), 0, 0));
          }
          for (ushort i = 0; i < numBins; ++i)
          {
            metricSet.QScoreBins[i].Upper = binaryReader.ReadByte();
          }
          for (ushort i = 0; i < numBins; ++i)
          {
            metricSet.QScoreBins[i].Value = binaryReader.ReadByte();
          }
        }

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (record.Length > bytesRead)
          {
            break;
          }
          ushort lane = BitConverter.ToUInt16(record, 0);
          ushort tile = BitConverter.ToUInt16(record, sizeof(ushort));
          ushort cycle = BitConverter.ToUInt16(record, 2 * sizeof(ushort));

          var metric = new QScoreMetric(lane, tile, cycle, numBins);

          if(3 == metricSet.Version)
          {
            // Version 3 files don't have the same q score binning as the others
            for (int baseCounter = 0; baseCounter < numBins; baseCounter++)
            {
              // Version 3 stores numBins uints in order starting at byte 6.
              metric.QScoreHist[baseCounter] = BitConverter.ToUInt32(record, 3 * sizeof(ushort) + (baseCounter * sizeof(uint)));
            }
          }
          else if (metricSet.QScoreBins.Count > 0 && metricSet.Version < 6)
          {
            for (int baseCounter = 0; baseCounter < numBins; baseCounter++)
            {
              // Binned files below version 6 store the full histogram, and each bin picks out the
              // entry at its Value minus 1. For example, a bin with Value 20 reads byte 6 + 19*4 =
              // 82.
              metric.QScoreHist[baseCounter] = BitConverter.ToUInt32(record, 3 * sizeof(ushort) + (metricSet.QScoreBins[baseCounter].Value - 1) * sizeof(uint));
            }
          }
          else
          {
            for (int baseCounter = 0; baseCounter < numBins; baseCounter++)
            {
              // Here the record holds one uint per bin in order. This covers unbinned files and
              // version 6 binned files, which store only numBins entries.
              metric.QScoreHist[baseCounter] = BitConverter.ToUInt32(record, 3 * sizeof(ushort) + (baseCounter) * sizeof(uint));
            }
          }


          metricSet.AddMetric(metric);
          metricSet.MaxCycle = Math.Max(metricSet.MaxCycle, cycle);

        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }

    /// <summary>
    /// Header is five bytes: version, a ushort record length, a channel count (matrixSize) and a
    /// bin count. Each record holds the key, then for every channel numBins*3 offset floats
    /// followed by six affine floats.
    /// </summary>
    public static RegistrationMetricSet LoadRegistrationMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var registrationMetricSet = new RegistrationMetricSet();

      // There won't be any metrics if the file is less than 5 bytes long  
      if (null == reader || reader.Length < 5)
      {
        return registrationMetricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        registrationMetricSet.Version = binaryReader.ReadByte();
        // Data length 
        var dataLength = binaryReader.ReadUInt16();
        // Matrix size
        var matrixSize = binaryReader.ReadByte();
        var numBins = binaryReader.ReadByte();
        var record = new byte[dataLength];

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (bytesRead < record.Length)
          {
            break;
          }

          int lane = BitConverter.ToUInt16(record, 0);
          int tile = BitConverter.ToUInt16(record, sizeof(ushort));
          int cycle = BitConverter.ToUInt16(record, 2 * sizeof(ushort));

          var registrationMetric = new RegistrationMetric(lane, tile, cycle)
          {
            SubTileOffsets = new float[matrixSize][],
            AffineTransform = new float[matrixSize][]
          };

          for (int channelIndex = 0; channelIndex < matrixSize; ++channelIndex)
          {
            registrationMetric.SubTileOffsets[channelIndex] = new float[numBins * 3];
            registrationMetric.AffineTransform[channelIndex] = new float[6];


            for (int i = 0; i < numBins * 3; ++i)
            {
              // Each channel block takes 4*(3*numBins + 6) bytes. With 4 bins that is 72 bytes, so
              // channel 1's offsets start at 6 + 72 = 78.
              registrationMetric.SubTileOffsets[channelIndex][i] = BitConverter.ToSingle(record, 6 + 4 * i + channelIndex * (6 * 4 + numBins * 3 * 4));
            }

            for (int i = 0; i < 6; ++i)
            {
              // The affine values follow the offsets within the same channel block. With 4 bins,
              // channel 1's affine values start at 78 + 48 = 126.
              registrationMetric.AffineTransform[channelIndex][i] = BitConverter.ToSingle(record, 6 + numBins * 3 * 4 + 4 * i + channelIndex * (6 * 4 + numBins * 3 * 4));
            }
          }

          registrationMetricSet.AddMetric(registrationMetric);
          registrationMetricSet.MaxCycle = Math.Max(registrationMetricSet.MaxCycle, cycle);
        }

        if (readBytes != null) readBytes((int)reader.Position);
      }

      return registrationMetricSet;
    }

    /// <summary>
    /// Header is the version and a one-byte record length. Each record holds lane, tile and a
    /// ushort code, with a float value at byte 6. Records that share a lane and tile are merged
    /// into one metric, and the code decides which field the value sets.
    /// </summary>
    public static TileMetricSet LoadTileMetrics(Stream reader, Action<int> readBytes)
    {
      // Initializing metric set with new object to ensure
      var metricSet = new TileMetricSet();

      // There won't be any metrics if the file is less than 2 bytes long  
      if (null == reader || reader.Length < 2)
      {
        return metricSet;
      }

      using (var binaryReader = new BinaryReader(reader))
      {
        metricSet.Version = binaryReader.ReadByte();
        var dataLength = binaryReader.ReadByte();
        var record = new byte[dataLength];

        while (reader.Position != reader.Length)
        {
          int bytesRead = binaryReader.Read(record, 0, record.Length);
          if (bytesRead < record.Length)
          {
            break;
          }

          int lane = BitConverter.ToUInt16(record, 0);
          int tile = BitConverter.ToUInt16(record, sizeof(ushort));
          var code = (int)BitConverter.ToUInt16(record, 2 * sizeof(ushort));
          var value = BitConverter.ToSingle(record, sizeof(ushort) + 2 * sizeof(ushort));

          // Records with code 400, lane 0 or tile 0 are ignored.
          if (400 != code && 0 != lane && 0 != tile)
          {
            // NaN values are stored as 0.
            if (Single.IsNaN(value))
            {
              value = 0;
            }

            if (!metricSet.HasMetric(lane, tile))
            {
              metricSet.AddMetric(new TileMetric(lane, tile));
            }

            var tileMetric = metricSet.GetMetric(lane, tile);

            switch (code)
            {
              case 100:
                tileMetric.ClusterDensity = value;
                break;

              case 101:
                tileMetric.ClusterDensityPf = value;
                break;

              case 102:
                tileMetric.ClusterCount = value;
                break;

              case 103:
                tileMetric.ClusterCountPf = value;
                break;

              // In the 200 range, even codes set phasing and odd codes set prephasing for a
              // 1-based read. Code 200 sets PercentPhasing[1], 201 sets PercentPrephasing[1], and
              // 202 sets PercentPhasing[2]. The fraction is multiplied by 100 to give a
              // percentage.
              default:
                if ((code % 200) < 100)
                {
                  var index = code % 200;
                  if (index % 2 == 0)
                  {
                    tileMetric.PercentPhasing[index / 2 + 1] = value * 100;
                  }
                  else
                  {
                    tileMetric.PercentPrephasing[(index + 1) / 2] = value * 100;
                  }
                }
                else if ((code % 300) < 100)
                {
                  var index = code % 300;
                  // Codes in the 300 range set aligned percentages for a 1-based read: 300 goes to
                  // PercentAligned[1]. This value is stored without the ×100 scaling.
                  tileMetric.PercentAligned[index + 1] = value;
                }
                break;
            }
          }
        }
        if (readBytes != null) readBytes((int)reader.Position);
      }

      return metricSet;
    }
  }
}
