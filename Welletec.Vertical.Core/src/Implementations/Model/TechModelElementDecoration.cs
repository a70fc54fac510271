namespace Welletec.Vertical.Core.Implementations.Model
{
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет оформление элемента технологической модели.
    /// </summary>
    internal class TechModelElementDecoration : ITechModelElementDecoration
    {
        /// <summary>
        /// Copies the data fields. Icon keeps the same byte array reference.
        /// </summary>
        public TechModelElementDecoration(TechModelElementDecorationDto data, ITechModelElement owner)
        {
            this.Owner = owner;
            this.Icon = data.Icon;
            this.Foreground = data.Foreground;
            this.IsBold = data.IsBold;
            this.IsItalic = data.IsItalic;
        }

        #region Implementations

        /// <summary>
        /// Владелец.
        /// </summary>
        public ITechModelElement Owner { get; }

        /// <summary>
        /// Иконка.
        /// </summary>
        public byte[] Icon { get; }

        /// <summary>
        /// Цвет шрифта.
        /// </summary>
        public string Foreground { get; }

        /// <summary>
        /// Жирное начертание.
        /// </summary>
        public bool IsBold { get; }

        /// <summary>
        /// Курсивное начертание.
        /// </summary>
        public bool IsItalic { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public virtual TechModelElementDecorationDto ToDto() =>
            new TechModelElementDecorationDto
            {
                Icon = Icon,
                Foreground = Foreground,
                IsBold = IsBold,
                IsItalic = IsItalic
            };

        #endregion
    }
}
