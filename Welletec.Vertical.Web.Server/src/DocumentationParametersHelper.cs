using Welletec.Common.Web;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using System.Text.Json;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Вспомогательный статический класс для работы с параметрами оформления документации
/// </summary>
public static class DocumentationParametersHelper
{
	/// <summary>
	/// Чтение параметров оформления документации
	/// </summary>
	/// <param name="node">Узел профиля</param>
	/// <returns></returns>
	public static async Task<DocumentationParametersDto> ReadDocumentationParameters(ProfileNode node, CancellationToken cancellationToken)
	{
		// Only a parameter named "Parameters" with a string value is read; in every other case the
		// result is default parameters.
		var parameter = (await node.Parameters.GetAllAsync(cancellationToken))?.FirstOrDefault(i => i.Name == "Parameters");

		if (parameter is null || parameter.ValueType != ProfileParameterValueType.String)
		{
			return new DocumentationParametersDto();
		}

		// A JSON "null" value deserializes to null here and is replaced with default parameters;
		// invalid JSON makes this method throw.
		return JsonSerializer.Deserialize<DocumentationParametersDto>(parameter.GetValueAs<string>()) ?? new DocumentationParametersDto();
	}

	/// <summary>
	/// Преобразование «обычных» параметров формирования пакета технических документов в расширенные параметры
	/// формирования пакета технических документов – с дополнительной расширенной служебной информацией.
	/// </summary>
	/// <param name="source">Обычный объект параметров формирования пакета технических документов</param>
	/// <param name="repository">Репозиторий с технической информацией.</param>
	/// <param name="technology">Технология.</param>
	/// <param name="cancellationToken">Токен для прерывания выполнения операции.</param>
	/// <returns>Расширенный объект параметров формирования пакета технических документов.</returns>
	/// <exception cref="ArgumentNullException">Отсутствует обязательный параметр.</exception>
	public static async Task<TechDocumentsPackageParametersExDto?> Convert(TechDocumentsPackageParametersDto? source,
		ITechDataRepository repository, ITechObject? technology, CancellationToken cancellationToken)
	{
		if (repository is null)
			throw new ArgumentNullException(nameof(repository));

		if (source is null)
			return null;

		var parameters = new TechDocumentsPackageParametersExDto
		{
			GeneratePackage = source.GeneratePackage,
			CombineOperationalDocuments = source.CombineOperationalDocuments,
			FillChangesBlocks = source.FillChangesBlocks,
			CreateEndToEndDocument = source.CreateEndToEndDocument,
			EndToEndNumberingStart = source.EndToEndNumberingStart,
			RenumberEndToEndDocument = source.RenumberEndToEndDocument,
			UseEndToEndNumbering = source.UseEndToEndNumbering,
			IncludeBaseOperationsContent = source.IncludeBaseOperationsContent,
			Templates = source.Templates?.Select(link => new TechReportTemplateLinkExDto
			{
				Key = link.Key,
				Name = link.Name,
				Attributes = link.Attributes,
				Reshuffle = link.Reshuffle,
				IsReissued = link.IsReissued,
				ExcludedOperations = link.ExcludedOperations,
				ReissueOperations = link.ReissueOperations,
			}).ToList() ?? [],
			Designations = source.Designations?
				.Select(item => new TechDocumentDesignationExDto
				{
					MainObjectFamilyId = item.MainObjectFamilyId,
					MainObjectName = item.MainObjectName,
					DocumentDesignation = item.DocumentDesignation,
					RegistrationCardId = item.RegistrationCardId,
					TemplateKey = item.TemplateKey,
					TemplateName = item.TemplateName,
					MainObjectTechnologyId = item.MainObjectTechnologyId,
					MainObjectTechnologyDisplayName = item.MainObjectTechnologyDisplayName,
					TitleTemplateKey = item.TitleTemplateKey,
					TitleTemplateName = item.TitleTemplateName,
				})
				.ToList() ?? [],
		};

		// The extra info is added after the copy because it is written onto the new Ex objects,
		// leaving the source untouched.
		await AddTemplatesInfo(parameters, repository, cancellationToken);
		await AddDesignationsInfo(parameters, technology, cancellationToken);

		return parameters;
	}

	/// <summary>
	/// Добавить в расширенные параметры формирования пакета технических документов – с дополнительной
	/// расширенной служебной информацией – информацию о фактических шаблонах, которыt указаны
	/// в параметрах по своим ключам и именам.
	/// </summary>
	/// <param name="parameters">Целевой объект с указанными ключами и именами шаблонов и информацией о существующих шаблонах.</param>
	/// <param name="repository">Репозиторий с технической информацией.</param>
	/// <param name="cancellationToken">Токен для прерывания выполнения операции.</param>
	/// <returns>Задача.</returns>
	/// <exception cref="ArgumentNullException">Отсутствует обязательный параметр.</exception>
	private static async Task AddTemplatesInfo(TechDocumentsPackageParametersExDto parameters, ITechDataRepository repository, CancellationToken cancellationToken)
	{
		if (repository is null)
			throw new ArgumentNullException(nameof(repository));

		if (parameters.Templates.Count == 0)
			return;

		// Each link is updated by its own task, so the tasks never write to the same object.
		var runner = new BoundedTaskRunner(Globals.BatchSize);

		foreach (var link in parameters.Templates)
		{
			runner.RunTaskAsync(async () =>
			{
				// Key lookup comes first; the name is only used when the key finds nothing.
				var template = await repository.DocumentationManager.TemplatesRepository.GetByKey(link.Key, cancellationToken);
				template ??= await repository.DocumentationManager.TemplatesRepository.GetByName(link.Name, cancellationToken);

				if (template is null)
				{
					link.State = TemplateLinkState.TemplateNotFound;
					return;
				}

				link.IsOperational = template.IsOperational;
				link.TemplateId = template.Id;
				// Different means the template was found by one field but the other field no
				// longer matches, for example found by name after its key changed.
				link.State = template.Key != link.Key || template.Name != link.Name ? TemplateLinkState.Different : TemplateLinkState.OK;
			});
		}

		// Must be awaited so that every link's State is set before Convert returns.
		await runner.WaitAllAsync();
	}

	/// <summary>
	/// Добавляет в расширенные параметры формирования сопроводительной документации информацию о том,
	/// что обозначение документации заполнено и об объекте регистрационной карты документа.
	/// </summary>
	/// <param name="parameters"></param>
	/// <param name="technology"></param>
	/// <param name="cancellationToken">Токен для прерывания выполнения операции.</param>
	/// <returns>Задача.</returns>
	/// <exception cref="ArgumentNullException"></exception>
	private static async Task AddDesignationsInfo(TechDocumentsPackageParametersExDto parameters, ITechObject? technology, CancellationToken cancellationToken)
	{
		if (parameters is null)
			throw new ArgumentNullException(nameof(parameters));

		// Without a technology there is no repository, so the designations keep their default
		// State.
		if (parameters.Designations.Count == 0 || technology is null)
			return;

		var repository = technology.Repository;

		// Ids of zero or less mean not set. Removing duplicates keeps each object to a single
		// fetch.
		List<int> ids = [.. parameters.Designations
			.Select(designation => designation.RegistrationCardId)
			.Where(id => id > 0)
			.Distinct()];

		var registrationCards = ids.Count > 0
			? await repository.Objects.GetByIds(ids, cancellationToken)
			: [];

		ids = [.. parameters.Designations
			.Select(designation => designation.MainObjectTechnologyId)
			.Where(id => id > 0)
			.Distinct()];

		var technologies = ids.Count > 0
			? await repository.Objects.GetByIds(ids, cancellationToken)
			: [];

		foreach (var designation in parameters.Designations)
		{
			// Designations with no main object family are skipped, so their State and
			// MainObjectTechnology stay unset.
			if (designation.MainObjectFamilyId > 0)
			{
				var obj = designation.RegistrationCardId > 0
					? registrationCards.FirstOrDefault(obj => obj.Id == designation.RegistrationCardId)
					: null;

				if (obj is not null)
					designation.State = obj.Name == designation.DocumentDesignation
						? TechDocumentDesignationState.OK
						: TechDocumentDesignationState.Different;
				else
					designation.State = string.IsNullOrEmpty(designation.DocumentDesignation)
						? TechDocumentDesignationState.MissingRegistrationCard
						: TechDocumentDesignationState.NoRegistrationCard;

				designation.MainObjectTechnology = designation.MainObjectTechnologyId > 0
					? technologies.FirstOrDefault(obj => obj.Id == designation.MainObjectTechnologyId)?.ToDto()
					: null;
			}
		}
	}
}
