/*
 * Writes each kind of run metric held by a RunMetrics object as a tab-separated text table, one
 * output stream per metric kind taken from an IMetricsSource. Every Log method follows the same
 * path: return early when its data set is empty, build a header row and then one row per metric
 * record in a StringBuilder, and finally write the whole buffer to the stream. WriteToText drives
 * them by asking a selector for a list of Log methods, by default WriteAllMetrics with all
 * fourteen, and calling each in list order. Header widths depend on image channels, grid sizes,
 * Q-score bins or read count, so header loops and row loops must run in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using InterOp.IO.Read.Source;
using InterOp.Logic.Utils;
using InterOp.Model;

namespace InterOp.IO.TextWrite
{
	/// <summary>
	/// Class for writing out InterOp data to a informal text format that is human readable.
	/// </summary>
	public class InterOpTextWriter
	{
		public static void LogColorMatrixMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.ColorMatrixData;
			// Returning here happens before the source's stream getter is called, so an empty data
			// set produces no output for this metric.
			if (!data.HasData) return;
			// Materialised as an array so the header loop can use Length and positional indexing.
			var channels = runMetrics.Run.Flowcell.ImageChannels.ToArray();

			var colorElementIndices = ChannelUtils.GetColorMatrixCrossTalkElementIndices(channels);

			var sb = new StringBuilder();

			sb.Append("Lane\tTile\tCycle");
			foreach (int index in colorElementIndices)
			{
				// Each cross-talk element index addresses an N x N matrix in row-major order, where
				// N is the number of image channels: index / N picks the row channel and index % N
				// the column channel. With four channels, index 6 gives channels[1] + channels[2].
				sb.Append("\tColorMatrix_" + channels[index / channels.Length] + channels[index % channels.Length]);
			}
			

			sb.AppendLine();

			// Row values come straight from m.ColorMatrix in stored order and line up with the
			// header columns by position only.
			foreach (var m in data.AllMetrics)
			{
				sb.Append(m.Lane + "\t" + m.Tile + "\t" + m.Cycle);
				foreach (var e in m.ColorMatrix)
				{
					// String concatenation formats each number with the current culture, so
					// decimal separators follow the machine's settings.
					float sNr = e;
					sb.Append("\t" + sNr);
				}
				sb.AppendLine();
			}

			// Disposing the StreamWriter at the end of the block flushes the buffer and closes the
			// stream handed out by the source.
			using (var tw = new System.IO.StreamWriter(metricsSource.GetColorMatrixMetrics()))
			{
				tw.Write(sb);
			}
		}

		public static void LogControlMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.ControlData;
			if (!data.HasData) return;
			var sb = new StringBuilder();
			sb.AppendLine("Lane\tTile\tRead\tControlName\tIndex\tCount");
			// One output line is written per record, control name and index, so a record whose
			// nested dictionaries are empty adds no lines at all.
			foreach (var m in data.AllMetrics)
			{
				foreach (var lutMap in m.ControlCounts)
				{
					foreach (var counts in lutMap.Value)
					{
						sb.AppendLine(m.Lane + "\t" + m.Tile + "\t" + m.Read + "\t" + lutMap.Key + "\t" + counts.Key + "\t" + counts.Value);
					}
				}
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetControlMetrics()))
			{
				tw.Write(sb);
			}
		}
		public static void LogCorrectedIntMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.CorrectedIntensityData;
			if (!data.HasData) return;
			var sb = new StringBuilder();

			// The header has one no-call count plus four base counts, then four called and four
			// corrected intensities; rows print CalledCounts, CorrectedIntCalled and
			// CorrectedIntAll in full, so they align only when those arrays hold 5, 4 and 4
			// entries.
			sb.Append("Lane\tTile\tCycle");
			string[] baseLabels = new[] { "A", "C", "G", "T" };
			sb.Append("\tCalledCounts_NC");
			foreach (var l in baseLabels)
				sb.Append("\tCalledCounts_" + l);
			foreach (var l in baseLabels)
				sb.Append("\tCalledIntensities_" + l);
			foreach (var l in baseLabels)
				sb.Append("\tCorrectedIntensities_" + l);
			sb.AppendLine("\tSNR\tAverageCycle1Intensity");

			foreach (var m in data.AllMetrics)
			{
				sb.Append(m.Lane + "\t" + m.Tile + "\t" + m.Cycle);

				foreach (var e in m.CalledCounts)
					sb.Append("\t" + e);
				foreach (var e in m.CorrectedIntCalled)
					sb.Append("\t" + e);
				foreach (var e in m.CorrectedIntAll)
					sb.Append("\t" + e);


				sb.AppendLine("\t" + m.SignalToNoise + "\t" + m.AverageCycleIntensity);
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetCorrectedIntMetrics()))
			{
				tw.Write(sb);
			}
		}

		public static void LogErrorMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.ErrorData;
			if (!data.HasData) return;
			var sb = new StringBuilder();

			sb.AppendLine("Lane\tTile\tCycle\tErrorRate\tTotalReads\tNumPerfectReads\tNumReadsWith1Error\tNumReadsWith2Errors\tNumReadsWith3Errors\tNumReadsWith4Errors");
			foreach (var m in data.AllMetrics)
			{
				// Records without exactly five read-error counts are skipped entirely; this also
				// keeps the indexing up to ReadErrors[4] below in range. The five slots map to
				// perfect reads and reads with one to four errors.
				if (m.ReadErrors.Length != 5) continue;

				sb.AppendLine(
					m.Lane + "\t" +
					m.Tile + "\t" +
					m.Cycle + "\t" +
					m.ErrorRate + "\t" +
					m.TotalReads + "\t" +
					m.ReadErrors[0] + "\t" +
					m.ReadErrors[1] + "\t" +
					m.ReadErrors[2] + "\t" +
					m.ReadErrors[3] + "\t" +
					m.ReadErrors[4]
					);
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetErrorMetrics()))
			{
                tw.Write(sb);
			}

		}
		
		public static void LogEventMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.EventData;
			if (!data.HasData) return;
			var sb = new StringBuilder();

			sb.AppendLine("Lane\tTile\tCycle\tEventType\tPointTime\tPointTicks\tValue\tElapsedMs\tElapsedTicks");
			
			foreach (var m in data.AllMetrics)
			{
				
				// One line per event record with nine fixed columns, in the same order as the
				// header.
				sb.AppendLine(
					m.Lane + "\t" +
					m.Tile + "\t" +
					m.Cycle + "\t" +
					m.EType + "\t" +
					m.PointTime + "\t" +
					m.PointTicks + "\t" +
					m.Value + "\t" +
					m.ElapsedMilliseconds + "\t" +
					m.ElapsedTicks
					);
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetEventMetrics()))
			{
                tw.Write(sb);
			}
		}
		public static void LogExtractionMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.ExtractionData;
			if (!data.HasData) return;
			var sb = new StringBuilder();

			sb.Append("Lane\tTile\tCycle");
			// The channel collection sets both header width and row loop bounds, so Intensities
			// and FocusScores need at least channels.Count entries each.
			var channels = runMetrics.Run.Flowcell.ImageChannels;
			foreach (var ch in channels)
			{
				sb.Append("\tP90_" + ch);
			}
			foreach (var ch in channels)
			{
				sb.Append("\tFWHM_" + ch);
			}
			sb.AppendLine("\tTime");
			foreach (var m in data.AllMetrics)
			{
				sb.Append(m.Lane + "\t" + m.Tile + "\t" + (m.Cycle));
				for (int ch = 0; ch < channels.Count; ch++) sb.Append("\t" + m.Intensities[ch]);
				for (int ch = 0; ch < channels.Count; ch++) sb.Append("\t" + m.FocusScores[ch]);
				sb.AppendLine("\t" + m.Time);
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetExtractionMetrics()))
			{
				tw.Write(sb);
			}
		}
		public static void LogFwhmGridMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.FwhmGridData;
			if (!data.HasData) return;
			var sb = new StringBuilder();

			sb.Append("Lane\tTile\tCycle");
			var channels = runMetrics.Run.Flowcell.ImageChannels;
			foreach (var ch in channels)
			{
				// Header names run channel, then y, then x, with x printed before y in each name;
				// the row loops below must use exactly this nesting.
				for (int y = 0; y < data.NumberOfGridsY; y++)
				{
					for (int x = 0; x < data.NumberOfGridsX; x++)
					{
						sb.Append("\tFWHM_" + ch + "_" + x + "_" + y);
					}
				}
			}
			
			sb.AppendLine();
			foreach (var m in data.AllMetrics)
			{
				sb.Append(m.Lane + "\t" + m.Tile + "\t" + (m.Cycle));
				for (int ch = 0; ch < channels.Count; ch++)
				{
					for (int y = 0; y < data.NumberOfGridsY; y++)
					{
						for (int x = 0; x < data.NumberOfGridsX; x++)
						{
							// Each channel's FWHM grid is a flat row-major array. With
							// NumberOfGridsX = 3, cell x = 1, y = 1 is element 1 * 3 + 1 = 4.
							sb.Append("\t" + m.Fwhm[ch][y * data.NumberOfGridsX + x]);
						}
					}
				}
				sb.AppendLine();
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetFwhmGridMetrics()))
			{
				tw.Write(sb);
			}
		}
		public static void LogImageMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.ImageData;
			if (!data.HasData) return;
			var sb = new StringBuilder();

			sb.Append("Lane\tTile\tCycle");
			var channels = runMetrics.Run.Flowcell.ImageChannels;
			foreach (var ch in channels)
			{
				sb.Append("\tMinContrast_" + ch);
			}
			foreach (var ch in channels)
			{
				sb.Append("\tMaxContrast_" + ch);
			}

			sb.AppendLine();
			foreach (var m in data.AllMetrics)
			{
				sb.Append(m.Lane + "\t" + m.Tile + "\t" + (m.Cycle));
				// All minimum-contrast values for every channel come first, then all
				// maximum-contrast values, matching the two header loops.
				for (int ch = 0; ch < channels.Count; ch++) sb.Append("\t" + m.MinContrast[ch]);
				for (int ch = 0; ch < channels.Count; ch++) sb.Append("\t" + m.MaxContrast[ch]);
				sb.AppendLine();
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetImageMetrics()))
			{
				tw.Write(sb);
			}
		}
		public static void LogIndexMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.IndexData;
			if (!data.HasData) return;
			var sb = new StringBuilder();

			sb.AppendLine("Lane\tTile\tRead\tIndex\tCount\tSampleID\tSampleProject");
			foreach (var m in data.AllMetrics)
			{
				// Each index key gets its own line holding its count, sample ID and sample
				// project.
				foreach (var lutMap in m.Indexes)
				{
					sb.AppendLine(m.Lane + "\t" + m.Tile + "\t" + m.Read + "\t" + lutMap.Key + "\t" + lutMap.Value.Count + "\t" + lutMap.Value.SampleId + "\t" + lutMap.Value.SampleProject);
				}
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetIndexMetrics()))
			{
				tw.Write(sb);
			}
		}

		/// <summary>
		/// The arguments are not used; the method only returns the list, and its signature matches
		/// the selector WriteToText accepts. List order is the order in which the outputs are
		/// written.
		/// </summary>
		public static List<Action<RunMetrics, IMetricsSource>> WriteAllMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			return new List<Action<RunMetrics, IMetricsSource>>
			{
         			LogExtractionMetrics,
				LogCorrectedIntMetrics,
				LogQualityMetrics,
				LogErrorMetrics,
				LogEmpiricalPhasingMetrics,
				LogRegistrationMetrics,
				LogPfGridMetrics,
				LogControlMetrics,
				LogIndexMetrics,
				LogTileMetrics,
				LogEventMetrics,
				LogColorMatrixMetrics,
				LogFwhmGridMetrics,
				LogImageMetrics
			};
		}

		public static void WriteToText(IMetricsSource metricsSource, RunMetrics runMetrics, Func<RunMetrics, IMetricsSource, List<Action<RunMetrics, IMetricsSource>>> getMetricsToLoad = null)
		{
			try
			{
                // A null selector falls back to writing every metric kind.
                if(getMetricsToLoad == null) getMetricsToLoad = WriteAllMetrics;

				var subroutines = getMetricsToLoad(runMetrics, metricsSource);

				// The first Log method that throws stops the rest, so later metric kinds are not
				// written.
				foreach(var subroutine in subroutines) 
					subroutine(runMetrics, metricsSource);
			}
			catch (Exception ex)
			{
				// The exception is rethrown wrapped, keeping the original as InnerException and
				// adding the run name to the message.
				throw new Exception(string.Format("Unable to load data for run {0}: {1}", runMetrics.Run.Name, ex.Message), ex);
			}
		}

		public static void LogPfGridMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.PfGridData;
			if (!data.HasData) return;
			var sb = new StringBuilder();
			sb.Append("Lane\tTile\tAreaPerMm2");

			// Bins are named x outer, y inner, for total cluster counts first and then
			// passing-filter counts; rows read the two-dimensional arrays as [x, y] in the same
			// order.
			for (int x = 0; x < data.NumBinsX; x++)
			{
				for (int y = 0; y < data.NumBinsY; y++)
				{
					sb.Append("\tClusterCount_" + x + "_" + y);
				}
			}
			for (int x = 0; x < data.NumBinsX; x++)
			{
				for (int y = 0; y < data.NumBinsY; y++)
				{
					sb.Append("\tPFClusterCount_" + x + "_" + y);
				}
			}
			
			sb.AppendLine();

			foreach (var m in data.AllMetrics)
			{
				// The third column is data.LocsAreaInMm, taken from the whole data set rather than
				// the record, so every row repeats the same value.
				sb.Append(m.Lane + "\t" + m.Tile + "\t" + data.LocsAreaInMm);
				for (int x = 0; x < data.NumBinsX; x++)
				{
					for (int y = 0; y < data.NumBinsY; y++)
					{
						sb.Append("\t" + m.ClusterCount[x, y]);
					}
				}
				for (int x = 0; x < data.NumBinsX; x++)
				{
					for (int y = 0; y < data.NumBinsY; y++)
					{
						sb.Append("\t" + m.PfClusterCount[x, y]);
					}
				}
				sb.AppendLine();
			}
			using (var tw = new System.IO.StreamWriter(metricsSource.GetPfGridMetrics()))
			{
				tw.Write(sb);
			}
		}
		public static void LogEmpiricalPhasingMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.EmpiricalPhasingData;
			if (!data.HasData) return;
			var sb = new StringBuilder();
			sb.AppendLine("Lane\tTile\tCycle\tPhasing\tPrephasing");

			foreach (var m in data.AllMetrics)
			{
				// One line per record: lane, tile, cycle and its two phasing values.
				sb.AppendLine(m.Lane + "\t" + m.Tile + "\t" + m.Cycle + "\t" + m.Phasing + "\t" + m.Prephasing);
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetEmpiricalPhasingMetrics()))
			{
				tw.Write(sb);
			}
		}
		public static void LogQualityMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.QscoreData;
			if (!data.HasData) return;

			var sb = new StringBuilder();

			sb.Append("Lane\tTile\tCycle");
			// Binned data gets one header column per bin, named from the bin's Value; unbinned
			// data gets a fixed Q1 to Q50. Every row writes all of QScoreHist, so its length must
			// match whichever header was chosen.
			if (data.IsBinned)
			{
				foreach(var bin in data.QScoreBins)
					sb.Append("\tQ" + bin.Value);
			}
			else
			{
				for (int i = 1; i <= 50; i++)
					sb.Append("\tQ" + i);
			}
			
			sb.AppendLine();

			foreach (var m in data.AllMetrics)
			{
				sb.Append(m.Lane + "\t" + m.Tile + "\t" + m.Cycle);

				foreach (var qCount in m.QScoreHist)
					sb.Append("\t" + qCount);
				
				sb.AppendLine();
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetQMetrics()))
			{
				tw.Write(sb);
			}

		}

		public static void LogRegistrationMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.RegistrationData;
			if (!data.HasData) return;
			var affinePositions = new List<string> { "TranslationX", "TranslationY", "MagnificationX", "MagnificationY", "ShearXY", "ShearYX" };
			var subTileCorners = new List<string> { "NW", "NE", "SW", "SE" };
			var subTileData = new List<string> { "OffsetX", "OffsetY", "Score" };
			var sb = new StringBuilder();

			sb.Append("Lane\tTile\tCycle");
			// Channel names are upper-cased for the header. With two channels the header gains 2 *
			// 6 affine columns and 2 * 4 * 3 = 24 subtile columns.
			var channels = runMetrics.Run.Flowcell.ImageChannels.Select((x) => x.ToUpperInvariant()).ToList();
			foreach (var ch in channels)
			{
				foreach (var d in affinePositions)
				{
					sb.Append("\tAffineTransform_" + ch + "_" + d);
				}
			}
			foreach (var ch in channels)
			{
				foreach (var corner in subTileCorners)
				{
					foreach (var d in subTileData)
					{
						sb.Append("\tSubtileOffset_" + ch + "_" + corner + "_" + d);
					}
				}
			}

			sb.AppendLine();

			foreach (var m in data.AllMetrics)
			{
				sb.Append(m.Lane + "\t" + m.Tile + "\t" + m.Cycle);
				// AffineTransform and SubTileOffsets are flattened as nested sequences, outer loop
				// first, and their order must match the channel-first header layout above.
				foreach (var align in m.AffineTransform)
				{
					foreach (float e in align)
					{
						float sNr = e;
						sb.Append("\t" + sNr);
					}
				}
				foreach (var align in m.SubTileOffsets)
				{
					foreach (float e in align)
					{
						float sNr = e;
						sb.Append("\t" + sNr);
					}
				}
				sb.AppendLine();
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetRegistrationMetrics()))
			{
				tw.Write(sb);
			}
		}
		public static void LogTileMetrics(RunMetrics runMetrics, IMetricsSource metricsSource)
		{
			var data = runMetrics.TileMetricData;
			if (!data.HasData) return;
			var sb = new StringBuilder();
			sb.Append("Lane\tTile\tClusterDensity\tClusterDensityPf\tClusterCount\tClusterCountPf");

			// Reads are numbered from 1 to Run.Reads.Count, and each read adds aligned, phasing
			// and prephasing columns.
			for (int r = 1; r <= runMetrics.Run.Reads.Count; r++)
			{
				sb.Append("\tPercentAligned_R" + (r));
				sb.Append("\tPercentPhasing_R" + (r));
				sb.Append("\tPercentPrephasing_R" + (r));
			}
			
			sb.AppendLine();
			
			foreach (var m in data.AllMetrics)
			{
				sb.Append(m.Lane + "\t" + m.Tile + "\t" + m.ClusterDensity + "\t" + m.ClusterDensityPf + "\t" + m.ClusterCount + "\t" + m.ClusterCountPf);

				for (int r = 1; r <= runMetrics.Run.Reads.Count; r++)
				{
					// A read missing from a record's dictionary is written as NaN so later columns
					// stay aligned. For example, with two reads and PercentAligned holding only
					// key 1, the PercentAligned_R2 cell reads NaN.
					sb.Append("\t" + (m.PercentAligned.ContainsKey(r) ? m.PercentAligned[r] : float.NaN));
					sb.Append("\t" + (m.PercentPhasing.ContainsKey(r) ? m.PercentPhasing[r] : float.NaN));
					sb.Append("\t" + (m.PercentPrephasing.ContainsKey(r) ? m.PercentPrephasing[r] : float.NaN));
				}
				sb.AppendLine();
			}

			using (var tw = new System.IO.StreamWriter(metricsSource.GetTileMetrics()))
			{
				tw.Write(sb);
			}
		}
	}
}
