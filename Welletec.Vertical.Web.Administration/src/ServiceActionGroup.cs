/*
 * Implements an action group whose id is a fixed Guid and whose name comes from the resources.
 */
namespace Welletec.Vertical.Web.Administration;

/// <summary>
/// Группа служебных действий.
/// </summary>
internal class ServiceActionGroup : IActionGroup
{
    /// <summary>
    /// Each read builds a new Guid from the same text, so the id never changes.
    /// </summary>
    public Guid Id => new Guid("5a1d2c3e-7f48-4b69-8e0a-1c2d3e4f5a6b");
    public string Name => Resources.ServiceGroupName;
}
