using System.Net.Http.Json;
using Welletec.Common.Web.DataModels;
using Welletec.Vertical.Web.Server.Configuration;

namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Keeps the products kits of the common server (GET api/common/products-kits at the local address)
/// and reloads them when a token names a newer kit version.
/// </summary>
internal class ProductsKitsManager
{
    private readonly IServerConfig _ServerConfig;
    private readonly ILogger<ProductsKitsManager> _Logger;
    private readonly SemaphoreSlim _Loading = new(1, 1);
    private Dictionary<Guid, (ProductsKit Kit, DateTimeOffset TimeStamp)> _Kits = new();

    public ProductsKitsManager(IServerConfig serverConfig, ILogger<ProductsKitsManager> logger)
    {
        _ServerConfig = serverConfig;
        _Logger = logger;
    }

    /// <summary>
    /// Loads the kits; a failure stops the server's start.
    /// </summary>
    public async Task InitializeAsync(CancellationToken cancellationToken)
    {
        await _Loading.WaitAsync(cancellationToken);
        try
        {
            await LoadAsync(cancellationToken);
        }
        finally
        {
            _Loading.Release();
        }
    }

    /// <summary>
    /// Reloads the kits if none of them is as new as the time stamp.
    /// </summary>
    public async Task UpdateAsync(DateTimeOffset timeStamp)
    {
        await _Loading.WaitAsync();
        try
        {
            if (_Kits.Values.Any(item => item.TimeStamp >= timeStamp))
                return;

            await LoadAsync(CancellationToken.None);
        }
        finally
        {
            _Loading.Release();
        }
    }

    /// <summary>
    /// Returns the kit with the identifier, or null if there is none.
    /// </summary>
    public ProductsKit? GetProductsKit(Guid id) =>
        _Kits.TryGetValue(id, out var item) ? item.Kit : null;

    private async Task LoadAsync(CancellationToken cancellationToken)
    {
        using var httpClient = new HttpClient { BaseAddress = new Uri(_ServerConfig.CommonServer.LocalAddress) };
        var kits = await httpClient.GetFromJsonAsync<List<ProductsKitDto>>("api/common/products-kits", cancellationToken) ?? new();
        _Kits = kits.ToDictionary(item => item.Id, item => (new ProductsKit(item), item.TimeStamp));
        _Logger.LogInformation("Загружены наборы продуктов: {Count}", _Kits.Count);
    }
}
