/*
 * Manages working folders for report building, one subfolder per session id under a Documentation
 * folder in the temporary path. GetSessionRepository creates a session's folder and wraps it in a
 * ReportBuilderRepository. CreateSessionFilesArchive zips named report files from that folder into
 * an archive in the same folder. The delete methods remove one session's folder, the folders older
 * than a day, or all of them.
 */
using Welletec.Vertical.Reports.Builder;

using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Web.Server
{
    internal class TechReportBuilderSessionRepository
    {
        private static readonly string _RepositoryRootPath = Path.Combine(VerticalEnvironment.TemporaryPath, "Documentation");

        public ReportBuilderRepository GetSessionRepository(Guid sessionId)
        {
            if (!Directory.Exists(_RepositoryRootPath))
            {
                Directory.CreateDirectory(_RepositoryRootPath);
            }
            // The "n" format gives 32 hex digits without hyphens, so the same id always maps to
            // the same folder name.
            string directoryPath = Path.Combine(_RepositoryRootPath, sessionId.ToString("n"));
            // CreateDirectory does nothing when the folder already exists, so asking again for a
            // session reuses its folder and files.
            Directory.CreateDirectory(directoryPath);
            return new ReportBuilderRepository(directoryPath);
        }

        public async Task DeleteSessionData(Guid sessionId, CancellationToken cancellationToken)
        {
            await Task.Run(() =>
            {
                string directoryPath = Path.Combine(_RepositoryRootPath, sessionId.ToString("n"));
                if (Directory.Exists(directoryPath))
                {
                    // The recursive delete removes the session's files together with its folder; a
                    // missing folder is simply skipped.
                    Directory.Delete(directoryPath, true);
                }
            });
        }

        public async Task DeleteOutdatedData(CancellationToken cancellationToken)
        {
            await DeleteDataAsync(false, cancellationToken);
        }

        public async Task DeleteAllData(CancellationToken cancellationToken)
        {
            await DeleteDataAsync(true, cancellationToken);
        }

        public async Task CreateSessionFilesArchive(Guid sessionId, string archiveName, string[] reportsNames, CancellationToken cancellationToken)
        {
            string directoryPath = Path.Combine(_RepositoryRootPath, sessionId.ToString("n"));

            if (!Directory.Exists(directoryPath))
            {
                throw new NotFoundException(Resources.BuildReportSessionNotFound);
            }

            string path = GetSessionFilePath(directoryPath, archiveName, nameof(archiveName));

            // An archive that already exists is returned as-is, before the report list is checked,
            // so repeated calls do not rebuild it.
            if (File.Exists(path))
            {
                return;
            }

            if (reportsNames == null || !reportsNames.Any())
            {
                throw new ArgumentException(Resources.ReportsListIsEmpty, nameof(reportsNames));
            }

            // Each report name passes through the path check, so a name that leads outside the
            // session folder throws ArgumentException before the existence test; otherwise the
            // first missing file is reported.
            string notFoundFile = reportsNames.FirstOrDefault(reportName => !File.Exists(GetSessionFilePath(directoryPath, reportName, nameof(reportsNames))));
            if (!string.IsNullOrEmpty(notFoundFile))
            {
                throw new FileNotFoundException(string.Format(Resources.BuildReport_File_NotFound, notFoundFile));
            }

            // in this block we work with file stream, zip archive and streams of attached report files,
            // so it is necessary to dispose them when they are no longer needed,
            // because they can not be returned directly from current method
#pragma warning disable CA2000 // Ликвидировать объекты перед потерей области
            // Only an archive that this call created is deleted when writing it fails.
            bool created = false;
            try
            {
                // FileMode.Create overwrites any file at that path. created becomes true only
                // after the open succeeds, so a failed open leaves nothing to delete.
                await using FileStream zipStream = File.Open(path, FileMode.Create);
                created = true;
                // leaveOpen is true, so disposing the archive writes its central directory to the
                // stream without closing it; the outer await using closes the stream afterwards.
                using (ZipArchive zip = new ZipArchive(zipStream, ZipArchiveMode.Create, true))
#pragma warning restore CA2000 // Ликвидировать объекты перед потерей области
                {
                    foreach (string fileName in reportsNames)
                    {
                        ZipArchiveEntry reportEntry = zip.CreateEntry(fileName);
                        Stream entryStream = reportEntry.Open();
#pragma warning disable CA2000 // Ликвидировать объекты перед потерей области
                        await using FileStream reportStream = File.Open(GetSessionFilePath(directoryPath, fileName, nameof(reportsNames)), FileMode.Open, FileAccess.ReadWrite);
#pragma warning restore CA2000 // Ликвидировать объекты перед потерей области
                        await reportStream.CopyToAsync(entryStream, cancellationToken);
                        // Closing the entry stream completes that entry before the next one is
                        // created.
                        entryStream.Close();
                    }
                }
            }
            catch
            {
                // Removes the partial archive, so a later call does not find it and return early
                // at the existence check.
                if (created)
                    File.Delete(path);
                throw;
            }
        }

        /// <summary>
        /// Resolves a file name inside the session folder and throws ArgumentException when the
        /// result lies outside the folder or is the folder itself. For folder
        /// /tmp/Documentation/abc, "r.pdf" gives /tmp/Documentation/abc/r.pdf, "../x.pdf" resolves
        /// to /tmp/Documentation/x.pdf and lacks the prefix, and an empty name resolves to the base
        /// path itself and fails the length test.
        /// </summary>
        private static string GetSessionFilePath(string directoryPath, string fileName, string paramName)
        {
            // The trailing separator makes the prefix test match whole folder names, so a sibling
            // folder such as abc2 does not count as inside abc.
            string basePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(directoryPath)) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.Ordinal) || fullPath.Length == basePath.Length)
            {
                throw new ArgumentException(null, paramName);
            }
            return fullPath;
        }

        private async Task DeleteDataAsync(bool deleteAll, CancellationToken cancellationToken)
        {
            await Task.Run(() =>
            {
                if (!Directory.Exists(_RepositoryRootPath))
                {
                    return;
                }

                string[] directories = Directory.GetDirectories(_RepositoryRootPath);
                foreach (string directory in directories)
                {
                    if (!deleteAll)
                    {
                        DateTime creationTime = Directory.GetCreationTime(directory);
                        // When deleteAll is false, folders created within the last 24 hours by
                        // local time are kept; a folder created 30 hours ago is deleted.
                        if (creationTime >= DateTime.Now.AddDays(-1))
                        {
                            continue;
                        }
                    }
                    Directory.Delete(directory, true);
                }
            }, cancellationToken);
        }
    }
}
