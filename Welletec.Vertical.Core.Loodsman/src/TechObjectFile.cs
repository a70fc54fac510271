/*
 * Holds a read-only copy of a tech object's file record, taken from a DTO at construction. ToDto
 * turns it back into a DTO, and GetContent downloads the file's bytes on demand through the owning
 * object's repository client.
 */
namespace Welletec.Vertical.Core.Loodsman;

internal class TechObjectFile: ITechObjectFile
{
  public TechObjectFile(TechObjectFileDto data, TechObject owner)
  {
    Object = owner;
    Id = data.Id;
    Name = data.Name;
    Size = data.Size;
    CreationDate = data.CreationDate;
    ModificationDate = data.ModificationDate;
    IsReadOnly = data.IsReadOnly;
    Path = data.Path;
  }
  
  public TechObject Object { get; }
  public int Id { get; }
  public string Name { get; }
  public int Size { get; }
  public DateTime CreationDate { get; }
  public DateTime ModificationDate { get; }
  public bool IsReadOnly { get; }
  public string Path { get; }
  
  public TechObjectFileDto ToDto()
  {
    // Ticks are kept and only the kind is set to Utc, so no time conversion happens: a local 10:00
    // becomes 10:00 UTC.
    return new TechObjectFileDto()
           {
             Id = Id,
             Name = Name,
             Size = Size,
             CreationDate = new DateTime(CreationDate.Ticks, DateTimeKind.Utc),
             ModificationDate = new DateTime(ModificationDate.Ticks, DateTimeKind.Utc),
             IsReadOnly = IsReadOnly,
             Path = Path
           };
  }

  public async Task<byte[]> GetContent(CancellationToken cancellationToken)
  {
    // Each call downloads again, identified by the owner's type name, name and version plus this
    // file's name and path; nothing is cached.
    var downloadFilesOutputDto = await Object.Repository.LoodsmanClient.Pdm.DownloadFilesAsync(Object.Type.Name, Object.Name, Object.Version, Name, Path, 
      cancellationToken);
    return downloadFilesOutputDto.FileContents;
  }

  /// <summary>
  /// The explicit interface members return the same stored values, with the owner exposed as
  /// ITechObject.
  /// </summary>
  ITechObject ITechObjectFile.Object => Object;
  
  string ITechObjectFile.Name => Name;

  int ITechObjectFile.Size => Size;

  DateTime ITechObjectFile.CreationDate => CreationDate;

  DateTime ITechObjectFile.ModificationDate => ModificationDate;
  string ITechObjectFile.Path => Path;

  bool ITechObjectFile.IsReadOnly => IsReadOnly;

  async Task<byte[]> ITechObjectFile.GetContent(CancellationToken cancellationToken)
  {
    return await GetContent(cancellationToken);
  }

  TechObjectFileDto ITechObjectFile.ToDto()
  {
    return ToDto();
  }
}
