namespace Welletec.Vertical.Core;

/// <summary>
/// Здесь реализуется создание конкретного менеджера данных по передаче параметров в строке.
/// Если будут изнутри вызываться какие-то функции (в том числе и от третьих лиц), там можно будет 
/// делать разные переключения и менеджеры.
/// </summary>
public interface ITechDataRepositoryFactory
{
    /// <summary>
    /// Открыть менеджер данных по параметрам.
    /// </summary>
    /// <param name="parameters">Данные по подключению.</param>
    /// <returns>Менеджер данных.</returns>
    ITechDataRepository Open(string parameters);
}
