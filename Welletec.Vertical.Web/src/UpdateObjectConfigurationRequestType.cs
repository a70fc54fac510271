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
    DeleteMemberFromVariant,
    /// <summary>
    /// Создать группу (то же, что <see cref="AddGroup"/>).
    /// </summary>
    CreateGroup = AddGroup,
    /// <summary>
    /// Создать вариант (то же, что <see cref="AddVariant"/>).
    /// </summary>
    CreateVariant = AddVariant,
    /// <summary>
    /// Переименовать группу (то же, что <see cref="RenameGroup"/>).
    /// </summary>
    UpdateGroup = RenameGroup,
    /// <summary>
    /// Переименовать вариант (то же, что <see cref="RenameVariant"/>).
    /// </summary>
    UpdateVariant = RenameVariant,
    /// <summary>
    /// Включить связь в вариант (то же, что <see cref="AddMemberToVariant"/>).
    /// </summary>
    TurnOnLinkForVariant = AddMemberToVariant,
    /// <summary>
    /// Исключить связь из варианта (то же, что <see cref="DeleteMemberFromVariant"/>).
    /// </summary>
    TurnOffLinkForVariant = DeleteMemberFromVariant,
}
