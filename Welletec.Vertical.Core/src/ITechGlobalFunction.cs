using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core;

using System.Threading.Tasks;

/// <summary>
/// Интерфейс вызова глобальной функции библиотеки.
/// </summary>
public interface ITechGlobalFunction
{
    /// <summary>
    /// Модель.
    /// </summary>
    ITechModel Model { get; }

    /// <summary>
    /// Сведения о функции.
    /// </summary>
    ITechScriptFunction Function { get; }

    /// <summary>
    /// Выполняет функцию в контексте библиотеки.
    /// </summary>
    /// <param name="args">Параметры, передаваемые функции проверки валидации.</param>
    /// <returns>Результат выполнения функции.</returns>
    Task<object> Execute(params object[] args);
}
