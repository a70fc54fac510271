using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для доступа к правам доступа объекта техдокумента
    /// </summary>
    public interface ITechObjectPermissionsSource
    {
        /// <summary>
        /// Ищет список индивидуальных прав доступа объекта техдокумента.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Список индивидуальных прав доступа объекта техдокумента.</returns>
        public Task<ICollection<TechObjectGetPermissionResult>> GetPermissions(CancellationToken cancellationToken);

        /// <summary>
        /// Устанавливает список индивидуальных прав объекта техдокумента.
        /// </summary>
        /// <param name="permissions">Запрос установки прав доступа.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Список результата операций по установки индивидуальных прав доступа объекта техдокумента.</returns>
        public Task<List<TechObjectSetPermissionResult>> SetPermissions(List<TechObjectSetPermissionRequest> permissions, CancellationToken cancellationToken);
    }
}
