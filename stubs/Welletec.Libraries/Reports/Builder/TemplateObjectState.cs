// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): states of an
// object against its template technology.

namespace Welletec.Reports.Builder;

/// <summary>
/// The state of an object of a technology against the template technology it was made from.
/// </summary>
public enum TemplateObjectState
{
    CreatedInETp,
    NonTtpOrETp,
    Templated,
    Modified,
    AddedInETp,
    ExcludedOrHidden
}
