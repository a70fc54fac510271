using System.Collections.Generic;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Разрешения на действия над информацией в модели
/// </summary>
public class TechPermissionsSetDto : Dictionary<string, uint>
{
}
