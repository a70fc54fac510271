using System.Globalization;
using System.Text;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Client for creating, changing and deleting objects, links and attribute values, under the
/// "EditObject" segment. Creates and sets use POST, Up* updates PUT, removals DELETE with a JSON
/// body. Create calls return the new id as a single JSON int.
/// </summary>
public class LoodsmanEditObjectClient : LoodsmanClientBase
{
    public LoodsmanEditObjectClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "EditObject"), httpClient)
    {
    }

    /// <summary>
    /// Creates an object and returns the id of its version.
    /// </summary>
    public async Task<int> NewObjectAsync(NewObjectInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<int>(UrlHelpers.Concat(BaseUrl, "new-object"), body, cancellationToken);
    }

    /// <summary>
    /// Creates an object from an external object and returns the id of its version.
    /// </summary>
    public async Task<int> CreateBoObjectAsync(CreateBoObjectInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<int>(UrlHelpers.Concat(BaseUrl, "create-bo-object"), body, cancellationToken);
    }

    public async Task KillVersionsAsync(KillVersionsInputDto body, CancellationToken cancellationToken)
    {
        await HttpDeleteAsync(UrlHelpers.Concat(BaseUrl, "kill-versions"), body, cancellationToken);
    }

    /// <summary>
    /// Returns the id of the link after the move.
    /// </summary>
    public async Task<int> MoveLinkToVersionAsync(MoveLinkToVersionDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<int>(UrlHelpers.Concat(BaseUrl, "move-link-to-version"), body, cancellationToken);
    }

    /// <summary>
    /// Returns the version id of the copy.
    /// </summary>
    public async Task<int> CreateCopyAsync(CreateCopyInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<int>(UrlHelpers.Concat(BaseUrl, "create-copy"), body, cancellationToken);
    }

    public async Task UpLinkAttrValueAsync(UpLinkAttrValueInputDto body, CancellationToken cancellationToken)
    {
        await HttpPutAsync(UrlHelpers.Concat(BaseUrl, "up-link-attr-value"), body, cancellationToken);
    }

    public async Task UpLinkAttrValueForBoAsync(UpLinkAttrValueForBoInputDto body, CancellationToken cancellationToken)
    {
        await HttpPutAsync(UrlHelpers.Concat(BaseUrl, "up-link-attr-value-for-bo"), body, cancellationToken);
    }

    /// <summary>
    /// Named without the Async suffix, as callers call it.
    /// </summary>
    public async Task SetLinkBlobAttrDisplayValue(SetLinkBlobAttrDisplayValueInputDto body, CancellationToken cancellationToken)
    {
        await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "set-link-blob-attr-display-value"), body, cancellationToken);
    }

    /// <summary>
    /// Returns one entry per attribute; an attribute with no entry or an empty error was filled.
    /// </summary>
    public async Task<ICollection<SetIndependentAttributesOutputDto>> SetIndependentLinkAttributesAsync(SetIndependentLinkAttributesInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<SetIndependentAttributesOutputDto>>(UrlHelpers.Concat(BaseUrl, "set-independent-link-attributes"), body, cancellationToken);
    }

    /// <summary>
    /// Returns one entry per attribute; an attribute with no entry or an empty error was filled.
    /// </summary>
    public async Task<ICollection<SetIndependentAttributesOutputDto>> SetIndependentAttributesAsync(SetIndependentAttributesInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<SetIndependentAttributesOutputDto>>(UrlHelpers.Concat(BaseUrl, "set-independent-attributes"), body, cancellationToken);
    }

    /// <summary>
    /// The entry ids travel as a JSON array in the body of the DELETE request.
    /// </summary>
    public async Task DeleteLinkEntriesAsync(ICollection<int> ids, CancellationToken cancellationToken)
    {
        await HttpDeleteAsync(UrlHelpers.Concat(BaseUrl, "delete-link-entries"), ids, cancellationToken);
    }

    /// <summary>
    /// Returns the created entries.
    /// </summary>
    public async Task<ICollection<AddLinkEntriesOutputDto>> AddLinkEntriesAsync(ICollection<AddLinkEntriesInputDto> body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<ICollection<AddLinkEntriesOutputDto>>(UrlHelpers.Concat(BaseUrl, "add-link-entries"), body, cancellationToken);
    }

    /// <summary>
    /// Named without the Async suffix and takes no token, as callers call it; runs uncancellable.
    /// </summary>
    public async Task SetLinkOrder(SetLinkOrderInputDto body)
    {
        await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "set-link-order"), body, CancellationToken.None);
    }

    public async Task UpLinksAsync(UpLinksInputDto body, CancellationToken cancellationToken)
    {
        await HttpPutAsync(UrlHelpers.Concat(BaseUrl, "up-links"), body, cancellationToken);
    }

    public async Task UpAttrValueByIdAsync(UpAttrValueByIdInputDto body, CancellationToken cancellationToken)
    {
        await HttpPutAsync(UrlHelpers.Concat(BaseUrl, "up-attr-value-by-id"), body, cancellationToken);
    }

    public async Task UpAttrValueForBoByIdAsync(UpAttrValueForBoByIdInputDto body, CancellationToken cancellationToken)
    {
        await HttpPutAsync(UrlHelpers.Concat(BaseUrl, "up-attr-value-for-bo-by-id"), body, cancellationToken);
    }

    /// <summary>
    /// Named without the Async suffix, as callers call it.
    /// </summary>
    public async Task SetBlobAttrDisplayValue(SetBlobAttrDisplayValueInputDto body, CancellationToken cancellationToken)
    {
        await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "set-blob-attr-display-value"), body, cancellationToken);
    }

    /// <summary>
    /// Returns the link id: the new link's id when one is created.
    /// </summary>
    public async Task<int> UpLinkAsync(UpLinkInputDto body, CancellationToken cancellationToken)
    {
        return await HttpPutAsync<int>(UrlHelpers.Concat(BaseUrl, "up-link"), body, cancellationToken);
    }

    public async Task UpObjectAsync(UpObjectInputDto body, CancellationToken cancellationToken)
    {
        await HttpPutAsync(UrlHelpers.Concat(BaseUrl, "up-object"), body, cancellationToken);
    }

    public async Task UpdateStateOnObjectByIdAsync(UpdateStateOnObjectByIdInputDto body, CancellationToken cancellationToken)
    {
        await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "update-state-on-object-by-id"), body, cancellationToken);
    }

    /// <summary>
    /// Returns the id of the new version.
    /// </summary>
    public async Task<int> NewVersionAsync(CreateNewVersionObjDto body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<int>(UrlHelpers.Concat(BaseUrl, "new-version"), body, cancellationToken);
    }

    /// <summary>
    /// The version id goes in the query string, the edited object in the body.
    /// </summary>
    public async Task UpdateBoObjectAsync(UpdateBoObjectInputDto body, int versionId, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "update-bo-object?"));
        sb.Append(Uri.EscapeDataString("versionId")).Append('=').Append(Uri.EscapeDataString(ConvertToString(versionId, CultureInfo.InvariantCulture) ?? ""));
        await HttpPostAsync(sb.ToString(), body, cancellationToken);
    }
}
