using Welletec.Vertical.Core.DataModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Интерфейс для доступа к файлам объекта техдокумента.
    /// </summary>
    public interface ITechObjectFilesSource
    {
        /// <summary>
        /// Ищет список файлов объекта техдокумента.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Список файлов объекта техдокумента.</returns>
        public Task<IReadOnlyList<ITechObjectFile>> GetAll(CancellationToken cancellationToken);

        /// <summary>
        /// Ищет файл объекта техдокумента по идентификатору файла. 
        /// </summary>
        /// <param name="id">Идентификатор файла.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Файл объекта техдокумента.</returns>
        public Task<ITechObjectFile> GetById(int id, CancellationToken cancellationToken);

        /// <summary>
        /// Ищет файл объекта техдокумента по имени файла.
        /// </summary>
        /// <param name="name">Имя файла.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Файл объекта техдокумента.</returns>
        public Task<ITechObjectFile> GetByName(string name, CancellationToken cancellationToken);

        /// <summary>
        /// Добавляет файл для объекта техдокумента.
        /// </summary>
        /// <param name="data">Информация о файле.</param>
        /// <param name="content">Содержимое файла.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Файл объекта техдокумента.</returns>
        public Task<ITechObjectFile> Add(TechObjectFileDto data, byte[] content, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет файл объекта техдокумента.
        /// </summary>
        /// <param name="name">Имя файла для удаления.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task DeleteByName(string name, CancellationToken cancellationToken);

        /// <summary>
        /// Заменяет содержимое файла объекта техдокумента.
        /// </summary>
        /// <param name="file">Файл объекта техдокумента.</param>
        /// <param name="content">Содержимое файла.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Файл объекта техдокумента.</returns>
        public Task<ITechObjectFile> Replace(ITechObjectFile file, byte[] content, CancellationToken cancellationToken);

        /// <summary>
        /// Проверяет существование файла по имени файла.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        public Task<bool> Exists(string fileName, CancellationToken cancellationToken);
    }
}
