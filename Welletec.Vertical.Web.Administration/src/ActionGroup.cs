/*
 * Defines action groups, each with a fixed Guid and a name read from resources, that can turn into
 * an ActionGroupDto.
 */
using System;

namespace Welletec.Vertical.Web.Administration
{
    public interface IActionGroup
    {
        Guid Id { get; }
        string Name { get; }
        /// <summary>
        /// Default interface method, so every group gets this copy of Id and Name without writing
        /// its own.
        /// </summary>
        ActionGroupDto ToDto() => new ActionGroupDto { Id = Id, Name = Name };
    }

    internal class MigrationActionGroup : IActionGroup
    {
        /// <summary>
        /// Each read parses the same literal, so all instances of a group share one Id.
        /// </summary>
        public Guid Id => new Guid("d4e5f6a7-8b9c-4d2e-a3f1-5b6c7d8e9f0a");
        public string Name => Resources.MigrationGroupName;
    }

    public class RestoreActionGroup : IActionGroup
    {
        public Guid Id => new Guid("3b3a4f1e-9c8d-4a2b-8f1c-2d3e4f5a6b7c");
        public string Name => Resources.RestoreGroupName;
    }

    internal class UpdateActionGroup : IActionGroup
    {
        public Guid Id => new Guid("7c9e8d5f-4b2a-41c3-9d6e-8f1a2b3c4d5e");
        public string Name => Resources.UpdateGroupName;
    }
}
