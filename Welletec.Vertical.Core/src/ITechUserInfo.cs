using System;
using System.Collections.Generic;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Тип сообщения сервера
    /// </summary>
    public enum ServerMessageType
    {
        /// <summary>
        /// Модель сохранена
        /// </summary>
        ModelSaved = 1,
        /// <summary>
        /// Глобальные настройки модели сохранены
        /// </summary>
        GlobalSettingsSaved = 2,
        /// <summary>
        /// Выбор объекта
        /// </summary>
        CheckoutCreated = 10,
        /// <summary>
        /// Сохранение объекта
        /// </summary>
        CheckoutSaved = 11,
        /// <summary>
        /// Возврат объекта
        /// </summary>
        CheckoutSavedReturned = 12,
        /// <summary>
        /// Отмена выбора объекта
        /// </summary>
        CheckoutRejected = 13,
        /// <summary>
        /// Объект создан
        /// </summary>
        ObjectCreated = 101,
        /// <summary>
        /// Объект изменен - Удален
        /// </summary>
        ObjectDeleted = 102,
        /// <summary>
        /// Объект изменен - Изменили "свойство" объекта
        /// </summary>
        ObjectPropertySaved = 103,
        /// <summary>
        /// Объект изменен - Изменили "атрибут" объекта
        /// </summary>
        ObjectAttributeSaved = 104,
        /// <summary>
        /// Объект изменен - К объекту добавили файл
        /// </summary>
        ObjectFileAdded = 111,
        /// <summary>
        /// Объект изменен - У объекта удалили файл
        /// </summary>
        ObjectFileDeleted = 112,
        /// <summary>
        /// Связь создана
        /// </summary>
        LinkCreated = 201,
        /// <summary>
        /// Связь изменена - Удалена
        /// </summary>
        LinkDeleted = 202,
        /// <summary>
        /// Связь изменена - Изменили "атрибут" связи
        /// </summary>
        LinkAttributeSaved = 204,
        /// <summary>
        /// Глобальные настройки модели изменены (то же, что <see cref="GlobalSettingsSaved"/>).
        /// </summary>
        GlobalSettingsChanged = GlobalSettingsSaved,

    }

    /// <summary>
    /// Информация о пользователе.
    /// </summary>
    public interface ITechUserInfo
    {
        /// <summary>
        /// Роли, которые назначены пользователю
        /// </summary>
        List<Guid> Roles { get; }

        /// <inheritdoc />
        TechUserInfoDto ToDto();
    }
}
