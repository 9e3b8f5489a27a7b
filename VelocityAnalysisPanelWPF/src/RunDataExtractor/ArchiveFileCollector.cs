using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace VelocityAnalysisPanelWPF.RunDataExtractor
{
    /// <summary>
    /// A file to add to the archive, containing the full path
    /// of the source, and the archive path should the archive
    /// and file name differ.
    /// </summary>
    public class ArchiveFileCollector
    {
        public string FullPath { get; set; }

        public string ArchivePath { get; set; }

        /// <summary>
        /// Adds the file to a ZIP archive and names it using the ArchivePath.
        /// </summary>
        /// <param name="zipArchive">The ZIP archive to add to.</param>
        public void AddToArchive(ZipArchive zipArchive)
        {
            var entry = zipArchive.CreateEntry(ArchivePath, CompressionLevel.Optimal);
            using (var source = File.OpenRead(FullPath))
            using (var entryStream = new BinaryWriter(entry.Open()))
            {
                // The file is copied in 32 KB chunks, so large files are never held in memory
                // whole.
                var buffer = new byte[32768];
                int bytesRead;
                while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    entryStream.Write(buffer, 0, bytesRead);
                }
            }
        }
    }

    /// <summary>
    /// Various helpers.
    /// </summary>
    public class PathHelpers
    {
        /// <summary>
        /// Joins a directory path and a file name.
        /// </summary>
        /// <param name="first">The directory path.</param>
        /// <param name="second">The file name.</param>
        /// <returns>The combined file path.</returns>
        public static string CombinePath(string first, string second)
        {
            // Leading separators are trimmed because Path.Combine returns the second part alone
            // when it is rooted. For example, "Run1" and "\InterOp\a.bin" give
            // "Run1\InterOp\a.bin".
            return Path.Combine(first, second.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        }

        /// <summary>
        /// Gets a listing of all of the files to include in the archive. 
        /// </summary>
        /// <param name="runDirectory">The run directory</param>
        /// <param name="sub">The subdirectory within the archive</param>
        /// <param name="writer">Stream to capture errors</param>
        /// <returns>A list of file to include in the archive.</returns>
        public static IEnumerable<ArchiveFileCollector> GetRunFiles(string runDirectory, string sub, StreamWriter writer)
        {
            var returnList = new List<ArchiveFileCollector>();

            // A missing run directory gives an empty list and writes nothing to the log.
            if (!Directory.Exists(runDirectory))
            {
                return returnList;
            }

            // The empty name stands for the run folder itself. Only top-level files of each folder
            // are taken, not files in nested folders.
            var subDirectories = new List<string> { "", "InterOp", "RTALogs", "Logs" };
            foreach (var directory in subDirectories.Select(p => Path.Combine(runDirectory, p)))
            {
                if (!Directory.Exists(directory))
                {
                    writer.WriteLine(@"Does not exist: " + directory);
                    continue;
                }
                // The length check keeps Substring from returning an empty name. For "C:\Run" and
                // "C:\Run\Logs\x.log" it yields "\Logs\x.log".
                returnList.AddRange(Directory.GetFiles(directory).Where(file => runDirectory.Length < file.Length).Select(file => new ArchiveFileCollector
                {
                    FullPath = file,
                    ArchivePath = CombinePath(sub, file.Substring(runDirectory.Length))
                }));
            }
            
            return returnList;
        }
    }

}
