using Welletec.Vertical.Core.DataModels;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Представляет связь между объектами техдокумента.
    /// </summary>
    public interface ITechObjectsLink
    {
        /// <summary>
        /// Тип связи техдокументов.
        /// </summary>
        public ITechObjectsTypesLink ObjectsTypesLink { get; }
        
        /// <summary>
        /// Идентификатор связи.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Объект техдокумента, являющийся родителем.
        /// </summary>
        public ITechObject Object1 { get; }

        /// <summary>
        /// Объект техдокумента, являющийся дочерним.
        /// </summary>
        public ITechObject Object2 { get; }
        
        /// <summary>
        /// Связь является внешней или нет.
        /// </summary>
        public bool IsExternal { get; }

        /// <summary>
        /// Количество.
        /// </summary>
        public double? Quantity { get; }
            
        /// <summary>
        /// Порядок вывода в спецификациях.
        /// </summary>
        public int? Order { get; }
        
        /// <summary>
        /// Значения атрибутов связи объектов техдокументов.
        /// </summary>
        public ITechObjectsLinkAttributesSource Attributes { get; }

        /// <summary>
        /// Источник данных для взаимодействия с записямии связей
        /// </summary>
        public ITechObjectLinkEntriesSource Entries { get; }

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectsLinkDto ToDto();

        /// <summary>
        /// Проверяет, является ли связь объектов техдокументов связью указанного типа.
        /// </summary>
        /// <param name="typeName">Имя типа связи.</param>
        /// <returns>Значение проверки.</returns>
        public bool IsInstanceOf(string typeName);

        /// <summary>
        /// Проверяет, является ли связь объектов техдокументов связью указанного типа.
        /// </summary>
        /// <param name="type">Тип связи.</param>
        /// <returns>Значение проверки.</returns>
        public bool IsInstanceOf(ITechLinkType type);

        /// <summary>
        /// Проверяет, является ли связь объектов техдокументов связью любого типа из списка.
        /// </summary>
        /// <param name="typeNames">Имена типов связи.</param>
        /// <returns>Значение проверки.</returns>
        public bool IsInstanceOfAny(IEnumerable<string> typeNames);

        /// <summary>
        /// Проверяет, является ли связь объектов техдокументов связью любого типа из списка.
        /// </summary>
        /// <param name="types">Типы связи.</param>
        /// <returns>Значение проверки.</returns>
        public bool IsInstanceOfAny(IEnumerable<ITechLinkType> types);
        
        /// <summary>
        /// Осуществить копирование значений атрибутов к данной связи
        /// </summary>
        /// <param name="attributes">Атрибуты, значения которых необходимо скопировать</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task CopyAttributesValues(List<ITechObjectsLinkAttribute> attributes, CancellationToken cancellationToken);
            
        /// <summary>
        /// Узнает возможность создания копии выбранного объекта связи с сохранением значений его атрибутов
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<bool> CanCreateCopy(CancellationToken cancellationToken);
        
        /// <summary>
        /// Присваивает объекту связи переданный номер
        /// </summary>
        /// <param name="order">Номер объекта связи</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task ChangeOrder(int? order, CancellationToken cancellationToken);

        /// <summary>
        /// Изменяет значение количества у связей объекта.
        /// </summary>
        /// <param name="minValue">Минимальное значение количества.</param>
        /// <param name="maxValue">Максимальное значение количества.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task ChangeQuantity(double minValue, double maxValue, CancellationToken cancellationToken);
    }
}
