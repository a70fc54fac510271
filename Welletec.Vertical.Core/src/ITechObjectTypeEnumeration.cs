namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Object types as seen in the current context. GetById uses the internal id, while
    /// GetByExternalId uses ExternalId, which is an int on object types. GetByName looks a type up
    /// by its name. Contains checks by name only, so a match by id must go through GetById.
    /// </summary>
    public interface ITechObjectTypeEnumeration : ITechEnumeration<ITechObjectType>
    {
        /// <summary>
        /// Ищет тип объекта техдокумента в текущем контексте по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор типа объекта техдокумента.</param>
        /// <returns>Тип объекта техдокумента в текущем контексте.</returns>
        public ITechObjectType GetById(int id);
        
        /// <summary>
        /// Ищет тип объекта техдокумента в текущем контексте по внешнему идентификатору.
        /// </summary>
        /// <param name="externalId">Внешний идентификатор типа объекта техдокумента.</param>
        /// <returns>Тип объекта техдокумента в текущем контексте.</returns>
        public ITechObjectType GetByExternalId(int externalId);

        /// <summary>
        /// Ищет тип объекта техдокумента по имени.
        /// </summary>
        /// <param name="name">Имя типа объекта техдокумента.</param>
        /// <returns>Тип объекта техдокумента в текущем контексте.</returns>
        public ITechObjectType GetByName(string name);

        /// <summary>
        /// Содержит ли перечисление тип объекта с переданным именем.
        /// </summary>
        /// <param name="name">Имя типа объекта.</param>
        /// <returns>Значение проверки.</returns>
        public bool Contains(string name);
    }
}
