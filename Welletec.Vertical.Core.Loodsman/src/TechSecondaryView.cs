/*
 * A read-only secondary view over one file of an object. The constructor copies the descriptive
 * fields from the DTO once, so ToDto hands back those copied values. The owning object and the
 * content are read through the stored file each time they are asked for.
 */
namespace Welletec.Vertical.Core.Loodsman;

/// <summary>
/// A secondary view of a document: one file of the document version, read from the PLM.
/// </summary>
internal class TechSecondaryView : ITechSecondaryView
{
    /// <summary>
    /// The view keeps no bytes of its own, so every GetContent call asks this file again.
    /// </summary>
    private readonly ITechObjectFile _File;

    public TechSecondaryView(TechSecondaryViewDto data, ITechObjectFile file)
    {
        _File = file;
        Id = data.Id;
        ParentId = data.ParentId;
        Number = data.Number;
        CreatorId = data.CreatorId;
        CreatorName = data.CreatorName;
        CreationDate = data.CreationDate;
        FileExtension = data.FileExtension;
    }

    /// <inheritdoc />
    public ITechObject Object => _File.Object;

    /// <inheritdoc />
    public int Id { get; }

    /// <inheritdoc />
    public int? ParentId { get; }

    /// <inheritdoc />
    public string Number { get; }

    /// <inheritdoc />
    public int CreatorId { get; }

    /// <inheritdoc />
    public string CreatorName { get; }

    /// <inheritdoc />
    public DateTimeOffset CreationDate { get; }

    /// <inheritdoc />
    public string FileExtension { get; }

    /// <inheritdoc />
    public async Task<byte[]> GetContent(CancellationToken cancellationToken)
    {
        return await _File.GetContent(cancellationToken);
    }

    /// <inheritdoc />
    public TechSecondaryViewDto ToDto()
    {
        return new TechSecondaryViewDto
        {
            Id = Id,
            ParentId = ParentId,
            Number = Number,
            CreatorId = CreatorId,
            CreatorName = CreatorName,
            CreationDate = CreationDate,
            FileExtension = FileExtension
        };
    }
}
