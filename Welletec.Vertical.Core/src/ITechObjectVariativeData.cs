using Welletec.Vertical.Core.DataModels;
using System.Collections.Generic;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Представляет вариативную информацию объекта
    /// </summary>
    public interface ITechObjectVariativeData
    {
        /// <summary>
        /// Состояние объекта во вложенном составном объекте
        /// </summary>
        public TechObjectTemplatedStates TemplatedState { get; }

        /// <summary>
        /// Состояния объектов во вложенных составных объектах
        /// </summary>
        public Dictionary<int, TechObjectTemplatedStates> ExternalChildrenStates { get; }

        /// <summary>
        /// Значение key атрибута объекта в оригинальной структуре составного объекта
        /// </summary>
        public string OriginalObjectKeyAttr { get; }

        /// <summary>
        /// Идентификатор объекта в оригинальной структуре составного объекта
        /// </summary>
        public int OriginalObjectId { get; }

        /// <summary>
        /// Идентификатор связи в оригинальной структуре составного объекта
        /// </summary>
        public int OriginalLinkId { get; }
        
        /// <summary>
        /// Внешние объекты, на которые осуществленна замена объектов оригинальной структуры составного объекта
        /// </summary>
        [System.Obsolete("Будет убрано, после того, как все ТТП будут переведены на работу с идентификаторами семейств")]
        public List<KeyValuePair<int, string>> VariativeObjects { get; }
        
        /// <summary>
        /// Внешние объекты, на которые осуществленна замена объектов оригинальной структуры составного объекта
        /// </summary>
        public List<KeyValuePair<int, int>> VariativeObjectsFamilies { get; }
        
        /// <summary>
        /// Объекты, исключенные во вложенном составном объекте
        /// </summary>
        public List<KeyValuePair<int, int>> ExcludedChildrenObjects { get; }

        /// <summary>
        /// Сохраняет вариативную информацию объекта.
        /// </summary>
        /// <returns> Массив, который был подготовлен для сохранения информации </returns>
        public byte[] Save();

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectVariativeDataDto ToDto();
    }
}
