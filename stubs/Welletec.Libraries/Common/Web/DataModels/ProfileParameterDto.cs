// Stand-in for the maker's outside common-server client library (namespace Welletec.Common.Web.DataModels):
// the description of one profile parameter as the profile calls send and receive it.
using Welletec.Common.Web.Profiles;

namespace Welletec.Common.Web.DataModels;

/// <summary>
/// A profile parameter: its name, its value as text and the type of the value.
/// </summary>
public class ProfileParameterDto
{
    /// <summary>
    /// Gets or sets the name of the parameter, unique within its node.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the value as text: Int as a decimal number, Bool as "1" or "0", Binary and Blob as
    /// base64; an empty text is an empty value of any type.
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// Gets or sets the type of the value.
    /// </summary>
    public ProfileParameterValueType ValueType { get; set; }
}
