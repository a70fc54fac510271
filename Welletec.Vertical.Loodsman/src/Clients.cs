using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace Welletec.Vertical.Loodsman;

public class LoodsmanEffectivityClient : LoodsmanClientBase
{
    /// <summary>
    /// Every endpoint of this client resolves under the "Effectivity" segment appended to the given
    /// base URL.
    /// </summary>
    public LoodsmanEffectivityClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "Effectivity"), httpClient)
    {
    }

    public Task<ICollection<GetDynamicLinkedObjectsOutputDto>> GetDynamicLinkedObjectsAsync(GetDynamicLinkedObjectsInputDto body)
    {
        return GetDynamicLinkedObjectsAsync(body, default);
    }
    /// <param name="body">Body parameter</param>
    /// <exception cref="ClientException">Server return error</exception>
    /// <response code="400">Error when request is bad</response>
    /// <response code="500">Error on server side</response>
    public async Task<ICollection<GetDynamicLinkedObjectsOutputDto>> GetDynamicLinkedObjectsAsync(GetDynamicLinkedObjectsInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<GetDynamicLinkedObjectsOutputDto>>(UrlHelpers.Concat(BaseUrl, "get-dynamic-linked-objects"), body, cancellationToken);
    }

    /// <summary>
    /// Метод возвращает состав конфигурации, наборы признаков и их атрибуты.
    /// </summary>
    /// <exception cref="ClientException">Server return error</exception>
    /// <response code="401">Ошибка авторизации или отсутствия доступа для пользователя</response> 
    /// <response code="500">Возникла внутренняя ошибка на сервере. Для получения более подробной информации необходимо обратиться в лог сервера.</response>
    public async Task<ICollection<GetEffsOutputDto>> GetEffsAsync(CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetEffsOutputDto>>(UrlHelpers.Concat(BaseUrl, "get-effs"), cancellationToken);
    }

    public Task<ICollection<GetEffsOutputDto>> GetEffsAsync()
    {
        return GetEffsAsync(default);
    }

    /// <param name="effTypeId">Идентификатор типа конфигурации</param>
    public async Task<ICollection<GetEffTypeAttributesOutputDto>> GetEffTypeAttributesAsync(int? effTypeId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-eff-type-attributes?"));
        // If effTypeId is null, no parameter is added and the URL ends in a bare "?". The server
        // then receives the request with no effTypeId filter.
        if (effTypeId != null) {
            // InvariantCulture keeps the number free of culture-specific formatting, so 1234 is
            // sent as "1234" whatever the thread culture.
            sb.Append(Uri.EscapeDataString("effTypeId") + "=").Append(Uri.EscapeDataString(ConvertToString(effTypeId, CultureInfo.InvariantCulture) ?? ""));
        }
        return await HttpGetAsync<ICollection<GetEffTypeAttributesOutputDto>>(sb.ToString(), cancellationToken);
    }

    /// <param name="effTypeId">Идентификатор типа конфигурации</param>
    public Task<ICollection<GetEffTypeAttributesOutputDto>> GetEffTypeAttributesAsync(int? effTypeId)
    {
        return GetEffTypeAttributesAsync(effTypeId, default);
    }

    /// <summary>
    /// Метод возвращает список атрибутов, влияющих на эффективность (правила эффективности).
    /// </summary>
    /// <exception cref="ClientException">Server return error</exception>
    /// <response code="500">Возникла внутренняя ошибка на сервере. Для получения более подробной информации необходимо обратиться в лог сервера.</response>
    public Task<ICollection<GetEffRulesOutputDto>> GetEffRulesAsync()
    {
        return GetEffRulesAsync(default);
    }

    /// <summary>
    /// Метод возвращает список атрибутов, влияющих на эффективность (правила эффективности).
    /// </summary>
    /// <exception cref="ClientException">Server return error</exception>
    /// <response code="500">Возникла внутренняя ошибка на сервере. Для получения более подробной информации необходимо обратиться в лог сервера.</response>
    public async Task<ICollection<GetEffRulesOutputDto>> GetEffRulesAsync(CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetEffRulesOutputDto>>(UrlHelpers.Concat(BaseUrl, "get-eff-rules"), cancellationToken);
    }

    /// <param name="ruleId">Идентификатор проверки</param>
    public async Task<ICollection<GetRuleParamsOutputDto>> GetRuleParamsAsync(int? ruleId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-rule-params?"));
        // If ruleId is null, no parameter is added and the URL ends in a bare "?", just as in
        // GetEffTypeAttributesAsync.
        if (ruleId != null) {
            sb.Append(Uri.EscapeDataString("ruleId") + "=").Append(Uri.EscapeDataString(ConvertToString(ruleId, CultureInfo.InvariantCulture) ?? ""));
        }
        return await HttpGetAsync<ICollection<GetRuleParamsOutputDto>>(sb.ToString(), cancellationToken);
    }

    /// <param name="ruleId">Идентификатор проверки</param>
    public Task<ICollection<GetRuleParamsOutputDto>> GetRuleParamsAsync(int? ruleId)
    {
        return GetRuleParamsAsync(ruleId, default);
    }

    public Task<ICollection<CheckObjectByEffRuleOutputDto>> CheckObjectByEffRuleAsync(CheckObjectByEffRuleInputDto body)
    {
        return CheckObjectByEffRuleAsync(body, default);
    }
    /// <param name="body">Body parameter</param>
    public async Task<ICollection<CheckObjectByEffRuleOutputDto>> CheckObjectByEffRuleAsync(CheckObjectByEffRuleInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<CheckObjectByEffRuleOutputDto>>(UrlHelpers.Concat(BaseUrl, "check-object-by-eff-rule"), body, cancellationToken);
    }

    /// <param name="ruleId">Идентификатор правила эффективности</param>
    public Task<ICollection<GetRuleComponentsOutputDto>> GetRuleComponentsAsync(int ruleId)
    {
        return GetRuleComponentsAsync(ruleId, default);
    }

    /// <param name="ruleId">Идентификатор правила эффективности</param>
    public async Task<ICollection<GetRuleComponentsOutputDto>> GetRuleComponentsAsync(int ruleId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-rule-components?"));
        // ruleId is a non-nullable int here, so the pair is always sent, even for 0.
        sb.Append(Uri.EscapeDataString("ruleId") + "=").Append(Uri.EscapeDataString(ConvertToString(ruleId, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<ICollection<GetRuleComponentsOutputDto>>(sb.ToString(), cancellationToken);
    }

    /// <param name="componentId">Идентификатор правила</param>
    public Task<ICollection<GetRuleComponentParamsOutputDto>> GetRuleComponentParamsAsync(int componentId)
    {
        return GetRuleComponentParamsAsync(componentId, default);
    }

    /// <param name="componentId">Идентификатор правила</param>
    public async Task<ICollection<GetRuleComponentParamsOutputDto>> GetRuleComponentParamsAsync(int componentId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-rule-component-params?"));
        // The query key is "ruleComponentId", not the parameter name componentId. The server binds
        // by this key, so renaming the C# parameter must not change it.
        sb.Append(Uri.EscapeDataString("ruleComponentId") + "=").Append(Uri.EscapeDataString(ConvertToString(componentId, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<ICollection<GetRuleComponentParamsOutputDto>>(sb.ToString(), cancellationToken);
    }

    /// <summary>
    /// Метод получения состава конфигурации.
    /// </summary>
    public Task<ICollection<GetDynamicFullTreeOutputDto>> GetDynamicFullTreeAsync(GetDynamicFullTreeInputDto body)
    {
        return GetDynamicFullTreeAsync(body, default);
    }

    /// <summary>
    /// Метод получения состава конфигурации.
    /// </summary>
    public async Task<ICollection<GetDynamicFullTreeOutputDto>> GetDynamicFullTreeAsync(GetDynamicFullTreeInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<GetDynamicFullTreeOutputDto>>(UrlHelpers.Concat(BaseUrl, "get-dynamic-full-tree"), body, cancellationToken);
    }

    public Task<ICollection<GetVersionEffAttrValuesOutputDto>> GetVersionEffAttrValues(int versionId)
    {
        return GetVersionEffAttrValuesAsync(versionId, default);
    }

    public async Task<ICollection<GetVersionEffAttrValuesOutputDto>> GetVersionEffAttrValuesAsync(int versionId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-version-eff-attr-values?"));
        // versionId is always sent, because the int cannot be null.
        sb.Append(Uri.EscapeDataString("versionId") + "=").Append(Uri.EscapeDataString(ConvertToString(versionId, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<ICollection<GetVersionEffAttrValuesOutputDto>>(sb.ToString(), cancellationToken);
    }

    public Task SetVersionEffAttrValue(SetVersionEffAttrValueInputDto body)
    {
        return SetVersionEffAttrValueAsync(body, default);
    }
    /// <param name="body">Body parameter</param>
    public async Task SetVersionEffAttrValueAsync(SetVersionEffAttrValueInputDto body, CancellationToken cancellationToken)
    {
        await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "set-version-eff-attr-value?"), body, cancellationToken);
    }

    public Task<int> AddVersionEff(AddVersionEffInputDto body)
    {
        return AddVersionEffAsync(body, default);
    }
    /// <param name="body">Body parameter</param>
    public async Task<int> AddVersionEffAsync(AddVersionEffInputDto body, CancellationToken cancellationToken)
    {
        // The server reply is read as a single int.
        return await HttpPostAsync<int>(UrlHelpers.Concat(BaseUrl, "add-version-eff"), body, cancellationToken);
    }

    /// <param name="versionId">Идентификатор версии</param>
    public Task<IReadOnlyCollection<GetVersionEffOutputDto>> GetVersionEff(int versionId)
    {
        return GetVersionEffAsync(versionId, default);
    }

    /// <param name="versionId">Идентификатор версии</param>
    public async Task<IReadOnlyCollection<GetVersionEffOutputDto>> GetVersionEffAsync(int versionId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-version-eff?"));
        sb.Append(Uri.EscapeDataString("versionId") + "=").Append(Uri.EscapeDataString(ConvertToString(versionId, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<IReadOnlyCollection<GetVersionEffOutputDto>>(UrlHelpers.Concat(sb.ToString()), cancellationToken);
    }

    /// <param name="linkId">Идентификатор связи</param>
    /// <param name="versionId">Идентификатор версии</param>
    public Task<IReadOnlyCollection<GetLinkVersionEffectivitiesOutputDto>> GetLinkVersionEffectivities(int linkId, int versionId)
    {
        return GetLinkVersionEffectivitiesAsync(linkId, versionId, default);
    }

    /// <param name="linkId">Идентификатор связи</param>
    /// <param name="versionId">Идентификатор версии</param>
    public async Task<IReadOnlyCollection<GetLinkVersionEffectivitiesOutputDto>> GetLinkVersionEffectivitiesAsync(int linkId, int versionId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        // Both ids are always sent, joined by '&', for example "?linkId=5&versionId=7".
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-link-version-effectivities?"))
            .Append(Uri.EscapeDataString("linkId") + "=").Append(Uri.EscapeDataString(ConvertToString(linkId, CultureInfo.InvariantCulture) ?? ""))
            .Append("&")
            .Append(Uri.EscapeDataString("versionId") + "=").Append(Uri.EscapeDataString(ConvertToString(versionId, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<IReadOnlyCollection<GetLinkVersionEffectivitiesOutputDto>>(UrlHelpers.Concat(sb.ToString()), cancellationToken);
    }

    /// <param name="linkId">Идентификатор связи</param>
    /// <param name="versionId">Идентификатор версии</param>
    public Task<IReadOnlyCollection<GetLinkEffectivityAttributeValuesOutputDto>> GetLinkVersionEffectivityAttributeValues(int linkId, int versionId)
    {
        return GetLinkVersionEffectivityAttributeValuesAsync(linkId, versionId, default);
    }

    /// <param name="linkId">Идентификатор связи</param>
    /// <param name="versionId">Идентификатор версии</param>
    public async Task<IReadOnlyCollection<GetLinkEffectivityAttributeValuesOutputDto>> GetLinkVersionEffectivityAttributeValuesAsync(int linkId, int versionId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        // Both ids are always sent in the order linkId then versionId, for example
        // "?linkId=5&versionId=7".
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-link-effectivity-attribute-values?"))
            .Append(Uri.EscapeDataString("linkId") + "=").Append(Uri.EscapeDataString(ConvertToString(linkId, CultureInfo.InvariantCulture) ?? ""))
            .Append("&")
            .Append(Uri.EscapeDataString("versionId") + "=").Append(Uri.EscapeDataString(ConvertToString(versionId, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<IReadOnlyCollection<GetLinkEffectivityAttributeValuesOutputDto>>(UrlHelpers.Concat(sb.ToString()), cancellationToken);
    }

    /// <summary>
    /// Метод создаёт эффективность для связи
    /// </summary>
    public Task<int> AddLinkEffectivity(AddLinkEffectivityInputDto body)
    {
        return AddLinkEffectivityAsync(body, default);
    }

    /// <summary>
    /// Метод создаёт эффективность для связи
    /// </summary>
    public async Task<int> AddLinkEffectivityAsync(AddLinkEffectivityInputDto body, CancellationToken cancellationToken)
    {
        // The server reply is read as a single int.
        return await HttpPostAsync<int>(UrlHelpers.Concat(BaseUrl, "add-link-effectivity"), body, cancellationToken);
    }

    /// <summary>
    /// Метод устанавливает новое значение атрибута для эффективности связи
    /// </summary>
    public Task SetLinkEffectivityAttributeValue(SetLinkEffectivityAttributeValueInputDto body)
    {
        return SetLinkEffectivityAttributeValueAsync(body, default);
    }

    /// <summary>
    /// Метод устанавливает новое значение атрибута для эффективности связи
    /// </summary>
    public async Task SetLinkEffectivityAttributeValueAsync(SetLinkEffectivityAttributeValueInputDto body, CancellationToken cancellationToken)
    {
        await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "set-link-effectivity-attribute-value?"), body, cancellationToken);
    }
}

public class LoodsmanExternalObjectsClient : LoodsmanClientBase
{
    /// <summary>
    /// Endpoints of this client resolve under the "ExternalObjects" segment appended to the given
    /// base URL.
    /// </summary>
    public LoodsmanExternalObjectsClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "ExternalObjects"), httpClient)
    {
    }
    
    /// <summary>Схема привязанных бизнес-объектов</summary>
    public Task<ICollection<TypeAssociationDto>> GetTypesAssociations()
    {
        return GetTypesAssociationsAsync(default);
    }

    /// <summary>Схема привязанных бизнес-объектов</summary>
    /// <exception cref="ClientException">Server return error</exception>
    /// <response code="401">Ошибка авторизации или отсутствия доступа для пользователя</response> 
    /// <response code="500">Возникла внутренняя ошибка на сервере. Для получения более подробной информации необходимо обратиться в лог сервера.</response>
    public async Task<ICollection<TypeAssociationDto>> GetTypesAssociationsAsync(CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        // No query parameters are sent. The builder only holds the path.
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-types-associations"));
        return await HttpGetAsync<ICollection<TypeAssociationDto>>(sb.ToString(), cancellationToken);
    }

    /// <summary>
    /// Метод возвращает правила привязанных атрибутов бизнес-объекта
    /// </summary>
    /// <param name="typeName">Имя типа</param>
    /// <param name="attributeName">Имя атрибута</param>
    public Task<IReadOnlyCollection<GetBOIndependentAttrBindingRulesOutputDto>> GetBOIndependentAttrBindingRules(string typeName, string attributeName)
    {
        return GetBOIndependentAttrBindingRulesAsync(typeName, attributeName, default);
    }

    /// <summary>
    /// Метод возвращает правила привязанных атрибутов бизнес-объекта
    /// </summary>
    /// <param name="typeName">Имя типа</param>
    /// <param name="attributeName">Имя атрибута</param>
    public async Task<IReadOnlyCollection<GetBOIndependentAttrBindingRulesOutputDto>> GetBOIndependentAttrBindingRulesAsync(string typeName, string attributeName, CancellationToken cancellationToken)
    {
        StringBuilder builder = new StringBuilder();
        // Uri.EscapeDataString throws ArgumentNullException on null, so typeName and attributeName
        // must be non-null. An empty string is still sent as "typeName=".
        builder.Append(UrlHelpers.Concat(BaseUrl, "get-bo-independent-attr-binding-rules?")).Append(Uri.EscapeDataString("typeName")).Append('=').Append(Uri.EscapeDataString(typeName)).Append('&').Append(Uri.EscapeDataString("attributeName")).Append('=').Append(Uri.EscapeDataString(attributeName));
        return await HttpGetAsync<IReadOnlyCollection<GetBOIndependentAttrBindingRulesOutputDto>>($"{builder}", cancellationToken);
    }

    /// <summary>
    /// Метод возвращает правила привязанных атрибутов связи
    /// </summary>
    /// <param name="typeName">Имя типа</param>
    /// <param name="parentTypeName">Имя типа-родителя</param>
    /// <param name="linkName">Имя связи</param>
    /// <param name="attributeName">Имя атрибута</param>
    public Task<IReadOnlyCollection<GetBOIndependentLinkAttrBindingRulesOutputDto>> GetBOIndependentLinkAttrBindingRules(string typeName, string parentTypeName, string linkName, string attributeName)
    {
        return GetBOIndependentLinkAttrBindingRulesAsync(typeName, parentTypeName, linkName, attributeName, default);
    }

    /// <summary>
    /// Метод возвращает правила привязанных атрибутов связи
    /// </summary>
    /// <param name="typeName">Имя типа</param>
    /// <param name="parentTypeName">Имя типа-родителя</param>
    /// <param name="linkName">Имя связи</param>
    /// <param name="attributeName">Имя атрибута</param>
    public async Task<IReadOnlyCollection<GetBOIndependentLinkAttrBindingRulesOutputDto>> GetBOIndependentLinkAttrBindingRulesAsync(string typeName, string parentTypeName, string linkName, string attributeName, CancellationToken cancellationToken)
    {
        StringBuilder builder = new StringBuilder();
        // All four names are always sent, in the order typeName, parentTypeName, linkName,
        // attributeName. Uri.EscapeDataString throws on a null value, so none of them may be null.
        builder.Append(UrlHelpers.Concat(BaseUrl, "get-bo-independent-link-attr-binding-rules?")).Append(Uri.EscapeDataString("typeName")).Append('=').Append(Uri.EscapeDataString(typeName)).Append('&').Append(Uri.EscapeDataString("parentTypeName")).Append('=').Append(Uri.EscapeDataString(parentTypeName)).Append('&').Append(Uri.EscapeDataString("linkName")).Append('=').Append(Uri.EscapeDataString(linkName)).Append('&').Append(Uri.EscapeDataString("attributeName")).Append('=').Append(Uri.EscapeDataString(attributeName));
        return await HttpGetAsync<IReadOnlyCollection<GetBOIndependentLinkAttrBindingRulesOutputDto>>($"{builder}", cancellationToken);
    }
}

public class LoodsmanFileClient : LoodsmanClientBase
{
    /// <summary>
    /// Endpoints of this client resolve under the "File" segment appended to the given base URL.
    /// </summary>
    public LoodsmanFileClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "File"), httpClient)
    {
    }

    /// <param name="idDocument">Идентификатор документа</param>
    /// <param name="fileName">Наименование файла</param>
    /// <param name="directory">Папка файла</param>
    /// <param name="createdAt">Дата и время создания файла</param>
    /// <param name="modifiedAt">Дата и время изменения файла</param>
    /// <param name="fileData">Файл</param>
    public Task AddAsync(int idDocument, string fileName, string directory, DateTimeOffset createdAt, DateTimeOffset modifiedAt, IFormFile fileData)
    {
        return AddAsync(idDocument, fileName, directory, createdAt, modifiedAt, fileData, default);
    }

    /// <param name="idDocument">Идентификатор документа</param>
    /// <param name="fileName">Наименование файла</param>
    /// <param name="directory">Папка файла</param>
    /// <param name="createdAt">Дата и время создания файла</param>
    /// <param name="modifiedAt">Дата и время изменения файла</param>
    /// <param name="fileData">Файл</param>
    public async Task AddAsync(int idDocument, string fileName, string directory, DateTimeOffset createdAt, DateTimeOffset modifiedAt, IFormFile fileData, CancellationToken cancellationToken)
    {
        // Form field names must match what the server binds: idDocument, fileName, directory,
        // createdAt, modifiedAt and fileData. A null directory is sent as an empty string rather
        // than being left out. The file part also carries fileName as its content-disposition file
        // name.
        var content = new MultipartFormDataContent
        {
            { new StringContent(idDocument.ToString()), "idDocument" },
            { new StringContent(fileName), "fileName" },
            { new StringContent(directory ?? string.Empty), "directory" },
            { new StringContent(ConvertToString(createdAt, CultureInfo.InvariantCulture)), "createdAt" },
            { new StringContent(ConvertToString(modifiedAt, CultureInfo.InvariantCulture)), "modifiedAt" },
            
            {
                new StreamContent(fileData.OpenReadStream()),
                "fileData",
                fileName
            },
        };
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "add"));
        await HttpPostFormAsync(sb.ToString(), content, cancellationToken);
    }

    /// <param name="idDocument">Идентификатор документа</param>
    /// <param name="fileName">Наименование файла</param>
    /// <param name="directory">Папка файла</param>
    /// <param name="createdAt">Дата и время создания файла</param>
    /// <param name="modifiedAt">Дата и время изменения файла</param>
    /// <param name="fileData">Файл</param>
    public async Task AddAsync(int idDocument, string fileName, string directory, DateTimeOffset createdAt, DateTimeOffset modifiedAt, byte[] fileData, CancellationToken cancellationToken)
    {
        // Same form layout as the IFormFile overload, so field names and order must stay in step
        // with it.
        var content = new MultipartFormDataContent
        {
            { new StringContent(idDocument.ToString()), "idDocument" },
            { new StringContent(fileName), "fileName" },
            { new StringContent(directory ?? string.Empty), "directory" },
            { new StringContent(ConvertToString(createdAt, CultureInfo.InvariantCulture)), "createdAt" },
            { new StringContent(ConvertToString(modifiedAt, CultureInfo.InvariantCulture)), "modifiedAt" },
            
            {
                new StreamContent(new MemoryStream(fileData)),
                "fileData",
                fileName
            },
        };
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "add"));
        await HttpPostFormAsync(sb.ToString(), content, cancellationToken);
    }

    /// <summary>
    /// Метод проверяет возможность переименования файлов
    /// </summary>
    /// <exception cref="ClientException">Server return error</exception>
    /// <response code="401">Ошибка авторизации или отсутствия доступа для пользователя</response> 
    /// <response code="500">Возникла внутренняя ошибка на сервере. Для получения более подробной информации необходимо обратиться в лог сервера.</response>
    public Task<ICollection<CheckFileNameExOutputDto>> CheckFileNameExAsync(CheckFileNameExInputDto body)
    {
        return CheckFileNameExAsync(body, default);
    }
    /// <summary>
    /// Метод проверяет возможность переименования файлов
    /// </summary>
    /// <param name="body">Body parameter</param>
    /// <exception cref="ClientException">Server return error</exception>
    /// <response code="401">Ошибка авторизации или отсутствия доступа для пользователя</response> 
    /// <response code="500">Возникла внутренняя ошибка на сервере. Для получения более подробной информации необходимо обратиться в лог сервера.</response>
    public async Task<ICollection<CheckFileNameExOutputDto>> CheckFileNameExAsync(CheckFileNameExInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<CheckFileNameExOutputDto>>(UrlHelpers.Concat(BaseUrl, "check-file-name-ex"), body, cancellationToken);
    }

    public Task DeleteAsync(DeleteFileInputDto body)
    {
        return DeleteAsync(body, default);
    }
    /// <param name="body">Body parameter</param>
    public async Task DeleteAsync(DeleteFileInputDto body, CancellationToken cancellationToken)
    {
        // The DTO travels as the body of a DELETE request rather than in the query string.
        await HttpDeleteAsync(UrlHelpers.Concat(BaseUrl, "delete"), body, cancellationToken);
    }
}

public class LoodsmanInternalClient : LoodsmanClientBase
{
    /// <summary>
    /// Endpoints of this client resolve under the "Internal" segment, so the counter lives at
    /// Internal/objects/key-attribute-counter.
    /// </summary>
    public LoodsmanInternalClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "Internal"), httpClient)
    {
    }

    /// <summary>
    /// Метод возвращает кол-во значений типов бизнес-объекта по маске ключевого атрибута.
    /// </summary>
    /// <param name="typeNames">Имена типа</param>
    /// <param name="keyAttrMask">Маска ключевого атрибута.</param>
    /// <param name="orderAsc">Сортировка имени ключевого атрибута: true - по возрастанию, false - по убыванию</param>
    public async Task<int> KeyAttributeCounterAsync(string[] typeNames, string keyAttrMask, bool orderAsc, CancellationToken cancellationToken)
    {
        // The query string is built by hand. Keys and values are passed through
        // Uri.EscapeDataString, so names containing '&', '=' or spaces cannot split or break a
        // pair.
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "objects/key-attribute-counter?"));
        // A null typeNames array sends no typeNames pair at all, and an empty array does the same.
        // Each name becomes its own repeated pair, so two names give "typeNames=A&typeNames=B&".
        if (typeNames != null) {
            foreach (string valueListItem in typeNames) {
                sb.Append(Uri.EscapeDataString("typeNames")).Append('=').Append(Uri.EscapeDataString(ConvertToString(valueListItem, CultureInfo.InvariantCulture) ?? "")).Append('&');
            }
        }
        // Null and empty masks are both left out of the query, so the server never receives
        // "keyAttrMask=" with an empty value.
        if (!string.IsNullOrEmpty(keyAttrMask)) {
            sb.Append(Uri.EscapeDataString("keyAttrMask")).Append('=').Append(Uri.EscapeDataString(ConvertToString(keyAttrMask, CultureInfo.InvariantCulture) ?? "")).Append('&');
        }
        // orderAsc is always sent because it is a non-nullable bool. This guarantees the trailing
        // '&' that the next line removes.
        sb.Append(Uri.EscapeDataString("orderAsc")).Append('=').Append(Uri.EscapeDataString(ConvertToString(orderAsc, CultureInfo.InvariantCulture) ?? "")).Append('&');
        // Every parameter appended above ends with '&', and orderAsc is always appended, so the
        // query always ends in exactly one '&'. This line drops it:
        // "...typeNames=A&orderAsc=true&" becomes "...typeNames=A&orderAsc=true". If orderAsc ever
        // becomes optional, this trim must only run when something was appended.
        --sb.Length;
        return await HttpGetAsync<int>(sb.ToString(), cancellationToken);
    }

    /// <summary>
    /// Метод возвращает кол-во значений типов бизнес-объекта по маске ключевого атрибута.
    /// </summary>
    /// <param name="typeNames">Имена типа</param>
    /// <param name="keyAttrMask">Маска ключевого атрибута.</param>
    /// <param name="orderAsc">Сортировка имени ключевого атрибута: true - по возрастанию, false - по убыванию</param>
    public Task<int> KeyAttributeCounterAsync(string[] typeNames, string keyAttrMask, bool orderAsc)
    {
        return KeyAttributeCounterAsync(typeNames, keyAttrMask, orderAsc, default);
    }
}

public class LoodsmanLinksClient : LoodsmanClientBase
{
    /// <summary>
    /// Only the base URL is set up here, under the "Links" segment. No endpoints are defined in
    /// this class.
    /// </summary>
    public LoodsmanLinksClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "Links"), httpClient)
    {
    }
}

public class LoodsmanMeasureClient : LoodsmanClientBase
{
    /// <summary>
    /// Endpoints of this client resolve under the "Measure" segment appended to the given base URL.
    /// </summary>
    public LoodsmanMeasureClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "Measure"), httpClient)
    {
    }
    
    /// <param name="idAttr">Идентифкатор расчетного атрибута</param>
    /// <param name="api_version">Версия API.</param>
    /// <exception cref="ClientException">Server return error</exception>
    /// <response code="422">Атрибут не рассчитан</response> 
    /// <response code="423">Перестроение</response> 
    /// <response code="433">Нет активной сессии</response> 
    /// <response code="500">Возникла внутренняя ошибка на сервере. Для получения более подробной информации необходимо обратиться в лог сервера.</response>
    public Task<ICollection<GetAttrEntitiesOutputDto>> GetAttrEntities(int idAttr, string api_version)
    {
        return GetAttrEntitiesAsync(idAttr, api_version, default);
    }

    /// <param name="idAttr">Идентифкатор расчетного атрибута</param>
    /// <param name="api_version">Версия API.</param>
    /// <exception cref="ClientException">Server return error</exception>
    /// <response code="422">Атрибут не рассчитан</response> 
    /// <response code="423">Перестроение</response> 
    /// <response code="433">Нет активной сессии</response> 
    /// <response code="500">Возникла внутренняя ошибка на сервере. Для получения более подробной информации необходимо обратиться в лог сервера.</response>
    public async Task<ICollection<GetAttrEntitiesOutputDto>> GetAttrEntitiesAsync(int idAttr, string api_version, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        // Only idAttr goes into the query. It is always present because the int cannot be null.
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-attr-entitys?")).Append(Uri.EscapeDataString("idAttr") + "=").Append(Uri.EscapeDataString(ConvertToString(idAttr, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<ICollection<GetAttrEntitiesOutputDto>>(sb.ToString(), cancellationToken);
    }
}
