// Stand-in for the maker's outside library Welletec.Common.Web (namespace Welletec.Common.Web.Swagger): the attribute
// that leaves an endpoint out of the API description.

namespace Welletec.Common.Web.Swagger;

/// <summary>
/// Marks an endpoint that the API description leaves out.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class SwaggerExcludeAttribute : Attribute
{
}
