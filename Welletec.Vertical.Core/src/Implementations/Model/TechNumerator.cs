namespace Welletec.Vertical.Core.Implementations.Model
{
    using System.Linq;
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Представляет нумератор связей в технологической модели.
    /// </summary>
    internal class TechNumerator : ITechNumerator
    {
        /// <summary>
        /// Needs model.ObjectsTypes, LinksTypes and AttributesTypes to be filled before this runs.
        /// The function is owned by the numerator, so it runs in the numerator's script class.
        /// </summary>
        public TechNumerator(TechNumeratorDto data, ITechModel model)
        {
            this.Model = model;
            this.Id = data.Id;
            this.Name = data.Name;
            this.DisplayName = data.DisplayName;
            this.Description = data.Description;
            this.Parent = model.ObjectsTypes.GetById(data.ParentId);
            this.Start = data.Start;
            this.Length = data.Length;
            this.Step = data.Step;
            this.Parameters = new TechEnumeration<ITechNumeratorParameters>(data.Parameters.Select(item => new TechNumeratorParameters(item, model)));
            this.Function = new TechScriptFunction(data.Function, this);
        }

        #region Implementations

        /// <summary>
        /// Технологическая модель, к которой относится объект.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Идентификатор.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Системное имя.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Отображаемое имя.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Описание.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Тип родительского объекта.
        /// </summary>
        public ITechObjectType Parent { get; }

        /// <summary>
        /// Параметры нумератора.
        /// </summary>
        public ITechEnumeration<ITechNumeratorParameters> Parameters { get; }

        /// <summary>
        /// Значение начала отсчета.
        /// </summary>
        public int Start { get; }

        /// <summary>
        /// Длина строки.
        /// </summary>
        public int Length { get; }

        /// <summary>
        /// Шаг изменения значения.
        /// </summary>
        public int Step { get; }

        /// <summary>
        /// Скриптовая функция.
        /// </summary>
        public ITechScriptFunction Function { get; }

        /// <summary>
        /// Возвращает DTO-объект.
        /// </summary>
        /// <returns>DTO-объект.</returns>
        public TechNumeratorDto ToDto() =>
            new TechNumeratorDto
            {
                Id = Id,
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                ParentId = Parent.Id,
                Start = Start,
                Length = Length,
                Step = Step,
                Function = Function.ToDto(),
                Parameters = Parameters.Select(item => item.ToDto()).ToList()
            };

        #endregion
    }
}
