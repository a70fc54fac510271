using System.Text.Json;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Custom data keyed by Guid. The model's is read from Model.CustomData; an object version's is
/// kept in the PLM as a blob attribute of the version holding the whole dictionary as JSON.
/// </summary>
internal class TechCustomDataManager : ITechCustomDataManager
{
    /// <summary>
    /// Blob attribute of the object version that holds its custom data.
    /// </summary>
    private const string _CUSTOM_DATA_ATTR = "Пользовательские данные";

    private readonly TechDataRepository _Repository;

    public TechCustomDataManager(TechDataRepository repository)
    {
        _Repository = repository;
    }

    /// <inheritdoc />
    public async Task<Dictionary<Guid, byte[]>> GetObjectVersionCustomDataDictionaries(int id, CancellationToken cancellationToken)
    {
        var blob = (await _Repository.LoodsmanClient.ObjectInfo.GetAttrBlobValueByIdAsync(id, _CUSTOM_DATA_ATTR, 0, cancellationToken))?.FirstOrDefault();
        if (string.IsNullOrEmpty(blob?.Data))
        {
            return new Dictionary<Guid, byte[]>();
        }

        return JsonSerializer.Deserialize<Dictionary<Guid, byte[]>>(Convert.FromBase64String(blob.Data)) ?? new Dictionary<Guid, byte[]>();
    }

    /// <inheritdoc />
    public async Task SetObjectVersionCustomData(ITechObject obj, Guid guid, byte[] data, CancellationToken cancellationToken)
    {
        // The other keys of the version are kept; null data removes the key.
        var dictionary = await GetObjectVersionCustomDataDictionaries(obj.Id, cancellationToken);
        if (data == null)
        {
            dictionary.Remove(guid);
        }
        else
        {
            dictionary[guid] = data;
        }

        await _Repository.LoodsmanClient.Pdm.UploadAttributeValueFromFileAsync(obj.Id, _CUSTOM_DATA_ATTR, false, JsonSerializer.SerializeToUtf8Bytes(dictionary), cancellationToken);
    }

    /// <inheritdoc />
    public Task<T> GetModelCustomDataDictionary<T>(Guid guid, CancellationToken cancellationToken)
    {
        // The value is JSON of T; a key the model lacks gives the default of T.
        return Task.FromResult(_Repository.Model.CustomData.TryGetValue(guid, out var data) && data.Length > 0
            ? JsonSerializer.Deserialize<T>(data)
            : default);
    }
}
