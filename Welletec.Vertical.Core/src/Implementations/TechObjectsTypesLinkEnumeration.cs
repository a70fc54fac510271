namespace Welletec.Vertical.Core.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет перечисление связей между типами объектов технологической модели.
    /// </summary>
    internal class TechObjectsTypesLinkEnumeration : TechEnumeration<ITechObjectsTypesLink>, ITechObjectsTypesLinkEnumeration
    {
        /// <summary>
        /// Types and link types are matched by id; base types of the given types are not searched.
        /// </summary>
        public TechObjectsTypesLinkEnumeration(IEnumerable<ITechObjectsTypesLink> items) : base(items) { }

        /// <summary>
        /// Возвращает связь типов объектов по ее идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор связи.</param>
        /// <returns>Связь или <see langword="null"/>, если она не была найдена.</returns>
        public ITechObjectsTypesLink GetById(int id) => Items.FirstOrDefault(item => item.Id == id);

        /// <summary>
        /// Проверяет наличие связи с заданными типами объектов, типом связи и направлением.
        /// </summary>
        public bool Contains(int objectTypeId1, int objectTypeId2, int linkTypeId, TechObjectsTypesLinkDirection direction) =>
            Find(objectTypeId1, objectTypeId2, linkTypeId, direction).Count > 0;

        /// <summary>
        /// Проверяет наличие связи с заданными типами объектов, типом связи и направлением.
        /// </summary>
        public bool Contains(ITechObjectType objectType1, ITechObjectType objectType2, ITechLinkType linkType, TechObjectsTypesLinkDirection direction) =>
            Contains(objectType1.Id, objectType2.Id, linkType.Id, direction);

        /// <summary>
        /// Возвращает связи с заданными типами объектов; тип связи и направление
        /// учитываются, если они заданы.
        /// </summary>
        public ITechObjectsTypesLinkEnumeration Find(int objectTypeId1, int objectTypeId2, int? linkTypeId = null, TechObjectsTypesLinkDirection? direction = null) =>
            new TechObjectsTypesLinkEnumeration(Items.Where(item =>
                item.ObjectType1?.Id == objectTypeId1 &&
                item.ObjectType2?.Id == objectTypeId2 &&
                (linkTypeId == null || item.LinkType?.Id == linkTypeId) &&
                (direction == null || item.Direction == direction)));

        /// <summary>
        /// Возвращает связи с заданными типами объектов; тип связи и направление
        /// учитываются, если они заданы.
        /// </summary>
        public ITechObjectsTypesLinkEnumeration Find(ITechObjectType objectType1, ITechObjectType objectType2, ITechLinkType linkType = null, TechObjectsTypesLinkDirection? direction = null) =>
            Find(objectType1.Id, objectType2.Id, linkType?.Id, direction);
    }
}
