using System.Collections.Generic;

namespace Welletec.Vertical.Web.Server.DataTransferObjects
{
    /// <summary>
    /// Данные для запроса поиска связанных объектов(получения родительских или дочерних объектов объекта)
    /// </summary>
    public record FindLinkedObjectsRequestDto
    {
        /// <summary>
        /// Идентификаторы объектов, для которых необходимо найти связанные объекты
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("objectsIds")]
        public System.Collections.Generic.List<int> ObjectsIds { get; set; } = new List<int>();

        /// <summary>
        /// Направление связей
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("linkDirection")]
        public Welletec.Vertical.Core.TechObjectsTypesLinkDirection LinkDirection { get; set; }

        /// <summary>
        /// Имена типов связи
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("linksTypesNames")]
        public System.Collections.Generic.List<string> LinksTypesNames { get; set; } = new List<string>();

        /// <summary>
        /// Имена типов связанных объектов, которые необходимо найти
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("linkedObjectsTypesNames")]
        public System.Collections.Generic.List<string> LinkedObjectsTypesNames { get; set; }
    }
}
