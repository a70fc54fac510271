using Welletec.Vertical.Core.DataModels;
using System.Collections.Generic;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Текущее динамическое состояние объекта техдокумента
    /// </summary>
    public interface ITechObjectDynamicModeStatus
    {
        /// <summary>
        /// Удовлетворяет ли объект техдокумента динамическому правилу
        /// </summary>
        public bool SatisfiesDynamicRule { get; }
        
        /// <summary>
        /// Идентификаторы версий объекта техдокумента
        /// </summary>
        public IReadOnlyList<int> VersionIds { get; }
        
        /// <summary>
        /// Номера версий объекта техдокумента
        /// </summary>
        public IReadOnlyList<string> Versions { get; }
        
        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectDynamicStatusDto ToDto();        
    }
}
