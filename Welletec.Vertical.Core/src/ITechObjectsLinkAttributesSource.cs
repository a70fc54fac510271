using Welletec.Vertical.Core.DataModels;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для доступа к значениям атрибутов связи объектов техдокументов.
    /// </summary>
    public interface ITechObjectsLinkAttributesSource
    {
        /// <summary>
        /// Ищет атрибут связи объектов техдокументов по имени.
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Атрибут связи объектов техдокументов.</returns>
        public Task<ITechObjectsLinkAttribute> GetByName(string name, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет атрибут связи объектов техдокументов по типу.
        /// </summary>
        /// <param name="type">Тип атрибута.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Атрибут связи объектов техдокументов.</returns>
        public Task<ITechObjectsLinkAttribute> GetByType(ITechAttributeType type, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет все атрибуты магистрально-дочерней связи.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Атрибуты магистрально-дочерней связи.</returns>
        public Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetAll(CancellationToken cancellationToken);

        /// <summary>
        /// Ищет атрибуты по переданным именам атрибутов.
        /// </summary>
        /// <param name="attributesNames">Имена атрибутов.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Атрибуты связи объектов техдокументов.</returns>
        public Task<IReadOnlyList<ITechObjectsLinkAttribute>> GetByNames(ICollection<string> attributesNames, CancellationToken cancellationToken);

        /// <summary>
        /// Заполняет атрибуты значениями из внешнего файла.
        /// </summary>
        /// <param name="attributesNames">Список имен заполняемых атрибутов.</param>
        /// <param name="location">Имя или путь к файлу. Функция пытается найти файл по указанному имени во всех
        /// известных директориях, можно также указать полное имя файла.
        /// Список известных директорий для поисках файлов, см. свойства ExtensionDirectory, ModesCoreDirectory и DllExtensionDirectory в IConfigManager371.ReadSetting()</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<TechObjectLinkAttributeFillExternalDataResultDto>> FillExternalData(
            ICollection<string> attributesNames, string location, CancellationToken cancellationToken);
    }
}
