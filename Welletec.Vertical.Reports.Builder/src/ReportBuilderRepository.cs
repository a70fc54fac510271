using System.Collections.Concurrent;
using System.Text.Json;

using Welletec.Pdf;
using Welletec.Reports.Builder;
using Welletec.Vertical.Web;

namespace Welletec.Vertical.Reports.Builder
{
	/// <summary>
	/// Представляет реализацию репозитория для сборки отчета.
	/// </summary>
	public class ReportBuilderRepository
	{
		/// <summary>
		/// Имя файла, в котором сохранен контекст построения отчета.
		/// </summary>
		private const string CONTEXT_FILE_NAME = "report_builder_context.json";

		/// <summary>
		/// Имя файла, в котором сохранена модель представления.
		/// </summary>
		private const string PRESENTATION_MODEL_FILE_NAME = "presentation_model.json";

		/// <summary>
		/// Имя файла, в котором сохранена конфигация генератора отчетов.
		/// </summary>
		private const string BUILDER_CONFIGURATION_FILE_NAME = "builder_configuration.json";

		/// <summary>
		/// Имя файла, в котором сохранены файлы с вложениями отчета.
		/// </summary>
		private const string ESSENTIALS_FILE_NAME = "complect_essentials.dat";

		/// <summary>
		/// Имя файла, в котором сохранено оглавление отчета.
		/// </summary>
		private const string TABLE_OF_CONTENTS_FILE_NAME = "table_of_contents.json";

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ReportBuilderRepository"/>.
		/// </summary>
		/// <param name="repositoryPath">Директория для хранения неготового отчета.</param>
		public ReportBuilderRepository(string repositoryPath)
		{
			RepositoryPath = repositoryPath;
		}

		/// <summary>
		/// Директория для хранения неготового отчета.
		/// </summary>
		public string RepositoryPath { get; }

		/// <summary>
		/// Сохраняет файлы по имени репозитория.
		/// </summary>
		/// <param name="reportName">Имя файла отчета.</param>
		/// <param name="report">Экземпляр <see cref="Welletec.Reports.Document"/>, который содержит параметры конечного отчета.</param>
		/// <param name="imageExportOptions">Параметры экспорта для изображений.</param>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Идентификаторы сохранённых документов.</returns>
		public async Task<string[]> AddReport(string reportName, Welletec.Reports.Document report, Welletec.Reports.ImageOptions imageExportOptions, CancellationToken cancellationToken)
		{
			// A concurrent collection is needed because both save tasks add to it in parallel. The
			// order of the returned names is therefore not fixed.
			ConcurrentBag<string> fileNames = [];
			// Both files are written in parallel. They cannot compete for the same name because
			// their extensions differ. The cancellation token only stops a task that has not
			// started yet. If either save throws, the exception surfaces here and no names are
			// returned, even for a file that was written.
			await Task.WhenAll(
				Task.Run(Save, cancellationToken),
				Task.Run(SavePdfDocument, cancellationToken));

			return [.. fileNames];

			// Never overwrites an existing file. If "Report.pdf" exists, it tries "Report_2.pdf",
			// then "Report_3.pdf", and so on. A name that escapes the repository is reported as a
			// bad reportName.
			string GetFileName(string fileName, string extension)
			{
				var filePath = GetRepositoryFilePath($"{fileName}.{extension}")
					?? throw new ArgumentException(null, nameof(reportName));
				var index = 2;
				while (File.Exists(filePath))
				{
					filePath = GetRepositoryFilePath($"{fileName}_{index++}.{extension}")
						?? throw new ArgumentException(null, nameof(reportName));
				}

				return filePath;
			}
			void Save()
			{
				var filePath = GetFileName(reportName, "vrp");
				// FileShare.Delete lets the file be deleted while it is being written, but other
				// readers and writers are locked out until it is closed.
				using var stream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Delete);
				report.Save(stream);
				fileNames.Add(Path.GetFileName(filePath));
			}

			void SavePdfDocument()
			{
				var fullName = GetFileName(reportName, "pdf");
				using var stream = File.Open(fullName, FileMode.Create, FileAccess.ReadWrite, FileShare.Delete);
				var metadata = PdfDocumentMetadata.Default;
				try
				{
					// Bookmarks come as JSON text in the "Bookmarks" attribute. A missing
					// attribute or a non-string value leaves the default metadata unchanged.
					if (report.Description.Attributes["Bookmarks"]?.Value is string bookmarks)
					{
						// The JSON literal null yields an empty bookmark list rather than null.
						metadata.Bookmarks = JsonSerializer.Deserialize<List<PdfBookmark>>(bookmarks) ?? [];
					}
				}
				catch
				{
					// Пока что исключительные ситуации игнорируются, чтобы приоритет был у основных.
					// Данные для закладок не сохраняются в отчёты старых версий, поэтому надо обрабатывать ошибки.
				}

				// The PDF is produced even when bookmark parsing failed above, just without
				// bookmarks.
				report.ToPdf(stream, imageExportOptions, metadata);
				fileNames.Add(Path.GetFileName(fullName));
			}
		}

		/// <summary>
		/// Выполняет запись информации о приложениях в репозиторий.
		/// </summary>
		/// <param name="essentials">Экземпляр <see cref="ComplectEssentials"/>, представляющий информацию о приложениях.</param>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task AddEssentials(ComplectEssentials essentials, CancellationToken cancellationToken)
		{
			var filePath = Path.Combine(RepositoryPath, ESSENTIALS_FILE_NAME);
			// FileMode.Create replaces any earlier essentials file. The stream stays open until
			// Save has finished on the worker thread.
			await using var fileWriter = new FileStream(filePath, FileMode.Create);
			await Task.Run(() => essentials.Save(fileWriter), cancellationToken);
		}

		/// <summary>
		/// Выполняет запись модели представления в репозиторий.
		/// </summary>
		/// <param name="presentationModel">Экземпляр <see cref="PresentationModelDto"/>, представляющий модель отображения.</param>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task AddPresentationModel(PresentationModelDto presentationModel, CancellationToken cancellationToken = default)
		{
			var metaData = JsonSerializer.Serialize(presentationModel);
			var filePath = Path.Combine(RepositoryPath, PRESENTATION_MODEL_FILE_NAME);
			// Each Add method writes to a fixed name, so a repeated call overwrites the previous
			// content.
			await File.WriteAllTextAsync(filePath, metaData, cancellationToken);
		}

		/// <summary>
		/// Выполняет запись контекста построения отчета в репозиторий.
		/// </summary>
		/// <param name="context">Экземпляр <see cref="ReportBuilderContextExDto"/>, представляющий контекст построения отчета.</param>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task AddReportBuilderContext(ReportBuilderContextExDto context, CancellationToken cancellationToken = default)
		{
			var metaData = JsonSerializer.Serialize(context);
			var filePath = Path.Combine(RepositoryPath, CONTEXT_FILE_NAME);
			await File.WriteAllTextAsync(filePath, metaData, cancellationToken);
		}

		/// <summary>
		/// Выполняет запись конфигурации построения отчета в репозиторий.
		/// </summary>
		/// <param name="configuration">Экземпляр <see langword="string"/>, представляющий конфигурацию построения отчета.</param>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task AddReportBuilderConfiguration(string configuration, CancellationToken cancellationToken = default)
		{
			var filePath = Path.Combine(RepositoryPath, BUILDER_CONFIGURATION_FILE_NAME);
			await File.WriteAllTextAsync(filePath, configuration, cancellationToken);
		}

		/// <summary>
		/// Выполняет запись оглавления отчета в репозиторий.
		/// </summary>
		/// <param name="contents">Экземпляр <see cref="TechReportBuilderResultsDto"/>, представляющий оглавление отчета.</param>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task AddTableOfContents(TechReportBuilderResultsDto contents, CancellationToken cancellationToken)
		{
			var metaData = JsonSerializer.Serialize(contents);
			var filePath = Path.Combine(RepositoryPath, TABLE_OF_CONTENTS_FILE_NAME);
			await File.WriteAllTextAsync(filePath, metaData, cancellationToken);
		}

		/// <summary>
		/// Выполняет получение модели представления из репозитория.
		/// </summary>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task<PresentationModelDto> GetPresentationModel(CancellationToken cancellationToken)
		{
			return await Deserialize<PresentationModelDto>(PRESENTATION_MODEL_FILE_NAME, cancellationToken);
		}

		/// <summary>
		/// Выполняет получение контекста построения отчета из репозитория.
		/// </summary>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task<ReportBuilderContextExDto> GetReportBuilderContext(CancellationToken cancellationToken)
		{
			return await Deserialize<ReportBuilderContextExDto>(CONTEXT_FILE_NAME, cancellationToken);
		}

		/// <summary>
		/// Выполняет получение конфигурации построения отчета из репозитория.
		/// </summary>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task<string> GetReportBuilderConfiguration(CancellationToken cancellationToken)
		{
			return await ReadTextFile(BUILDER_CONFIGURATION_FILE_NAME, cancellationToken);
		}

		/// <summary>
		/// Выполняет получение вложений из репозитория.
		/// </summary>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task<byte[]> GetEssentials(CancellationToken cancellationToken)
		{
			return await GetFile(ESSENTIALS_FILE_NAME, cancellationToken);
		}

		/// <summary>
		/// Выполняет получение оглавления отчета из репозитория.
		/// </summary>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task<TechReportBuilderResultsDto> GetTableOfContents(CancellationToken cancellationToken)
		{
			return await Deserialize<TechReportBuilderResultsDto>(TABLE_OF_CONTENTS_FILE_NAME,
				cancellationToken);
		}

		/// <summary>
		/// Открыть содержимое файла по имени репозитория.
		/// </summary>
		/// <param name="name">Имя файла в репозитории.</param>
		/// <returns>Экземпляр <see cref="Stream"/>, представляющий содержимое файла.</returns>
		public Stream OpenFile(string name)
		{
			// Throws NotFoundException both for a missing file and for a name that points outside
			// the repository.
			var path = GetRepositoryFilePath(name);
			if (path is null || !File.Exists(path))
				throw new NotFoundException(string.Format(Resources.BuildReport_File_NotFound, name));
			// FileShare.ReadWrite keeps the file readable while another handle is writing to it.
			// The caller owns and must dispose the returned stream.
			return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		/// <summary>
		/// Выполняет получение файла из репозитория по его имени.
		/// </summary>
		/// <param name="fileName">Имя файла.</param>
		/// <param name="cancellationToken">Токен отмены операции.</param>
		/// <returns>Выполняющаяся задача.</returns>
		public async Task<byte[]> GetFile(string fileName, CancellationToken cancellationToken)
		{
			var filePath = GetRepositoryFilePath(fileName);
			if (filePath is null || !File.Exists(filePath))
				throw new NotFoundException(string.Format(Resources.BuildReport_File_NotFound, fileName));

			await using var fileReader = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			using var memoryStream = new MemoryStream();
			// The whole file is buffered in memory before it is returned.
			await fileReader.CopyToAsync(memoryStream, cancellationToken);
			return memoryStream.ToArray();
		}

		/// <summary>
		/// Получает имена всех файлов, расположенных в локальном хранилище.
		/// </summary>
		/// <returns>Коллекция имен файлов.</returns>
		public Task<IReadOnlyCollection<string>> GetFilesNames(CancellationToken cancellationToken)
		{
			// A repository folder that does not exist yet counts as empty rather than as an error.
			if (!Directory.Exists(RepositoryPath))
				return Task.FromResult<IReadOnlyCollection<string>>(Array.Empty<string>());
			// Lists only the files directly in the folder, without subfolders, and returns bare
			// names without paths.
			return Task.FromResult<IReadOnlyCollection<string>>(Directory.GetFiles(RepositoryPath).Select(item => Path.GetFileName(item)).ToList());
		}

		/// <summary>
		/// Maps a name to a full path inside the repository, or returns null when the name resolves
		/// to the repository folder itself or to anywhere outside it. An empty RepositoryPath means
		/// the current directory.
		/// </summary>
		private string? GetRepositoryFilePath(string fileName)
		{
			var basePath = Path.GetFullPath(string.IsNullOrEmpty(RepositoryPath) ? "." : RepositoryPath);
			var filePath = Path.GetFullPath(Path.Combine(basePath, fileName));
			var relativePath = Path.GetRelativePath(basePath, filePath);
			// "..\x.pdf" gives the relative path "..\x.pdf" and is rejected, while "sub/../x.pdf"
			// normalizes to "x.pdf" and is accepted. A rooted relative path appears when the
			// target is on another drive.
			if (relativePath == "." || relativePath == ".."
				|| relativePath.StartsWith(".." + Path.DirectorySeparatorChar)
				|| relativePath.StartsWith(".." + Path.AltDirectorySeparatorChar)
				|| Path.IsPathRooted(relativePath))
				return null;
			return filePath;
		}

		private async Task<T?> Deserialize<T>(string fileName, CancellationToken cancellationToken)
		{
			var dataJson = await ReadTextFile(fileName, cancellationToken);
			// A file that holds the JSON literal null yields null.
			return JsonSerializer.Deserialize<T>(dataJson);
		}

		private async Task<string> ReadTextFile(string fileName, CancellationToken cancellationToken)
		{
			// This combines the path directly, with no confinement check, so callers pass only the
			// fixed file-name constants.
			var filePath = Path.Combine(RepositoryPath, fileName);
			if (!File.Exists(Path.Combine(filePath)))
				throw new NotFoundException(string.Format(Resources.BuildReport_File_NotFound, fileName));

			return await File.ReadAllTextAsync(filePath, cancellationToken);
		}
	}
}
