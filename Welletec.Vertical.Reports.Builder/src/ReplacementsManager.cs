/*
 * Collects replacement variants of a data source's children into a shared thread-safe map keyed by
 * (version id, link id), then tags processable objects with their variant.
 * AddChildrenReplacementsInfo must run first, because AddReplacementAttributes reads only that map
 * and does nothing while it is empty. When a key is already taken, the newcomer's whole change
 * group is dropped and its name is returned. The map persists across calls on one instance.
 */
using Welletec.Reports.Builder;
using Welletec.Vertical.Core;
using Welletec.Vertical.Core.DataTransferObjects;
using System.Collections.Concurrent;

namespace Welletec.Vertical.Reports.Builder;

internal class ReplacementsManager
{
    private readonly ITechObjectsConfigurationsSource _ObjectsConfigurations;
    /// <summary>
    /// A key belongs to the first group that claimed it, in this call or an earlier one.
    /// </summary>
    private readonly ConcurrentDictionary<(int, int), TechObjectVariantInfoDto> _Variants;

    public ReplacementsManager(ITechObjectsConfigurationsSource objectsConfigurations)
    {
        _ObjectsConfigurations = objectsConfigurations;
        _Variants = new ConcurrentDictionary<(int, int), TechObjectVariantInfoDto>();
    }

    public async Task<string[]> AddChildrenReplacementsInfo(ITechObject dataSource, CancellationToken cancellationToken)
    {
        HashSet<int> ignoredGroups = new HashSet<int>(0);
        // Keys each group added in this call, so they can be rolled back if the group is later
        // ignored.
        Dictionary<int, List<(int, int)>> versionsByGroups = new Dictionary<int, List<(int, int)>>(0);

        IReadOnlyCollection<TechObjectVariantInfoDto> variants = await _ObjectsConfigurations.GetChangeVariants(dataSource, cancellationToken);
        if (variants.Count == 0)
        {
            return [];
        }

        List<string> ignoredGroupNames = new List<string>();
        // Sorting on the negated flag puts groups in the current configuration first, so they win
        // key collisions.
        foreach (TechObjectVariantInfoDto variant in variants.OrderBy(item => !item.IsGroupInCurrentConf))
        {
            if (ignoredGroups.Contains(variant.ChangeGroupId))
            {
                continue;
            }

            if (_Variants.TryAdd((variant.VersionId, variant.LinkId), variant))
            {
                if (!versionsByGroups.TryGetValue(variant.ChangeGroupId, out List<(int, int)>? versions))
                {
                    versionsByGroups[variant.ChangeGroupId] = versions = new List<(int, int)>();
                }

                versions.Add((variant.VersionId, variant.LinkId));
                continue;
            }

            // The colliding key stays with its owner, and this group's keys from this call are
            // removed below.
            ignoredGroupNames.Add(variant.GroupChangeName);
            ignoredGroups.Add(variant.ChangeGroupId);
            if (versionsByGroups.TryGetValue(variant.ChangeGroupId, out List<(int, int)>? versions1))
            {
                foreach ((int, int) key in versions1)
                {
                    _Variants.TryRemove(key, out _);
                }

                versionsByGroups.Remove(variant.ChangeGroupId);
            }
        }

        return ignoredGroupNames.ToArray();
    }

    public void AddReplacementAttributes(ProcessableObject processableObject, ITechObject techObject, ITechObjectsLink? link)
    {
        if (_Variants.IsEmpty)
        {
            return;
        }

        // Link id 0 stands for no link and must match the stored (VersionId, LinkId) key.
        TechObjectVariantInfoDto? variantInfo = _Variants.GetValueOrDefault((techObject.Id, link?.Id ?? 0));
        if (variantInfo == null)
        {
            return;
        }

        processableObject.Attributes.Add(new ProcessableObjectAttribute("ReplacementVariantId", new Welletec.ComplexValues.IntegerValue() { Value = variantInfo.VariantId }));

        if (variantInfo.IsBasic)
        {
            return;
        }

        // If no basic variant of this group was stored, no IsAlternativeFor attribute is added.
        TechObjectVariantInfoDto? basicVariant = _Variants.Values.FirstOrDefault(item => item.IsBasic && item.ChangeGroupId == variantInfo.ChangeGroupId);
        if (basicVariant != null)
        {
            processableObject.Attributes.Add(new ProcessableObjectAttribute("IsAlternativeFor", new Welletec.ComplexValues.IntegerValue() { Value = basicVariant.VariantId }));
        }
    }
}
