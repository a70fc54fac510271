using Welletec.Vertical.Core.DataModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для для представления объекта техдокумента.
    /// </summary>
    public interface ITechObject
    {
        /// <summary>
        /// Репозиторий, из которого объект был получен.
        /// </summary>
        ITechDataRepository Repository { get; }

        /// <summary>
        /// Тип объекта техдокумента.
        /// </summary>
        public ITechObjectType Type { get; }

        /// <summary>
        /// Идентификатор объекта.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Отображаемое имя объекта.
        /// </summary>
        public string DisplayName { get; }
        
        /// <summary>
        /// Имя объекта.
        /// </summary>
        public string Name { get; }
        
        /// <summary>
        /// Состояние объекта техдокумента.
        /// </summary>
        public ITechStateType State { get; }
        
        /// <summary>
        /// Уровень доступа к объекту, под которым оператор открыл текущего пользователя.
        /// </summary>
        public TechObjectAccessLevel AccessLevel { get; }
        
        /// <summary>
        /// Идентификатор прикладной сессии, в которой был check-out объекта. 
        /// </summary>
        public int CheckoutId { get; }
        
        /// <summary>
        /// Версия объекта.
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// Внешний идентификатор объекта.
        /// </summary>
        public string ExternalId { get; }

        /// <summary>
        /// Является ли объект только для чтения.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Идентификатор семейства версий.
        /// </summary>
        public int FamilyId { get; }
        
        /// <summary>
        /// Идентификатор связи с родительской версией или <see langword="null"/>,
        /// если указанная версия является первой версией дерева и не имеет родительской версии.
        /// </summary>
        public int? LinkId { get; }

        /// <summary>
        /// Значения атрибутов объекта техдокумента.
        /// </summary>
        public ITechObjectAttributesSource Attributes { get; }
        
        /// <summary>
        /// Линки верхнего и нижнего уровней объекта.
        /// </summary>
        public ITechObjectLinksSource Links { get; }
        
        /// <summary>
        /// Функции, исполняемые для объекта.
        /// </summary>
        public ITechObjectFunctionSource Functions { get; }
        
        /// <summary>
        /// Файлы объекта.
        /// </summary>
        public ITechObjectFilesSource Files { get; }

        /// <summary>
        /// Источник данных для работы со вторичными представлениями объекта.
        /// </summary>
        public ITechSecondaryViewsSource SecondaryViews { get; }

        /// <summary>
        /// Источник данных для работы с правами доступа к объекту.
        /// </summary>
        public ITechObjectPermissionsSource Permissions { get; }
        
        /// <summary>
        /// Источник данных для работы с счетчиком объекта техдокумента.
        /// </summary>
        public ITechNumeratorSource Numerators { get; }

        /// <summary>
        /// Ищет все разрешенные состояния объекта для переходов.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechStateType>> GetStates(CancellationToken cancellationToken);

        /// <summary>
        /// Ищет все версии объекта.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObject>> GetAllVersions(CancellationToken cancellationToken);

        /// <summary>
        /// Ищет все родительские версии объекта.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<IReadOnlyList<ITechObject>> GetAllParentVersions(CancellationToken cancellationToken);

        /// <summary>
        /// Ищет родительскую версию объекта.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<ITechObject> GetParentVersion(CancellationToken cancellationToken);

        /// <summary>
        /// Ищет информацию об объекте техдокумента.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<ITechObjectInfo> GetInfo(CancellationToken cancellationToken);

        /// <summary>
        /// Изменяет имя объекта техдокумента.
        /// </summary>
        /// <param name="newName">Новое имя.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>
        /// <see langword="true"/>, если операция выполнена успешно, иначе <see langword="false"/>.
        /// </returns>
        public Task<bool> ChangeName(string newName, CancellationToken cancellationToken);

        /// <summary>
        /// Изменяет состояние объекта техдокумента.
        /// </summary>
        /// <param name="newState">Новое состояние.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>
        /// <see langword="true"/>, если операция выполнена успешно, иначе <see langword="false"/>.
        /// </returns>
        public Task<bool> ChangeState(ITechStateType newState, CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectDto ToDto();
        
        /// <summary>
        /// Возвращает строковое представление объекта, полученное вызыванием функции-деривации ToString.
        /// </summary>
        /// <returns>Строковое представление объекта.</returns>
        public Task<string> ToStringAsync();
        
        /// <summary>
        /// Возвращает строковое представление объекта, полученное вызыванием функции-деривации ToString.
        /// </summary>
        /// <param name="format">Формат отображения объекта.</param>
        /// <returns>Строковое представление объекта.</returns>
        public Task<string> ToStringAsync(string format);
        
        /// <summary>
        /// Верифицирует объект с помощью верификационной функции, описанной на его типе, и возвращает сообщения, полученные из вызова этой функции.
        /// </summary>
        /// <returns>Сообщения верификации.</returns>
        public Task<List<TechVerificationMessage>> VerifyAsync();

        /// <summary>
        /// Проверяет, является ли объект объектом указанного типа.
        /// </summary>
        /// <param name="typeName">Имя типа.</param>
        /// <returns>Значение проверки.</returns>
        public bool IsInstanceOf(string typeName);

        /// <summary>
        /// Проверяет, является ли объект объектом указанного типа.
        /// </summary>
        /// <param name="type">Тип.</param>
        /// <returns>Значение проверки.</returns>
        public bool IsInstanceOf(ITechObjectType type);

        /// <summary>
        /// Проверяет, является ли объект объектом любого типа из списка.
        /// </summary>
        /// <param name="typeNames">Имена типов.</param>
        /// <returns>Значение проверки.</returns>
        public bool IsInstanceOfAny(IEnumerable<string> typeNames);

        /// <summary>
        /// Проверяет, является ли объект объектом любого типа из списка.
        /// </summary>
        /// <param name="types">Типы.</param>
        /// <returns>Значение проверки.</returns>
        public bool IsInstanceOfAny(IEnumerable<ITechObjectType> types);
        
        /// <summary>
        /// Создает новую версию для объекта техдокумента.<br/>
        /// <br/>
        /// <b>ВАЖНО:</b> созданная версия объекта является локальной. Для того, чтобы сохранить ее в базе данных
        /// необходимо вызвать метод сохранения репозитория.
        /// </summary>
        /// <param name="versionSegmentIndexToIncrease"> Индекс (1-based) сегмента версии для инкремента.
        /// Если равен 0, будут автоматически увеличены нижние сегменты всех версий домашней конфигурации
        /// и увеличенные верхние сегменты добавятся в домашнюю конфигурацию. </param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Объект техдокумента, представляющий новую версию, или <see langword="null"/>,
        /// если новую версию создать не удалось.</returns>
        public Task<ITechObject> CreateVersion(int versionSegmentIndexToIncrease, CancellationToken cancellationToken);

        /// <summary>
        /// Пронумеровывает объекты нижнего уровня
        /// </summary>
        /// <param name="filter">Фильтр по устойчивому идентификатору связи</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Результат присваивания номеров объектам с учетом их последовательности на диаграмме.</returns>
        public Task<List<TechObjectsLinksRenumerateResult>> RenumerateChildren(string filter, CancellationToken cancellationToken);
    }
}
