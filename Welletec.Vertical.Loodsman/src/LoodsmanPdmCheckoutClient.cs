namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Only the base URL is set up here, under the "PdmCheckout" segment. No endpoints are defined in
/// this class.
/// </summary>
public class LoodsmanPdmCheckoutClient : LoodsmanClientBase
{
    public LoodsmanPdmCheckoutClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "PdmCheckout"), httpClient)
    {
    }
}
