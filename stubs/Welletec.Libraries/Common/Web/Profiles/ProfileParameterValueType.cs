// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.Profiles):
// the types of profile parameter values.
using System.Text.Json.Serialization;

namespace Welletec.Common.Web.Profiles;

/// <summary>
/// The type of a profile parameter's value; written by name in JSON.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<ProfileParameterValueType>))]
public enum ProfileParameterValueType
{
    /// <summary>A short text.</summary>
    String,

    /// <summary>An integer.</summary>
    Int,

    /// <summary>A flag ("1" or "0").</summary>
    Bool,

    /// <summary>Binary data.</summary>
    Binary,

    /// <summary>Large binary data.</summary>
    Blob,

    /// <summary>A long text.</summary>
    Text,
}
