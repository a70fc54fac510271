using System.Text.Json;
using Welletec.ComplexValues;

namespace Welletec.Vertical.Core.Loodsman.Documentation;

/// <summary>
/// Менеджер документации. Параметры комплекта ТД хранятся в JSON в атрибуте "состав параметров"
/// объекта комплекта, как и параметры его документов; параметры регистрационной карточки -
/// в том же атрибуте карточки.
/// </summary>
internal class TechDocumentationManager : ITechDocumentationManager
{
    #region Поля

    private readonly TechDataRepository _Repository;

    /// <summary>
    /// Filled from the model constants at the start of each method rather than in the
    /// constructor, so a repository opens on a model without documentation.
    /// </summary>
    [TechConstant]
    private readonly string _REPORTS_TD_SET_LINK_TYPE = "Комплект ТД";
    [TechConstant]
    private readonly string _REPORTS_PARAMETERS_CONTENT_ATTR = "Состав параметров";
    [TechConstant]
    private readonly string _REPORTS_ESSENTIALS_ATTR = "Статистика комплекта ТД";
    [TechConstant]
    private readonly string _REPORTS_REGISTRATION_CARD_TYPE = "Регистрационная карточка документа ТД";
    [TechConstant]
    private readonly string _REPORTS_REGISTRATION_CARD_LINK_TYPE = "Регистрация документа ТД";
    [TechConstant]
    private readonly string _COMMON_TECHNOLOGY_TYPE = string.Empty;
    [TechConstant]
    private readonly string _COMMON_TECHNOLOGY_PRODUCT_LINK_TYPE = string.Empty;

    #endregion

    public TechDocumentationManager(TechDataRepository repository)
    {
        _Repository = repository;
        TemplatesRepository = new TechReportTemplatesRepository(repository);
    }

    /// <inheritdoc />
    public ITechReportTemplatesRepository TemplatesRepository { get; }

    #region Параметры комплекта

    /// <summary>
    /// Null when the package holds no parameters yet.
    /// </summary>
    public async Task<ITechDocumentsPackageParameters> GetDocumentsPackageParameters(ITechObject documentsPackage, CancellationToken cancellationToken)
    {
        _Repository.Model.Constants.FillConstantFieldsValues(this);
        var attribute = await documentsPackage.Attributes.GetByName(_REPORTS_PARAMETERS_CONTENT_ATTR, cancellationToken);
        var json = (attribute?.Value as TextValue)?.Value;
        return string.IsNullOrEmpty(json) ? null : new TechDocumentsPackageParameters(JsonSerializer.Deserialize<TechDocumentsPackageParametersDto>(json));
    }

    public async Task UpdateDocumentsPackageParameters(ITechObject documentsPackage, TechDocumentsPackageParametersDto parameters, CancellationToken cancellationToken)
    {
        _Repository.Model.Constants.FillConstantFieldsValues(this);
        var attribute = await documentsPackage.Attributes.GetByName(_REPORTS_PARAMETERS_CONTENT_ATTR, cancellationToken)
            ?? throw new TechDataRepositoryException(string.Format(Resources.NotFoundObjectAttribute, _REPORTS_PARAMETERS_CONTENT_ATTR, documentsPackage.Name));
        await attribute.SetValue(new TextValue { Value = JsonSerializer.Serialize(parameters) }, cancellationToken);
        Notify(ServerMessageType.ObjectAttributeSaved, documentsPackage.ToDto());
    }

    /// <summary>
    /// The technology is the object at the other end of the package link whose type is the
    /// technology type.
    /// </summary>
    public async Task<ITechObject> GetDocumentsPackageTechnology(ITechObject package, CancellationToken cancellationToken)
    {
        _Repository.Model.Constants.FillConstantFieldsValues(this);
        var links = await package.Links.Find(_REPORTS_TD_SET_LINK_TYPE, TechObjectsTypesLinkDirection.Reverse, _COMMON_TECHNOLOGY_TYPE, cancellationToken);
        return links.Select(link => link.Object1.Id == package.Id ? link.Object2 : link.Object1).FirstOrDefault();
    }

    /// <summary>
    /// The essentials are the bytes of the package's statistics attribute; empty when none are
    /// stored.
    /// </summary>
    public async Task<byte[]> GetLastEssentials(ITechObject documentsPackage, CancellationToken cancellationToken)
    {
        _Repository.Model.Constants.FillConstantFieldsValues(this);
        var attribute = await documentsPackage.Attributes.GetByName(_REPORTS_ESSENTIALS_ATTR, cancellationToken);
        return (attribute?.Value as BinaryValue)?.Value ?? [];
    }

    #endregion

    #region Регистрационные карточки

    /// <summary>
    /// Looks among the cards registered in the package for the one whose stored parameters have
    /// the template key and main object family; null when there is none.
    /// </summary>
    public async Task<ITechObject> FindRegistrationCard(ITechObject package, Guid templateKey, int mainObjectFamilyId, CancellationToken cancellationToken)
    {
        _Repository.Model.Constants.FillConstantFieldsValues(this);
        var cards = (await package.Links.Find(_REPORTS_REGISTRATION_CARD_LINK_TYPE, TechObjectsTypesLinkDirection.Direct, _REPORTS_REGISTRATION_CARD_TYPE, cancellationToken))
            .Select(link => link.Object2)
            .ToList();
        var contentType = _Repository.Model.AttributesTypes.GetByName(_REPORTS_PARAMETERS_CONTENT_ATTR);
        if (cards.Count == 0 || contentType == null)
        {
            return null;
        }

        var contents = await _Repository.BatchOperations.GetObjectsAttributesValues(cards, contentType, cancellationToken);
        return contents
            .Where(item => !string.IsNullOrEmpty((item.Value as TextValue)?.Value))
            .FirstOrDefault(item => JsonSerializer.Deserialize<TechRegistrationCardParametersDto>(((TextValue)item.Value).Value) is { } parameters
                && parameters.TemplateKey == templateKey && parameters.MainObjectFamilyId == mainObjectFamilyId)?.Object;
    }

    /// <summary>
    /// The designation is "prefix.characteristics.NNNNN", the number following the count of cards
    /// already named so; a number taken meanwhile is skipped.
    /// </summary>
    public async Task<ITechObject> CreateNumeratedRegistrationCard(ITechObject package, TechRegistrationCardParametersDto cardParameters,
        string designationPrefix, string documentCharacteristics, CancellationToken cancellationToken)
    {
        _Repository.Model.Constants.FillConstantFieldsValues(this);
        var cardType = GetCardType();
        var mask = $"{designationPrefix}.{documentCharacteristics}.";
        var number = await _Repository.LoodsmanClient.Internal.KeyAttributeCounterAsync([cardType.Name], mask + "*", true, cancellationToken) + 1;
        while (await _Repository.Objects.Exists(cardType, mask + number.ToString("D5"), cancellationToken))
        {
            number++;
        }

        return await CreateRegistrationCard(package, cardParameters, mask + number.ToString("D5"), cancellationToken);
    }

    /// <summary>
    /// Creates the card named by the designation, registers it in the package and keeps the card
    /// parameters in it when its type has the parameters attribute.
    /// </summary>
    public async Task<ITechObject> CreateRegistrationCard(ITechObject package, TechRegistrationCardParametersDto cardParameters,
        string documentDesignation, CancellationToken cancellationToken)
    {
        _Repository.Model.Constants.FillConstantFieldsValues(this);
        var cardType = GetCardType();
        var linkType = _Repository.Model.LinksTypes.GetByName(_REPORTS_REGISTRATION_CARD_LINK_TYPE)
            ?? throw new TechDataRepositoryException(Resources.NotFoundTypeLink);

        var card = await _Repository.Objects.Create(cardType, documentDesignation, cancellationToken);
        Notify(ServerMessageType.ObjectCreated, card.ToDto());
        var link = await package.Links.Create(card, linkType, cancellationToken);
        Notify(ServerMessageType.LinkCreated, link.ToDto());

        var content = await card.Attributes.GetByName(_REPORTS_PARAMETERS_CONTENT_ATTR, cancellationToken);
        if (content != null)
        {
            await content.SetValue(new TextValue { Value = JsonSerializer.Serialize(cardParameters) }, cancellationToken);
        }

        return card;
    }

    #endregion

    #region Главный объект

    /// <summary>
    /// Main objects are the products linked to the technology by the technology-product link; when
    /// none of the family is found there, the products of the technology's descendants are
    /// searched.
    /// </summary>
    public async Task<ITechObject> FindMainObject(ITechObject technology, int familyId, CancellationToken cancellationToken)
    {
        _Repository.Model.Constants.FillConstantFieldsValues(this);
        var result = (await FindProducts(technology, cancellationToken)).FirstOrDefault(item => item.FamilyId == familyId);
        if (result != null)
        {
            return result;
        }

        var descendants = await _Repository.BatchOperations.GetAllLinkedChildren(technology.Id, true, cancellationToken);
        var products = await TechBatchOperations.RunBounded(descendants, item => FindProducts(item, cancellationToken), cancellationToken);
        return products.SelectMany(item => item).FirstOrDefault(item => item.FamilyId == familyId);
    }

    /// <summary>
    /// The products are the objects at the other end of the object's technology-product links,
    /// whichever way the links run.
    /// </summary>
    private async Task<IEnumerable<ITechObject>> FindProducts(ITechObject obj, CancellationToken cancellationToken)
    {
        var links = await obj.Links.Find(_COMMON_TECHNOLOGY_PRODUCT_LINK_TYPE, TechObjectsTypesLinkDirection.Unknown, cancellationToken);
        return links.Select(link => link.Object1.Id == obj.Id ? link.Object2 : link.Object1);
    }

    #endregion

    #region Служебные методы

    private ITechObjectType GetCardType()
    {
        return _Repository.Model.ObjectsTypes.GetByName(_REPORTS_REGISTRATION_CARD_TYPE)
            ?? throw new TechDataRepositoryException(string.Format(Resources.NotFoundObjectType, _REPORTS_REGISTRATION_CARD_TYPE));
    }

    private void Notify(ServerMessageType type, object data)
    {
        var checkoutId = _Repository.Context.CheckoutId;
        _Repository.OnDataChanged(new TechDataChangedEventArgs(new ServerMessageDto(checkoutId == 0 ? null : checkoutId, type, data)));
    }

    #endregion
}
