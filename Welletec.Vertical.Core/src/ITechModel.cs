using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core;

using System;
using System.Collections.Generic;

/// <summary>
/// Интерфейс модели объектов библиотеки технологического процесса.
/// </summary>
public interface ITechModel
{
    /// <summary>
    /// Информация о версии библиотеки.
    /// </summary>
    TechVersionInfo Version { get; }

    /// <summary>
    /// Типы атрибутов библиотеки.
    /// </summary>
    ITechAttributeTypeEnumeration AttributesTypes { get; }

    /// <summary>
    /// Типы объектов техпроцесса.
    /// </summary>
    ITechObjectTypeEnumeration ObjectsTypes { get; }

    /// <summary>
    /// Типы связей.
    /// </summary>
    ITechLinkTypeEnumeration LinksTypes { get; }

    /// <summary>
    /// Типы связей объекта и типа с атрибутами.
    /// </summary>
    ITechObjectsTypesLinkEnumeration ObjectsTypesLinks { get; }

    /// <summary>
    /// Типы состояний объектов.
    /// </summary>
    ITechStateTypeEnumeration StatesTypes { get; }

    /// <summary>
    /// Типы состояний и объектов.
    /// </summary>
    ITechObjectTypeStateEnumeration ObjectsTypesStates { get; }

    /// <summary>
    /// Типы отметок.
    /// </summary>
    ITechMarkerTypeEnumeration MarkersTypes { get; }

    /// <summary>
    /// Нумераторы.
    /// </summary>
    ITechNumeratorEnumeration Numerators { get; }

    /// <summary>
    /// Фильтры.
    /// </summary>
    ITechFilterEnumeration Filters { get; }

    /// <summary>
    /// Константы.
    /// </summary>
    ITechConstantEnumeration Constants { get; }

    /// <summary>
    /// Глобальные функции библиотеки.
    /// </summary>
    ITechGlobaltFunctionEnumeration Functions { get; }

    /// <summary>
    /// Пользовательские данные библиотеки
    /// </summary>
    IReadOnlyDictionary<Guid, byte[]> CustomData { get; }

    /// <summary>
    /// Сервис скриптов.
    /// </summary>
    ITechScriptEngine ScriptEngine { get; }

    /// <summary>
    /// Получить DTO объекта технологического процесса.
    /// </summary>
    /// <returns>DTO экземпляра.</returns>
    TechModelDto ToDto();
}
