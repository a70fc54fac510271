namespace Welletec.Vertical.Core;

using Welletec.Vertical.Core.DataModels;

/// <summary>
/// Интерфейс константы библиотеки.
/// </summary>
public interface ITechConstant : ITechModelElement
{
    /// <summary>
    /// Группа.
    /// </summary>
    string GroupName { get; }

    /// <summary>
    /// Системное имя константы.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Отображаемое имя константы.
    /// </summary>
    string DisplayName { get; }

    /// <summary>
    /// Описание константы.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Значение константы
    /// </summary>
    string Value { get; }

    /// <summary>
    /// Получить DTO объекта константы.
    /// </summary>
    /// <returns>DTO экземпляра.</returns>
    TechConstantDto ToDto();
}
