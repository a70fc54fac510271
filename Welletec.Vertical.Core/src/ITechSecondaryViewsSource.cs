using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Источник экраных представлений
    /// </summary>
    public interface ITechSecondaryViewsSource
    {
        /// <summary>
        /// Получает вторичное представление по идентификатору.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ITechSecondaryView> GetById(int id, CancellationToken cancellationToken);

        /// <summary>
        /// Получает все вторичные представления в системе
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IReadOnlyList<ITechSecondaryView>> GetAll(CancellationToken cancellationToken);

        /// <summary>
        /// Сохраняет новое вторичное представление. Нумерация представления формируется автоматически, системой нумерации.
        /// </summary>
        /// <param name="fileName">Имя файла (включая расширение)</param>
        /// <param name="content"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<int> Save(string fileName, byte[] content, CancellationToken cancellationToken);
    }
}
