using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Представляет функции для доступа к линкам верхнего и нижнего уровней объекта техдокумента.
    /// </summary>
    public interface ITechObjectLinksSource
    {
        /// <summary>
        /// Ищет все линки для заданного <see cref="TechObjectsTypesLinkDirection"/>.
        /// </summary>
        /// <param name="direction">Направление линка: с родителя на ребенка или в обратном направлении</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsLink>> GetAllByDirection(
            TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет линк объекта техдокумента по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор линка.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<ITechObjectsLink> GetById(int id, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет линки для текущего объекта техдокумента по переданным идентификаторам.
        /// </summary>
        /// <param name="ids">Список идентификаторов.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsLink>> GetByIds(IEnumerable<int> ids, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет в линках текущего объекта техдокумента линки по указанному имени и типу.
        /// </summary>
        /// <param name="linkName">Имя линка.</param>
        /// <param name="direction">Тип линка.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsLink>> Find(string linkName, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет линки по объекту.
        /// </summary>
        /// <param name="obj">Объект.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsLink>> Find(ITechObject obj, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет в линках текущего объекта техдокумента линки по указанному имени, типу и типу объекта.
        /// </summary>
        /// <param name="linkName">Имя линка.</param>
        /// <param name="direction">Тип линка.</param>
        /// <param name="typeName">Тип объекта.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsLink>> Find(string linkName, TechObjectsTypesLinkDirection direction, string typeName, CancellationToken cancellationToken);

        /// <summary>
        /// Содержит ли текущий объект техдокумента линки с указанным именем и типом.
        /// </summary>
        /// <param name="linkName">Имя линка.</param>
        /// <param name="direction">Тип линка.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<bool> Any(string linkName, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Содержит ли текущий объект техдокумента линки с указанным именем, типом и типом объекта.
        /// </summary>
        /// <param name="linkName">Имя линка.</param>
        /// <param name="direction">Тип линка.</param>
        /// <param name="typeName">Тип объекта.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<bool> Any(string linkName, TechObjectsTypesLinkDirection direction, string typeName, CancellationToken cancellationToken);

        /// <summary>
        /// Создает новый линк с указанным типом с текущего объекта техдокумента на объект <paramref name="object2"/>.
        /// </summary>
        /// <param name="object2">Объект техдокумента назначения.</param>
        /// <param name="linkType">Тип создаваемого линка.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Линк техдокументов.</returns>
        public Task<ITechObjectsLink> Create(ITechObject object2, ITechLinkType linkType, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет все линки верхнего и нижнего уровней объекта.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Список линков.</returns>
        public Task<IReadOnlyList<ITechObjectsLink>> GetAllRecursive(CancellationToken cancellationToken);
    }
}
