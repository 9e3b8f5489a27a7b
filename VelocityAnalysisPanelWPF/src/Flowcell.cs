/*
 * Loads a sequencing run's metrics from a run folder and reports load progress by byte count.
 * LoadData builds a file source from RunFolder, reads only the metrics the given tab needs, checks
 * that the run info has a flowcell and reads, and tells the file adapter the load finished, on
 * success or failure. LoadInterOpsForTab then loads another tab's metrics into the existing
 * RunData, so it does nothing until LoadData has run. Progress is the bytes reported so far
 * divided by the summed length of the tab's streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using Ralnedex.InterOp;
using InterOp.IO.Read.Source;
using InterOp.IO.Read;
using InterOp.Model;


namespace VelocityAnalysisPanelWPF
{
    public class Flowcell
    {
        public RunMetrics RunData { get; set; }
        public string RunFolder { get; set; }

        /// <summary>
        /// Empty until run data is loaded, then the flowcell barcode from the run info.
        /// </summary>
        public string Id { get { return RunData == null ? string.Empty : RunData.Run.Flowcell.Barcode; } }

        public FileSystemSource FileSystemSource { get; set; }
        

        public InterOpFileAdapter FileAdapter = new InterOpFileAdapter();

        public static long GetInterOpBytes(List<System.IO.Stream> streamList)
        {
            // Null streams are skipped, so a missing metric file adds zero bytes, and an empty
            // list gives 0.
            return streamList.Where(stream => null != stream).Sum(stream => stream.Length);
        }

        public void LoadInterOpsForTab(int tabToLoad, Action<float, string> loadPercent)
        {
            if (RunData == null) return;

            Action<int> loadConversion = null;
            if (loadPercent != null)
            {
                loadConversion = SetupLoadConversion(tabToLoad, loadPercent);
            }
            InterOpStreamReader.LoadInterOps(RunData, FileSystemSource, true, MetricsToLoad.LoadMetrics(loadConversion, MetricsToLoad.GetAttributeFromTab(tabToLoad, Properties.Settings.Default.RalnedexUseOnly)));
        }

        private Action<int> SetupLoadConversion(int tabToLoad, Action<float, string> loadPercent)
        {
            // With no stream list for the tab, null is returned and loading goes ahead without
            // progress reports.
            List<System.IO.Stream> listToLoad = MetricsToLoad.GetStreamsForTab(FileSystemSource, tabToLoad, Properties.Settings.Default.RalnedexUseOnly);
            if (null == listToLoad)
                return null;

            long bytesToRead = GetInterOpBytes(listToLoad);
            int byteCount = 0;
            Action<int> loadConversion = i =>
            {
                // Each report adds its bytes to the captured running total under a lock on this
                // Flowcell. With 1000 bytes in total, reports of 250 and then 500 give fractions
                // 0.25 and 0.75.
                lock (this)
                {
                    byteCount += i;
                    loadPercent((byteCount / (float)bytesToRead), "Loading...");
                }
            };
            return loadConversion;
        }

        public void LoadData(Action<float, string> loadPercent, int tabToLoad)
        {
            try
            {
                // RunData is cleared before loading, so an empty RunFolder or a failed load leaves
                // no stale run behind. When RunFolder is null or empty, OnLoadComplete is not
                // called.
                FileSystemSource = new FileSystemSource(RunFolder, true);
                RunData = null;
                if (!string.IsNullOrEmpty(RunFolder))
                {
                    Action<int> loadConversion = null;
                    if (loadPercent != null)
                    {
                        loadConversion = SetupLoadConversion(tabToLoad, loadPercent);
                    }
                    // The metric selector ignores its first two arguments and picks the metric set
                    // from the tab and the user setting.
                    RunData = InterOpStreamReader.LoadRunData(FileSystemSource, loadConversion, true, (r, s, onLoad) => MetricsToLoad.LoadMetrics(onLoad, MetricsToLoad.GetAttributeFromTab(tabToLoad, Properties.Settings.Default.RalnedexUseOnly)));
                    // Throws when the run info is incomplete, and the catch below handles that
                    // exception too.
                    ValidateData(RunData);
                    FileAdapter.OnLoadComplete();
                }
            }
            catch (Exception)
            {
                // The adapter is told the load finished even on failure, and the bare throw keeps
                // the original exception and stack.
                FileAdapter.OnLoadComplete();
            
                throw;
            }

        }

        public void ValidateData(RunMetrics runData)
        {
            if (runData == null || runData.Run == null || runData.Run.Flowcell == null || runData.Run.Reads == null)
                throw new Exception("RunInfo.xml is missing or incomplete - it needs a Reads and a Flowcell section for SAV to work");
        }
    }
}
