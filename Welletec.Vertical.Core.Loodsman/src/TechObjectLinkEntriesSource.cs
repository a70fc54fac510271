using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman
{
    /// <summary>
    /// Источник экземпляров составов связи технологических объектов
    /// </summary>
    internal class TechObjectLinkEntriesSource : ITechObjectLinkEntriesSource
    {
        private readonly TechObjectsLink _Owner;

        public TechObjectLinkEntriesSource(TechObjectsLink owner)
        {
            _Owner = owner;
        }

        /// <summary>
        /// Возвращает список экземпляров составов связи технологических объектов.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Список экземпляров составов связи технологических объектов.</returns>
        public async Task<IReadOnlyList<ITechObjectsLinkEntry>> GetAll(CancellationToken cancellationToken)
        {
            // Only structural links have entries. For any other link this returns an empty list
            // without calling the server.
            if (!_Owner.ObjectsTypesLink.IsStructural)
                return [];

            var entries = await _Owner.Repository.LoodsmanClient.ObjectInfo.GetLinksEntriesAsync([_Owner.Id], cancellationToken);
            return entries.Select(item => { return new TechObjectsLinkEntry(ConvertDto(item), _Owner) as ITechObjectsLinkEntry; }).ToList();
        }

        /// <summary>
        /// Возвращает экземпляр состава связи технологических объектов по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор экземпляра.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Экземпляр состава связи технологических объектов.</returns>
        public async Task<ITechObjectsLinkEntry> GetById(int id, CancellationToken cancellationToken)
        {
            // Entries are fetched in full on each call; null is returned when no entry has that
            // id, or when the link is not structural.
            return (await GetAll(cancellationToken)).FirstOrDefault(item => item.Id == id);
        }

        /// <summary>
        /// Возвращает экземпляры составов связи технологических объектов по переданным идентификаторам.
        /// </summary>
        /// <param name="ids">Идентификаторы экземпляра.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Список экземпляров составов связи технологических объектов.</returns>
        public async Task<IReadOnlyList<ITechObjectsLinkEntry>> GetByIds(ICollection<int> ids, CancellationToken cancellationToken)
        {
            // Ids that do not match an entry are skipped without an error, so the result can be
            // shorter than ids.
            return (await GetAll(cancellationToken)).Where(item => ids.Contains(item.Id)).ToList();
        }

        /// <summary>
        /// Удаляет указанные экземпляры.
        /// </summary>
        /// <param name="ids">Идентификаторы экземпляров.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        public async Task DeleteByIds(ICollection<int> ids, CancellationToken cancellationToken)
        {

            // For a link that is not structural this does nothing, and no error is raised.
            if (!_Owner.ObjectsTypesLink.IsStructural)
                return;

            await _Owner.Repository.LoodsmanClient.EditObject.DeleteLinkEntriesAsync(ids, cancellationToken);
        }

        /// <summary>
        ///  Добавляет новые экземпляры.
        /// </summary>
        /// <param name="count">Количество создаваемых состава связи.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Список созданных экземпляров состава связи.</returns>
        public async Task<IReadOnlyList<ITechObjectsLinkEntry>> CreateEntries(int count, CancellationToken cancellationToken)
        {
            // Here a link that is not structural gives null, not an empty list as GetAll does, so
            // callers have to check for null.
            if (!_Owner.ObjectsTypesLink.IsStructural)
                return null;

            // Repeat adds the same DTO instance count times, which is enough because every request
            // only carries the link id. A count of zero sends an empty request, and a negative
            // count makes Repeat throw.
            var datas = Enumerable.Repeat(new AddLinkEntriesInputDto { LinkId = _Owner.Id }, count).ToList();
            var response = await _Owner.Repository.LoodsmanClient.EditObject.AddLinkEntriesAsync(datas, cancellationToken);
            // New entries are read back by the ids the server returned, and the result comes in
            // server list order, not creation order.
            return await GetByIds([.. response.Select(item => item.LinkEntryId)], cancellationToken);
        }

        /// <summary>
        /// Преобразует DTO объект экземпляра состава связи технологических объектов к типу TechObjectsLinkEntryDto.
        /// </summary>
        /// <param name="from">Исходный тип DTO.</param>
        private TechObjectsLinkEntryDto ConvertDto(GetLinkEntriesOutputDto from)
        {
            return new TechObjectsLinkEntryDto
            {
                Id = from.LinkEntryId,
                Type = (TechObjectsLinkEntryType)from.LinkEntryKind,
                Key = from.LinkEntryGuid,
                FamilyKey = from.FamilyKey,
                CadKey = from.CadKey ?? string.Empty,
                CadPlacement = from.CadPlacement ?? string.Empty,
                MinQuantity = from.MinQuantity,
                MaxQuantity = from.MaxQuantity
            };
        }

        #region ITechObjectLinkEntriesSource

        async Task<IReadOnlyList<ITechObjectsLinkEntry>> ITechObjectLinkEntriesSource.CreateEntries(int count, CancellationToken cancellationToken) => await CreateEntries(count, cancellationToken);

        async Task ITechObjectLinkEntriesSource.DeleteByIds(ICollection<int> ids, CancellationToken cancellationToken) => await DeleteByIds(ids, cancellationToken);

        async Task ITechObjectLinkEntriesSource.DeleteById(int id, CancellationToken cancellationToken) => await DeleteByIds([id], cancellationToken);

        async Task<IReadOnlyList<ITechObjectsLinkEntry>> ITechObjectLinkEntriesSource.GetAll(CancellationToken cancellationToken) => await GetAll(cancellationToken);

        async Task<ITechObjectsLinkEntry> ITechObjectLinkEntriesSource.GetById(int id, CancellationToken cancellationToken) => await GetById(id, cancellationToken);

        async Task<IReadOnlyList<ITechObjectsLinkEntry>> ITechObjectLinkEntriesSource.GetByIds(ICollection<int> ids, CancellationToken cancellationToken) => await GetByIds(ids, cancellationToken);

        #endregion
    }
}
