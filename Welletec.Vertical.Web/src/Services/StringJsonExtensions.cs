using System.Text.Json;

namespace Welletec.Vertical.Web.Services;

/// <summary>
/// Разбор JSON-текста.
/// </summary>
public static class StringJsonExtensions
{
    /// <summary>
    /// Десериализует JSON-текст в объект указанного типа; пустой текст даёт <see langword="default"/>.
    /// </summary>
    public static T? Deserialize<T>(this string json) =>
        string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json);
}
