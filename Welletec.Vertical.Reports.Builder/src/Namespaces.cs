// TechObjectsLinksSource.cs imports these namespaces but uses no type of them; the empty
// declarations only make the namespaces exist in this program.

namespace Welletec.Vertical.Core.ExtensionMethods { }

namespace Welletec.Vertical.Helpers { }
