/*
 * Collects the result of creating variative versions: the prototype, the target, optional extra
 * context, and which objects were created, skipped or failed.
 */
using System.Collections.Generic;

namespace Welletec.Vertical.Core
{
    public class VariativeVersionCreationResult
    {
        /// <summary>
        /// Required members must be set in the object initializer.
        /// </summary>
        public required ITechObject Prototype { get; set; }

        public ITechObject InitialObject { get; set; }

        public IReadOnlyList<ITechObjectsLink> Links { get; set; }

        public required ITechObject TargetObject { get; set; }

        /// <summary>
        /// The result lists start empty, so callers can add items without checking for null.
        /// </summary>
        public List<ITechObject> CreatedVariants { get; set; } = [];

        public List<ITechObject> SkippedObjects { get; set; } = [];

        public List<ITechObject> FailedObjects { get; set; } = [];
    }
}
