namespace Welletec.Vertical.Reports.Builder
{
    /// <summary>
    /// Обеспечивает доступ к локализованным ресурсам
    /// </summary>
    public static class Resources
    {
        
        private static global::System.Resources.ResourceManager _ResourceManager;
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        /// Класс ресурсов
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                return _ResourceManager ?? (_ResourceManager = new global::System.Resources.ResourceManager(typeof(Resources)));
            }
        }
        
        private static string GetString(string resourceKey, string defaultValue = null)
        {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }        
        
        /// <summary>
        /// Возвращает строковоe представление <b>Невозможно сформировать шаблонный отчет</b>
        /// </summary>
        public static string FailedToLoadReportTemplateDocument => GetString("FailedToLoadReportTemplateDocument", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>В хранилище не найдены внесёные изменения.</b>
        /// </summary>
        public static string DocumentsPackageNotContainsChanging => GetString("DocumentsPackageNotContainsChanging", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Не удалось найти модель представления.</b>
        /// </summary>
        public static string CantGetModelFromStorage => GetString("CantGetModelFromStorage", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Технологический состав не найден. Id = {0}</b>
        /// </summary>
        public static string NotFoundTechnologyById => GetString("NotFoundTechnologyById", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Информация о комплекте документов не получена</b>
        /// </summary>
        public static string CantGetLoodsmanProductKitInfo => GetString("CantGetLoodsmanProductKitInfo", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Комплект документов не найден. Id = {0}.</b>
        /// </summary>
        public static string NotFoundDocumentsPackageById => GetString("NotFoundDocumentsPackageById", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Изделие не найдено. Id = {0}.</b>
        /// </summary>
        public static string NotFoundMainObjectById => GetString("NotFoundMainObjectById", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Не удалось заполнить древо представления.</b>
        /// </summary>
        public static string CantLoadReportBuilderTree => GetString("CantLoadReportBuilderTree", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Не удалось получить контекст генератора отчетов.</b>
        /// </summary>
        public static string CantLoadReportBuilderContext => GetString("CantLoadReportBuilderContext", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Файл "{0}" не найден.</b>
        /// </summary>
        public static string BuildReport_File_NotFound => GetString("BuildReport_File_NotFound", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Параметр не задан или задан неверно</b>
        /// </summary>
        public static string CommandLineParameterNotSet => GetString("CommandLineParameterNotSet", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Невозможно получить конфигурацию построения отчета</b>
        /// </summary>
        public static string FailedToLoadReportBuilderConfiguration => GetString("FailedToLoadReportBuilderConfiguration", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Параметр замены этикеток "{0}" не соответствует документу {1}. Применён параметр документа.</b>
        /// </summary>
        public static string WarningReplacementGroup => GetString("WarningReplacementGroup", string.Empty);
        
        /// <summary>
        /// Возвращает строковоe представление <b>Конфигурация этикеток документов "{0}" содержит некорректные данные, применён параметр из документа по умолчанию.</b>
        /// </summary>
        public static string IncorrectReplacementGroupsData => GetString("IncorrectReplacementGroupsData", string.Empty);
    }
}
