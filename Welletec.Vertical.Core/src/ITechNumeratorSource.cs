namespace Welletec.Vertical.Core;

using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

/// <summary>
/// Numerators enabled for the current library object. This differs from ITechNumeratorEnumeration,
/// which lists every numerator of the library and those suitable for given object types.
/// </summary>
public interface ITechNumeratorSource
{
    /// <summary>
    /// Возвращает коллекцию нумераторов, используемых текущим объектом библиотеки в качестве разрешённых.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Коллекция нумераторов.</returns>
    Task<IReadOnlyList<ITechNumerator>> GetEnabledNumerators(CancellationToken cancellationToken);

    /// <summary>
    /// Сохраняет коллекцию нумераторов, которые необходимо использовать текущим объектом библиотеки в качестве разрешённых.
    /// </summary>
    /// <param name="numerators">Нумераторы, которые необходимо использовать в качестве разрешённых.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Задача сохранения.</returns>
    Task SetNumerators(IReadOnlyList<ITechNumerator> numerators, CancellationToken cancellationToken);
}
