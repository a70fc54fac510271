using System.Text.Json;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Numerators enabled for an object: the names of the model's numerators, kept in the custom data
/// of the object version, so a new version starts from the set of the version it was made from.
/// </summary>
internal class TechNumeratorSource : ITechNumeratorSource
{
    /// <summary>
    /// Custom data key of the enabled numerators.
    /// </summary>
    private static readonly Guid _NUMERATORS_CUSTOMDATA_ID = new("3e1cbb93-d7cf-481a-b554-cb7d346e5477");

    private readonly TechObject _Owner;

    public TechNumeratorSource(TechObject owner)
    {
        _Owner = owner;
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<ITechNumerator>> GetEnabledNumerators(CancellationToken cancellationToken)
    {
        var customData = await _Owner.Repository.CustomDataManager.GetObjectVersionCustomDataDictionaries(_Owner.Id, cancellationToken);
        if (!customData.TryGetValue(_NUMERATORS_CUSTOMDATA_ID, out var data))
        {
            return [];
        }

        // Names the model no longer has are skipped.
        var names = JsonSerializer.Deserialize<List<string>>(data) ?? [];
        return names.Select(_Owner.Repository.Model.Numerators.GetByName).Where(item => item != null).ToList();
    }

    /// <inheritdoc />
    public async Task SetNumerators(IReadOnlyList<ITechNumerator> numerators, CancellationToken cancellationToken)
    {
        var data = JsonSerializer.SerializeToUtf8Bytes(numerators.Select(item => item.Name).ToList());
        await _Owner.Repository.CustomDataManager.SetObjectVersionCustomData(_Owner, _NUMERATORS_CUSTOMDATA_ID, data, cancellationToken);
    }
}
