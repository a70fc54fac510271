/*
 * Writes a report builder session's results into a documentation package. WriteResults reads the
 * session's table of contents and passes each package document to WriteDocument, which updates or
 * creates the document object, stores its parameters as JSON and hands off to WriteFiles. After
 * the documents come three steps: excluding old documents, storing the essentials and updating the
 * package parameters. A missing table of contents or contents that are not a package throw before
 * anything is written. Later failures are logged rather than thrown, and every step appends to the
 * _Log list the call returns.
 */
namespace Welletec.Vertical.Web.Server;

using System.Text.Json;
using Welletec.ComplexValues;
using Welletec.Vertical.Reports.Builder;

/// <summary>
/// Записывает результаты сессии генератора отчётов (документ комплекта, статистику и параметры)
/// в комплект ТД.
/// </summary>
internal class ReportBuilderResultsWriter
{
	/// <summary> Документ комплекта ТД. </summary>
	[TechConstant] private readonly string _REPORTS_REPORT_TYPE = "Документ комплекта ТД";

	/// <summary> Связь комплекта с его документами (от комплекта к документу). </summary>
	[TechConstant] private readonly string _REPORTS_DOCUMENTS_LINK_TYPE = "Документы";

	/// <summary> Атрибут с параметрами (JSON). </summary>
	[TechConstant] private readonly string _REPORTS_PARAMETERS_CONTENT_ATTR = "Состав параметров";

	private readonly ReportBuilderRepository _SessionRepository;
	private readonly DocumentsPackage _Package;
	private readonly ITechDataRepository _Repository;
	/// <summary>
	/// Never cleared, so entries from repeated WriteResults calls on one instance pile up in the
	/// same list.
	/// </summary>
	private readonly List<LogEntryDto> _Log = [];

	/// <summary>
	/// <see cref="ReportBuilderResultsWriter"/>
	/// </summary>
	/// <param name="sessionRepository">Хранилище сессии генератора отчётов.</param>
	/// <param name="package">Комплект ТД, в который записываются результаты.</param>
	public ReportBuilderResultsWriter(ReportBuilderRepository sessionRepository, DocumentsPackage package)
	{
		_SessionRepository = sessionRepository ?? throw new ArgumentNullException(nameof(sessionRepository));
		_Package = package ?? throw new ArgumentNullException(nameof(package));
		_Repository = package.PackageObject.Repository;
		// Runs after _Repository is set because it reaches the model through it; the fields marked
		// [TechConstant] are handed over through this instance.
		_Repository.Model.Constants.FillConstantFieldsValues(this);
	}

	/// <summary>
	/// Записывает документ комплекта в указанных форматах, исключает из комплекта прежние документы,
	/// обновляет статистику и параметры комплекта.
	/// </summary>
	/// <param name="fileFormats">Форматы сохраняемых файлов.</param>
	/// <param name="cancellationToken">Токен отмены операции.</param>
	/// <returns>Журнал записи.</returns>
	public async Task<List<LogEntryDto>> WriteResults(ReportSavingFileFormats fileFormats, CancellationToken cancellationToken)
	{
		var contents = await _SessionRepository.GetTableOfContents(cancellationToken)
			?? throw new InvalidOperationException(Resources.ReportsTableOfContentsMissing);
		// Only package-wide contents are handled; other contents throw before any object is
		// touched.
		if (!contents.IsComplect)
		{
			throw new NotSupportedException(Resources.UnComplectReportsSavingNotImplemented);
		}

		// Fetched once and shared by every document, so a file missing from the session is only
		// logged in WriteFiles.
		var sessionFiles = await _SessionRepository.GetFilesNames(cancellationToken);
		var written = new List<int>();
		var failed = false;
		// A throw for one document is logged and the loop goes on, but it sets failed, which
		// blocks the exclusion step below.
		foreach (var document in contents.Documents.Where(document => document.IsComplect))
		{
			try
			{
				written.Add(await WriteDocument(document, fileFormats, sessionFiles, cancellationToken));
			}
			catch (Exception ex)
			{
				failed = true;
				Log(LogEntryLevel.Error, Resources.ReportBuilderResultsNotProcessed, ex.Message);
			}
		}

		// Documents written before that are not among the new results are taken out of the package,
		// but only when every new document was written, so a failed write loses nothing.
		foreach (var previous in failed ? [] : _Package.PreviousReports.Where(item => !written.Contains(item.DocumentObject.Id)))
		{
			// Example: previous reports with ids 10 and 11 and written = [10] exclude only 11.
			// Each exclusion runs through Run, so one failing exclusion does not stop the others.
			await Run(() => ExcludeDocument(previous, cancellationToken));
		}

		await Run(async () =>
		{
			// A package without an essentials attribute skips this step without a log entry.
			if (_Package.EssentialsAttribute == null)
				return;
			var essentials = await _SessionRepository.GetEssentials(cancellationToken);
			await _Package.EssentialsAttribute.SetValue(new BinaryValue { Value = essentials }, cancellationToken);
			Log(LogEntryLevel.Information, string.Format(Resources.Package_EssentialsUpdated, _Package.PackageObject.Name), string.Empty);
		});

		await Run(async () =>
		{
			var context = await _SessionRepository.GetReportBuilderContext(cancellationToken);
			// No context or no parameters leaves the package parameters unchanged and writes no
			// log entry.
			if (context?.Parameters == null)
				return;
			await _Repository.DocumentationManager.UpdateDocumentsPackageParameters(_Package.PackageObject, context.Parameters, cancellationToken);
			Log(LogEntryLevel.Information, string.Format(Resources.Package_ParametersUpdated, _Package.PackageObject.Name), string.Empty);
		});

		// The caller gets the writer's own list, not a copy.
		return _Log;
	}

	/// <summary>
	/// Записывает документ в комплект: прежний документ комплекта обновляется, если его хэш отличается,
	/// иначе создаётся новый документ. Возвращает идентификатор документа.
	/// </summary>
	private async Task<int> WriteDocument(TechReportDocumentDto document, ReportSavingFileFormats fileFormats, IReadOnlyCollection<string> sessionFiles, CancellationToken cancellationToken)
	{
		Log(LogEntryLevel.Information, string.Format(Resources.ReportDocument_StartProcessing, document.Name), string.Empty);

		// The first previous report whose parameters have IsComplect set is chosen, and that same
		// object is picked for every document in one call.
		var previous = _Package.PreviousReports.FirstOrDefault(item => item.Parameters.IsComplect);
		ITechObject documentObject;
		if (previous != null)
		{
			documentObject = previous.DocumentObject;
			Log(LogEntryLevel.Information, string.Format(Resources.PreviousPackageDocument, documentObject.Name), string.Empty);
			// Equal hashes mean the content is unchanged: no attribute or file is written, but the
			// id is still returned, so WriteResults keeps this document in the package.
			if (previous.Parameters.Hash.AsSpan().SequenceEqual(document.Hash))
			{
				Log(LogEntryLevel.Information, string.Format(Resources.Report_HasNoChanges, documentObject.Name), string.Empty);
				return documentObject.Id;
			}

			if (documentObject.Name != document.Name)
			{
				var renamed = false;
				try
				{
					// A false result and an exception are both logged as a rename error, and
					// writing continues under the old name.
					renamed = await documentObject.ChangeName(document.Name, cancellationToken);
				}
				catch
				{
				}

				Log(renamed ? LogEntryLevel.Information : LogEntryLevel.Error,
					renamed ? string.Format(Resources.PackageDocumentRenamed_NewName, document.Name) : string.Format(Resources.DocumentsPackageDocumentRenameFailed, documentObject.Name),
					string.Empty);
			}
		}
		else
		{
			// A missing type or link type throws here, before any object is created; WriteResults
			// catches it as a failed document.
			var documentType = _Repository.Model.ObjectsTypes.GetByName(_REPORTS_REPORT_TYPE)
				?? throw new InvalidOperationException(string.Format(Resources.NotFoundTypeInModel, _REPORTS_REPORT_TYPE));
			var linkType = _Repository.Model.LinksTypes.GetByName(_REPORTS_DOCUMENTS_LINK_TYPE)
				?? throw new InvalidOperationException(string.Format(Resources.NotFoundLinkTypeInModel, _REPORTS_DOCUMENTS_LINK_TYPE));
			documentObject = await _Repository.Objects.Create(documentType, document.Name, cancellationToken);
			// The link goes from the package to the document, which is the direction
			// ExcludeDocument later checks in reverse.
			await _Package.PackageObject.Links.Create(documentObject, linkType, cancellationToken);
			Log(LogEntryLevel.Information, string.Format(Resources.PackageDocumentCreated, documentObject.Name), string.Empty);
		}

		// If this throws for a newly created document, the object and its link already exist.
		var parametersAttribute = await documentObject.Attributes.GetByName(_REPORTS_PARAMETERS_CONTENT_ATTR, cancellationToken)
			?? throw new InvalidOperationException(string.Format(Resources.NotFoundAttributeContent, _REPORTS_PARAMETERS_CONTENT_ATTR, documentObject.Name));
		// Storing IsComplect and the hash is what lets the next run's lookup find this document
		// and skip it when the content is unchanged.
		var parameters = new DocumentsPackageDocumentParametersDto
		{
			IsComplect = true,
			TemplateKey = document.TemplateKey,
			TemplateName = document.TemplateName,
			MainObject = new ReportMainObjectDto { FamilyId = document.MainObjectFamilyId, VersionId = document.MainObjectVersionId },
			Hash = document.Hash,
		};
		await parametersAttribute.SetValue(new TextValue { Value = JsonSerializer.Serialize(parameters) }, cancellationToken);
		Log(LogEntryLevel.Information, string.Format(Resources.PackageDocumentAttributesUpdated, documentObject.Name), string.Empty);

		await WriteFiles(documentObject, document, fileFormats, sessionFiles, cancellationToken);
		return documentObject.Id;
	}

	/// <summary>
	/// Заменяет файлы документа файлами сессии выбранных форматов; файлы этих форматов, которых нет
	/// среди новых, удаляются.
	/// </summary>
	private async Task WriteFiles(ITechObject documentObject, TechReportDocumentDto document, ReportSavingFileFormats fileFormats, IReadOnlyCollection<string> sessionFiles, CancellationToken cancellationToken)
	{
		// Only names in the requested formats are kept; Distinct stops a repeated name from being
		// written twice.
		var names = document.FileNames.Where(name => IsSavedFormat(name, fileFormats)).Distinct().ToList();
		foreach (var name in names.Where(name => !sessionFiles.Contains(name)))
		{
			Log(LogEntryLevel.Error, string.Format(Resources.BuildReportFileNotFound, name), string.Empty);
		}

		// Files of the other format are deleted too. Example: with Pdf only, names hold just
		// "a.pdf", so an old "a.vrp" is removed.
		foreach (var oldFile in await documentObject.Files.GetAll(cancellationToken))
		{
			// Files of other extensions are never deleted.
			if (IsSavedFormat(oldFile.Name, ReportSavingFileFormats.Vrp | ReportSavingFileFormats.Pdf) && !names.Contains(oldFile.Name))
			{
				await documentObject.Files.DeleteByName(oldFile.Name, cancellationToken);
			}
		}

		// Names missing from the session were logged above and are skipped here, so the old file
		// of that name stays deleted.
		foreach (var name in names.Where(sessionFiles.Contains))
		{
			var content = await _SessionRepository.GetFile(name, cancellationToken);
			var existing = await documentObject.Files.GetByName(name, cancellationToken);
			if (existing != null)
			{
				await documentObject.Files.Replace(existing, content, cancellationToken);
			}
			else
			{
				var now = DateTime.Now;
				// A new file gets the same moment as both creation and modification date, and its
				// size is the content length in bytes.
				await documentObject.Files.Add(new TechObjectFileDto { Name = name, Size = content.Length, CreationDate = now, ModificationDate = now }, content, cancellationToken);
			}
		}

		Log(LogEntryLevel.Information, string.Format(Resources.PackageDocumentFilesUpdated, documentObject.Name), string.Empty);
	}

	/// <summary>
	/// Удаляет связь комплекта с документом; документ, на который больше не ссылается ни один комплект,
	/// удаляется.
	/// </summary>
	private async Task ExcludeDocument(DocumentsPackageDocument document, CancellationToken cancellationToken)
	{
		// Only this package's link is removed first; the object itself may still belong to other
		// packages.
		await _Repository.ObjectsLinks.DeleteById(document.DocumentLink.Id, cancellationToken);
		Log(LogEntryLevel.Information, string.Format(Resources.PackageDocument_Excluded_From, document.DocumentObject.Name, _Package.PackageObject.Name), string.Empty);

		// Reverse direction means links arriving from packages. The document object is deleted
		// only when no package links to it anymore.
		if (!await document.DocumentObject.Links.Any(_REPORTS_DOCUMENTS_LINK_TYPE, TechObjectsTypesLinkDirection.Reverse, cancellationToken))
		{
			await _Repository.Objects.DeleteByIds([document.DocumentObject.Id], cancellationToken);
			Log(LogEntryLevel.Information, string.Format(Resources.PackageDocument_Removed, document.DocumentObject.Name), string.Empty);
		}
	}

	private static bool IsSavedFormat(string fileName, ReportSavingFileFormats fileFormats)
	{
		var extension = Path.GetExtension(fileName);
		// The comparison ignores case, so "R.PDF" matches when the Pdf flag is set. An extension
		// other than .pdf or .vrp never matches.
		return (fileFormats.HasFlag(ReportSavingFileFormats.Pdf) && extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
			|| (fileFormats.HasFlag(ReportSavingFileFormats.Vrp) && extension.Equals(".vrp", StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// Выполняет шаг записи; ошибка шага попадает в журнал и не прерывает остальные шаги.
	/// </summary>
	private async Task Run(Func<Task> step)
	{
		// Exceptions of every type are caught here, so a failing step only adds an error entry and
		// WriteResults goes on to the next step.
		try
		{
			await step();
		}
		catch (Exception ex)
		{
			Log(LogEntryLevel.Error, Resources.ReportBuilderResultsNotProcessed, ex.Message);
		}
	}

	private void Log(LogEntryLevel level, string message, string description)
	{
		// Entries carry local time, not UTC.
		_Log.Add(new LogEntryDto { Level = level, Message = message, Description = description, Time = DateTime.Now });
	}
}
