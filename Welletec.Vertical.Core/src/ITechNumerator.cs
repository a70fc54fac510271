using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core;

/// <summary>
/// Интерфейс правил нумерации связей.
/// </summary>
public interface ITechNumerator : ITechModelElement
{
    /// <summary>
    /// Идентификатор.
    /// </summary>
    int Id { get; }

    /// <summary>
    /// Системное имя.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Отображаемое имя.
    /// </summary>
    string DisplayName { get; }

    /// <summary>
    /// Описание.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Родительский объект.
    /// </summary>
    ITechObjectType Parent { get; }

    /// <summary>
    /// Параметры нумератора.
    /// </summary>
    ITechEnumeration<ITechNumeratorParameters> Parameters { get; }

    /// <summary>
    /// Значение начала отсчёта.
    /// </summary>
    int Start { get; }

    /// <summary>
    /// Длина строки.
    /// </summary>
    int Length { get; }

    /// <summary>
    /// Шаг изменения значения при последовательном изменении.
    /// </summary>
    int Step { get; }

    /// <summary>
    /// Скриптовая функция.
    /// </summary>
    ITechScriptFunction Function { get; }

    /// <summary>
    /// Получить DTO нумератора.
    /// </summary>
    /// <returns>DTO нумератора.</returns>
    TechNumeratorDto ToDto();
}
