// Stand-in for the maker's outside library Welletec.Common.Web (namespace Welletec.Common.Web.Swagger): the attribute
// that puts a controller's endpoints under a tag of the API description.

namespace Welletec.Common.Web.Swagger;

/// <summary>
/// Names the tag under which a controller's endpoints are grouped in the API description.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class SwaggerTagAttribute : Attribute
{
    public SwaggerTagAttribute(string name)
    {
        Name = name;
    }

    /// <summary>
    /// Gets the tag's name.
    /// </summary>
    public string Name { get; }
}
