using Welletec.Vertical.Core.DataModels;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для доступа к значениям атрибутов объекта техдокумента.
    /// </summary>
    public interface ITechObjectAttributesSource
    {
        /// <summary>
        /// Ищет атрибут объекта техдокумента по имени типа атрибута.
        /// </summary>
        /// <param name="name">Имя типа атрибута.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>
        /// Атрибут объекта техдокумента.
        /// </returns>
        public Task<ITechObjectAttribute> GetByName(string name, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет атрибут объекта техдокумента по типу атрибута.
        /// </summary>
        /// <param name="type">Тип атрибута.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>
        /// Атрибут объекта техдокумента.
        /// </returns>
        public Task<ITechObjectAttribute> GetByType(ITechAttributeType type, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет атрибут объекта техдокумента по идентификатору атрибута.
        /// </summary>
        /// <param name="id">Идентификатор атрибута объекта техдокумента.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Атрибут объекта техдокумента.</returns>
        public Task<ITechObjectAttribute> GetById(int id, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет список атрибутов объекта техдокумента.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Список атрибутов объекта техдокумента.</returns>
        public Task<IReadOnlyList<ITechObjectAttribute>> GetAll(CancellationToken cancellationToken);
        
        /// <summary>
        /// Ищет список атрибутов объекта техдокумента, удовлетворяющих списку имен
        /// </summary>
        /// <param name="attributeNames">Список имен атрибутов</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        /// <returns>Список атрибутов объекта</returns>
        public Task<IReadOnlyList<ITechObjectAttribute>> GetByNames(ICollection<string> attributeNames,
            CancellationToken cancellationToken);

        /// <summary>
        /// Заполняет атрибуты значениями из внешнего файла.
        /// </summary>
        /// <param name="attributeNames">Список имен заполняемых атрибутов.</param>
        /// <param name="location">Имя или путь к файлу. Функция пытается найти файл по указанному имени во всех
        /// известных директориях, можно также указать полный путь к файлу.
        /// Список известных директорий для поисках файлов можно получить с помощью метода
        /// <see cref="ITechDataRepositoryCore.ReadSetting(string)"/> для параметров
        /// <b>ExtensionDirectory</b>, <b>ModelsCoreDirectory</b> и <b>DllExtensionDirectory</b></param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Результат выполнения функции для переданных атрибутов.</returns>
        public Task<IReadOnlyList<TechObjectAttributeFillExternalDataResultDto>> FillExternalData(
            ICollection<string> attributeNames, string location, CancellationToken cancellationToken);
    }
}
