using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс типа состояний (внутреннее состояние объекта)
    /// </summary>
    public interface ITechStateType : ITechModelElement
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        int Id { get; }
        /// <summary>
        /// Внешний идентификатор
        /// </summary>
        int ExternalId { get; }
        /// <summary>
        /// Имя
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Псевдоним
        /// </summary>
        string Alias { get; }
        /// <summary>
        /// Иконка
        /// </summary>
        byte[] Icon { get; }

        /// <inheritdoc />
        TechStateTypeDto ToDto();
    }

    /// <summary>
    /// Интерфейс перечня типов состояний (внетренних состояний объектов)
    /// </summary>
    public interface ITechStateTypeEnumeration : ITechEnumeration<ITechStateType>
    {
        /// <summary>
        /// Получает тип состояния по идентификатору
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ITechStateType GetById(int id);

        /// <summary>
        /// Получает тип состояния по внешнему идентификатору
        /// </summary>
        /// <param name="externalId"></param>
        /// <returns></returns>
        ITechStateType GetByExternalId(int externalId);

        /// <summary>
        /// Получает тип состояния по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        ITechStateType GetByName(string name);

        /// <summary>
        /// Проверяет, содержит ли перечень тип с заданным именем
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool Contains(string name);
    }
}
