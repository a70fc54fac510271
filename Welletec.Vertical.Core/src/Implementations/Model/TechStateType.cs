namespace Welletec.Vertical.Core.Implementations.Model
{
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет тип состояния объектов в технологической модели.
    /// </summary>
    internal class TechStateType : ITechStateType
    {
        /// <summary>
        /// Copies the data fields. Icon keeps the same byte array reference.
        /// </summary>
        public TechStateType(TechStateTypeDto data, ITechModel model)
        {
            this.Model = model;
            this.Id = data.Id;
            this.ExternalId = data.ExternalId;
            this.Name = data.Name;
            this.Alias = data.Alias;
            this.Icon = data.Icon;
        }

        #region Implementations

        /// <summary>
        /// Технологическая модель, к которой относится объект.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Уникальный идентификатор типа состояния.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Внешний уникальный идентификатор.
        /// </summary>
        public int ExternalId { get; }

        /// <summary>
        /// Имя типа состояния.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Псевдоним.
        /// </summary>
        public string Alias { get; }

        /// <summary>
        /// Изображение в виде массива байт.
        /// </summary>
        public byte[] Icon { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechStateTypeDto ToDto() =>
            new TechStateTypeDto
            {
                Id = Id,
                ExternalId = ExternalId,
                Name = Name,
                Alias = Alias,
                Icon = Icon
            };

        #endregion
    }
}
