namespace Welletec.Vertical.Core;

using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Source of checkouts, reached through ITechDataRepository.Checkouts. Create with an object makes
/// a checkout and adds that object to it. The overload without one makes an empty checkout, to be
/// filled through ITechCheckout.AddObject. GetCurrentId returns the identifier as a string, while
/// GetById and ITechCheckout.Id use int, so the value has to be parsed before it can be looked up.
/// The context's CheckoutId is an int as well.
/// </summary>
public interface ITechCheckoutsSource
{
    /// <summary>
    /// Создаёт новую выборку и добавляет в неё объект.
    /// </summary>
    /// <param name="obj">Объект, который будет добавлен в выборку.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Объект новой выборки.</returns>
    Task<ITechCheckout> Create(ITechObject obj, CancellationToken cancellationToken);

    /// <summary>
    /// Создаёт новую выборку.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Объект новой выборки.</returns>
    Task<ITechCheckout> Create(CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает список всех выборок.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Список выборок.</returns>
    Task<IReadOnlyList<ITechCheckout>> GetAll(CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает выборку по идентификатору.
    /// </summary>
    /// <param name="id">Идентификатор выборки.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Найденная выборка.</returns>
    Task<ITechCheckout> GetById(int id, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает идентификатор текущей выборки.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Идентификатор текущей выборки.</returns>
    Task<string> GetCurrentId(CancellationToken cancellationToken);

    /// <summary>
    /// Известить принудительной разблокировке объекта.
    /// </summary>
    /// <param name="obj">Объект, выборку которого нужно разблокировать.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Задача выполнения.</returns>
    /// <remarks>Объект, переданный в метод, должен иметь признак всех загруженных параметров.</remarks>
    Task UnlockObject(ITechObject obj, CancellationToken cancellationToken);

    /// <summary>
    /// Возвращает выборку по идентификатору объекта.
    /// </summary>
    /// <param name="objId">Идентификатор объекта изменения.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Найденная выборка.</returns>
    Task<ITechCheckout> GetByObjectId(int objId, CancellationToken cancellationToken);
}
