using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Представляет вариативную информацию связи объектов
    /// </summary>
    public interface ITechObjectsLinkVariativeData
    {
        /// <summary>
        /// Идентификатор связи в оригинальной структуре составного объекта
        /// </summary>
        public int OriginalLinkId { get; }

        /// <summary>
        /// Сохраняет вариативную информацию связи объектов.
        /// </summary>
        /// <returns> Массив, который был подготовлен для сохранения информации </returns>
        public byte[] Save();

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectsLinkVariativeDataDto ToDto();
    }
}
