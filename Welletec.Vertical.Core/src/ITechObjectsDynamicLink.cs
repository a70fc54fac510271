using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Связь между объектами техдокумента с информацией о ее динамическом состоянии
    /// </summary>
    public interface ITechObjectsDynamicLink : ITechObjectsLink
    {
        /// <summary>
        /// Информация о динамическом состоянии
        /// </summary>
        public ITechObjectDynamicModeStatus DynamicModeStatus { get; }        
    }
}
