// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.Profiles):
// a parameter of a profile node, read and written through its typed value.
using System.Globalization;
using System.Text;
using System.Text.Json;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.DataModels;

namespace Welletec.Common.Web.Profiles;

/// <summary>
/// A parameter of a profile node as last read or written.
/// </summary>
public sealed class ProfileParameter
{
    private readonly Profile _Profile;

    private readonly IReadOnlyList<string> _NodePath;

    internal ProfileParameter(Profile profile, IReadOnlyList<string> nodePath, ProfileParameterDto dto)
    {
        _Profile = profile;
        _NodePath = nodePath.ToList();
        Name = dto.Name;
        ValueType = dto.ValueType;
        Value = dto.Value ?? string.Empty;
    }

    /// <summary>
    /// Gets the parameter's name.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the type of the parameter's value.
    /// </summary>
    public ProfileParameterValueType ValueType { get; }

    /// <summary>
    /// Gets the value as the server keeps it (text; Binary and Blob in base64).
    /// </summary>
    public string Value { get; private set; }

    private bool IsBinary => ValueType is ProfileParameterValueType.Binary or ProfileParameterValueType.Blob;

    /// <summary>
    /// Gets the value as T: string, byte[] (the bytes of a Binary or Blob value, the UTF-8 bytes of a
    /// text), bool, a number, an enum or Guid; any other T is read from the value as JSON. An empty
    /// value gives the empty string, an empty array, null for a nullable T, or the default of T.
    /// </summary>
    public T GetValueAs<T>()
    {
        Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (type == typeof(string))
        {
            return (T)(object)Value;
        }

        if (type == typeof(byte[]))
        {
            return (T)(object)(IsBinary ? Convert.FromBase64String(Value) : Encoding.UTF8.GetBytes(Value));
        }

        if (Value.Length == 0)
        {
            return default;
        }

        if (type == typeof(bool))
        {
            return (T)(object)ParseBool(Value);
        }

        if (type == typeof(Guid))
        {
            return (T)(object)Guid.Parse(Value);
        }

        if (type.IsEnum)
        {
            return (T)Enum.Parse(type, Value, true);
        }

        if (type.IsPrimitive || type == typeof(decimal))
        {
            string text = Value.Equals("true", StringComparison.OrdinalIgnoreCase) ? "1" : Value.Equals("false", StringComparison.OrdinalIgnoreCase) ? "0" : Value;
            return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        return JsonSerializer.Deserialize<T>(Value, CommonHttp.Json);
    }

    /// <summary>
    /// Writes a text value (a Binary or Blob parameter takes it as base64).
    /// </summary>
    public Task SetValueAsync(string value, CancellationToken cancellationToken = default) => WriteAsync(value ?? string.Empty, cancellationToken);

    /// <summary>
    /// Writes binary data (kept in base64 by a Binary or Blob parameter, as UTF-8 text by a text one).
    /// </summary>
    public Task SetValueAsync(byte[] value, CancellationToken cancellationToken = default) =>
        WriteAsync(IsBinary ? Convert.ToBase64String(value ?? []) : Encoding.UTF8.GetString(value ?? []), cancellationToken);

    /// <summary>
    /// Writes an integer.
    /// </summary>
    public Task SetValueAsync(int value, CancellationToken cancellationToken = default) =>
        WriteAsync(value.ToString(CultureInfo.InvariantCulture), cancellationToken);

    /// <summary>
    /// Writes a flag as "1" or "0".
    /// </summary>
    public Task SetValueAsync(bool value, CancellationToken cancellationToken = default) => WriteAsync(value ? "1" : "0", cancellationToken);

    private async Task WriteAsync(string value, CancellationToken cancellationToken)
    {
        ProfileParameterDto dto = await _Profile.Client.SetParameterValueAsync(_Profile.ApplicationId, _Profile.UserId, _NodePath, Name, value, cancellationToken);
        Value = dto.Value ?? string.Empty;
    }

    private static bool ParseBool(string value)
    {
        if (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        throw new FormatException($"\"{value}\" is not a flag.");
    }
}
