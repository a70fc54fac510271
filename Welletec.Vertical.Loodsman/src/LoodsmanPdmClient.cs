using System.Globalization;
using System.Text;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Client for file contents and file-valued attributes under the "Pdm" segment. Uploads are sent
/// as multipart forms, the bytes in the "data" part.
/// </summary>
public class LoodsmanPdmClient : LoodsmanClientBase
{
    public LoodsmanPdmClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "Pdm"), httpClient)
    {
    }

    /// <summary>
    /// Stores the bytes as the value of the link attribute.
    /// </summary>
    public async Task UploadLinkAttrValueFromFileAsync(int linkId, string attrName, byte[] data, bool deleteAttr, CancellationToken cancellationToken)
    {
        var content = new MultipartFormDataContent
        {
            { new StringContent(ConvertToString(linkId, CultureInfo.InvariantCulture) ?? ""), "linkId" },
            { new StringContent(attrName), "attrName" },
            { new StringContent(ConvertToString(deleteAttr, CultureInfo.InvariantCulture) ?? ""), "deleteAttr" },
            { new ByteArrayContent(data), "data", attrName },
        };
        await HttpPostFormAsync(UrlHelpers.Concat(BaseUrl, "upload-link-attr-value-from-file"), content, cancellationToken);
    }

    /// <summary>
    /// Stores the bytes as the value of the object version's attribute. The flag comes before the
    /// bytes here, unlike the link variant.
    /// </summary>
    public async Task UploadAttributeValueFromFileAsync(int versionId, string attrName, bool delete, byte[] data, CancellationToken cancellationToken)
    {
        var content = new MultipartFormDataContent
        {
            { new StringContent(ConvertToString(versionId, CultureInfo.InvariantCulture) ?? ""), "versionId" },
            { new StringContent(attrName), "attrName" },
            { new StringContent(ConvertToString(delete, CultureInfo.InvariantCulture) ?? ""), "delete" },
            { new ByteArrayContent(data), "data", attrName },
        };
        await HttpPostFormAsync(UrlHelpers.Concat(BaseUrl, "upload-attribute-value-from-file"), content, cancellationToken);
    }

    /// <summary>
    /// Returns the content of one file of the object version named by type, product and version.
    /// </summary>
    public async Task<DownloadFilesOutputDto> DownloadFilesAsync(string typeName, string product, string version, string fileName, string localPath, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "download-files?"));
        sb.Append(Uri.EscapeDataString("typeName")).Append('=').Append(Uri.EscapeDataString(ConvertToString(typeName, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("product")).Append('=').Append(Uri.EscapeDataString(ConvertToString(product, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("version")).Append('=').Append(Uri.EscapeDataString(ConvertToString(version, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("fileName")).Append('=').Append(Uri.EscapeDataString(ConvertToString(fileName, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("localPath")).Append('=').Append(Uri.EscapeDataString(ConvertToString(localPath, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<DownloadFilesOutputDto>(sb.ToString(), cancellationToken);
    }

    /// <summary>
    /// Returns all listed files packed into one archive.
    /// </summary>
    public async Task<DownloadFilesOutputDto> DownloadAllFilesAsync(ICollection<DownloadAllFilesInputDto> body, CancellationToken cancellationToken)
    {
        return await HttpPostAsync<DownloadFilesOutputDto>(UrlHelpers.Concat(BaseUrl, "download-all-files"), body, cancellationToken);
    }
}
