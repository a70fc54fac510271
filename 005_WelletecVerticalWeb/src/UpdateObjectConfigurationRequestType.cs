namespace Welletec.Vertical.Web;

/// <summary>
/// Members take implicit values from 0 in declaration order, so reordering or inserting one changes
/// every later value. A request without requestType leaves the property at 0, which is AddGroup.
/// </summary>
public enum UpdateObjectConfigurationRequestType
{
    /// <summary>
    /// Добавить группу
    /// </summary>
    AddGroup,
    
    /// <summary>
    /// Добавить вариант
    /// </summary>
    AddVariant,
    
    /// <summary>
    /// Переименовать группу
    /// </summary>
    RenameGroup,
    
    /// <summary>
    /// Переименовать вариант
    /// </summary>
    RenameVariant,
    
    /// <summary>
    /// Удалить группу
    /// </summary>
    DeleteGroup,
    
    /// <summary>
    /// Удалить вариант
    /// </summary>
    DeleteVariant,
    
    /// <summary>
    /// Установить вариант по-умолчанию
    /// </summary>
    SetDefaultVariant,
    
    /// <summary>
    /// Добавить член в вариант
    /// </summary>
    AddMemberToVariant,
    
    /// <summary>
    /// Удалить член из варианта
    /// </summary>
    DeleteMemberFromVariant
}
