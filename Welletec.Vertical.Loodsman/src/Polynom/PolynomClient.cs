using System.Globalization;
using System.Net;
using System.Text;
using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Polynom;

/// <summary>
/// Client of the reference-data product's web API. All sub-clients share the HttpClient passed
/// in, whose BaseAddress is the product's web server; this class does not dispose it.
/// </summary>
public class PolynomClient
{
    public PolynomClient(HttpClient httpClient)
    {
        string baseUrl = "api";
        ClassificationObject = new ClassificationObjectClient(baseUrl, httpClient);
        ElementGroup = new ElementGroupClient(baseUrl, httpClient);
        ElementCatalog = new ElementCatalogClient(baseUrl, httpClient);
        OwnerClient = new OwnerClient(baseUrl, httpClient);
    }

    public ClassificationObjectClient ClassificationObject { get; }

    public ElementGroupClient ElementGroup { get; }

    public ElementCatalogClient ElementCatalog { get; }

    public OwnerClient OwnerClient { get; }
}

/// <summary>
/// Sub-client whose objects are looked up by location at "&lt;segment&gt;/by-location"; a 404
/// answer means no object there and gives null.
/// </summary>
public abstract class PolynomLocationClientBase<T> : LoodsmanClientBase where T : class
{
    protected PolynomLocationClientBase(string baseUrl, string segment, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, segment), httpClient)
    {
    }

    /// <param name="location">Location of the object</param>
    /// <exception cref="LoodsmanClientException">Server return error other than 404</exception>
    public async Task<T?> GetByLocationAsync(string location, CancellationToken cancellationToken)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(UrlHelpers.Concat(BaseUrl, "by-location?"));
        sb.Append(Uri.EscapeDataString("location") + "=").Append(Uri.EscapeDataString(ConvertToString(location, CultureInfo.InvariantCulture)));
        try
        {
            return await HttpGetAsync<T?>(sb.ToString(), cancellationToken);
        }
        catch (LoodsmanClientException ex) when (ex.StatusCode == (int)HttpStatusCode.NotFound)
        {
            return null;
        }
    }
}

public class ClassificationObjectClient(string baseUrl, HttpClient httpClient)
    : PolynomLocationClientBase<ClassificationObjectDto>(baseUrl, "classification-objects", httpClient);

public class ElementGroupClient(string baseUrl, HttpClient httpClient)
    : PolynomLocationClientBase<ElementGroupDto>(baseUrl, "element-groups", httpClient);

public class ElementCatalogClient(string baseUrl, HttpClient httpClient)
    : PolynomLocationClientBase<ElementCatalogDto>(baseUrl, "element-catalogs", httpClient);

public class OwnerClient : LoodsmanClientBase
{
    public OwnerClient(string baseUrl, HttpClient httpClient) : base(UrlHelpers.Concat(baseUrl, "owners"), httpClient)
    {
    }

    /// <summary>
    /// Tells whether the owner realizes all the given concepts.
    /// </summary>
    /// <exception cref="LoodsmanClientException">Server return error</exception>
    public async Task<bool> RealizesAsync(RealizesRequestDto body)
    {
        return await HttpPostAsync<bool>(UrlHelpers.Concat(BaseUrl, "realizes"), body, CancellationToken.None);
    }
}
