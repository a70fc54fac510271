using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// Secondary views of a document. The PLM client's SecondaryView area only prepares 3D sessions and
/// has no call to list, read or store views, so the views are the files of the document version,
/// numbered in the order the PLM lists them, with the creator of the version.
/// </summary>
internal class TechSecondaryViewsSource : ITechSecondaryViewsSource
{
    private readonly TechObject _Owner;

    public TechSecondaryViewsSource(TechObject owner)
    {
        _Owner = owner;
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<ITechSecondaryView>> GetAll(CancellationToken cancellationToken)
    {
        var files = await _Owner.Files.GetAll(cancellationToken);
        if (files.Count == 0)
        {
            return [];
        }

        // Mode 13 gives who created the version; the user list gives that user's id.
        var creation = (await _Owner.Repository.LoodsmanClient.ObjectInfo.GetInfoAboutVersionAsync(string.Empty, string.Empty, string.Empty, _Owner.Id, 13, cancellationToken))?.FirstOrDefault() as GetInfoAboutVersionMode13OutputDto;
        var users = await _Owner.Repository.LoodsmanClient.Metadata.GetUserListOutputAsync(cancellationToken);
        var creatorId = users?.FirstOrDefault(item => item.Name == creation?.Name)?.Id ?? 0;

        return files.Select((file, index) => new TechSecondaryView(new TechSecondaryViewDto
        {
            Id = file.Id,
            ParentId = null,
            Number = (index + 1).ToString(),
            CreatorId = creatorId,
            CreatorName = creation?.Name ?? string.Empty,
            CreationDate = new DateTimeOffset(file.CreationDate.Ticks, TimeSpan.Zero),
            FileExtension = Path.GetExtension(file.Name).TrimStart('.')
        }, file) as ITechSecondaryView).ToList();
    }

    /// <inheritdoc />
    public async Task<ITechSecondaryView> GetById(int id, CancellationToken cancellationToken)
    {
        return (await GetAll(cancellationToken)).FirstOrDefault(item => item.Id == id);
    }

    /// <inheritdoc />
    public async Task<int> Save(string fileName, byte[] content, CancellationToken cancellationToken)
    {
        var now = DateTime.Now;
        var file = await _Owner.Files.Add(new TechObjectFileDto { Name = fileName, CreationDate = now, ModificationDate = now }, content, cancellationToken);
        _Owner.Repository.OnDataChanged(new TechDataChangedEventArgs(new ServerMessageDto(_Owner.CheckoutId == 0 ? null : _Owner.CheckoutId, ServerMessageType.ObjectFileAdded, _Owner.ToDto())));
        return file.Id;
    }
}
