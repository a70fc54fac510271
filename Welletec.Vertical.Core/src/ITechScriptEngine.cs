using Welletec.Scripting;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Тип класса скрипта
    /// </summary>
    public enum ScriptClassType
    {
        /// <summary>
        /// Для элементов типа "Глобальные функции"
        /// </summary>
        Globals,

        /// <summary>
        /// Для элементов типа "Нумераторы"
        /// </summary>
        Numerators,

        /// <summary>
        /// Для элементов типов "Блок типов техобъектов", "Блок типов связей", "Интерфейс для типа техобъектов" и "Интерфейс для типа связей"
        /// </summary>
        Types,
    }

    /// <summary>
    /// Интерфейс сервиса прогона скриптов
    /// </summary>
    public interface ITechScriptEngine
    {
        /// <summary>
        /// Выполняет функцию с заданыыми параметрами
        /// </summary>
        /// <param name="script"></param>
        /// <param name="args"></param>
        /// <returns>Результат выполнения функции</returns>
        Task<object> Invoke(ITechScriptFunction script, params object[] args);
    }

    /// <summary>
    /// Техническая оболочка для описания скрипта 
    /// </summary>
    public interface ITechScriptFunction
    {
        /// <summary>
        /// Объект владелец скрипта
        /// </summary>
        object Owner { get; }

        /// <summary>
        /// Идентификатор скрипта
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Имя скрипта
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Отображаемое имя скрипта
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Описание скрипта
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Тип возвращаемого значения функции скрипта
        /// </summary>
        string ReturnType { get; }

        /// <summary>
        /// Перечисление аргументов функции скрипта
        /// </summary>
        ITechEnumeration<ITechScriptFunctionArgument> Arguments { get; }

        /// <summary>
        /// Тело скрипта
        /// </summary>
        string Body { get; }

        /// <summary>
        /// Сигнатура скрипта. Состоит из пути к владельцу и имени скрипта
        /// </summary>
        string Signature { get; }

        /// <inheritdoc />
        DataModels.TechScriptFunctionDto ToDto();
    }

    /// <summary>
    /// Описание аргумента функции
    /// </summary>
    public interface ITechScriptFunctionArgument
    {
        /// <summary>
        /// Функция скрипта, владеющая аргументом
        /// </summary>
        ITechScriptFunction Function { get; }

        /// <summary>
        /// Имя типа
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// Имя аргумента
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Может принимать значение null
        /// </summary>
        bool IsNullable { get; }

        /// <inheritdoc />
        DataModels.TechScriptFunctionArgumentDto ToDto();
    }

    /// <summary>
    /// Перечисление сущностей скрипта
    /// </summary>
    public interface ITechScriptFunctionEnumeration : ITechEnumeration<ITechScriptFunction>
    {
        /// <summary>
        /// Поиск сущности скрипта по идентификатору
        /// </summary>
        /// <param name="id">Идентификатор</param>
        /// <returns></returns>
        ITechScriptFunction GetById(int id);

        /// <summary>
        /// Поиск сущности скрипта по имени
        /// </summary>
        /// <param name="name">Имя</param>
        /// <returns></returns>
        ITechScriptFunction GetByName(string name);

        /// <summary>
        /// Содержит ли список сущностей скрипт с указанным именем
        /// </summary>
        /// <param name="name"></param>
        /// <returns>
        /// Возможны следующие варианты имени:
        /// <list type="bullet">
        /// <item>
        /// <description>с формой вызова функции без ноль или более параметров в круглых скобках и точкой в качестве разделителя;</description>
        /// </item>
        /// <item>
        /// <description>с формой вызова функции без ноль или более параметров в круглых скобках и косой чертой "/" в качестве разделителя;</description>
        /// </item>
        /// <item>
        /// <description>с формой вызова функции с ноль или более параметрами в круглых скобках и точкой в качестве разделителя;</description>
        /// </item>
        /// <item>
        /// <description>с формой вызова функции с ноль или более параметрами в круглых скобках и косой чертой "/" в качестве разделителя.</description>
        /// </item>
        /// </list>
        /// </returns>
        bool Contains(string name);
    }
}
