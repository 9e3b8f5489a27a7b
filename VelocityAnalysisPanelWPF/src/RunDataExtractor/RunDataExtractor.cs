/*
 * Packs run folders into a zip archive, with a Readme.txt entry that serves as the log of the
 * extraction. The first overload archives one path under a folder named after the archive file.
 * The second gathers recent run folders from a fixed table of source roots into RunData.zip. In
 * both, PathHelpers.GetRunFiles first collects ArchiveFileCollector items while writing its own
 * notes to the readme, and only afterwards is each item added, so the readme writer stays open for
 * the whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;


namespace VelocityAnalysisPanelWPF.RunDataExtractor
{
    public class RunDataExtractor
    {
        /// <summary>
        /// The archive file is created or truncated before the source is checked, so a missing
        /// source still leaves a zip that holds only the readme.
        /// </summary>
        public static void SaveZip(string outputArchive, string singleRunPath)
        {
            // Example: outputArchive "C:\out\Run42.zip" gives runName "Run42", so the readme entry
            // is "Run42\Readme.txt" and the collected files also go under "Run42".
            string runName = Path.GetFileNameWithoutExtension(outputArchive);

            using (var fileStream = new FileStream(outputArchive, FileMode.Create))
            {
                // Update mode, unlike Create mode, allows more than one entry stream to be open at
                // once, and the readme writer stays open while the entries below are added.
                using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Update))
                {

                    var subDir = runName;


                    var readmeFile = archive.CreateEntry(Path.Combine(subDir, "Readme.txt"), CompressionLevel.Optimal);

                    using (var readme = new StreamWriter(readmeFile.Open()))
                    {
                        readme.WriteLine(runName + " extraction started " + DateTime.Now);

                        var premovedFilesToArchive = new List<ArchiveFileCollector>();
                        // Either a directory or a single file is accepted; when neither exists,
                        // the early return still disposes the writer, archive and stream, leaving
                        // the start line and this message.
                        if (!Directory.Exists(singleRunPath) && !File.Exists(singleRunPath))
                        {
                            readme.WriteLine("Nothing at " + singleRunPath);
                            return;
                        }

                        // Inserting at Count appends, so items keep the order in which GetRunFiles
                        // returns them.
                        premovedFilesToArchive.InsertRange(
                            premovedFilesToArchive.Count,
                            PathHelpers.GetRunFiles(singleRunPath, subDir, readme)
                        );


                        foreach (var fileToArchive in premovedFilesToArchive)
                        {

                            // The extension is compared exactly, so only lowercase ".zip" paths
                            // are skipped, and skipped items get no readme line.
                            if (Path.GetExtension(fileToArchive.ArchivePath) != ".zip")//adding archive in archive cause problem
                            {
                                readme.WriteLine("Adding to archive: " + fileToArchive.ArchivePath);
                                try
                                {
                                    // A failure on one item is logged and the loop goes on, so the
                                    // remaining files are still archived.
                                    fileToArchive.AddToArchive(archive);
                                }
                                catch (Exception ex)
                                {
                                    readme.WriteLine("Exception " + ex);
                                }
                            }
                        }


                        readme.WriteLine(runName + " extraction finished " + DateTime.Now);
                    }
                }
            }
        }



        /// <summary>
        /// Writes RunData.zip into dropPath and replaces any existing file.
        /// </summary>
        public static void SaveZip(string dropPath)
        {
            var zipPath = Path.Combine(dropPath, "RunData.zip");



            using (var fileStream = new FileStream(zipPath, FileMode.Create))
            {
                using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Update))
                {
                    var entry = archive.CreateEntry(Path.Combine("RunData", "Readme.txt"), CompressionLevel.Optimal);

                    using (var writer = new StreamWriter(entry.Open()))
                    {
                        writer.WriteLine("RunData extraction started " + DateTime.Now);
                        // Item1 is the source root to scan and Item2 is the archive folder its
                        // runs go under; the last two roots share "RunData\NET".
                        var shareAndPlaceList = new List<Tuple<string, string>>()
                        {
                            new Tuple<string,string>(@"E:\Ralnedex\HiSeqTemp", Path.Combine("RunData", "E")),
                            new Tuple<string,string>(@"O:\Ralnedex\HiSeqTemp", Path.Combine("RunData", "O")),
                            new Tuple<string,string>(@"S:\Ralnedex\HiSeqTemp", Path.Combine("RunData", "S")),
                            new Tuple<string,string>(@"D:\Ralnedex\basespace broker\_logs", Path.Combine("RunData", "DBSB")),
                            new Tuple<string,string>(@"\\fileserver.example\d$\RTA2.0_Automation_Output_SmokeTest\20140328-09-57", Path.Combine("RunData", "NET")),
                            new Tuple<string,string>(@"\\fileserver.example\d$\rta2.1.x_automation_output_regressiontest\20140312-06-03", Path.Combine("RunData", "NET")),
                        };

                        var premovedFilesToArchive = new List<ArchiveFileCollector>();

                        
                        foreach (var item in shareAndPlaceList)
                        {
                            if (!Directory.Exists(item.Item1) && !File.Exists(item.Item1))
                            {
                                writer.WriteLine("Nothing at " + item.Item1);
                                continue;
                            }

                            // Keeps the four subfolders with the latest LastWriteTime; a root with
                            // fewer subfolders yields all of them.
                            var runDirs = Directory.GetDirectories(item.Item1).OrderByDescending(s => new DirectoryInfo(s).LastWriteTime).Take(4);//assume 4 rta and sav folders most recent
                            foreach (var run in runDirs)
                            {
                                // Covers a folder that vanishes between listing and collection.
                                if (!Directory.Exists(run))
                                {
                                    writer.WriteLine("No directory " + run);
                                    continue;
                                }

                                // Each run goes under Item2 plus its folder name, e.g. a folder
                                // "...\Run7" under the E root ends up at "RunData\E\Run7".
                                premovedFilesToArchive.InsertRange(
                                    premovedFilesToArchive.Count,
                                    PathHelpers.GetRunFiles(run, Path.Combine(item.Item2, Path.GetFileName(run)), writer)
                                );
                            }
                        }

                        // Unlike the single-run overload, no extension filter is applied here.
                        foreach (var fileToArchive in premovedFilesToArchive)
                        {
                            writer.WriteLine("Adding to archive: " + fileToArchive.ArchivePath);
                            try
                            {
                                fileToArchive.AddToArchive(archive);
                            }
                            catch (Exception ex)
                            {
                                writer.WriteLine("Exception " + ex);
                            }

                        }
                        writer.WriteLine("RunData extraction finished " + DateTime.Now);
                    }
                }
            }
        }
    }
}
