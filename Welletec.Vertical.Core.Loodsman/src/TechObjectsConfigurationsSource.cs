/*
 * Exposes change groups, change variants and the use-current-configuration flag of Loodsman
 * through ITechObjectsConfigurationsSource. Each operation is one call on the repository's
 * Loodsman client. Reads map the returned DTOs to TechObjectVariantInfoDto, and writes build an
 * input DTO from their arguments. The class keeps no state besides the repository and enforces no
 * call order.
 */
using Welletec.Vertical.Core.DataTransferObjects;
using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

internal class TechObjectsConfigurationsSource(TechDataRepository repository) : ITechObjectsConfigurationsSource
{
    private readonly TechDataRepository _Repository = repository;

    /// <summary>
    /// Returns the server's flag unchanged; the request names no object.
    /// </summary>
    private async Task<bool> GetUseCurrentConfiguration(CancellationToken cancellationToken)
    {
        return await _Repository.LoodsmanClient.ObjectConfiguration
                    .IsUseCurrentConfigAsync(cancellationToken);
    }

    /// <summary>
    /// Sends only the flag; GetUseCurrentConfiguration reads it back.
    /// </summary>
    private async Task SetUseCurrentConfiguration(bool useCurrentConf, CancellationToken cancellationToken)
    {
        await _Repository.LoodsmanClient.ObjectConfiguration
                    .UseCurrentConfigAsync(new UseCurrentConfigInputDto
                    {
                        UseCurrentConfig = useCurrentConf
                    }, cancellationToken);
    }

    /// <summary>
    /// Lists the change groups and variants for obj in one GetInfoAboutVersionAsync call, passing
    /// three empty strings, obj.Id and mode 20. Cast throws InvalidCastException if any element is
    /// not a GetInfoAboutVersionMode20OutputDto.
    /// </summary>
    private async Task<IReadOnlyCollection<TechObjectVariantInfoDto>> GetChangeVariants(ITechObject obj, CancellationToken cancellationToken)
    {
        // The flags arrive as integers, and only 1 maps to true for IsBasic, IsGroupInCurrentConf
        // and IsVariantInCurrentConf, so 0, 2 or -1 all read as false. A GroupChangeType value not
        // defined in the enum becomes 0; for example, an unknown 7 turns into (GroupChangeType)0
        // rather than an undefined enum value.
        return (await _Repository.LoodsmanClient.ObjectInfo
                    .GetInfoAboutVersionAsync(string.Empty, string.Empty, string.Empty, obj.Id, 20,
                        cancellationToken))
                     .Cast<GetInfoAboutVersionMode20OutputDto>()
                     .ToList()
                     .Select(item => new TechObjectVariantInfoDto
                     {
                         ChangeGroupId = item.IdGroupChange,
                         AccessLevel = item.AccessLevel,
                         CheckoutId = item.IdLock,
                         Version = item.Version,
                         Name = item.Product,
                         TypeId = item.IdType,
                         IsBasic = item.Basic == 1,
                         LinkId = item.IdLink,
                         StateId = item.IdState,
                         VersionId = item.IdVersion,
                         ParentId = item.IdParent,
                         VariantId = item.IdVariant,
                         LinkTypeName = item.LinkType,
                         VariantName = item.VariantName,
                         GroupChangeName = item.GroupChangeName,
                         GroupChangeType = (Enums.GroupChangeType)(
                             Enum.IsDefined(typeof(Enums.GroupChangeType), item.GroupChangeType)
                             ? item.GroupChangeType
                             : 0
                         ),
                         IsGroupInCurrentConf = item.GroupInCurrentConf == 1,
                         IsVariantInCurrentConf = item.VariantInCurrentConf == 1
                     })
                     .ToList();
    }

    /// <summary>
    /// objId is sent as the VersionId of the new group, and the enum is sent as its integer value.
    /// The integer the server returns is passed back unchanged.
    /// </summary>
    private async Task<int> AddChangeGroup(int objId, Enums.GroupChangeType groupType, string groupName, CancellationToken cancellationToken)
    {
        return await _Repository.LoodsmanClient.ObjectConfiguration
                    .NewChangeGroup2Async(new NewChangeGroup2InputDto
                    {
                        VersionId = objId,
                        GroupType = (int)groupType,
                        ChangeGroupName = groupName
                    }, cancellationToken);
    }

    /// <summary>
    /// Creates a variant in group groupId, with name and basic flag sent as given; the server's
    /// integer result is returned unchanged.
    /// </summary>
    private async Task<int> AddChangeVariant(int groupId, string variantName, bool isBasic, CancellationToken cancellationToken)
    {
        return await _Repository.LoodsmanClient.ObjectConfiguration
                    .NewChangeVariant2Async(new NewChangeVariant2InputDto
                    {
                        ChangeGroupId = groupId,
                        IsBasic = isBasic,
                        ChangeVariantName = variantName
                    }, cancellationToken);
    }

    /// <summary>
    /// Sends the link and variant ids to the add call; DeleteMemberFromChangeVariant takes the same
    /// pair for the cut call.
    /// </summary>
    private async Task AddMemberToChangeVariant(int linkId, int variantId, CancellationToken cancellationToken)
    {
        await _Repository.LoodsmanClient.ObjectConfiguration
                .AddMemberToChangeVariantAsync(new AddMemberToChangeVariantInputDto
                {
                    LinkId = linkId,
                    ChangeVariantId = variantId
                }, cancellationToken);
    }

    private async Task DeleteMemberFromChangeVariant(int linkId, int variantId, CancellationToken cancellationToken)
    {
        await _Repository.LoodsmanClient.ObjectConfiguration
                .CutMemberFromChangeVariantAsync(new CutMemberFromChangeVariantInputDto
                {
                    LinkId = linkId,
                    ChangeVariantId = variantId
                }, cancellationToken);
    }

    /// <summary>
    /// Updating and deleting a group share UpChangeGroup2Async. Here Delete is false, so the call
    /// carries the given type and new name.
    /// </summary>
    private async Task UpdateChangeGroup(int changeGroupId, Enums.GroupChangeType groupType, string newGroupName, CancellationToken cancellationToken)
    {
        await _Repository.LoodsmanClient.ObjectConfiguration.UpChangeGroup2Async(new UpChangeGroup2InputDto
        {
            ChangeGroupId = changeGroupId,
            GroupType = (int)groupType,
            Delete = false,
            NewName = newGroupName
        }, cancellationToken);
    }

    /// <summary>
    /// Uses the same call with Delete set to true; GroupType and NewName keep their default values.
    /// </summary>
    private async Task DeleteChangeGroup(int changeGroupId, CancellationToken cancellationToken)
    {
        await _Repository.LoodsmanClient.ObjectConfiguration.UpChangeGroup2Async(new UpChangeGroup2InputDto
        {
            ChangeGroupId = changeGroupId,
            Delete = true,
        }, cancellationToken);
    }

    /// <summary>
    /// Mirrors UpdateChangeGroup for variants: Delete is false, and the call carries the new name
    /// and basic flag.
    /// </summary>
    private async Task UpdateChangeVariant(int changeVariantId, string newName, bool isBasic, CancellationToken cancellationToken)
    {
        await _Repository.LoodsmanClient.ObjectConfiguration.UpChangeVariantAsync(new UpChangeVariantInputDto
        {
            ChangeVariantId = changeVariantId,
            IsBasic = isBasic,
            Delete = false,
            NewName = newName
        }, cancellationToken);
    }

    /// <summary>
    /// Deletes through the update call with Delete set to true; IsBasic and NewName keep their
    /// default values.
    /// </summary>
    private async Task DeleteChangeVariant(int changeVariantId, CancellationToken cancellationToken)
    {
        await _Repository.LoodsmanClient.ObjectConfiguration.UpChangeVariantAsync(new UpChangeVariantInputDto
        {
            ChangeVariantId = changeVariantId,
            Delete = true
        }, cancellationToken);
    }

    /// <summary>
    /// The explicit interface members only await the private methods, so any change in behaviour
    /// belongs in those methods.
    /// </summary>
    async Task<bool> ITechObjectsConfigurationsSource.GetUseCurrentConfiguration(CancellationToken cancellationToken)
    {
        return await GetUseCurrentConfiguration(cancellationToken);
    }

    async Task ITechObjectsConfigurationsSource.SetUseCurrentConfiguration(bool useCurrentConfig, CancellationToken cancellationToken)
    {
        await SetUseCurrentConfiguration(useCurrentConfig, cancellationToken);
    }

    async Task<IReadOnlyCollection<TechObjectVariantInfoDto>> ITechObjectsConfigurationsSource.GetChangeVariants(ITechObject obj, CancellationToken cancellationToken)
    {
        return await GetChangeVariants(obj, cancellationToken);
    }

    async Task<int> ITechObjectsConfigurationsSource.AddChangeGroup(int objId, Enums.GroupChangeType groupType, string groupName, CancellationToken cancellationToken)
    {
        return await AddChangeGroup(objId, groupType, groupName, cancellationToken);
    }

    async Task<int> ITechObjectsConfigurationsSource.AddChangeVariant(int groupId, string variantName, bool isBasic, CancellationToken cancellationToken)
    {
        return await AddChangeVariant(groupId, variantName, isBasic, cancellationToken);
    }

    async Task ITechObjectsConfigurationsSource.UpdateChangeGroup(int changeGroupId, Enums.GroupChangeType groupType, string newGroupName, CancellationToken cancellationToken)
    {
        await UpdateChangeGroup(changeGroupId, groupType, newGroupName, cancellationToken);
    }

    async Task ITechObjectsConfigurationsSource.DeleteChangeGroup(int changeGroupId, CancellationToken cancellationToken)
    {
        await DeleteChangeGroup(changeGroupId, cancellationToken);
    }

    async Task ITechObjectsConfigurationsSource.UpdateChangeVariant(int changeVariantId, string newName, bool isBasic, CancellationToken cancellationToken)
    {
        await UpdateChangeVariant(changeVariantId, newName, isBasic, cancellationToken);
    }

    async Task ITechObjectsConfigurationsSource.DeleteChangeVariant(int changeVariantId, CancellationToken cancellationToken)
    {
        await DeleteChangeVariant(changeVariantId, cancellationToken);
    }

    async Task ITechObjectsConfigurationsSource.AddMemberToChangeVariant(int linkId, int variantId, CancellationToken cancellationToken)
    {
        await AddMemberToChangeVariant(linkId, variantId, cancellationToken);
    }

    async Task ITechObjectsConfigurationsSource.DeleteMemberFromChangeVariant(int linkId, int variantId, CancellationToken cancellationToken)
    {
        await DeleteMemberFromChangeVariant(linkId, variantId, cancellationToken);
    }
}
