using System.Globalization;
using System.Text;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Client for checkouts under the "CheckOut" segment. Scalar arguments go in the query string;
/// the POST body is then empty.
/// </summary>
public class LoodsmanCheckOutClient : LoodsmanClientBase
{
    public LoodsmanCheckOutClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "CheckOut"), httpClient)
    {
    }

    /// <summary>
    /// Checks out the object (empty names: an empty checkout) and returns the checkout name. A null
    /// mode is left out of the query.
    /// </summary>
    public async Task<string> CheckOutAsync(string typeName, string product, string version, int? mode, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "check-out?"));
        sb.Append(Uri.EscapeDataString("typeName")).Append('=').Append(Uri.EscapeDataString(ConvertToString(typeName, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("product")).Append('=').Append(Uri.EscapeDataString(ConvertToString(product, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("version")).Append('=').Append(Uri.EscapeDataString(ConvertToString(version, CultureInfo.InvariantCulture) ?? "")).Append('&');
        if (mode != null) {
            sb.Append(Uri.EscapeDataString("mode")).Append('=').Append(Uri.EscapeDataString(ConvertToString(mode, CultureInfo.InvariantCulture) ?? "")).Append('&');
        }
        --sb.Length;
        return await HttpPostAsync<string>(sb.ToString(), string.Empty, cancellationToken);
    }

    /// <summary>
    /// Makes the checkout the working context of the session.
    /// </summary>
    public async Task ConnectToCheckOutAsync(string checkOutName, string dbName, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "connect-to-check-out?"));
        sb.Append(Uri.EscapeDataString("checkOutName")).Append('=').Append(Uri.EscapeDataString(ConvertToString(checkOutName, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("dbName")).Append('=').Append(Uri.EscapeDataString(ConvertToString(dbName, CultureInfo.InvariantCulture) ?? ""));
        await HttpPostAsync(sb.ToString(), string.Empty, cancellationToken);
    }

    /// <summary>
    /// The checkouts the session's user is connected to.
    /// </summary>
    public async Task<ICollection<CheckOutInfoOutputDto>> GetCheckOutsAsync(CancellationToken cancellationToken)
    {
        return await HttpGetAsync<ICollection<CheckOutInfoOutputDto>>(UrlHelpers.Concat(BaseUrl, "get-check-outs"), cancellationToken);
    }

    /// <summary>
    /// The checkout named; a checkout that does not exist gives LoodsmanClientException with status 404.
    /// </summary>
    public async Task<CheckOutInfoOutputDto> GetCheckOutInfoAsync(string checkOutName, string dbName, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "get-check-out-info?"));
        sb.Append(Uri.EscapeDataString("checkOutName")).Append('=').Append(Uri.EscapeDataString(ConvertToString(checkOutName, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("dbName")).Append('=').Append(Uri.EscapeDataString(ConvertToString(dbName, CultureInfo.InvariantCulture) ?? ""));
        return await HttpGetAsync<CheckOutInfoOutputDto>(sb.ToString(), cancellationToken);
    }

    /// <summary>
    /// Gives the checkout named a new description.
    /// </summary>
    public async Task RenameCheckOutAsync(string checkOutName, string description, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "rename-check-out?"));
        sb.Append(Uri.EscapeDataString("checkOutName")).Append('=').Append(Uri.EscapeDataString(ConvertToString(checkOutName, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("description")).Append('=').Append(Uri.EscapeDataString(ConvertToString(description, CultureInfo.InvariantCulture) ?? ""));
        await HttpPostAsync(sb.ToString(), string.Empty, cancellationToken);
    }

    /// <summary>
    /// Checks the object out into the checkout named.
    /// </summary>
    public async Task AddToCheckOutAsync(string checkOutName, string typeName, string product, string version, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "add-to-check-out?"));
        sb.Append(Uri.EscapeDataString("checkOutName")).Append('=').Append(Uri.EscapeDataString(ConvertToString(checkOutName, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("typeName")).Append('=').Append(Uri.EscapeDataString(ConvertToString(typeName, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("product")).Append('=').Append(Uri.EscapeDataString(ConvertToString(product, CultureInfo.InvariantCulture) ?? "")).Append('&');
        sb.Append(Uri.EscapeDataString("version")).Append('=').Append(Uri.EscapeDataString(ConvertToString(version, CultureInfo.InvariantCulture) ?? ""));
        await HttpPostAsync(sb.ToString(), string.Empty, cancellationToken);
    }

    /// <summary>
    /// Checks the checkout in: its changes are written to the database and its objects freed.
    /// </summary>
    public async Task CheckInAsync(CheckOutInDbInputDto body, CancellationToken cancellationToken)
    {
        await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "check-in"), body, cancellationToken);
    }

    /// <summary>
    /// Cancels the checkout, dropping its changes.
    /// </summary>
    public async Task CancelCheckOut2Async(CheckOutInDbInputDto body, CancellationToken cancellationToken)
    {
        await HttpPostAsync(UrlHelpers.Concat(BaseUrl, "cancel-check-out-2"), body, cancellationToken);
    }
}
