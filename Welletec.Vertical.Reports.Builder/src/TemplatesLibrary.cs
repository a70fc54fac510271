/*
 * Loads report templates from a repository and, for a template link, builds a document whose pages
 * take in elements from the pages of named base reports. GetTemplate looks up an entry by key,
 * then by name, and loads its bytes. GetMergedTemplate uses GetEntry and GetMergedDocument, then
 * logs mismatches, applies the link's attribute values and can mark the document relocatable.
 * GetMergedDocument recurses into base reports. An async-local set of entry ids stops cycles
 * within one async flow.
 */
using Welletec.Reports;
using Welletec.Vertical.Core;

namespace Welletec.Vertical.Reports.Builder;

internal class TemplatesLibrary
{
	private readonly ITechReportTemplatesRepository _TemplatesRepository;
	/// <summary>
	/// Ids of entries being merged in the current async flow. Because the field is static, the
	/// guard spans all library instances in that flow.
	/// </summary>
	private static readonly AsyncLocal<HashSet<object>?> _MergeChain = new();


	public TemplatesLibrary(ITechReportTemplatesRepository templatesRepository)
	{
		_TemplatesRepository = templatesRepository;
	}


	public async Task<Document> GetTemplate(Guid templateId, string templateName, CancellationToken cancellationToken)
	{
		// The key lookup wins, and the name is used only when no entry matches the key.
		var templateEntry = await _TemplatesRepository.GetByKey(templateId, cancellationToken) ??
		                    await _TemplatesRepository.GetByName(templateName, cancellationToken);
		if (templateEntry == null)
		{
			return null;
		}
		var data = await _TemplatesRepository.GetDocument(templateEntry.Id, cancellationToken);
		// Missing and empty bytes both give null without trying a load.
		if (data == null || data.Length == 0)
		{
			return null;
		}

		await using var stream = new MemoryStream(data);
		var config = new DocumentLoadConfig {Id = templateEntry.Key, Name = templateEntry.Name};
		return Document.Load(stream, config);
	}
	public async Task<Document> GetMergedTemplate(ITechReportTemplateLink templateLink, Logger? logger, CancellationToken cancellationToken)
	{
		Document? template = null;
		var templateEntry = await GetEntry(templateLink, cancellationToken);
		if (templateEntry != null)
		{
			template = await GetMergedDocument(templateEntry, cancellationToken);
		}
		if (template == null)
		{
			logger?.Warn($"Шаблон \"{templateLink.Name}\" на сервере не найден.");
			return null;
		}

		// templateEntry is non-null here, because a template exists only when an entry was found.
		// The id warning is checked only when the names match and the link has a non-empty key.
		if (template.Description.Name != templateEntry.Name)
		{
			logger?.Warn($"Имя шаблона на сервере \"{template.Description.Name}\" отличается от  указанного в ТП.");
		}
		else if (templateLink.Key != Guid.Empty && templateLink.Key != template.Id)
		{
			logger?.Warn("Идентификатор шаблона на сервере был изменен. Рекомендуется заново добавить шаблон в комплект.");
		}

		foreach (var attribute in templateLink.Attributes)
		{
			// Attributes the template data lacks, or a null TemplateData, are skipped without a
			// warning.
			var documentAttribute = template.TemplateData?.Attributes[attribute.Name];
			documentAttribute?.ParseValue(attribute.Value);
		}
		if (templateLink.Reshuffle)
		{
			template.Description.Attributes.Add("IsRelocatable", AttributeValueType.Bool).Value = true;
		}
		return template;
	}

	private async Task<ITechReportTemplatesRepositoryEntry?> GetEntry(ITechReportTemplateLink link, CancellationToken cancellationToken)
	{
		var entry = await _TemplatesRepository.GetByKey(link.Key, cancellationToken) ??
		            await _TemplatesRepository.GetByName(link.Name, cancellationToken);
		return entry;
	}
	private async Task<Document?> GetMergedDocument(ITechReportTemplatesRepositoryEntry entry, CancellationToken cancellationToken)
	{
		// The entry id is added before loading and removed in finally. Two sibling pages can use
		// the same base report, but recursion back into an ancestor returns null.
		var chain = _MergeChain.Value ??= new HashSet<object>();
		if (!chain.Add(entry.Id))
		{
			return null;
		}
		try
		{
			var data = await _TemplatesRepository.GetDocument(entry.Id, cancellationToken);
			if (data == null)
			{
				return null;
			}

			await using var stream = new MemoryStream(data);
			var config = new DocumentLoadConfig {Id = entry.Key, Name = entry.Name};
			var document = Document.Load(stream, config);

			foreach (var page in document.Pages)
			{
				if (page.TemplateData == null)
				{
					continue;
				}
				var name = page.TemplateData.BaseReport;
				if (string.IsNullOrEmpty(name))
				{
					continue;
				}
				var baseEntry = await _TemplatesRepository.GetByName(name, cancellationToken);
				if (baseEntry == null)
				{
					continue;
				}
				// Recursion resolves the base report's own base pages first, so inheritance chains
				// merge fully; a base report already being merged in this chain yields no document.
				var baseDocument = await GetMergedDocument(baseEntry, cancellationToken);
				// A base page index past the end skips the page; for example, index 2 on a
				// two-page base report.
				if (baseDocument == null || baseDocument.Pages.Count <= page.TemplateData.BaseReportPageIndex)
				{
					continue;
				}
				var baseReportPage = baseDocument.Pages[page.TemplateData.BaseReportPageIndex];
				// Copies go in at positions 0 to n-1, so the base elements come before the page's
				// own, in base order.
				for (var i = 0; i < baseReportPage.Elements.Count; i++)
				{
					var sourceElement = baseReportPage.Elements[i];
					var destElement = page.Elements.InsertCopy(i, sourceElement);
					if (destElement is OutputArea && document.TemplateData != null)
					{
						// Output models that held the base element's id now hold the copy's id
						// instead.
						foreach (var outputModel in document.TemplateData.OutputModels.Select(item => item.OutputAreas).Where(item => item.Contains(sourceElement.Id)))
						{
							outputModel.Add(destElement.Id);
							outputModel.Remove(sourceElement.Id);
						}
					}
				}
			}

			return document;
		}
		catch (Exception e)
		{
			// With an empty name, the key alone is shown as 32 hex digits. Failures in nested base
			// reports are wrapped again at each level.
			var templateName = string.IsNullOrEmpty(entry.Name) ? entry.Key.ToString("N") : $"{entry.Name} ({entry.Key:N})";
			throw new InvalidOperationException(string.Format(Resources.FailedToLoadReportTemplateDocument, templateName), e);
		}
		finally
		{
			chain.Remove(entry.Id);
		}
	}
}
