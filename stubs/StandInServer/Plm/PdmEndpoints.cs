// Stand-in for the PLM server's web API: the Pdm area (file-valued attributes and file downloads).
using System.IO.Compression;
using Microsoft.AspNetCore.Mvc;
using Welletec.Vertical.Loodsman;

namespace StandInServer.Plm;

public static class PdmEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        api.MapPost("/upload-link-attr-value-from-file", async (PlmStore store, HttpContext context) =>
        {
            IFormCollection form = await ReadForm(context);
            int linkId = FormInt(form, "linkId");
            string attrName = form["attrName"].ToString();
            bool delete = FormBool(form, "deleteAttr");
            byte[] data = await FormBytes(form, "data");
            lock (store.Sync)
            {
                LinkRecord link = store.LinkById(linkId);
                AttributeRecord attribute = store.LinkAttribute(link, attrName);
                SetBlob(link.Attributes, attribute, data, delete);
                PlmStore.Touch(store.VersionById(link.ParentId), PlmServer.UserName(context));
                return Results.Ok();
            }
        });

        api.MapPost("/upload-attribute-value-from-file", async (PlmStore store, HttpContext context) =>
        {
            IFormCollection form = await ReadForm(context);
            int versionId = FormInt(form, "versionId");
            string attrName = form["attrName"].ToString();
            bool delete = FormBool(form, "delete");
            byte[] data = await FormBytes(form, "data");
            lock (store.Sync)
            {
                VersionRecord version = store.VersionById(versionId);
                AttributeRecord attribute = store.ObjectAttribute(version.TypeId, attrName);
                SetBlob(version.Attributes, attribute, data, delete);
                PlmStore.Touch(version, PlmServer.UserName(context));
                return Results.Ok();
            }
        });

        api.MapGet("/download-files", (PlmStore store, string typeName, string product, string version, string fileName, string localPath) =>
        {
            lock (store.Sync)
            {
                VersionRecord found = store.FindVersion(typeName, product, version);
                return new DownloadFilesOutputDto { FileContents = FindFile(found, fileName, localPath).Data.ToArray() };
            }
        });

        api.MapPost("/download-all-files", (PlmStore store, [FromBody] List<DownloadAllFilesInputDto> body) =>
        {
            lock (store.Sync)
            {
                using var stream = new MemoryStream();
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (DownloadAllFilesInputDto item in body ?? [])
                    {
                        VersionRecord version = store.FindVersion(item.TypeName, item.ProductName, item.VersionNumber);
                        FileRecord file = FindFile(version, item.FileName, null);
                        // Files of the same name from several objects go into folders named by the object.
                        string entryName = names.Add(file.Name) ? file.Name : $"{version.Product}/{file.Name}";
                        names.Add(entryName);
                        using Stream entry = archive.CreateEntry(entryName).Open();
                        entry.Write(file.Data);
                    }
                }

                return new DownloadFilesOutputDto { FileContents = stream.ToArray() };
            }
        });
    }

    /// <summary>
    /// The file of the version by name (case-insensitive); of several, the one in the local path asked.
    /// </summary>
    public static FileRecord FindFile(VersionRecord version, string fileName, string localPath)
    {
        List<FileRecord> files = version.Files.Where(item => string.Equals(item.Name, fileName, StringComparison.OrdinalIgnoreCase)).ToList();
        return files.FirstOrDefault(item => (item.LocalName ?? string.Empty) == (localPath ?? string.Empty)) ?? files.FirstOrDefault()
            ?? throw PlmStore.NotFound($"Файл '{fileName}' объекта {version.Id} не найден");
    }

    private static void SetBlob(Dictionary<string, AttributeValue> values, AttributeRecord attribute, byte[] data, bool delete)
    {
        if (delete)
        {
            values.Remove(attribute.Name);
        }
        else
        {
            values[attribute.Name] = new AttributeValue { Blob = data };
        }
    }

    public static async Task<IFormCollection> ReadForm(HttpContext context) =>
        context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : throw PlmStore.BadRequest("Ожидалась форма multipart/form-data");

    public static int FormInt(IFormCollection form, string name) =>
        int.TryParse(form[name].ToString(), out int value) ? value : throw PlmStore.BadRequest($"Поле формы '{name}' не задано или не число");

    public static bool FormBool(IFormCollection form, string name) => bool.TryParse(form[name].ToString(), out bool value) && value;

    public static async Task<byte[]> FormBytes(IFormCollection form, string name)
    {
        IFormFile file = form.Files[name];
        if (file == null)
        {
            return Array.Empty<byte>();
        }

        using var stream = new MemoryStream();
        await file.CopyToAsync(stream);
        return stream.ToArray();
    }
}
