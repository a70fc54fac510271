using System.Collections;
using System.Globalization;
using System.Text;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Чтение сведений об объектах, версиях и связях. Every endpoint resolves under the "ObjectInfo"
/// segment appended to the given base URL.
/// </summary>
public class LoodsmanObjectInfoClient : LoodsmanClientBase
{
    public LoodsmanObjectInfoClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "ObjectInfo"), httpClient)
    {
    }

    /// <summary>
    /// Builds "endpoint?name=value&amp;..." with invariant culture; a collection value (not a
    /// string) becomes one repeated pair per item, so an empty one adds nothing.
    /// </summary>
    private string Query(string endpoint, params (string Name, object? Value)[] parameters)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, endpoint)).Append('?');
        foreach (var (name, value) in parameters)
        {
            IEnumerable items = value is IEnumerable list && value is not string ? list : new[] { value };
            foreach (object? item in items)
            {
                sb.Append(Uri.EscapeDataString(name)).Append('=').Append(Uri.EscapeDataString(ConvertToString(item, CultureInfo.InvariantCulture) ?? "")).Append('&');
            }
        }
        // Drops the trailing '&', or the bare '?' when nothing was appended.
        --sb.Length;
        return sb.ToString();
    }

    /// <summary>
    /// Свойства версий объектов.
    /// </summary>
    /// <param name="ids">Идентификаторы версий через запятую</param>
    public async Task<ICollection<GetPropObjects2OutputDto>> GetPropObjectsAsync(string ids, int mode, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetPropObjects2OutputDto>>(Query("get-prop-objects", ("ids", ids), ("mode", mode)), cancellationToken);
    }

    /// <summary>
    /// Версии объекта с заданными типом и обозначением; пусто, если такого объекта нет.
    /// </summary>
    public async Task<ICollection<CheckUniqueNameOutputDto>> CheckUniqueNameAsync(string typeName, string productName, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<CheckUniqueNameOutputDto>>(Query("check-unique-name", ("typeName", typeName), ("productName", productName)), cancellationToken);
    }

    /// <summary>
    /// То же для нескольких объектов сразу: по группе на каждую пару тип-обозначение.
    /// </summary>
    public async Task<ICollection<ObjectUniqueNamesGroupDto>> CheckUniqueNamesAsync(CheckUniqueNamesInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<ObjectUniqueNamesGroupDto>>(UrlHelpers.Concat(BaseUrl, "check-unique-names"), body, cancellationToken);
    }

    /// <summary>
    /// Сведения о создателях версий.
    /// </summary>
    public async Task<ICollection<GetInfoAboutOwnerOutputDto>> GetInfoAboutOwnerAsync(GetInfoAboutOwnerInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<GetInfoAboutOwnerOutputDto>>(UrlHelpers.Concat(BaseUrl, "get-info-about-owner"), body, cancellationToken);
    }

    /// <summary>
    /// Сведения о версии объекта. The mode decides the DTO the reply is read as (3, 7, 12, 13 or
    /// 20); callers cast the items to the DTO of the mode they passed. Any other mode throws
    /// InvalidOperationException before a request is sent.
    /// </summary>
    public async Task<ICollection<object>> GetInfoAboutVersionAsync(string typeName, string productName, string versionNumber, int versionId, int mode, CancellationToken cancellationToken)
    {
        string url = Query("get-info-about-version", ("typeName", typeName), ("productName", productName), ("versionNumber", versionNumber), ("versionId", versionId), ("mode", mode));
        switch (mode)
        {
            case 3:
                return (await HttpGetAsync<ICollection<GetInfoAboutVersionMode3OutputDto>>(url, cancellationToken)).OfType<object>().ToList();
            case 7:
                return (await HttpGetAsync<ICollection<GetInfoAboutVersionMode7OutputDto>>(url, cancellationToken)).OfType<object>().ToList();
            case 12:
                return (await HttpGetAsync<ICollection<GetInfoAboutVersionMode12OutputDto>>(url, cancellationToken)).OfType<object>().ToList();
            case 13:
                return (await HttpGetAsync<ICollection<GetInfoAboutVersionMode13OutputDto>>(url, cancellationToken)).OfType<object>().ToList();
            case 20:
                return (await HttpGetAsync<ICollection<GetInfoAboutVersionMode20OutputDto>>(url, cancellationToken)).OfType<object>().ToList();
            default:
                throw new InvalidOperationException(Resources.ModeIsNotSupported);
        }
    }

    /// <summary>
    /// Путь по связям от объекта-контекста до заданной версии; пусто, если пути нет.
    /// </summary>
    public async Task<ICollection<FindPathOutputDto>> FindPathAsync(FindPathInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<FindPathOutputDto>>(UrlHelpers.Concat(BaseUrl, "find-path"), body, cancellationToken);
    }

    /// <summary>
    /// Значения атрибутов связи.
    /// </summary>
    public async Task<ICollection<GetLinkAttributes2OutputDto>> GetLinkAttributes2Async(int linkId, int mode, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetLinkAttributes2OutputDto>>(Query("get-link-attributes-2", ("linkId", linkId), ("mode", mode)), cancellationToken);
    }

    /// <summary>
    /// Значение текстового атрибута связи в виде простого текста.
    /// </summary>
    public async Task<TextPlainValueOutputDto> TextPlainValue2Async(int linkId, string attrName, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<TextPlainValueOutputDto>(Query("text-plain-value-2", ("linkId", linkId), ("attrName", attrName)), cancellationToken);
    }

    /// <summary>
    /// Значение текстового атрибута версии в виде простого текста.
    /// </summary>
    public async Task<TextPlainValueOutputDto> TextPlainValueAsync(int versionId, string attrName, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<TextPlainValueOutputDto>(Query("text-plain-value", ("versionId", versionId), ("attrName", attrName)), cancellationToken);
    }

    /// <summary>
    /// Значение двоичного атрибута версии (linkId 0) или связи (versionId 0).
    /// </summary>
    public async Task<ICollection<GetAttrBlobValueByIdOutputDto>> GetAttrBlobValueByIdAsync(int versionId, string attrName, int linkId, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetAttrBlobValueByIdOutputDto>>(Query("get-attr-blob-value-by-id", ("versionId", versionId), ("attrName", attrName), ("linkId", linkId)), cancellationToken);
    }

    /// <summary>
    /// Компоновка заданных связей; each id is sent as its own "linkIds" pair.
    /// </summary>
    public async Task<ICollection<GetLinkEntriesOutputDto>> GetLinksEntriesAsync(int[] linkIds, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetLinkEntriesOutputDto>>(Query("get-links-entries", ("linkIds", linkIds)), cancellationToken);
    }

    /// <summary>
    /// Сведения об одной связи: a single DTO of the mode asked (1 or 2), returned as object; any
    /// other mode throws InvalidOperationException before a request is sent.
    /// </summary>
    public async Task<object> GetInfoAboutLinkAsync(int linkId, int mode, CancellationToken cancellationToken)
    {
        string url = Query("get-info-about-link", ("linkId", linkId), ("mode", mode));
        switch (mode)
        {
            case 1:
                return await HttpGetAsync<GetInfoAboutLinkMode1OutputDto>(url, cancellationToken);
            case 2:
                return await HttpGetAsync<GetInfoAboutLinkMode2OutputDto>(url, cancellationToken);
            default:
                throw new InvalidOperationException(Resources.ModeIsNotSupported);
        }
    }

    /// <summary>
    /// Сведения о нескольких связях, items typed by the mode asked (1 or 2); any other mode throws
    /// InvalidOperationException before a request is sent.
    /// </summary>
    public async Task<ICollection<object>> GetInfoAboutLinksByIdsAsync(IEnumerable<int> linkIds, int mode, CancellationToken cancellationToken)
    {
        string url = Query("get-info-about-links-by-ids", ("linkIds", linkIds), ("mode", mode));
        switch (mode)
        {
            case 1:
                return (await HttpGetAsync<ICollection<GetInfoAboutLinkMode1OutputDto>>(url, cancellationToken)).OfType<object>().ToList();
            case 2:
                return (await HttpGetAsync<ICollection<GetInfoAboutLinkMode2OutputDto>>(url, cancellationToken)).OfType<object>().ToList();
            default:
                throw new InvalidOperationException(Resources.ModeIsNotSupported);
        }
    }

    /// <summary>
    /// Объекты, связанные с версией; inverse = true gives the objects the version belongs to.
    /// </summary>
    public async Task<ICollection<GetLObjsOutputDto>> GetLObjsAsync(int versionId, bool inverse, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetLObjsOutputDto>>(Query("get-l-objs", ("versionId", versionId), ("inverse", inverse)), cancellationToken);
    }

    /// <summary>
    /// Связи между двумя версиями.
    /// </summary>
    public async Task<ICollection<GetLinksOutputDto>> GetLinksAsync(int versionId1, int versionId2, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetLinksOutputDto>>(Query("get-links", ("versionId1", versionId1), ("versionId2", versionId2)), cancellationToken);
    }

    /// <param name="ids">Идентификаторы версий через запятую</param>
    /// <param name="linkTypeIds">Идентификаторы типов связей через запятую</param>
    public async Task<ICollection<GetLinkedObjectsForObjectsOutputDto>> GetLinkedObjectsForObjectsAsync(string ids, string linkTypeIds, bool inverse, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetLinkedObjectsForObjectsOutputDto>>(Query("get-linked-objects-for-objects", ("ids", ids), ("linkTypeIds", linkTypeIds), ("inverse", inverse)), cancellationToken);
    }

    /// <param name="option1">Все вызывающие передают false</param>
    /// <param name="option2">Все вызывающие передают false</param>
    public async Task<ICollection<GetLinkedObjects2OutputDto>> GetLinkedObjects2Async(int versionId, string linkType, bool inverse, bool option1, bool option2, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetLinkedObjects2OutputDto>>(Query("get-linked-objects-2", ("versionId", versionId), ("linkType", linkType), ("inverse", inverse), ("option1", option1), ("option2", option2)), cancellationToken);
    }

    /// <param name="versionIds">Идентификаторы версий через запятую</param>
    /// <param name="mode">0 - структура со всеми состояниями объектов</param>
    public async Task<IReadOnlyCollection<GetFullTreeOutputDto>> GetFullTreeAsync(string versionIds, int mode, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<IReadOnlyCollection<GetFullTreeOutputDto>>(Query("get-full-tree", ("versionIds", versionIds), ("mode", mode)), cancellationToken);
    }

    /// <param name="versionIds">Идентификаторы версий через запятую</param>
    public async Task<ICollection<GetAllLinkedObjectsOutputDto>> GetAllLinkedObjectsAsync(string versionIds, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetAllLinkedObjectsOutputDto>>(Query("get-all-linked-objects", ("versionIds", versionIds)), cancellationToken);
    }

    /// <summary>
    /// Состояния, в которые может перейти версия.
    /// </summary>
    public async Task<ICollection<GetStateNextStatesExOutputDto>> GetStateNextStatesExAsync(int versionId, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetStateNextStatesExOutputDto>>(Query("get-state-next-states-ex", ("versionId", versionId)), cancellationToken);
    }

    /// <summary>
    /// Все версии объекта с заданными типом и обозначением.
    /// </summary>
    public async Task<ICollection<GetVersionList2OutputDto>> GetVersionList2Async(int typeId, string product, CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<GetVersionList2OutputDto>>(Query("get-version-list-2", ("typeId", typeId), ("product", product)), cancellationToken);
    }

    /// <summary>
    /// Файлы нескольких версий: one reply per input, in input order.
    /// </summary>
    public async Task<IList<GetInfoAboutVersionsMode7OutputDto>> GetInfoAboutVersionsMode7Async(IEnumerable<GetInfoAboutVersionsMode7InputDto> body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<IList<GetInfoAboutVersionsMode7OutputDto>>(UrlHelpers.Concat(BaseUrl, "get-info-about-versions-mode-7"), body, cancellationToken);
    }
}
