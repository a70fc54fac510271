namespace Welletec.Vertical.Core.Implementations
{
    using Welletec.Vertical.Core.DataModels;

    /// <summary>
    /// Создает технологическую модель из DTO-объекта.
    /// </summary>
    public static class TechModelFactory
    {
        /// <summary>
        /// Загружает технологическую модель.
        /// </summary>
        /// <param name="data">DTO-объект модели.</param>
        /// <returns>Технологическая модель.</returns>
        public static ITechModel Load(TechModelDto data) => new TechModel(data);
    }
}
