/*
 * Command-line program that builds reports for one server and writes the results into a repository
 * folder. Run reads the repository path and server identifier from the arguments and the access
 * token from the environment, loads the units directory, and creates the builder context and its
 * configuration. It then switches the thread culture to the configured number format and runs the
 * build, printing each builder log entry to standard output as one JSON line. SaveBuilderResults
 * then exports the documents in parallel, followed by the essentials and a table of contents that
 * describes every document. Any exception ends up as a short message on standard error.
 */
using Welletec.Extensions;
using Welletec.Reports;
using Welletec.Reports.Builder;
using Welletec.Reports.Environment;
using Welletec.Vertical.Core;
using Welletec.Vertical.Web;

using System.Text.Json;

namespace Welletec.Vertical.Reports.Builder;

public static class Program
{
	public static async Task Main(string[] args)
	{
		AssemblyResolver.Activate();
		await Run(args);
	}

	private static async Task Run(string[] args)
	{
		try
		{
			// Each required flag must be followed by its value. A flag that is missing, or is the
			// last argument, throws here, and the catch block below reports it.
			if (!TryGetParameterValue("--repositoryPath", out string repositoryPath))
				throw new InvalidDataException(string.Format(Resources.CommandLineParameterNotSet, "--repositoryPath"));
			if (!TryGetParameterValue("--serverIdentifier", out string serverIdentifier))
				throw new InvalidDataException(string.Format(Resources.CommandLineParameterNotSet, "--serverIdentifier"));
			// The access token comes in the environment, not on the command line, which other users can read.
			string? accessToken = Environment.GetEnvironmentVariable("WELLETEC_ACCESS_TOKEN");
			if (string.IsNullOrEmpty(accessToken))
				throw new InvalidDataException(string.Format(Resources.CommandLineParameterNotSet, "WELLETEC_ACCESS_TOKEN"));

			// This token never cancels, and the build below is passed None directly, so no step in
			// this path can be stopped early.
			CancellationToken cancellationToken = CancellationToken.None;
			await Measurements.UnitsDirectory.InitializeAsync(cancellationToken);

			ReportBuilderRepository repository = new(repositoryPath);
			ReportBuilderContext context = await ReportBuilderContextFactory.Create(serverIdentifier, accessToken, repository, cancellationToken);
			ReportBuilderConfiguration configuration = ReportBuilderConfiguration.FromJson(context.Configuration);

			// A new CultureInfo built from the current culture's name is writable, so its number
			// format can be changed. With the group separator emptied and a configured decimal
			// separator of ",", 1234.5 formats as "1234,5". Both the UI culture and the formatting
			// culture are replaced.
			var culture = new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
			culture.NumberFormat.NumberDecimalSeparator = configuration.NumberDecimalSeparator;
			culture.NumberFormat.NumberGroupSeparator = string.Empty;
			System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
			System.Threading.Thread.CurrentThread.CurrentCulture = culture;

			using ReportBuilder builder = new();
			builder.Logger.EntryAdded += (sender, e) =>
				Console.WriteLine(JsonSerializer.Serialize(ToDto(e.Entry)));
			await builder.StartBuildAsync(context, CancellationToken.None);
			await SaveBuilderResults(builder, repository, cancellationToken);
		}
		catch (Exception ex)
		{
			// Only the outer message and the first inner message are written; stack traces and
			// deeper inner exceptions are lost. Because the exception is caught, Main still
			// completes normally and the process exits with code zero even on failure.
			string message = ex.Message;
			if (ex.InnerException != null)
				message += $"{Environment.NewLine}{ex.InnerException.Message}";
			await Console.Error.WriteLineAsync(message);
		}

		// Local function over the captured args. It returns false when the name is absent or is
		// the last argument, since then no value follows. For example, ["--repositoryPath",
		// "repo"] gives index 0 and value args[1], "repo".
		bool TryGetParameterValue(string parameterName, out string parameterValue)
		{
			parameterValue = string.Empty;
			int index = args.IndexOf(parameterName);
			if (index < 0 || index >= args.Length - 1)
				return false;
			parameterValue = args[index + 1];
			return true;
		}

		static LogEntryDto ToDto(LogEntry source) => new()
		{
			Description = source.Description,
			Level = source.Level,
			Message = source.Message,
			Time = source.Time
		};
	}

	private static async Task SaveBuilderResults(ReportBuilder reportBuilder, ReportBuilderRepository repository, CancellationToken cancellationToken)
	{
		// In package mode nothing is written unless a combined report exists; otherwise nothing is
		// written unless at least one report exists. On an early return no essentials and no table
		// of contents are produced.
		bool isComplect = reportBuilder.Parameters.GeneratePackage;
		if ((isComplect && reportBuilder.CombinedReport == null) ||
			(!isComplect && reportBuilder.Reports.Count == 0))
			return;

		// The stored context supplies the package and technology names that GetDocumentName falls
		// back on.
		ReportBuilderContextExDto context = await repository.GetReportBuilderContext(cancellationToken);

		TechReportBuilderResultsDto contents = new()
		{
			IsComplect = reportBuilder.Parameters.GeneratePackage,
			EnterpriseCode = string.IsNullOrEmpty(reportBuilder.Configuration.EnterpriseCode) ?
				reportBuilder.Configuration.Enterprise :
				reportBuilder.Configuration.EnterpriseCode
		};

		// Each tuple holds the report, whether it is saved, and whether it is the package. In
		// package mode the combined report comes first and is the only one saved, while the
		// individual reports are still described. Otherwise every report is saved.
		List<(Document Report, bool ShouldBeSaved, bool IsComplect)> reports = [];
		if (reportBuilder.Parameters.GeneratePackage)
			reports.Add((reportBuilder.CombinedReport!, true, true));
		reports.AddRange(reportBuilder.Reports.Select(doc => (doc, !reportBuilder.Parameters.GeneratePackage, false)));

		List<Task> tasks = [];

		var configuration = reportBuilder.Configuration;
		ImageOptions parameters = new()
		{
			Dpi = configuration.ExportImagesDpi,
			UseBlackWhiteColor = configuration.ExportImagesInBlackWhite
		};

		// Descriptions are added to contents in list order on this thread. Only the export runs on
		// the thread pool, and each task writes FileNames on its own document object.
		foreach ((Document report, var shouldBeSaved, var isCombined) in reports)
		{
			TechReportDocumentDto document = CreateDocumentDescription(reportBuilder, report, isCombined, context);
			contents.Documents.Add(document);
			if (!shouldBeSaved)
				continue;
			tasks.Add(Task.Run(async () =>
			{
				string[] names = await repository.AddReport(document.Name, report, parameters, cancellationToken);
				document.FileNames = [.. names];

			}));
		}
		// Awaiting all exports first ensures every saved document has its FileNames filled before
		// the table of contents is written. The essentials and the table of contents are then
		// written concurrently.
		await Task.WhenAll(tasks);
		tasks.Clear();

		tasks.Add(Task.Run(async () =>
		{
			ComplectEssentials essentials = reportBuilder.Extensions.TechEngineeringChangesExtension.GatherEssentials();
			await repository.AddEssentials(essentials, cancellationToken);
		}, cancellationToken));
		tasks.Add(Task.Run(async () =>
		{
			await repository.AddTableOfContents(contents, cancellationToken);
		}, cancellationToken));
		await Task.WhenAll(tasks);
	}

	/// <summary>
	/// All fields come from the first page. A document with no pages gets a null designation, zero
	/// ids and an empty main object name. A template key is read only for individual reports, so a
	/// package always has Guid.Empty and no template details.
	/// </summary>
	private static TechReportDocumentDto CreateDocumentDescription(ReportBuilder reportBuilder, Document document, bool isComplect, ReportBuilderContextExDto context)
	{
		ArgumentNullException.ThrowIfNull(reportBuilder);
		ArgumentNullException.ThrowIfNull(document);

		HashCalculator calculator = new();
		TechReportDocumentDto descriptionDocument = new()
		{
			Id = document.Id,
			Designation = document.Pages.Count > 0 ? document.Pages[0].Attributes["doc_code"]?.Value?.ToString() : null,
			MainObjectFamilyId = document.Pages.Count > 0 ? document.Pages[0].GetMainObjectFamilyId() : 0,
			MainObjectVersionId = document.Pages.Count > 0 ? GetMainObjectVersionId(document.Pages[0], document, reportBuilder) : 0,
			MainObjectName = document.Pages.Count > 0 ? document.Pages[0].GetMainObjectName() : string.Empty,
			Description = GetReportDescription(document),
			IsComplect = isComplect,
			TemplateKey = !isComplect ? StringToGuid(document.Pages.FirstOrDefault()?.Attributes["TemplateId"]?.Value?.ToString()) : Guid.Empty,
			Hash = calculator.Calculate(document),
		};
		SetTemplateDescription(descriptionDocument, reportBuilder);
		// Must run after SetTemplateDescription, because names of individual reports use the
		// TemplateCaption it fills in.
		descriptionDocument.Name = GetDocumentName(descriptionDocument, context);
		if (!descriptionDocument.IsComplect)
		{
			descriptionDocument.SecondaryDocuments = GetSecondaryDocuments(document, descriptionDocument, reportBuilder);
			// Change numbering is rebuilt from the objects tree for every document described.
			descriptionDocument.LastChangeNumber = GetLastChangeNumber(document, GetChanges(reportBuilder.DataSource.ObjectsTree));
		}

		return descriptionDocument;
	}

	/// <summary>
	/// Walks the pages in order and records an entry each time the TemplateId differs from the
	/// previous page's; the first page's template is the starting value. For example, templates
	/// A,A,B,A,B yield B,A,B, which DistinctBy reduces to B,A. Entries copy the title document's
	/// fields, pages with no usable id are dropped, and fewer than two pages gives an empty list.
	/// </summary>
	private static List<TechReportDocumentDto> GetSecondaryDocuments(Document report, TechReportDocumentDto titleDocument, ReportBuilder reportBuilder)
	{
		ArgumentNullException.ThrowIfNull(report);
		ArgumentNullException.ThrowIfNull(reportBuilder);

		List<TechReportDocumentDto> documents = [];
		if (report.Pages.Count < 2)
			return documents;

		string templateId = report.Pages[0].Attributes["TemplateId"]?.Value?.ToString() ?? string.Empty;
		foreach (Page page in report.Pages)
		{
			string currentTemplateId = page.Attributes["TemplateId"]?.Value?.ToString() ?? string.Empty;
			if (currentTemplateId != templateId)
			{
				templateId = currentTemplateId;
				TechReportDocumentDto templateDocument = new()
				{
					TemplateKey = StringToGuid(currentTemplateId),
					TemplateName = page.Attributes["TemplateName"]?.Value?.ToString() ?? string.Empty,
					Designation = page.Attributes["doc_code"]?.Value?.ToString(),
					FileNames = [],
					Description = titleDocument.Description,
					Hash = titleDocument.Hash,
					Id = titleDocument.Id,
					IsComplect = titleDocument.IsComplect,
					MainObjectFamilyId = titleDocument.MainObjectFamilyId,
					MainObjectName = titleDocument.MainObjectName,
					MainObjectVersionId = titleDocument.MainObjectVersionId,
					Name = titleDocument.Name,
					SecondaryDocuments = []
				};
				SetTemplateDescription(templateDocument, reportBuilder);
				documents.Add(templateDocument);
			}
		}
		return documents
			.Where(template => template.TemplateKey != Guid.Empty)
			.DistinctBy(template => template.TemplateKey)
			.ToList();
	}

	/// <summary>
	/// Null, empty or non-GUID text all map to Guid.Empty, which callers treat as "no id".
	/// </summary>
	private static Guid StringToGuid(string? guidString)
	{
		if (string.IsNullOrEmpty(guidString))
			return Guid.Empty;
		return Guid.TryParse(guidString, out Guid guid) ? guid : Guid.Empty;
	}

	/// <summary>
	/// Looks up the template by Id among the builder's templates. An empty or unknown key leaves
	/// the document unchanged. IsOperational is true only when the attribute holds a bool true.
	/// </summary>
	private static void SetTemplateDescription(TechReportDocumentDto document, ReportBuilder reportBuilder)
	{
		ArgumentNullException.ThrowIfNull(document);
		ArgumentNullException.ThrowIfNull(reportBuilder);

		if (document.TemplateKey != Guid.Empty)
		{
			Document? report = reportBuilder.Templates.FirstOrDefault(t => t.Id == document.TemplateKey);
			if (report != null)
			{
				document.TemplateName = report.Description.Name;
				document.TemplateType = report.Description.Attributes["Type"]?.Value?.ToString() ?? string.Empty;
				document.TemplateCode = report.Description.Attributes["Code"]?.Value?.ToString() ?? string.Empty;
				document.TemplateCaption = report.Description.Attributes["Caption"]?.Value?.ToString() ?? string.Empty;
				document.isOperational = (report.Description.Attributes["IsOperational"]?.Value as bool?) ?? false;

				// For type "ТЛ" with no code, the code is taken from the template's doc_type
				// header. The greedy pattern keeps the text after the last ". ", so "A. B. C"
				// gives "C". A header with no ". " leaves the code empty.
				if (string.IsNullOrEmpty(document.TemplateCode) && document.TemplateType == "ТЛ")
				{
					Welletec.Reports.Attribute? attr = report.TemplateData?.Attributes.FirstOrDefault(attr => attr.Name == "doc_type");
					if (attr is not null)
					{
						string? headerText = attr.Value?.ToString();
						if (!string.IsNullOrEmpty(headerText))
						{
							System.Text.RegularExpressions.Match match = new System.Text.RegularExpressions.Regex("^.*\\. (?<templateCode>.+)$", System.Text.RegularExpressions.RegexOptions.Compiled).Match(headerText);
							if (match.Success)
								document.TemplateCode = match.Groups["templateCode"].Value;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A designation always wins. A package falls back to the package name, then the technology
	/// name, then the description, and finally a fresh 32-hex-digit GUID, so its name is never
	/// empty. An individual report is "caption object [package]": caption "Card", object "Shaft"
	/// and package "P1" give "Card Shaft P1".
	/// </summary>
	private static string GetDocumentName(TechReportDocumentDto report, ReportBuilderContextExDto context)
	{
		if (!string.IsNullOrEmpty(report.Designation))
			return report.Designation;
		if (report.IsComplect)
		{
			if (!string.IsNullOrEmpty(context.DocumentsPackageName))
				return context.DocumentsPackageName;
			if (!string.IsNullOrEmpty(context.TechnologyName))
				return context.TechnologyName;
			if (!string.IsNullOrEmpty(report.Description))
				return report.Description;
			return Guid.NewGuid().ToString("N");
		}
		else
		{
			string name = $"{report.TemplateCaption} {report.MainObjectName}";
			if (!string.IsNullOrEmpty(context.DocumentsPackageName))
				name += $" {context.DocumentsPackageName}";
			return name;
		}
	}

	/// <summary>
	/// Without a description name, the result joins the first page's TemplateName and
	/// DataSourceName with one space, so two empty attributes give " ". With no pages the result is
	/// an empty string.
	/// </summary>
	private static string GetReportDescription(Document report)
	{
		if (!string.IsNullOrEmpty(report.Description.Name))
			return report.Description.Name;

		Page? page = report.Pages.FirstOrDefault();
		if (page == null)
			return string.Empty;
		string description = $"{page.Attributes["TemplateName"]?.Value?.ToString() ?? string.Empty} " +
			$"{page.Attributes["DataSourceName"]?.Value?.ToString() ?? string.Empty}";
		return description;
	}

	/// <summary>
	/// Finds the tree object whose SourceId matches the page's data source id. It returns 0 when
	/// there is no match or when VersionId is not an IntegerValue.
	/// </summary>
	private static int GetMainObjectVersionId(Page page, Document document, ReportBuilder reportBuilder)
	{
		string pageDataSourceId = page.Attributes.GetDataSourceId();
		ProcessableObject? pageDataSource = reportBuilder.DataSource.ObjectsTree.FirstOrDefault(obj => obj.SourceId == pageDataSourceId);
		Welletec.ComplexValues.IntegerValue? versionAttribute = pageDataSource?.Attributes["VersionId"]?.Value as Welletec.ComplexValues.IntegerValue;
		return versionAttribute?.Value ?? 0;
	}

	/// <summary>
	/// Changes are numbered 1, 2, … in the order FindInstancesOf returns them. Each entry lists the
	/// page_id values of its changing_page children, with empty or invalid ids removed; Except also
	/// removes duplicate ids.
	/// </summary>
	private static List<(int number, List<Guid> pagesIds)> GetChanges(ProcessableObjectTree tree)
	{
		ArgumentNullException.ThrowIfNull(tree);

		List<(int number, List<Guid> pagesIds)> result = [];
		int changingNumber = 1;
		foreach (ProcessableObject changing in tree.FindInstancesOf("changing"))
		{
			List<Guid> currentChangingPagesIds = changing.Children.FindInstancesOf("changing_page")
				.Select(page => StringToGuid(page.Attributes["page_id"]?.Value?.ToString()))
				.Except([Guid.Empty])
				.ToList();
			result.Add((changingNumber, currentChangingPagesIds));
			changingNumber++;
		}

		return result;
	}

	private static int GetLastChangeNumber(Document report, List<(int number, List<Guid> pagesIds)> changings)
	{
		ArgumentNullException.ThrowIfNull(report);
		ArgumentNullException.ThrowIfNull(changings);

		if (changings.Count == 0)
			return 0;

		// A page whose PageEssentialsId is not a string, or does not parse, contributes
		// Guid.Empty.
		List<Guid> pagesEssentialsIds = [.. report.Pages.Select(page =>
			StringToGuid(page.Attributes["PageEssentialsId"]?.Value as string))];
		// If any page has no essentials id, the last change overall is used. Otherwise the last
		// change that touches one of the pages is used. For changes (1,[p1]) and (2,[p9]) with
		// pages [p1], the result is 1.
		var lastChanging = pagesEssentialsIds.Contains(Guid.Empty) ?
			changings.LastOrDefault() :
			changings.LastOrDefault(changing => changing.pagesIds.Any(pageId => pagesEssentialsIds.Contains(pageId)));

		// When no change matches, LastOrDefault returns the default tuple, whose number is 0.
		return lastChanging.number > 0 ?
			lastChanging.number :
			0;
	}
}
