using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Entries of one link between two technical document objects, addressed by entry id.
    /// CreateEntries takes the number of entries wanted and returns the created entries as a list.
    /// GetByIds and DeleteByIds take a collection of ids, so several entries can be read or removed
    /// in a single call. GetById and DeleteById are the single-id forms of the same operations. All
    /// operations are asynchronous and accept a cancellation token.
    /// </summary>
    public interface ITechObjectLinkEntriesSource
    {
        /// <summary>
        /// Ищет все записи для связи <see cref="ITechObject"/> и <see cref="ITechObjectsLink"/>.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsLinkEntry>> GetAll(CancellationToken cancellationToken);

        /// <summary>
        /// Ищет запись для связи <see cref="ITechObject"/> и <see cref="ITechObjectsLink"/> по идентификатору записи
        /// </summary>
        /// <param name="id">Идентификатор записи.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<ITechObjectsLinkEntry> GetById(int id, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет записи для связи <see cref="ITechObject"/> и <see cref="ITechObjectsLink"/> по идентификаторам записи
        /// </summary>
        /// <param name="ids">Идентификаторы записей.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsLinkEntry>> GetByIds(ICollection<int> ids, CancellationToken cancellationToken);

        /// <summary>
        /// Создает новые записи для связи <see cref="ITechObject"/> и <see cref="ITechObjectsLink"/>.
        /// </summary>
        /// <param name="count">Количество записей для создания.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsLinkEntry>> CreateEntries(int count, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет записи для связи <see cref="ITechObject"/> и <see cref="ITechObjectsLink"/> по идентификаторам.
        /// </summary>
        /// <param name="ids">Идентификаторы записей.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task DeleteByIds(ICollection<int> ids, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет запись для связи <see cref="ITechObject"/> и <see cref="ITechObjectsLink"/> по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор записи.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task DeleteById(int id, CancellationToken cancellationToken);
    }
}
