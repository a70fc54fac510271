using Welletec.Vertical.Core.DataModels;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для представления файла объекта техдокумента.
    /// </summary>
    public interface ITechObjectFile
    {
        /// <summary>
        /// Объект техдокумента.
        /// </summary>
        public ITechObject Object { get; }

        /// <summary>
        /// Идентификатор файла.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Имя файла.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Размер файла.
        /// </summary>
        public int Size { get; }

        /// <summary>
        /// Дата создания файла в сервере БД.
        /// </summary>
        public DateTime CreationDate { get; }

        /// <summary>
        /// Дата последней модификациии файла в сервере БД.
        /// </summary>
        public DateTime ModificationDate { get; }

        /// <summary>
        /// Является ли файл только для чтения.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Путь (категория) файла.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Получает содержимое файла объекта техдокумента.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<byte[]> GetContent(CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает <paramref name="this"/> в виде DTO-модели.
        /// </summary>
        /// <returns>DTO-модель.</returns>
        public TechObjectFileDto ToDto();
    }
}
