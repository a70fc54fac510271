// Stand-in for the PLM server's web API: the File area (files of document versions).
using System.Globalization;
using Microsoft.AspNetCore.Mvc;
using Welletec.Vertical.Loodsman;

namespace StandInServer.Plm;

public static class FileEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        api.MapPost("/add", async (PlmStore store, HttpContext context) =>
        {
            IFormCollection form = await PdmEndpoints.ReadForm(context);
            int id = PdmEndpoints.FormInt(form, "idDocument");
            string name = form["fileName"].ToString();
            string directory = form["directory"].ToString();
            DateTime created = FormDate(form, "createdAt");
            DateTime modified = FormDate(form, "modifiedAt");
            byte[] data = await PdmEndpoints.FormBytes(form, "fileData");
            lock (store.Sync)
            {
                VersionRecord version = store.VersionById(id);
                if (!store.TypeAndBases(version.TypeId).Any(item => item.IsDocument))
                {
                    throw PlmStore.BadRequest($"Объект {id} не является документом");
                }

                if (string.IsNullOrEmpty(name))
                {
                    throw PlmStore.BadRequest("Не задано имя файла");
                }

                if (version.Files.Any(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase) && (item.LocalName ?? string.Empty) == directory))
                {
                    throw PlmStore.BadRequest($"Файл '{name}' уже есть у объекта {id}");
                }

                version.Files.Add(new FileRecord { Id = store.NextId(), Name = name, LocalName = directory, Data = data, Created = created, Modified = modified });
                PlmStore.Touch(version, PlmServer.UserName(context));
                return Results.Ok();
            }
        });

        // The documents that hold a file of the name (and of the local name, when one is sent).
        api.MapPost("/check-file-name-ex", (PlmStore store, [FromBody] CheckFileNameExInputDto body) =>
        {
            lock (store.Sync)
            {
                return store.Versions
                    .Where(version => version.Files.Any(file => string.Equals(file.Name, body.FileName, StringComparison.OrdinalIgnoreCase)
                        && (string.IsNullOrEmpty(body.Localname) || string.Equals(file.LocalName, body.Localname, StringComparison.OrdinalIgnoreCase))))
                    .Select(version => new CheckFileNameExOutputDto { IdDocument = version.Id, Type = store.TypeById(version.TypeId).Name, Product = version.Product })
                    .ToList();
            }
        });

        api.MapDelete("/delete", (PlmStore store, HttpContext context, [FromBody] DeleteFileInputDto body) =>
        {
            lock (store.Sync)
            {
                VersionRecord version = store.VersionById(body.IdDocument);
                FileRecord file = version.Files.FirstOrDefault(item => string.Equals(item.Name, body.FileName, StringComparison.OrdinalIgnoreCase)
                        && (string.IsNullOrEmpty(body.Directory) || (item.LocalName ?? string.Empty) == body.Directory))
                    ?? throw PlmStore.NotFound($"Файл '{body.FileName}' объекта {body.IdDocument} не найден");
                version.Files.Remove(file);
                PlmStore.Touch(version, PlmServer.UserName(context));
                return Results.Ok();
            }
        });
    }

    private static DateTime FormDate(IFormCollection form, string name) =>
        DateTimeOffset.TryParse(form[name].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset value)
            ? value.LocalDateTime
            : DateTime.Now;
}
