using System;
using System.Collections.Generic;

namespace Welletec.Vertical.Core
{
	/// <summary>
	/// Права доступа к объекту
	/// </summary>
    public interface ITechPermissions
    {
        /// <summary>
        /// Можно изменять
        /// </summary>
        bool CanChange { get; }
        /// <summary>
        /// Можно создавать
        /// </summary>
        bool CanCreate { get; }
		/// <summary>
		/// Можно просматривать
		/// </summary>
		bool CanDisplay { get; }
        /// <summary>
        /// Можно запускать
        /// </summary>
        bool CanExecute { get; }
        /// <summary>
        /// Можно изменять вручную
        /// </summary>
        bool CanManualChange { get; }
        /// <summary>
        /// Можно читать
        /// </summary>
        bool CanRead { get; }
        /// <summary>
        /// Можно удалять
        /// </summary>
        bool CanRemove { get; }
		/// <summary>
		/// Полные права доступа
		/// </summary>
		bool AllAccess { get; }

        /// <summary>
        /// Обнулить права доступа.
        /// </summary>
        void Clear();

        /// <summary>
        /// Выполняет сбор атрибутов доступа
        /// </summary>
        /// <param name="permissions">Целое значение атрибута доступа</param>
        void Set(int permissions);

        /// <summary>
        /// Возвращает целочисленное значение атрибутов доступа
        /// </summary>
        /// <returns></returns>
        int ToInt();
    }


    /// <summary>
    /// Набор прав доступа
    /// </summary>
    public interface ITechPermissionsSet : IEnumerable<KeyValuePair<Guid, int>>
    {
        /// <summary>
        /// Контейнер
        /// </summary>
        ITechModelElement Owner { get; }

        /// <summary>
        /// Обнуляет параметры доступа для заданного собственника
        /// </summary>
        /// <param name="id">Идентификатор собственника прав доступа</param>
        void Clear(Guid id);


        /// <summary>
        /// Возвращает актуальные права доступа для указанных контрагентов.Обратите внимание, объекты ITechPermissions пересоздаются системой, для актуализации параметров доступа.
        /// </summary>
        /// <param name="ids">Идентификаторы контрагентов</param>
        /// <returns></returns>
        IEnumerable<ITechPermissions> GetPermissions(IEnumerable<Guid> ids);

        /// <summary>
        /// Получает параметры доступа для объекта
        /// </summary>
        /// <param name="id">Идентификатор объекта доступа</param>
        /// <returns>Битовая маска параметров доступа</returns>
        int Get(Guid id);


        /// <summary>
        /// Устанавливает параметры доступа для контрагента
        /// </summary>
        /// <param name="id">Идентификатор объекта доступа</param>
        /// <param name="rights">Параметры доступа</param>
        void Set(Guid id, int rights);

        /// <inheritdoc />
        DataModels.TechPermissionsSetDto ToDto();
    }
}
