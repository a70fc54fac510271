using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Welletec.Vertical.Core.DataTransferObjects;
using Welletec.Vertical.Core.Enums;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для доступа к вариантам конфигураций объекта техдокумента.
    /// </summary>
    public interface ITechObjectsConfigurationsSource
    {
        /// <summary>
        /// Проверяет необходимость использования домашней конфигурации для объекта техдокумента.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param> 
        /// <returns> <see langword="true"/>, если для данного объекта техдокумента необходимо использовать домашнюю конфигурацию, иначе <see langword="false"/>. </returns>
        public Task<bool> GetUseCurrentConfiguration(CancellationToken cancellationToken);

        /// <summary>
        /// Устанавливает необходимость использования домашней конфигурации для объекта техдокумента.
        /// </summary>
        /// <param name="useCurrentConfig"> <see langword="true"/>, если для данного объекта техдокумента необходимо использовать домашнюю конфигурацию, иначе <see langword="false"/>.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param> 
        public Task SetUseCurrentConfiguration(bool useCurrentConfig, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает коллекцию возможных вариантов конфигураций объекта техдокумента.
        /// </summary>
        /// <param name="obj"> Объект техдокумента, для которого необходимо получить варианты конфигурации.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param> 
        public Task<IReadOnlyCollection<TechObjectVariantInfoDto>> GetChangeVariants(ITechObject obj, CancellationToken cancellationToken);

        /// <summary>
        /// Добавляет группу вариантов для объекта техдокумента.
        /// </summary>
        /// <param name="objId"> Идентификатор объекта техдокумента, для которого необходимо создать группу.</param>
        /// <param name="groupType">Тип создаваемой группы.</param> 
        /// <param name="groupName">Имя создаваемой группы.</param> 
        /// <param name="cancellationToken">Токен отмены операции.</param> 
        public Task<int> AddChangeGroup(int objId, GroupChangeType groupType, string groupName, CancellationToken cancellationToken);

        /// <summary>
        /// Добавляет вариант конфигурации.
        /// </summary>
        /// <param name="groupId"> Идентификатор группы конфигурации.</param>
        /// <param name="variantName">Имя создаваемого варианта конфигурации. </param>
        /// <param name="isBasic"> Признак основного варианта конфигурации. </param> 
        /// <param name="cancellationToken">Токен отмены операции.</param> 
        public Task<int> AddChangeVariant(int groupId, string variantName, bool isBasic, CancellationToken cancellationToken);

        /// <summary>
        /// Обновляет информацию о группе вариантов конфигурации.
        /// </summary>
        /// <param name="changeGroupId"> Идентификатор группы конфигурации.</param>
        /// <param name="groupType">Тип группы конфигурации, значение которого необходимо установить.</param> 
        /// <param name="newGroupName">Имя группы конфигурации, значение которого необходимо установить.</param> 
        /// <param name="cancellationToken">Токен отмены операции.</param> 
        public Task UpdateChangeGroup(int changeGroupId, GroupChangeType groupType, string newGroupName, CancellationToken cancellationToken);
        
        /// <summary>
        /// Удаляет группу вариантов для объекта техдокумента.
        /// </summary>
        /// <param name="changeGroupId"> Идентификатор группы конфигурации.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param> 
        public Task DeleteChangeGroup(int changeGroupId, CancellationToken cancellationToken);

        /// <summary>
        /// Обновляет информацию о варианте конфигурации.
        /// </summary>
        /// <param name="changeVariantId"> Идентификатор варианта конфигурации.</param>
        /// <param name="newName"> Новое значение имени варианта конфигурации.</param>
        /// <param name="isBasic"> Новое значение признака основного варианта конфигурации.</param> 
        /// <param name="cancellationToken">Токен отмены операции.</param> 
        public Task UpdateChangeVariant(int changeVariantId, string newName, bool isBasic, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет вариант конфигурации.
        /// </summary>
        /// <param name="changeVariantId"> Идентификатор варианта конфигурации.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task DeleteChangeVariant(int changeVariantId, CancellationToken cancellationToken);

        /// <summary>
        /// Добавляет связь в вариант конфигурации.
        /// </summary>
        /// <param name="linkId"> Идентификатор добавляемой связи.</param>
        /// <param name="variantId">Идентификатор варианта конфигурации.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task AddMemberToChangeVariant(int linkId, int variantId, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет связь из варианта конфигурации.
        /// </summary>
        /// <param name="linkId"> Идентификатор удаляемой связи.</param>
        /// <param name="variantId">Идентификатор варианта конфигурации.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task DeleteMemberFromChangeVariant(int linkId, int variantId, CancellationToken cancellationToken);
    }
}
