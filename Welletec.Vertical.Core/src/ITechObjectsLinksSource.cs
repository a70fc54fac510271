using Welletec.Vertical.Core.DataModels;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Источник данных для работы со связями объектов техдокументов.
    /// </summary>
    public interface ITechObjectsLinksSource
    {
        /// <summary>
        /// Ищет связь объектов техдокументов по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор связи.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Связь техдокументов.</returns>
        public Task<ITechObjectsLink> GetById(int id, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет связи по идентификаторам.
        /// </summary>
        /// <param name="ids">Идентификаторы связей объектов техдокументов.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Связи техдокументов.</returns>
        public Task<IReadOnlyList<ITechObjectsLink>> GetByIds(IEnumerable<int> ids, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет связь объектов техдокументов по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор связи техдокументов.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>        
        public Task DeleteById(int id, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет связи объектов техдокументов по идентификаторам.
        /// </summary>
        /// <param name="ids">Идентификаторы связей техдокументов.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task DeleteByIds(List<int> ids,CancellationToken cancellationToken);

        /// <summary>
        /// Ищет связи по имени и типу связи объекта техдокумента из предоставленных объектов техдокументов.
        /// </summary>
        /// <param name="objects">Объекты техдокументов.</param>
        /// <param name="linkName">Имя связи.</param>
        /// <param name="direction">Направление связи.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Связи техдокументов.</returns>
        public Task<IReadOnlyList<ITechObjectsLink>> Find(List<ITechObject> objects, string linkName, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет связи по имени и типу связи объекта техдокумента из предоставленных объектов техдокументов.
        /// </summary>
        /// <param name="objects">Объекты техдокументов.</param>
        /// <param name="linkNames">Имена связей.</param>
        /// <param name="direction">Направление связи.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Связи техдокументов.</returns>
        public Task<IReadOnlyList<ITechObjectsLink>> Find(List<ITechObject> objects, IEnumerable<string> linkNames, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет связи по имени и типу связи объекта техдокумента, и по тиру объекта техдокумента.
        /// </summary>
        /// <param name="techObject">Объект техдокумента.</param>
        /// <param name="linkName">Имя связи.</param>
        /// <param name="typeName">Тип объекта техдокумента.</param>
        /// <param name="direction">Направление связи.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Связи техдокументов.</returns>
        public Task<IReadOnlyList<ITechObjectsLink>> Find(ITechObject techObject, string linkName, string typeName, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Создает копию переданного <paramref name="copyLink"/> между двумя объектами.
        /// </summary>
        /// <param name="copyLink">Связь, копию которой нужно создать.</param> 
        /// <param name="object1">Объект техдокумента, являющийся родителем.</param>
        /// <param name="object2">Объект техдокумента, являющийся дочерним.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Созданная копия связи.</returns>
        public Task<ITechObjectsLink> CreateCopy(ITechObjectsLink copyLink, ITechObject object1, ITechObject object2, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет все линки объекта.
        /// </summary>
        /// <param name="techObject">Объект техдокумента.</param>
        /// <param name="direction">Направление связи.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Список линков.</returns>
        public Task<IReadOnlyList<ITechObjectsLink>> GetObjectLinks(ITechObject techObject, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Содержит ли объект техдокумента хотя бы одну связь по заданному имени с типом объекта, указанным при вызове.
        /// </summary>
        /// <param name="techObject">Объект техдокумента.</param>
        /// <param name="linkName">Имя связи.</param>
        /// <param name="direction">Направление связи.</param>
        /// <param name="typeName">Тип объекта техдокумента.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Значение проверки.</returns>
        public Task<bool> Any(ITechObject techObject, string linkName, TechObjectsTypesLinkDirection direction, string typeName, CancellationToken cancellationToken);

        /// <summary>
        /// Содержит ли объект техдокумента хотя бы одну связь по заданному имени.
        /// </summary>
        /// <param name="techObject">Объект техдокумента.</param>
        /// <param name="linkName">Имя связи.</param>
        /// <param name="direction">Направление связи.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Значение проверки.</returns>
        public Task<bool> Any(ITechObject techObject, string linkName, TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет маршрут к дочернему объекту по указанным родительскому и дочернему объекту.
        /// </summary>
        /// <param name="objectId1">Родительский объект.</param>
        /// <param name="objectId2">Дочерний объект.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Маршрут к дочернему объекту.</returns>
        public Task<IReadOnlyList<TechObjectFindPathResult>> FindObjectsPath(int objectId1, int objectId2, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет маршрут связей к дочернему объекту по указанному родительскому и дочернему объекту с учетом варианта, заданного родительской связью
        /// </summary>
        /// <param name="rootObjectId">Родительский объект.</param>
        /// <param name="link">Неразрывная связь к корневому объекту структуры</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Маршрут дочернего объекта.</returns>
        public Task<IReadOnlyList<ITechObjectsLink>> FindLinksPath(int rootObjectId,ITechObjectsLink link,  CancellationToken cancellationToken);

        /// <summary>
        /// Ищет все маршруты связей к дочернему объекту по указанному родительскому и дочернему объекту
        /// </summary>
        /// <param name="objectId1">Родительский объект.</param>
        /// <param name="objectId2">Дочерний объект.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Маршрут к дочернему объекту.</returns>
        public Task<IReadOnlyList<IReadOnlyList<ITechObjectsLink>>> FindAllLinksPaths(int objectId1, int objectId2, CancellationToken cancellationToken);
        
        /// <summary>
        /// Ищет все линки объекта.
        /// </summary>
        /// <param name="techObject">Объект техдокумента.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Список линков.</returns>
        public Task<IReadOnlyList<ITechObjectsLink>> GetAllRecursive(ITechObject techObject, CancellationToken cancellationToken);
    }
}
