using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core.Model
{
    /// <summary>
    /// Представляет константу в технологической модели.
    /// </summary>
    public class TechConstant : ITechConstant, ITechModelElement
    {
        /// <summary>
        /// Copies every field from the stored data. The constant holds no link to the data object
        /// afterwards, so later changes to that object are not seen here.
        /// </summary>
        public TechConstant(TechConstantDto data, ITechModel model)
        {
            Model = model;
            Name = data.Name;
            Description = data.Description;
            Value = data.Value;
            DisplayName = data.DisplayName;
            GroupName = data.GroupName;
        }

        /// <summary>
        /// Технологическая модель.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Имя группы.
        /// </summary>
        public string GroupName { get; }

        /// <summary>
        /// Имя константы.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Отображаемое имя константы.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Описание константы
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Значение константы.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Builds a new data object from the current property values, so a constant read and then
        /// written back keeps all five fields.
        /// </summary>
        public TechConstantDto ToDto()
        {
            return new TechConstantDto
            {
                Name = Name,
                Description = Description,
                Value = Value,
                DisplayName = DisplayName,
                GroupName = GroupName
            };
        }
    }
}
