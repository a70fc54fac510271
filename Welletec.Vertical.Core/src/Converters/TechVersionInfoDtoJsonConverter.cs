using Welletec.Vertical.Core.DataModels;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.Converters;

/// <summary>
/// Конвертер для VersionInfoDto
/// </summary>
public class TechVersionInfoDtoJsonConverter : JsonConverter<TechVersionInfoDto>
{
    /// <summary>
    /// Запись
    /// </summary>
    /// <param name="writer">Поток данных для записи</param>
    /// <param name="date">Запись в формат JSON</param>
    /// <param name="options">Параметры конвертации</param>
    public override void Write(Utf8JsonWriter writer, TechVersionInfoDto date, JsonSerializerOptions options)
    {
        // The version is written as a single dotted string, not as an object with major, minor,
        // patch and Build fields.
        writer.WriteStringValue(date.ToString());
    }

    /// <summary>
    /// Чтение
    /// </summary>
    /// <param name="reader">Поток данных для чтения</param>
    /// <param name="typeToConvert">Тип для конвертации</param>
    /// <param name="options">Параметры конвертации</param>
    public override TechVersionInfoDto Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var data = reader.GetString();

        // A null or empty string yields the current version instead of the exception Parse would
        // throw.
        if (string.IsNullOrEmpty(data))
        {
            return new();
        }

        // Any other text goes to Parse, so malformed text fails with whatever VersionInfo.Parse
        // throws.
        return TechVersionInfoDto.Parse(data);
    }
}
