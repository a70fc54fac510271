namespace Welletec.Vertical.Core.Implementations
{
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет тип связи между объектами в технологической модели.
    /// </summary>
    internal class TechLinkType : ITechLinkType, ITechModelElement
    {
        /// <summary>
        /// Copies the data fields. Icon keeps the same byte array reference.
        /// </summary>
        public TechLinkType(TechLinkTypeDto data, ITechModel model)
        {
            this.Model = model;
            this.Id = data.Id;
            this.ExternalId = data.ExternalId;
            this.Name = data.Name;
            this.ReverseName = data.ReverseName;
            this.Alias = data.Alias;
            this.Orientation = data.Orientation;
            this.Icon = data.Icon;
        }

        #region Implementations

        /// <summary>
        /// Технологическая модель, к которой относится объект.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Уникальный идентификатор типа связи.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Внешний уникальный идентификатор.
        /// </summary>
        public int ExternalId { get; }

        /// <summary>
        /// Имя типа связи.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Обратное имя (для направленного типа связи).
        /// </summary>
        public string ReverseName { get; }

        /// <summary>
        /// Псевдоним.
        /// </summary>
        public string Alias { get; }

        /// <summary>
        /// Ориентация типа связи.
        /// </summary>
        public TechLinkOrientation Orientation { get; }

        /// <summary>
        /// Изображение в виде массива байт.
        /// </summary>
        public byte[] Icon { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechLinkTypeDto ToDto()
        {
            // Icon is passed back as the same array, so changes to the bytes show in both objects.
            return new TechLinkTypeDto
            {
                Id = Id,
                ExternalId = ExternalId,
                Name = Name,
                ReverseName = ReverseName,
                Alias = Alias,
                Orientation = Orientation,
                Icon = Icon
            };
        }

        #endregion
    }
}
