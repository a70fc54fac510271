using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для доступа к значениям атрибутов записей состава изделия.
    /// </summary>
    public interface ITechObjectsLinkEntryAttributesSource
    {
        /// <summary>
        /// Ищет все атрибуты записей состава изделия.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Атрибуты записей состава изделия.</returns>
        public Task<IReadOnlyList<ITechObjectsLinkEntryAttribute>> GetAll(CancellationToken cancellationToken);
        
        /// <summary>
        /// Ищет атрибут записи состава изделия по имени.
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Атрибут записи состава изделия.</returns>
        public Task<ITechObjectsLinkEntryAttribute> GetByName(string name, CancellationToken cancellationToken);
    }
}
