using Welletec.Vertical.Core.DataModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Источник динамических линков объекта техдокумента
    /// </summary>
    public interface ITechObjectsDynamicLinksSource
    {
        /// <summary>
        /// Возвращает динамические линки объекта техдокумента с фильтром
        /// </summary>
        /// <param name="techObject">Объект техдокумента, из которого происходит поиск</param>
        /// <param name="linkNames">Фильтр по именам</param>
        /// <param name="typeNames">Фильтр по именам типов объекта техдокумента</param>
        /// <param name="direction">Направление связи по отношению к объекту техдокумента</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Динамические линки объекта техдокумента</returns>
        public Task<IReadOnlyList<ITechObjectsDynamicLink>> GetDynamicLinks(
            ITechObject techObject, IEnumerable<string> linkNames, IEnumerable<string> typeNames,
            TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает динамические линки списка объектов техдокумента с фильтром
        /// </summary>
        /// <param name="techObjects">Объекты техдокумента, из которого происходит поиск</param>
        /// <param name="linkNames">Фильтр по именам</param>
        /// <param name="typeNames">Фильтр по именам типов объекта техдокумента</param>
        /// <param name="direction">Направление связи по отношению к объекту техдокумента</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsDynamicLink>> GetDynamicLinks(
            IEnumerable<ITechObject> techObjects, IEnumerable<string> linkNames, IEnumerable<string> typeNames,
            TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает динамические линки по переданным статическим
        /// </summary>
        /// <param name="staticLinks">Статические связи.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsDynamicLink>> GetDynamicLinks(
            IEnumerable<ITechObjectsLink> staticLinks, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает динамические связи между двумя объектами
        /// </summary>
        /// <param name="object1">Первый объект техдокумента</param>
        /// <param name="object2">Второй объект техдокумента</param>
        /// <param name="direction">Направление связи по отношению к объекту техдокумента</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObjectsDynamicLink>> GetObjectsDynamicLinks(
            ITechObject object1, ITechObject object2, TechObjectsTypesLinkDirection direction,
            CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает существование динамических связей из объекта техдокумента
        /// </summary>
        /// <param name="techObject">Объект техдокумента, из которого происходит поиск</param>
        /// <param name="linkNameFilter">Фильтр по именам связи</param>
        /// <param name="typeNameFilter">Фильтр по именам типов объекта техдокумента</param>
        /// <param name="direction">Направление связи по отношению к объекту техдокумента</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Динамические связи из объекта техдокумента</returns>
        public Task<bool> Any(
            ITechObject techObject, string[] linkNameFilter, string[] typeNameFilter,
            TechObjectsTypesLinkDirection direction, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает все правила активного движка
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Все правила активного движка</returns>
        public Task<ITechDynamicRulesDescription> GetRules(CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает агрументы правил активного движка
        /// </summary>
        /// <param name="ruleId">Идентификатор правила активного движка</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Агрументы правил активного движка</returns>
        public Task<IReadOnlyList<ITechDataDynamicModeRuleParameter>> GetRuleParameters(
            int ruleId, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает статус динамического состояния объекта техдокумента по ключевому атрибуту
        /// </summary>
        /// <param name="typeName">Имя типа объекта техдокумента</param>
        /// <param name="keyAttributeName">Имя ключевого атрибута</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Статус динамического состояния объекта техдокумента</returns>
        public Task<ITechObjectDynamicModeStatus> GetObjectDynamicStatus(
            string typeName, string keyAttributeName, CancellationToken cancellationToken);
    }
}
